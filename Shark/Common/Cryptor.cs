using System.Text;
using System.Security;
using System.Security.Cryptography;

namespace Shark.Common
{
	/// <summary>
	/// All hashes share one provider instance created once for the process; one thread at a time
	/// uses it.
	/// </summary>
	public static class Cryptor
	{
        /// <summary>
        /// Singleton MD5 Provider
        /// </summary>
        /// <remarks>
        /// Omits the trying to get the provider with each call to the functions.
        /// 
        /// <see cref="http://msdn.microsoft.com/en-us/library/system.security.cryptography.md5cryptoserviceprovider(VS.80).aspx"/>
        /// </remarks>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        /// <summary>
        /// Generate MD5 Hash
        /// </summary>
		public static string ToMD5(string text)
		{
			try
			{
				// Hex without dashes in lower case, so "AB-0F" becomes "ab0f"; an empty input
				// still gives the 32-character hash of zero bytes.
				lock (md5)
					return System.BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty).ToLowerInvariant();
			}
			catch (System.Security.Cryptography.CryptographicException) { }
            catch (System.ObjectDisposedException) { }
            // An empty string means hashing failed, so callers cannot tell it apart from a hash
            // only by length checks on success.
            return string.Empty;
		}
        /// <summary>
        /// Generate MD5 Hash
        /// </summary>
        public static byte[] ToMD5(byte[] data)
        {
            try
            {
                lock (md5)
                    return md5.ComputeHash(data);
            }
            catch (CryptographicException) { }
            // A zero-length array signals failure; a real MD5 hash is always 16 bytes.
            return new byte[0];
        }
        /// <summary>
        /// Convert an MD5 Hash to a string
        /// </summary>
        public static string MD5ToString(byte[] data)
        {
            // Same format as the string overload, so both give equal text for the same input
            // bytes.
            return System.BitConverter.ToString(data).Replace("-", string.Empty).ToLowerInvariant();
        }
	}
}
