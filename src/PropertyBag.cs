/*
 * Stores named property values in a per-instance Hashtable keyed by an int hash of the property
 * name plus its container type's full name. A static registry shared by all bags maps each such
 * hash to a PropertyBagEntryDescriptor holding the name, type and flags. Writes through the
 * indexers raise PropertyChanging before and PropertyChanged after storing a value. Any stored
 * value that exposes events with those names is hooked, so its own changes are re-raised by the
 * bag under the property's name. Name lookups walk from the runtime type up to PropertyBag. The
 * IList view exposes the same entries as DictionaryEntry items in Hashtable enumeration order.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Collections.Generic;
using IxdaLio.ToolBox;
using IxdaLio.Utility;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Positions in the IList view follow Hashtable enumeration order, so an index can point at a
	/// different entry after any add or remove.
	/// </summary>
	[TypeConverter(typeof(PropertyBagConverter))]
	[Editor(typeof(PropertyBagEditor), typeof(UITypeEditor))]
    [DefaultEvent("PropertyChanged")]
	public class PropertyBag : IList, ICloneable, IDisposable, IInlineSerialization
	{
		/// <summary>
		/// While true, OnPropertyChanged and OnPropertyChanging raise nothing; it is set only
		/// through the Deserializing property.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;
		/// <summary>
		/// Keys are int hash codes from GeneratePropertyHashCode and values are the property
		/// values; Dispose sets this to null.
		/// </summary>
		private Hashtable dictionary = new Hashtable();
		private bool disposed;
		/// <summary>
		/// Chooses the archive layout in Serialize and Deserialize, and is what IList.IsFixedSize
		/// and IList.IsReadOnly report.
		/// </summary>
		private bool fixedSize;

		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		public PropertyBag()
		{
		}

		/// <summary>
		/// Leaves every field at its default; Deserialize fills the bag afterwards.
		/// </summary>
		[Description("Constructor.")]
		protected PropertyBag(StructuredDeserializationArchive archive)
		{
		}

		protected PropertyBag(bool fixedSize)
		{
			this.fixedSize = fixedSize;
		}

		/// <summary>
		/// Goes through the hash-code indexer, so events and event hooking apply, and an existing
		/// value is replaced rather than rejected.
		/// </summary>
		protected virtual void Add(int hashCode, object objValue)
		{
			this[hashCode] = objValue;
		}

		/// <summary>
		/// Adds a DictionaryEntry, keyed by the hash code of a registered property, to the property bag.
		/// </summary>
		/// <param name="objValue">The DictionaryEntry to add.</param>
		public void Add(object objValue)
		{
			((IList)this).Add(objValue);
		}

		/// <summary>
		/// InstantiateShallowCopy builds an empty bag of the same runtime type, then CloneInternals
		/// fills it.
		/// </summary>
		public virtual object Clone()
		{
			PropertyBag shallowCopy = InstantiateShallowCopy();

			CloneInternals(shallowCopy);
			return shallowCopy;
		}

		/// <summary>
		/// ICloneable values are cloned and other values are shared by reference. Writes go through
		/// the copy's indexer, so the copy hooks the values and raises its own events. Only
		/// dictionary entries are copied; the copy's fixedSize comes from its constructor.
		/// </summary>
		protected virtual void CloneInternals(PropertyBag shallowCopy)
		{
			foreach (DictionaryEntry de in Dictionary)
			{
				if (de.Value != null && de.Value is ICloneable)
					shallowCopy[(int)de.Key] = ((ICloneable)de.Value).Clone();
				else
					shallowCopy[(int)de.Key] = de.Value;
			}
		}

		protected virtual bool Contains(int hashCode)
		{
			return Dictionary.Contains(hashCode);
		}

		/// <summary>
		/// Copies values by reference without cloning; entries already in copyTo under other keys
		/// are left in place.
		/// </summary>
		public void CopyProperties(PropertyBag copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");

			foreach (DictionaryEntry de in Dictionary)
				copyTo[(int)de.Key] = de.Value;
		}

		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			// The reads below must mirror Serialize exactly: version, fixed-size flag, count, then
			// the entries.
			archive.ReadVersion(1, 0, 0, 0);

			fixedSize = archive.ReadBoolean();

			int count = archive.ReadInt32();

			if (fixedSize)
			{
				for (int i = 0;i < count;i++)
				{
					// Lets a subclass translate a stored key to a current one; the base version
					// returns it unchanged.
					int hashCode = MapFixedSizeHashCode(archive.ReadInt32());
					object obj = archive.ReadObject();

					// Hashtable.Add bypasses the indexer, so no events are raised, and a key
					// already present throws ArgumentException.
					Dictionary.Add(hashCode, obj);
					HookContainedValueEvents(obj);
				}
			}
			else
			{
				for (int i = 0;i < count;i++)
				{
					// Each entry is a descriptor. Re-registering it rebuilds the static registry,
					// replacing any existing registration for that hash with the archived type and
					// flags.
					PropertyBagEntryDescriptor pbed = archive.ReadObject() as PropertyBagEntryDescriptor;

					int hashCode = RegisterProperty(pbed.ContainerType, pbed.Name, pbed.Type, pbed.IsRemovable,
						pbed.IsEditable);

					Dictionary.Add(hashCode, pbed.Value);
					HookContainedValueEvents(pbed.Value);
				}
			}
		}

		/// <summary>
		/// Unhooks and disposes each IDisposable value, then drops the table; repeated calls do
		/// nothing more.
		/// </summary>
		public virtual void Dispose()
		{
			if (!disposed)
			{
				foreach (object obj in Dictionary.Values)
				{
					UnhookContainedValueEvents(obj);

					if (obj is IDisposable)
						((IDisposable)obj).Dispose();
				}

				// From here on, Dictionary returns null, so members that use it throw
				// NullReferenceException.
				dictionary = null;
			}

			disposed = true;
		}

		/// <summary>
		/// Uses the type name as given, whereas the Type overload uses FullName. Both produce the
		/// same key only when the full name is passed here. For example, name "Color" with
		/// container "A.B" hashes "Color_A.B" in either overload.
		/// </summary>
		internal static int GeneratePropertyHashCode(string containerTypeName, string name)
		{
			if (containerTypeName == null)
				throw new ArgumentNullException("containerTypeName");

			string propertyName = name + "_" + containerTypeName;

			// The case-insensitive provider gives "Color_A.B" and "color_a.b" the same hash.
			return HashProvider.GetHashCode(propertyName);
		}

		/// <summary>
		/// Rejects types that are neither PropertyBag nor derived from it.
		/// </summary>
		internal static int GeneratePropertyHashCode(Type containerType, string name)
		{
			if (containerType == null)
				throw new ArgumentNullException("containerType");

			if (!containerType.Equals(typeof(PropertyBag)) && !containerType.IsSubclassOf(typeof(PropertyBag)))
				throw new ArgumentException("Specified container type must inherit from PropertyBag", "containerType");

			string propertyName = name + "_" + containerType.FullName;

			return HashProvider.GetHashCode(propertyName);
		}

		/// <summary>
		/// Collects the registered properties of this instance and the entries stored in the
		/// dictionary as an array of PropertyBagEntryDescriptor.
		/// </summary>
		/// <returns>An array of PropertyBagEntryDescriptor objects.</returns>
		protected internal virtual object[] GetItems()
		{
			// Descriptor-backed public properties that are registered are listed with IsRemovable
			// false. They are editable only if the registration allows it and the property is
			// browsable, and their value is read through the PropertyDescriptor.
			ArrayList list = new ArrayList();

			// Include those PropertyDescriptors that map to registered property names
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
			{
				if (IsRegisteredProperty(pd.Name))
				{
					PropertyBagEntryDescriptor regPBED = GetRegisteredPropertyDescriptor(pd.Name);

					bool isEditable = pd.IsBrowsable && regPBED.IsEditable;

					list.Add(new PropertyBagEntryDescriptor(regPBED.ContainerType, pd.Name, pd.PropertyType, false, isEditable, pd.GetValue(this)));
				}
			}

			// Include those whose names are not ordinary property names of this container (they are stored in hash table part of this PropertyBag)
			foreach (DictionaryEntry de in Dictionary)
			{
				// Skips entries whose registered name matches a public property of the runtime
				// type, so values backing ordinary properties are not listed twice.
				if (GetType().GetProperty(RegisteredPropertyName((int)de.Key)) == null)
				{
					PropertyBagEntryDescriptor pbed = GetRegisteredPropertyDescriptor((int)de.Key);

					list.Add(new PropertyBagEntryDescriptor(pbed.ContainerType, pbed.Name, pbed.Type, pbed.IsRemovable,
						pbed.IsEditable, de.Value));
				}
			}

			PropertyBagEntryDescriptor[] items = new PropertyBagEntryDescriptor[list.Count];

			list.CopyTo(items, 0);

			return items;
		}

		/// <summary>
		/// Tries the runtime type first, then each base type, and returns the first registered
		/// hash, so a registration on a derived type shadows one on a base. For example, with
		/// Derived : PropertyBag and name "Size", it tests "Size_&lt;Derived full name&gt;" and
		/// then "Size_IxdaLio.DrariRix.PropertyBag". It returns -1 if neither is registered.
		/// </summary>
		protected int GetPropertyHashCode(string name)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				int hashCode = GeneratePropertyHashCode(t, name);

				if (RegisteredProperties.Contains(hashCode))
					return hashCode;

				// Stops at PropertyBag because GeneratePropertyHashCode throws for types above it.
				if (t.Equals(typeof(PropertyBag)))
					break;
			}

			return -1;
		}

		/// <summary>
		/// Names come out in Hashtable order; a key without a registration yields an empty string.
		/// </summary>
		public string[] GetPropertyNames()
		{
			string[] names = new string[Dictionary.Count];
			int index = 0;

			foreach (DictionaryEntry entry in this)
			{
				int hashCode = (int)entry.Key;

				names[index] = RegisteredPropertyName(hashCode);
				index++;
			}

			return names;
		}

		protected static PropertyBagEntryDescriptor GetRegisteredPropertyDescriptor(int hashCode)
		{
			// The registry is static and shared, so reads are locked against concurrent
			// RegisterProperty calls.
			lock (RegisteredProperties)
			{
				if (RegisteredProperties.Contains(hashCode))
					return (PropertyBagEntryDescriptor)RegisteredProperties[hashCode];
			}

			return null;
		}

		protected PropertyBagEntryDescriptor GetRegisteredPropertyDescriptor(string name)
		{
			int hashCode = GetPropertyHashCode(name);

			if (hashCode == -1)
				return null;

			return GetRegisteredPropertyDescriptor(hashCode);
		}

		/// <summary>
		/// True only when the name is registered and this bag holds an entry for it, even if that
		/// entry's value is null.
		/// </summary>
		public bool HasPropertyValue(string name)
		{
			int hashCode = GetPropertyHashCode(name);

			if (hashCode == -1)
				return false;

			return Contains(hashCode);
		}

		/// <summary>
		/// Events are found by name through reflection. EventInfo.AddEventHandler throws
		/// ArgumentException if the event's delegate type is not PropertyChangedEventHandler.
		/// </summary>
		protected void HookContainedValueEvents(object value)
		{
			if (value != null)
			{
				Type t = value.GetType();

				EventInfo ei = t.GetEvent("PropertyChanging");

				if (ei != null)
					ei.AddEventHandler(value, new PropertyChangedEventHandler(OnContainedValueChanging));

				ei = t.GetEvent("PropertyChanged");

				if (ei != null)
					ei.AddEventHandler(value, new PropertyChangedEventHandler(OnContainedValueChanged));
			}
		}

		protected virtual PropertyBag InstantiateShallowCopy()
		{
			// Needs a public parameterless constructor on the runtime type.
			return Activator.CreateInstance(GetType()) as PropertyBag;
		}

		public bool IsEditableProperty(string name)
		{
			PropertyBagEntryDescriptor pbed = GetRegisteredPropertyDescriptor(name);

			if (pbed == null)
				return false;

			return pbed.IsEditable;
		}

		/// <summary>
		/// Performs the same type walk as GetPropertyHashCode.
		/// </summary>
		public bool IsRegisteredProperty(string name)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				if (IsRegisteredProperty(t, name))
					return true;

				if (t.Equals(typeof(PropertyBag)))
					break;
			}

			return false;
		}

		protected static bool IsRegisteredProperty(Type containerType, string name)
		{
			// An empty name throws ArgumentNullException, and a null name fails on Length.
			if (name.Length == 0)
				throw new ArgumentNullException("name");

			if (containerType == null)
				throw new ArgumentNullException("containerType");

			if (!containerType.Equals(typeof(PropertyBag)) && !containerType.IsSubclassOf(typeof(PropertyBag)))
				throw new ArgumentException("Specified container type must inherit from PropertyBag", "containerType");

			int hashCode = GeneratePropertyHashCode(containerType, name);

			return RegisteredProperties.Contains(hashCode);
		}

		public bool IsRemovableProperty(string name)
		{
			PropertyBagEntryDescriptor pbed = GetRegisteredPropertyDescriptor(name);

			if (pbed == null)
				return false;

			return pbed.IsRemovable;
		}

		[Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
		protected virtual int MapFixedSizeHashCode(int hashCode)
		{
			return hashCode;
		}

		/// <summary>
		/// Finds the sender by reference, in enumeration order. If one object is stored under two
		/// keys, only the first key's name is reported.
		/// </summary>
		protected virtual void OnContainedValueChanged(object sender, PropertyChangedEventArgs e)
		{
			foreach (DictionaryEntry de in Dictionary)
			{
				if (de.Value == sender)
				{
					RaisePropertyChangedEvent(RegisteredPropertyName((int)de.Key));
					return;
				}
			}
		}

		protected virtual void OnContainedValueChanging(object sender, PropertyChangedEventArgs e)
		{
			foreach (DictionaryEntry de in Dictionary)
			{
				if (de.Value == sender)
				{
					RaisePropertyChangingEvent(RegisteredPropertyName((int)de.Key));
					return;
				}
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Suppressed while Deserializing is true.
			if (!Deserializing)
				if (PropertyChanged != null)
					PropertyChanged(this, e);
		}

		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (!Deserializing)
				if (PropertyChanging != null)
					PropertyChanging(this, e);
		}

		protected void RaisePropertyChangedEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			OnPropertyChanged(args);
		}

		protected void RaisePropertyChangingEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			OnPropertyChanging(args);
		}

		protected static string RegisteredPropertyName(int hashCode)
		{
			lock (RegisteredProperties)
			{
				if (RegisteredProperties.Contains(hashCode))
					return ((PropertyBagEntryDescriptor)RegisteredProperties[hashCode]).Name;
			}

			// An unknown hash gives an empty property name.
			return string.Empty;
		}

		protected static Type RegisteredPropertyType(int hashCode)
		{
			lock (RegisteredProperties)
			{
				if (RegisteredProperties.Contains(hashCode))
					return ((PropertyBagEntryDescriptor)RegisteredProperties[hashCode]).Type;
			}

			return null;
		}

		/// <summary>
		/// Overwrites any existing registration for the same name and container and returns the
		/// hash. The registry is static, so the registration affects every bag.
		/// </summary>
		public static int RegisterProperty(Type containerType, string name, Type type, bool isRemovable, bool isEditable)
		{
			if (containerType == null)
				throw new ArgumentNullException("containerType");

			if (!containerType.Equals(typeof(PropertyBag)) && !containerType.IsSubclassOf(typeof(PropertyBag)))
				throw new ArgumentException("Specified container type must inherit from PropertyBag", "containerType");

			if (name.Length == 0)
				throw new ArgumentNullException("name");

			if (type == null)
				throw new ArgumentNullException("type");

			int hashCode = GeneratePropertyHashCode(containerType, name);

			lock (RegisteredProperties)
			{
				RegisteredProperties[hashCode] = new PropertyBagEntryDescriptor(containerType, name, type, isRemovable,
					isEditable, null);
			}

			return hashCode;
		}

		protected virtual void Remove(int hashCode)
		{
			// Does nothing when the key is absent. Otherwise it raises Changing, removes the
			// entry, unhooks the old value and raises Changed.
			if (Dictionary.Contains(hashCode))
			{
				string name = RegisteredPropertyName(hashCode);
				RaisePropertyChangingEvent(name);

				object obj = this[hashCode];

				Dictionary.Remove(hashCode);
				UnhookContainedValueEvents(obj);

				RaisePropertyChangedEvent(name);
			}
		}

		public void Remove(string name)
		{
			// An unregistered name gives -1, which is passed on unchanged.
			Remove(GetPropertyHashCode(name));
		}

		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// Layout: version, fixed-size flag, count, then either raw key/value pairs or one
			// descriptor per entry.
			archive.WriteVersion(1, 0, 0, 0);

			archive.Write(fixedSize);
			archive.Write(Dictionary.Count);

			if (fixedSize)
			{
				foreach (DictionaryEntry de in Dictionary)
				{
					archive.Write((int)de.Key);
					archive.WriteObject(de.Value, true);
				}
			}
			else
			{
				foreach (DictionaryEntry de in Dictionary)
				{
					// Clones the registered descriptor so that setting Value does not alter the
					// shared registration.
					PropertyBagEntryDescriptor pbed = (PropertyBagEntryDescriptor)
						GetRegisteredPropertyDescriptor((int)de.Key).Clone();

					pbed.Value = de.Value;
					archive.WriteObject(pbed);
				}
			}
		}

		/// <summary>
		/// Replaces the contents of the property bag with the given PropertyBagEntryDescriptor objects.
		/// Entries matching an ordinary property of the same name and type are assigned through that
		/// property; all others are registered if needed and stored in the dictionary.
		/// </summary>
		/// <param name="value">The array of PropertyBagEntryDescriptor objects to load.</param>
		protected internal virtual void SetItems(object[] value)
		{
			// Unhooks and clears without raising events.
			foreach (DictionaryEntry de in Dictionary)
				UnhookContainedValueEvents(de.Value);

			Dictionary.Clear();

			for (int i = 0;i < value.Length;i++)
			{
				PropertyBagEntryDescriptor pbed = value[i] as PropertyBagEntryDescriptor;

				if (pbed != null)
				{
					// An ordinary public property with the same name and exact type is assigned
					// through reflection instead of being stored.
					PropertyInfo pi = GetType().GetProperty(pbed.Name);

					if ((pi != null) && (pi.PropertyType == pbed.Type))
						pi.SetValue(this, pbed.Value, null);
					else
					{
						// An unknown name is registered under the descriptor's container type. A
						// known one has its shared registration updated in place, which affects
						// every bag using it.
						int hashCode = GetPropertyHashCode(pbed.Name);

						if (hashCode == -1)
							hashCode = RegisterProperty(pbed.ContainerType, pbed.Name, pbed.Type, pbed.IsRemovable,
								pbed.IsEditable);
						else
						{
							PropertyBagEntryDescriptor secondPBED = GetRegisteredPropertyDescriptor(pbed.Name);

							secondPBED.Type = pbed.Type;
							secondPBED.IsRemovable = pbed.IsRemovable;
							secondPBED.IsEditable = pbed.IsEditable;
						}

						// Goes through the indexer, so the value is hooked and events are raised.
						this[hashCode] = pbed.Value;
					}
				}
			}
		}

		// IList implementation helpers

		void ICollection.CopyTo(Array array, int index)
		{
			Dictionary.CopyTo(array, index);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Dictionary.GetEnumerator();
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key and raises no events, and the value is not
		/// hooked. The returned count minus one need not match the entry's enumeration position.
		/// </summary>
		int IList.Add(object value)
		{
			ValidateListEntry(value);

			DictionaryEntry entry = (DictionaryEntry)value;

			Dictionary.Add(((DictionaryEntry)value).Key, ((DictionaryEntry)value).Value);
			return Dictionary.Count - 1;
		}

		void IList.Clear()
		{
			Dictionary.Clear();
		}

		/// <summary>
		/// An entry matches only if both its key and its value are equal by object.Equals.
		/// </summary>
		bool IList.Contains(object value)
		{
			ValidateListEntry(value);

			DictionaryEntry entry = (DictionaryEntry)value;

			if (Dictionary.Contains(entry.Key))
				return object.Equals(Dictionary[((DictionaryEntry)value).Key], ((DictionaryEntry)value).Value);

			return false;
		}

		int IList.IndexOf(object value)
		{
			ValidateListEntry(value);

			DictionaryEntry entry = (DictionaryEntry)value;

			// Checking Contains first means the loop below always finds a match.
			if (!((IList)this).Contains(value))
				return -1;

			int index = 0;

			foreach (DictionaryEntry item in Dictionary)
			{
				if (item.Key.Equals(((DictionaryEntry)value).Key))
					if (object.Equals(item.Value, ((DictionaryEntry)value).Value))
						return index;

				index++;
			}

			throw new Exception("Should not reach this point, entry must have been found");
		}

		void IList.Insert(int index, object value)
		{
			((IList)this).Add(value);
		}

		void IList.Remove(object value)
		{
			ValidateListEntry(value);

			DictionaryEntry entry = (DictionaryEntry)value;

			if (Dictionary.Contains(entry.Key))
				Dictionary.Remove(((DictionaryEntry)value).Key);
		}

		void IList.RemoveAt(int index)
		{
			((IList)this).Remove(((IList)this)[index]);
		}

		/// <summary>
		/// A newly created delegate compares equal to the hooked one because it has the same target
		/// and method, so RemoveEventHandler detaches it.
		/// </summary>
		protected void UnhookContainedValueEvents(object value)
		{
			if (value != null)
			{
				Type t = value.GetType();

				EventInfo ei = t.GetEvent("PropertyChanging");

				if (ei != null)
					ei.RemoveEventHandler(value, new PropertyChangedEventHandler(OnContainedValueChanging));

				ei = t.GetEvent("PropertyChanged");

				if (ei != null)
					ei.RemoveEventHandler(value, new PropertyChangedEventHandler(OnContainedValueChanged));
			}
		}

		// Private helper methods...

		private void ValidateListEntry(object value)
		{
			// Accepts only boxed DictionaryEntry values whose key is an int registered in the
			// static registry.
			if (value == null)
				throw new ArgumentNullException("value");

			if (!(value is DictionaryEntry))
				throw new ArgumentException("Only elements of DictionaryEntry type are supported", "value");

			DictionaryEntry entry = (DictionaryEntry)value;

			if (!(entry.Key is int))
				throw new ArgumentException("Dictionary entry contents is invalid. Key is supposed to be an Int32.");

			int hashCode = (int)((DictionaryEntry)value).Key;

			if (!RegisteredProperties.Contains(hashCode))
				throw new ArgumentException("Dictionary entry contents is invalid. Key does not represent a hashcode for a registered property.");
		}

		// Static fields...

		private static readonly CaseInsensitiveHashCodeProvider HashProvider = new CaseInsensitiveHashCodeProvider();
		/// <summary>
		/// Shared by every bag and subclass; maps hash codes to descriptors.
		/// </summary>
		private static readonly Hashtable RegisteredProperties = new Hashtable();

		[Browsable(false)]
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

		/// <summary>
		/// Returns null after Dispose.
		/// </summary>
		[Hookable(false)]
		protected IDictionary Dictionary
		{
			get
			{
				return dictionary;
			}
		}

		[Browsable(false)]
		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// The getter returns null for a key that is absent.
		/// </summary>
		public object this[int hashCode]
		{
			get
			{
				return Dictionary[hashCode];
			}

			set
			{
				object oldValue = this[hashCode];

				// Compares by reference. Two separately boxed copies of 5 differ, so storing 5
				// over 5 still raises both events.
				if (oldValue != value)
				RaisePropertyChangingEvent(RegisteredPropertyName(hashCode));

				// Stored before unhooking, so handlers of the Changing event still see the old
				// value.
				Dictionary[hashCode] = value;

				if (oldValue != value)
				{
					UnhookContainedValueEvents(oldValue);
					HookContainedValueEvents(value);

					RaisePropertyChangedEvent(RegisteredPropertyName(hashCode));
				}
			}
		}

		/// <summary>
		/// An unknown name is registered as removable under the runtime type. It is editable if the
		/// type is a value type, string, Font or Cursor, or carries an Editor or TypeConverter
		/// attribute. For a name that is already registered, type is ignored.
		/// </summary>
		public object this[string name, Type type]
		{
			get
			{
				if (IsRegisteredProperty(name))
					return this[GetPropertyHashCode(name)];

				return null;
			}

			set
			{
				if (!IsRegisteredProperty(name))
				{
					// Determine if the type represents a general editable type, i.e. not a string, not numeric, not a pointer...
					bool isEditable = type.IsValueType || type == typeof(string)
						|| type == typeof(System.Drawing.Font)
						|| type == typeof(System.Windows.Forms.Cursor);

					if (!isEditable)
					{
						object[] attributes = type.GetCustomAttributes(typeof(EditorAttribute), true);

						if ((attributes != null) && attributes.Length > 0)
							isEditable = true;
						else
						{
							attributes = type.GetCustomAttributes(typeof(TypeConverterAttribute), true);

							if ((attributes != null) && attributes.Length > 0)
								isEditable = true;
						}
					}

					RegisterProperty(GetType(), name, type, true, isEditable);
				}

				this[GetPropertyHashCode(name)] = value;
			}
		}

		/// <summary>
		/// An unknown name is registered as type object, removable and not editable.
		/// </summary>
		public object this[string name]
		{
			get
			{
				if (IsRegisteredProperty(name))
					return this[GetPropertyHashCode(name)];

				return null;
			}

			set
			{
				if (!IsRegisteredProperty(name))
					RegisterProperty(GetType(), name, typeof(object), true, false);

				this[GetPropertyHashCode(name)] = value;
			}
		}

		int ICollection.Count
		{
			get
			{
				return Dictionary.Count;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return Dictionary.IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return Dictionary.SyncRoot;
			}
		}

		bool IList.IsFixedSize
		{
			get
			{
				return fixedSize;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return fixedSize;
			}
		}

		object IList.this[int index]
		{
			get
			{
				// Walks the enumeration to the requested position, so each access costs time
				// proportional to the index.
				if (index < 0 || index >= Dictionary.Count)
					throw new ArgumentOutOfRangeException("index");

				// This implementation differs from the Hashtable implementation in that this particular
				// implementation does *not* enforce an entry order using a DictionaryEntry key. This
				// implementation just dumps the item at the index location and returns it as a DictionaryEntry
				int idx = 0;
				foreach (DictionaryEntry de in (IEnumerable)this)
				{
					if (idx == index)
						return de;

					idx++;
				}

				throw new Exception("This indexer must have returned the value before this line is reached!");
			}

			set
			{
				((IList)this).Insert(index, value);
			}
		}
	}
}
