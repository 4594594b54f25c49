using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// 	<para>
	/// Stores temporary objects which need to be serialized. The cache is based on a string to object
	/// dictionary where the object can be serialized or not.
	/// </para>
	/// </summary>
	public sealed class Cache : ICloneable, IEnumerable, IInlineSerialization
	{

		/// <summary>
		/// Values and serializable flags are kept in two tables. A key is serializable only while
		/// it is present in the second table.
		/// </summary>
		public Cache()
		{
			dictionaryValue = new Hashtable();
			dictionaryIsSerializable = new Hashtable();
		}

		/// <summary>
        /// Constructor.
		/// </summary>
        [Description("Constructor.")]
        private Cache(StructuredDeserializationArchive archive)
		{
			dictionaryValue = new Hashtable();
			dictionaryIsSerializable = new Hashtable();
		}

		public void Add(string key, object value, bool isSerializable)
		{
			// Adding to an existing key overwrites it and resets its serializable flag to match
			// the new call.
			dictionaryValue[key] = value;
			if (isSerializable)
				dictionaryIsSerializable[key] = true;
			else if (dictionaryIsSerializable.ContainsKey(key))
				dictionaryIsSerializable.Remove(key);
		}

		public void Clear()
		{
			// Ensure we free up the resources of all contained objects as well as 
			// those objects contained in collection of objects.
			foreach (DictionaryEntry o in this)
			{
				object value = o.Value;
				if (value is ICollection)
					foreach (object v2 in (ICollection)(value))
						if (v2 is IDisposable)
							((IDisposable)v2).Dispose();
				if (value is IDisposable)
					((IDisposable)value).Dispose();
			}
			dictionaryValue.Clear();
			dictionaryIsSerializable.Clear();
		}

		/// <summary>
		/// This is a shallow copy: the clone shares value objects with the original, so disposing
		/// one disposes the values of the other.
		/// </summary>
		public object Clone()
		{
			Cache obj = new Cache();

			foreach (DictionaryEntry o in this)
				obj.dictionaryValue[o.Key] = o.Value;

			foreach (DictionaryEntry o in dictionaryIsSerializable)
				obj.dictionaryIsSerializable[o.Key] = true;

			return obj;
		}

		public bool Contains(string key)
		{
			return dictionaryValue.Contains(key);
		}

		/// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        [Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			int version = archive.ReadVersion(1, 0, 0, 1);

			// Note: I use WriteInt32 () and ReadInt32 () because of legacy files in 
			// operation version 0.5.0.X. It should really be a WriteLength ()/ReadLength () pair of calls in
			// most cases.
			int count = archive.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key;
				if (version >= DottedVersion.BuildVersion(1, 0, 0, 1))
					key = archive.ReadHashedString();
				else
					key = archive.ReadString();
				object value = archive.ReadObject();
				// Add throws on a duplicate key in the archive. Every loaded entry is marked
				// serializable so it is saved again.
				dictionaryValue.Add(key, value);
				dictionaryIsSerializable[key] = true;
			}
		}

		public StringCollection GetAllEntries()
		{
			StringCollection collection = new StringCollection();
			foreach (DictionaryEntry thisValue in this)
				collection.Add((string)thisValue.Key);
			return collection;
		}

		public bool IsSerializable(string key)
		{
			return dictionaryIsSerializable.ContainsKey(key);
		}

		public void Remove(string key)
		{
			Remove(key, false, true);
		}

		public void Remove(string key, bool partialOK)
		{
			Remove(key, partialOK, true);
		}

		/// <summary>
		/// Removes items from the cache.
		/// </summary>
		/// <param name="key">Specifies the key of the item.</param>
		/// <param name="partialOK">If true, the key is a partial string and entries will be removed accordingly.
		/// If false, the key is a complete string and entries will be removed accordingly.</param>
		/// <param name="dispose">If true, cached items will be disposed.</param>
		public void Remove(string key, bool partialOK, bool dispose)
		{
			if (partialOK)
			{
				// The keys are copied first because the recursive Remove changes the table while
				// the loop runs.
				foreach (string thisKey in new ArrayList(dictionaryValue.Keys))
					// If the key is a partial string and entries will be removed accordingly
					if (thisKey.StartsWith(key))
						Remove(thisKey, false, dispose);
			}
			else
			{
				if (dictionaryValue.Contains(key))
				{
					// If objects stored in the cache are to be disposed
					if (dispose)
					{
						// Ensure we free up the resources of all contained objects as well as 
						// those objects contained in collection of objects.
						object value = dictionaryValue[key];
						if (value is ICollection)
							foreach (object v2 in (ICollection)(value))
								if (v2 is IDisposable)
									((IDisposable)v2).Dispose();
						if (value is IDisposable)
							((IDisposable)value).Dispose();
					}

					// Remove the key from the cache
					dictionaryValue.Remove(key);
				}
				// Removes the serialization info
				if (dictionaryIsSerializable.Contains(key))
					dictionaryIsSerializable.Remove(key);
			}
		}

		/// <summary>
		/// Removes items from the cache.
		/// </summary>
		/// <param name="key">Specifies the key of the item.</param>
		/// <param name="partialOK">If true, the key is a partial string and entries will be removed accordingly.
		/// If false, the key is a complete string and entries will be removed accordingly.</param>
		/// <param name="keyExclude">Specifies the item to exclude from removal.</param>
		public void Remove(string key, bool partialOK, string keyExclude)
		{
			Remove(key, partialOK, keyExclude, true);
		}

		/// <summary>
		/// Removes items from the cache.
		/// </summary>
		/// <param name="key">Specifies the key of the item.</param>
		/// <param name="partialOK">If true, the key is a partial string and entries will be removed accordingly.
		/// If false, the key is a complete string and entries will be removed accordingly.</param>
		/// <param name="keyExclude">Specifies the item to exclude from removal.</param>
		/// <param name="dispose">If true, cached items will be disposed.</param>
		public void Remove(string key, bool partialOK, string keyExclude, bool dispose)
		{
			if (partialOK)
			{
				// Prefix matching means "Bounds" also matches "BoundsX" and similar keys; any key
				// starting with keyExclude is kept.
				foreach (string thisKey in new ArrayList(dictionaryValue.Keys))
					// If the key is a partial string and entries will be removed accordingly
					if (thisKey.StartsWith(key) && !thisKey.StartsWith(keyExclude))
						Remove(thisKey, false, dispose);
			}
			else
				if (!key.StartsWith(keyExclude))
					Remove(key, false, dispose);
		}

		/// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 1);

			// The count written is the number of serializable keys, which is exactly how many
			// pairs the loop writes. Deserialize depends on the two matching.
			archive.Write(dictionaryIsSerializable.Count);
			foreach (DictionaryEntry o in dictionaryValue)
			{
				object key = o.Key;
				// Serialize only objects that can be serialized
				if (dictionaryIsSerializable.ContainsKey(key))
				{
					archive.WriteHashedString(key as string);
					archive.WriteObject(o.Value, true);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return dictionaryValue.GetEnumerator();
		}

		/// <summary>
        /// The number of entries in the cache.
		/// </summary>
		public int Count
		{
			get
			{
				return dictionaryValue.Count;
			}
		}

		/// <summary>
        /// The deserializing flag for the object.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
            get
            {
                return deserializing;
            }
			set
            {
                deserializing = value;
            }
		}

		public object this[string key]
		{
			get
			{
				return dictionaryValue[key];
			}
		}

        /// <summary>
        /// The deserializing flag for deserialization.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;
        private Hashtable dictionaryIsSerializable;
		private Hashtable dictionaryValue;

	}
}
