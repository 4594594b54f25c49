using System;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.ToolBox;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///		A collection of plug points.
	/// </summary>
	[Editor(typeof(ExtendedCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class PlugPointCollection : ExtendedCollectionBase, ICloneable, IInlineSerialization
	{
		#region Fields

		/// <summary>
		///		The collection's owner.
		/// </summary>
		private Element owner;

		#endregion

		#region Constructors

		/// <summary>
		///		Constructor.
		/// </summary>
		/// <param name="owner">The collection's owner.</param>
		public PlugPointCollection(Element owner) : base(true)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			this.owner = owner;
		}

		/// <summary>
		///		Constructor.
		/// </summary>
		public PlugPointCollection() : base(true)
		{		
		}

		/// <summary>
		///		Constructor.
		/// </summary>
		[Description("Constructor.")]
		private PlugPointCollection(StructuredDeserializationArchive archive) : base (archive)
		{
			RaiseRefreshOnItemPropertyChanged = true;
		}
		
		#endregion

		#region Methods
		/// <summary>
		///		Adds the specified PlugPoint.
		/// </summary>
		public int Add(PlugPoint plugPoint)
		{
			return List.Add(plugPoint);
		}
		
		/// <summary>
		///		Returns a copy of the current collection.
		/// </summary>
		public object Clone()
		{
			// The copy keeps the same owner but holds cloned, unglued points.
			PlugPointCollection col = owner != null ? new PlugPointCollection(owner) : new PlugPointCollection();
			foreach (object o in this)
			{
				PlugPoint p = (PlugPoint) ((PlugPoint) o).Clone();
				col.Add(p);
			}
			return col;
		}
		
		/// <summary>
		///		Indicates whether the collection contains the specified PlugPoint.
		/// </summary>
		public bool Contains(PlugPoint plugPoint)
		{
			return List.Contains(plugPoint);
		}
		
		/// <summary>
		///		Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(PlugPoint[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		///		Deserializes the object using the specified archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			int count = archive.ReadInt32();
		 
			// Items are added to InnerList directly, so no per-item validation or owner assignment
			// runs. They are hooked only after DeserializeExtraData has restored the owner.
			InnerList.Clear();
			for (int pos = 0; pos < count; pos ++)
			{
				InnerList.Add(MapDeserializedObject(archive.ReadObject()));
			}
			DeserializeExtraData(archive);
			
			foreach (object item in InnerList)
			{
				HookItem (item);
			}
		}

		/// <summary>
		///		Deserializes extra data for the collection.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void DeserializeExtraData (StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData (archive);
			archive.ReadVersion(1, 0, 0, 0);
			owner = archive.ReadObject () as Element;
		}

		/// <summary>
		///		Disposes extra resources used by this object.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
					owner = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}
		
		/// <summary>
		///		Returns the index of the specified PlugPoint.
		/// </summary>
		public int IndexOf(PlugPoint plugPoint)
		{
			return List.IndexOf(plugPoint);
		}
		
		/// <summary>
		///		Initializes an item from the collection.
		/// </summary>
		protected override void InitializeItem (object item)
		{
			base.InitializeItem (item);
			if (item is PlugPoint)
			{
				(item as PlugPoint).SetOwner(Owner);
			}
		}

		/// <summary>
		///		Inserts the specified PlugPoint at the specified index.
		/// </summary>
		public void Insert(int index, PlugPoint plugPoint)
		{
			List.Insert(index, plugPoint);
		}
		
		/// <summary>
		///		Validates the specified new value.
		/// </summary>
		protected override void OnValidate (object value)
		{
			base.OnValidate (value);
			if (!(value is PlugPoint))
			{
				throw new Exception("This collection only handles items of PlugPoint type");
			}
		}
		
		/// <summary>
		///		Removes the first occurence of the specified PlugPoint.
		/// </summary>
		public void Remove(PlugPoint plugPoint)
		{
			if (Contains(plugPoint))
			{
				this.List.Remove(plugPoint);
			}
		}

		/// <summary>
		///		Resets the the specified item's data.
		/// </summary>
		protected override void ResetItem(object item)
		{
			if (item is PlugPoint)
			{
				PlugPoint p = item as PlugPoint;
				// The owner is cleared only when the point still belongs to this collection's
				// owner, so a point that has already moved to another element keeps its new owner.
				if (p.Owner == Owner)
				{
					p.SetOwner(null);
				}
			}
			base.ResetItem(item);
		}

		/// <summary>
		///		Serializes the object using the specified archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(Count);
			
			foreach (PlugPoint plugPoint in InnerList)
			{
				// Connected points and points used in glue data are written with high priority;
				// all other points use low priority.
				archive.WriteObject (plugPoint, plugPoint.ConnectedTo != null || plugPoint.UsedInGlueData ?
					SerializationMethod.HighPriorityTemplate : SerializationMethod.LowPriorityTemplate);
			}
			SerializeExtraData(archive);
		}

		/// <summary>
		///		Serializes extra data for the collection.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData (StructuredSerializationArchive archive)
		{
			base.SerializeExtraData (archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject (owner);
		}
		#endregion

		#region Properties
		
		/// <summary>
		///		Gets the owner of the collection.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get
			{
				return Owner as BaseObject;
			}
		}
		
		/// <summary>
		///		Gets or sets the PlugPoint at the specified index.
		/// </summary>
		public PlugPoint this[int index]
		{
			get
			{
				return List[index] as PlugPoint;
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		///		Gets or sets the owner of the collection.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public Element Owner
		{
			get
			{
				return owner;
			}
			set
			{
				if (owner != value)
				{
					owner = value;

					// Each point's Owner setter moves the point into the new owner's PlugPoints.
					PlugPoint[] points = new PlugPoint[Count];
					CopyTo(points, 0);
					foreach (PlugPoint pi in points)
					{
						pi.Owner = owner;
					}
				}
			}
		}
		#endregion
	}
}
