/*
 * Holds Style objects under string names in the hashtable that DictionaryBase wraps, raising
 * CollectionChanging before and CollectionChanged after each insert, set, remove and clear through
 * DictionaryBase's On* hooks. Each stored style's ValueChanging and ValueChanged events are
 * hooked, and a change inside a style is reported as a Refresh of the bag entry holding it. An
 * IList view exposes the same entries as DictionaryEntry items in hashtable enumeration order.
 * Bags register with StyleBagManager so the bag of a style can be looked up, and serialize as a
 * version, the object ID, a count and name/style pairs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using IxdaLio;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	[Editor(typeof(StyleBagEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[DefaultEvent("CollectionChanged")]
	public sealed class StyleBag : DictionaryBase, IList, ICloneable, IReferenceSerialization
	{
		#region Private fields

		/// <summary>
		/// Set through the Deserializing property; while true, both Raise methods return without
		/// raising anything.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>
		/// Written by Serialize and restored by Deserialize.
		/// </summary>
		[Description("The unique object ID for the object.")]
		private Guid objectId;

		#endregion Private fields

		#region Public events

		public event CollectionChangeEventHandler CollectionChanged;

		public event CollectionChangeEventHandler CollectionChanging;

		#endregion Public events

		#region Constructors

		/// <summary>
		/// Each new bag gets a fresh ID and joins StyleBagManager's static list, which keeps it
		/// reachable for GetStyleBag lookups until Unregister removes it.
		/// </summary>
		public StyleBag()
			: base()
		{
			objectId = Guid.Empty;
			objectId = Guid.NewGuid();
			StyleBagManager.Register(this);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive"></param>
		[Description("Constructor.")]
		private StyleBag(StructuredDeserializationArchive archive)
		{
			// Registration and the real ID are left to Deserialize, which fills the bag
			// afterwards.
			objectId = Guid.Empty;
		}

		#endregion Constructors

		#region Public methods

		/// <summary>
		/// The duplicate check comes before DictionaryBase runs the insert hooks, so a refused add
		/// raises no Changing event.
		/// </summary>
		public void Add(
			string name,
			Style style)
		{
			if (this.Contains(name))
			{
				throw new Exception(string.Format("Style under '{0}' name already in the bag", name));
			}
			this.Dictionary.Add(name, style);
		}

		#region ICloneable Members

		/// <summary>
		/// The copy is registered by its constructor, and adding through Dictionary runs its insert
		/// hooks, so each cloned style is hooked to the copy rather than to this bag.
		/// </summary>
		public object Clone()
		{
			StyleBag copy = new StyleBag();

			foreach (DictionaryEntry element in this.Dictionary)
			{
				Style originalStyle = element.Value as Style;
				if (originalStyle != null)
				{
					copy.Dictionary.Add(element.Key, originalStyle.Clone());
				}
				else
				{
					// Non-Style values, including null, are stored as the same reference.
					copy.Dictionary.Add(element.Key, element.Value);
				}
			}

			return copy;
		}

		#endregion ICloneable Members

		public bool Contains(string name)
		{
			return this.Dictionary.Contains(name);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive.</param>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			// Read the version.
			archive.ReadVersion(1, 0, 0, 0);

			// Read the object ID.
			objectId = archive.ReadGuid();

			// Read the count.
			int count = archive.ReadInt32();

			// Entries go straight into InnerHashtable, skipping OnInsert and OnInsertComplete, so
			// no collection events fire and each style must be hooked by hand here.
			for (int i = 0; i < count; i++)
			{
				string styleName = archive.ReadString();
				// An object that is not a Style is stored as null and left unhooked.
				Style style = archive.ReadObject() as Style;

				this.InnerHashtable.Add(styleName, style);

				// Hook the contained style's events
				HookStyleEvents(style);
			}
			// Register ignores a bag that is already in the manager's list.
			StyleBagManager.Register(this);
		}

		/// <summary>
		/// Null styles are skipped, so callers can pass values straight from the table.
		/// </summary>
		private void HookStyleEvents(Style style)
		{
			if (style != null)
			{
				style.ValueChanging += new StylePropertyValueChangedEventHandler(OnContainedStyleChanging);
				style.ValueChanged += new StylePropertyValueChangedEventHandler(OnContainedStyleChanged);
			}
		}

		/// <summary>
		/// Every style is unhooked while the values are still in the table, then Refresh is raised
		/// with an empty name and no style because a clear affects all entries at once.
		/// </summary>
		protected override void OnClear()
		{
			foreach (Style style in this.Dictionary.Values)
			{
				UnhookStyleEvents(style);
			}

			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, "", null);

			base.OnClear();
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, "", null);
		}

		/// <summary>
		/// Maps a changed style back to its name by a linear search comparing references; a style
		/// not in the bag raises nothing, and one stored under several names reports only the first
		/// name the enumeration meets.
		/// </summary>
		private void OnContainedStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// Find the key by which the changing object is contained
			foreach (DictionaryEntry entry in this)
			{
				if (entry.Value == sender)
				{
					RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, (string)entry.Key, (Style)entry.Value);
					break;
				}
			}
		}

		private void OnContainedStyleChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			// Find the key by which the changing object is contained
			foreach (DictionaryEntry entry in this)
			{
				if (entry.Value == sender)
				{
					RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, (string)entry.Key, (Style)entry.Value);
					break;
				}
			}
		}

		/// <summary>
		/// The casts throw InvalidCastException for a non-string key or a non-Style value before
		/// anything is stored.
		/// </summary>
		protected override void OnInsert(object key, object value)
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, (string)key, (Style)value);

			base.OnInsert(key, value);
		}

		protected override void OnInsertComplete(object key, object value)
		{
			base.OnInsertComplete(key, value);

			HookStyleEvents((Style)value);

			RaiseCollectionChangedEvent(CollectionChangeAction.Add, (string)key, (Style)value);
		}

		protected override void OnRemove(object key, object value)
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, (string)key, (Style)value);

			base.OnRemove(key, value);
		}

		protected override void OnRemoveComplete(object key, object value)
		{
			base.OnRemoveComplete(key, value);

			UnhookStyleEvents((Style)value);

			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, (string)key, (Style)value);
		}

		/// <summary>
		/// Replacing a value is reported as Refresh; Changing carries the old style and Changed the
		/// new one.
		/// </summary>
		protected override void OnSet(object key, object oldValue, object newValue)
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, (string)key, (Style)oldValue);

			base.OnSet(key, oldValue, newValue);
		}

		protected override void OnSetComplete(object key, object oldValue, object newValue)
		{
			base.OnSetComplete(key, oldValue, newValue);

			// Swapping the hooks keeps only styles currently in the bag forwarding their changes.
			UnhookStyleEvents((Style)oldValue);
			HookStyleEvents((Style)newValue);

			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, (string)key, (Style)newValue);
		}

		private void RaiseCollectionChangedEvent(
			CollectionChangeAction action,
			string name,
			Style style
			)
		{
			if (deserializing)
			{
				return;
			}

			if (CollectionChanged != null)
			{
				// The name and style travel as a DictionaryEntry in the Element of the event
				// arguments.
				CollectionChangeEventArgs args =
					new CollectionChangeEventArgs(
						action,
						new DictionaryEntry(
							name,
							style)
						);
				CollectionChanged(this, args);
			}
		}

		private void RaiseCollectionChangingEvent(
			CollectionChangeAction action,
			string name,
			Style style
			)
		{
			if (deserializing)
			{
				return;
			}

			if (CollectionChanging != null)
			{
				CollectionChangeEventArgs args =
					new CollectionChangeEventArgs(
						action,
						new DictionaryEntry(
							name,
							style)
						);
				CollectionChanging(this, args);
			}
		}

		/// <summary>
		/// Removing a present name runs the remove hooks, which raise both events and unhook its
		/// style.
		/// </summary>
		public void Remove(string name)
		{
			this.Dictionary.Remove(name);
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive.</param>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// Write the version.
			archive.WriteVersion(1, 0, 0, 0);

			// Field order must match Deserialize: ID, count, then each name followed by its style.
			archive.Write(objectId);
			archive.Write(this.Dictionary.Count);
			foreach (DictionaryEntry entry in this.Dictionary)
			{
				archive.Write(entry.Key as string);
				// A value that is not a Style is written as null.
				archive.WriteObject(entry.Value as Style);
			}
		}

		#region IList Members

		/// <summary>
		/// Validates the entry, adds its key and value through the insert hooks and returns the new
		/// count minus one.
		/// </summary>
		int IList.Add(object value)
		{
			ValidateListEntry(value);

			DictionaryEntry entry = (DictionaryEntry)value;
			this.Dictionary.Add(((DictionaryEntry)value).Key, ((DictionaryEntry)value).Value);

			return this.Dictionary.Count - 1;
		}

		bool IList.Contains(object value)
		{
			ValidateListEntry(value);

			if (this.Dictionary.Contains(((DictionaryEntry)value).Key))
			{
				// A present key counts only if the stored style also Equals the entry's value.
				return object.Equals(this.Dictionary[((DictionaryEntry)value).Key], ((DictionaryEntry)value).Value);
			}
			else
			{
				return false;
			}
		}

		int IList.IndexOf(object value)
		{
			ValidateListEntry(value);

			if (!this.Dictionary.Contains(((DictionaryEntry)value).Key))
			{
				return -1;
			}

			int result = 0;
			foreach (DictionaryEntry entry in this.Dictionary)
			{
				if (entry.Key.Equals(((DictionaryEntry)value).Key))
				{
					if (object.Equals(entry.Value, ((DictionaryEntry)value).Value))
					{
						return result;
					}
				}
				result++;
			}

			// The name is present but holds a different style
			return -1;
		}

		/// <summary>
		/// The index is ignored; the entry is added under its key.
		/// </summary>
		void IList.Insert(int index, object value)
		{
			((IList)this).Add(value);
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void IList.Remove(object value)
		{
			ValidateListEntry(value);

			// The entry's value is not compared, so any entry whose key is present removes that
			// name.
			if (this.Dictionary.Contains(((DictionaryEntry)value).Key))
			{
				this.Dictionary.Remove(((DictionaryEntry)value).Key);
			}
		}

		object IList.this[int index]
		{
			get
			{
				if (index < 0 || index >= this.Dictionary.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				int currentElement = 0;
				foreach (DictionaryEntry element in this)
				{
					if (currentElement == index)
					{
						return element;
					}
					currentElement++;
				}

				// Should never reach this line
				throw new Exception("This indexer must have returned the value before this line is reached!");
			}
			set { ((IList)this).Insert(index, value); }
		}

		/// <summary>
		/// The indexer throws for an out-of-range index; otherwise the entry found there is removed
		/// by key.
		/// </summary>
		void IList.RemoveAt(int index)
		{
			((IList)this).Remove(((IList)this)[index]);
		}

		#endregion IList Members

		private void UnhookStyleEvents(Style style)
		{
			if (style != null)
			{
				style.ValueChanging -= new StylePropertyValueChangedEventHandler(OnContainedStyleChanging);
				style.ValueChanged -= new StylePropertyValueChangedEventHandler(OnContainedStyleChanged);
			}
		}

		/// <summary>
		/// Null or non-DictionaryEntry values throw; an entry whose key or value is null skips the
		/// string and Style type check.
		/// </summary>
		private void ValidateListEntry(object value)
		{
			// Type must be DictionaryEntry
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (!(value is DictionaryEntry))
			{
				throw new ArgumentException("Only elements of DictionaryEntry type are supported", "value");
			}
			if (((DictionaryEntry)value).Key != null && ((DictionaryEntry)value).Value != null)
			{
				if (!(((DictionaryEntry)value).Key is string) || !(((DictionaryEntry)value).Value is Style))
				{
					throw new ArgumentException(
						"Dictionary entry contents is invalid. Key is supposed to be a String and Value is supposed to be a Style."
						);
				}
			}
		}

		#endregion Public methods

		#region Public properties

		public Style this[string name]
		{
			get
			{
				return this.Dictionary[name] as Style;
			}
			set
			{
				// Assignment runs DictionaryBase's set hooks, which unhook the old style, hook the
				// new one and raise Refresh events.
				this.Dictionary[name] = value;
			}
		}

		#region IReferenceSerialization Members

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[Description("The deserializing flag for the object.")]
		[Browsable(false)]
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
		/// The unique object ID for the object.
		/// </summary>
		[Description("The unique object ID for the object.")]
		[Browsable(false)]
		public Guid ObjectId
		{
			get { return objectId; }
		}

		#endregion IReferenceSerialization Members

		#endregion Public properties
	}
}
