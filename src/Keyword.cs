using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Keyword class
	/// </summary>
	[TypeConverter(typeof(StaticNameExpandableObjectConverter))]
	[DefaultEvent("PropertyChanged")]
	[PropertyGridFriendlyTypeName("Keyword")]
	public sealed class Keyword : ICloneable, IInlineSerialization
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public Keyword()
		{
			// These go through the property setters, but no handler can be attached yet, so the
			// events reach no one.
			Text = String.Empty;
			Rating = DrariRix.Rating.Average;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		private Keyword(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Keyword(string text)
		{
			// Null text is accepted here; nothing checks the argument.
			Text = text;
			Rating = DrariRix.Rating.Average;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Keyword(string text, Rating rating)
		{
			Text = text;
			Rating = rating;
		}

		#region ICloneable members

		/// <summary>
		/// Clone function
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Only Text and Rating are copied; event handlers and the Deserializing flag are not.
			return new Keyword(Text, Rating);
		}
		#endregion

		#region IInlineSerialization members

		#region Private members

		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		#endregion

		#region IInlineSerialization members

		/// <summary>
		/// Serializes the object using the given archive
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// Always write version first
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);

			// Write object properties
			archive.Write(text);
			// The order written here (version, text, rating) must match the order Deserialize
			// reads.
			DomSerializationHelper.WriteRating(archive, rating);
		}

		/// <summary>
		/// Deserializes the object using the given archive
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			// Always read version first
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);

			// Read object properties
			text = archive.ReadString();
			// Fields are assigned directly, bypassing the setters, so reading raises no change
			// events.
			rating = DomSerializationHelper.ReadRating(archive);
		}

		/// <summary>
		/// The deserializing flag for the object
		/// </summary>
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

		#endregion

		#endregion

		#region Public properties

		/// <summary>
		/// Property Text
		/// </summary>
		[Recordable(true)]
		[Description("Keyword text (word or phrase).")]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				// Uses string value equality, so assigning equal text raises no events.
				if (text != value)
				{
					// PropertyChanging is raised before the field is written, so its handlers
					// still see the old value.
					RaisePropertyChangingEvent("Text");
					text = value;
					RaisePropertyChangedEvent("Text");
				}
			}
		}

		/// <summary>
		/// Property Rating
		/// </summary>
		[Recordable(true)]
		[Description("Keyword rating. Any value between 0 and 10 where 0 is the lowest possible rating and 10 is the highest rating. The rating helps to determine the relevance of the keyword to the document's contents. Three predefined values are: Lowest(0), Avaerage(5), and Highest(10)")]
		public Rating Rating
		{
			get
			{
				return rating;
			}
			set
			{
				if (rating != value)
				{
					RaisePropertyChangingEvent("Rating");
					rating = value;
					RaisePropertyChangedEvent("Rating");
				}
			}
		}
		#endregion

		#region Private members

		private Rating rating;

		private string text;
		#endregion

		#region Events

		/// <summary>
		/// The PropertyChanged event
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		private void RaisePropertyChangedEvent(string propertyName)
		{
			// Check if event delegates present
			if (!Deserializing && PropertyChanged != null)
			{
				// Both change events are suppressed while Deserializing is true.
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Th PropertyChanging event
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		/// <summary>
		/// Raises the PropertyChanging event.
		/// </summary>
		private void RaisePropertyChangingEvent(string propertyName)
		{
			// Check if event delegates present
			if (!Deserializing && PropertyChanging != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				// PropertyChanging reuses PropertyChangedEventHandler and
				// PropertyChangedEventArgs, carrying only the property name.
				PropertyChanging(this, e);
			}
		}
		#endregion
	}


	/// <summary>
	/// Collection of Keyword objects
	/// </summary>
	[Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class KeywordCollection : ExtendedCollectionBase, ICloneable, IInlineSerialization
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public KeywordCollection() : base(true)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		private KeywordCollection(StructuredDeserializationArchive archive) : base(archive)
		{
			// Only collections built from an archive set this flag here; the public constructor
			// passes true to the base instead.
			RaiseRefreshOnItemPropertyChanged = true;
		}

		#region Public indexer

		/// <summary>
		/// Indexer
		/// </summary>
		public Keyword this[int index]
		{
			get
			{
				// The "as" cast yields null rather than throwing for a non-Keyword item;
				// OnValidate is meant to keep such items out.
				return List[index] as Keyword;
			}
			set
			{
				List[index] = value;
			}
		}
		#endregion

		#region ICloneable members

		/// <summary>
		/// Clone function
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			KeywordCollection newCollection = new KeywordCollection();
			foreach (Keyword keyword in this)
			{
				// This is a deep copy: each keyword is cloned, so edits to the copy leave the
				// original's keywords unchanged.
				newCollection.Add((Keyword)keyword.Clone());
			}
			return newCollection;
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Method Add
		/// </summary>
		/// <param name="keyword"></param>
		/// <returns></returns>
		public int Add(Keyword keyword)
		{
			return List.Add(keyword);
		}

		/// <summary>
		/// Method Contains
		/// </summary>
		/// <param name="keyword"></param>
		/// <returns></returns>
		public bool Contains(Keyword keyword)
		{
			// Keyword does not override Equals, so Contains, IndexOf and Remove match by
			// reference. A clone with the same text is not found.
			return List.Contains(keyword);
		}

		/// <summary>
		/// Method CopyTo
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(Keyword[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Method IndexOf
		/// </summary>
		/// <param name="keyword"></param>
		/// <returns></returns>
		public int IndexOf(Keyword keyword)
		{
			return List.IndexOf(keyword);
		}

		/// <summary>
		/// Method Insert
		/// </summary>
		/// <param name="index"></param>
		/// <param name="keyword"></param>
		public void Insert(int index, Keyword keyword)
		{
			List.Insert(index, keyword);
		}

		/// <summary>
		/// Validates the given object to verify its type
		/// </summary>
		/// <param name="value">The object to validate</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate (value);
			// A null item also fails this type test, so it is rejected with the same exception.
			if (!(value is Keyword))
				throw new Exception($"This collection only handles items of {nameof(Keyword)} type");
		}

		/// <summary>
		/// Method Remove
		/// </summary>
		/// <param name="keyword"></param>
		public void Remove(Keyword keyword)
		{
			// Removing a keyword that is not in the collection does nothing, because of this
			// check.
			if (Contains(keyword))
				List.Remove(keyword);
		}
		#endregion
	}
}
