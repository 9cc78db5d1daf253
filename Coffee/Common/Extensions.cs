using System.Globalization;
using System.Text;

using Coffee.Business;
using Coffee.Data;

namespace Coffee.Common
{
    /// <summary>
    /// Extension methods the host handlers and the business search use.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Whether the client holds the locks of all the tables.
        /// </summary>
        public static bool HasLocks(this int clientID, params Table[] tables)
        {
            return HostHelper.ClientHasLocks(clientID, tables);
        }

        /// <summary>
        /// Whether the state has any of the flags.
        /// </summary>
        public static bool IsAny(this OrderStates state, OrderStates flags)
        {
            return (state & flags) != 0;
        }

        /// <summary>
        /// The text with its letters folded to their ASCII base letters (diacritics dropped, đ to
        /// d), by which business objects are searched; null stays null.
        /// </summary>
        public static string ToASCII(this string text)
        {
            if (text == null)
                return null;

            var builder = new StringBuilder(text.Length);
            foreach (var c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                builder.Append(c == 'đ' ? 'd' : c == 'Đ' ? 'D' : c);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
