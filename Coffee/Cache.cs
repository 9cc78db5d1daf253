/*
 * Keeps a key-value dictionary in static storage and saves it to disk with a serializer, one store
 * per pair of key and data types. Each public accessor loads the file on its first use. Set and
 * Remove mark the store unsaved, and Save writes it back to a main file and a ".b" copy.
 * NamedCache, TypedCache and IndexedCache fix the key type. TypedCache and NamedCache of the same
 * data type share one store, because both resolve to Cache<string, DataType>.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Runtime.Serialization;
using Shark.Common;
using Shark.Extensions;
using static Shark.Networking.Communicator;

namespace Coffee.Common
{
	public abstract class Cache<KeyType, DataType>
	{
		/// <summary>
		/// Static fields exist once per closed generic type, so each key/data type pair has its own
		/// dictionary, file name, lock and saved flag.
		/// </summary>
		private static Dictionary<KeyType, DataType> Data = null;
		private static string CachePath = "cache";
		/// <summary>
		/// Built from the FriendlyName of DataType, then a dot, then the FriendlyName of KeyType,
		/// with angle brackets turned into braces.
		/// </summary>
		private static string FileName = (typeof(DataType).FriendlyName() + "." + typeof(KeyType).FriendlyName()).Replace("<", "{").Replace(">", "}").Replace("string", "System.String").Replace("int", "System.Int32");
		private static object Locker = new object();
		/// <summary>
		/// Starts true, so Save does nothing unless forced until a Set or a Remove changes data.
		/// </summary>
		private static bool saved = true;

		internal Cache()
		{
		}

		public static void Set(KeyType key, DataType value)
		{
			if (Data == null) Load();
			// If neither file could be read, Set starts an empty store, so the next Save creates
			// the files.
			if (Data == null) Data = new Dictionary<KeyType, DataType>();

			lock (Locker)
			{
				Data[key] = value;
				saved = false;
			}
		}

		public static bool Loaded
		{
			get { return Data != null; }
		}

		/// <summary>
		/// Returns defaultValue when the store can't be loaded or the key is absent.
		/// </summary>
		public static DataType Get(KeyType key, DataType defaultValue = default(DataType))
		{
			lock (Locker)
			{
				if (Data == null) Load();
				if (Data == null)
					return defaultValue;
				else if (Data.ContainsKey(key))
					return Data[key];
			}
			return defaultValue;
		}

		public static bool HasKey(KeyType key)
		{
			lock (Locker)
			{
				if (Data == null) Load();
				if (Data == null) return false;
				return Data.ContainsKey(key);
			}
		}

		public static bool HasValue(DataType value)
		{
			lock (Locker)
			{
				if (Data == null) Load();
				if (Data == null) return false;
				return Data.ContainsValue(value);
			}
		}

		public static KeyType[] Keys
		{
			get
			{
				KeyType[] keys, arr;
				lock (Locker)
				{
					if (Data == null) Load();
					if (Data == null)
						return new KeyType[0];
					else
					{
						// The copy is taken inside the lock, so callers get an array that later
						// Set or Remove calls won't change.
						keys = new KeyType[Data.Count];
						Data.Keys.CopyTo(keys, 0);
						arr = keys;
					}
				}
				return arr;
			}
		}

		public static DataType[] Values
		{
			get
			{
				DataType[] values, arr;
				lock (Locker)
				{
					if (Data == null) Load();
					if (Data == null)
						return new DataType[0];
					else
					{
						values = new DataType[Data.Count];
						Data.Values.CopyTo(values, 0);
						arr = values;
					}
				}
				return arr;
			}
		}

		public static bool Remove(KeyType key)
		{
			if (Data == null) Load();
			if (Data == null) return false;
			lock (Locker)
			{

				if (Data.Remove(key))
				{
					// Only a key that was present marks the store unsaved.
					saved = false;
					return true;
				}
			}
			return false;
		}

		public static int Count 
		{ 
			get 
			{ 
				// Unlike the other accessors, Count does not trigger a load, so it reads 0 until
				// some other call has loaded the store.
				if (Data != null)
					return Data.Count;

				return 0;
			}
 		}

		private static bool Load()
		{
			lock (Locker)
			{
				string cpath = Path.Combine(GlobalSettings.DataDirectory, CachePath);
				cpath = Path.Combine(cpath, FileName);

				// Tries the main file first, then the ".b" copy. A read error, a serialization
				// error or a result of the wrong type moves on to the next path. It returns false
				// if neither file yields a dictionary.
				string[] paths = new string[] { cpath, cpath + ".b" };
				for (int i = 0; i < paths.Length; ++i)
				{
					if (File.Exists(paths[i]))
					{
						MemoryStream stream;
						try
						{
							stream = new MemoryStream(File.ReadAllBytes(paths[i]));
						}
						catch (IOException)
						{
							continue;
						}
						try
						{
							Data = Serializer.Deserialize(stream, typeof(Dictionary<KeyType, DataType>)) as Dictionary<KeyType, DataType>;
							stream.Close();
							if (Data == null)
								continue;
						}
						catch (SerializationException)
						{
							stream.Close();
							continue;
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false if there is no data, nothing changed without force, or the directory,
		/// serialization or write fails.
		/// </summary>
		public static bool Save(bool force = false)
		{
			lock (Locker)
			{
				if (Data != null)
				{
					lock (Data)
					{
						if (!saved || force)
						{
							string cpath = Path.Combine(GlobalSettings.DataDirectory, CachePath);
							if (!Directory.Exists(cpath))
							{
								try
								{
									Directory.CreateDirectory(cpath);
								}
								catch (System.IO.IOException)
								{
									return false;
								}
								catch (System.UnauthorizedAccessException)
								{
									return false;
								}
								catch (System.ArgumentException)
								{
									return false;
								}
								catch (System.NotSupportedException)
								{
									return false;
								}
							}

							// Serializing into memory first means no file is touched unless
							// serialization succeeds.
							MemoryStream stream = new MemoryStream();
							try
							{
								Serializer.Serialize(stream, Data);
							}
							catch (SerializationException)
							{
								return false;
							}
							try
							{
								byte[] data = stream.ToArray();
								stream.Close();

								string path = Path.Combine(cpath, FileName);
								File.WriteAllBytes(path, data);
								// Both files get the same bytes, so Load can fall back to the
								// copy.
								File.WriteAllBytes(path + ".b", data);

								saved = true;
								return true;
							}
							catch (IOException)
							{
								stream.Close();
								return false;
							}
						}
					}
				}
			}
			return false;
		}

		public static bool Saved { get { return saved; } }

		/// <summary>
		/// Deletes both files and empties the loaded dictionary, but leaves the saved flag as it
		/// was.
		/// </summary>
		public static void Clear()
		{
			lock (Locker)
			{
				string cpath = Path.Combine(GlobalSettings.DataDirectory, CachePath);
				cpath = Path.Combine(cpath, FileName);

				string[] paths = new string[] { cpath, cpath + ".b" };
				for (int i = 0; i < paths.Length; ++i)
				{
					if (File.Exists(paths[i]))
					{
						try
						{
							File.Delete(paths[i]);
						}
						catch (IOException)
						{
						}
					}
				}
				if (Data != null)
					Data.Clear();
			}
		}
	}

	public class NamedCache<DataType> : Cache<string, DataType>
	{
		internal NamedCache()
		{
		}
	}

	public class TypedCache<DataType> : NamedCache<DataType>
	{
		private TypedCache()
		{
		}

		/// <summary>
		/// Keys entries by the FullName of T, so each type argument gets one slot in the shared
		/// string-keyed store.
		/// </summary>
		public static DataType Get<T>(DataType defaultValue = default(DataType))
		{
			return Cache<string, DataType>.Get(typeof(T).FullName, defaultValue);
		}

		public static void Set<T>(DataType value)
		{
			Cache<string, DataType>.Set(typeof(T).FullName, value);
		}

		public static bool Has<T>()
		{
			return Cache<string, DataType>.HasKey(typeof(T).FullName);
		}
	}

	public class IndexedCache<DataType> : Cache<UInt64, DataType> where DataType : class, Coffee.Data.IIndexedData, Coffee.Data.ICloneable<DataType>
	{
		private IndexedCache()
		{
		}

		/// <summary>
		/// Returns null for a missing or null entry. Otherwise it returns the result of Clone on
		/// the stored item rather than the item itself.
		/// </summary>
		public static DataType GetClone(UInt64 key)
		{
			DataType tmp = Get(key);
			if (tmp == null) return null;
			return tmp.Clone();
		}
	}
}
