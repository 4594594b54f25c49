using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The ordered primitives of a <see cref="Shape"/>; the first one is drawn at the bottom.
	/// Primitive names are unique within the collection.
	/// </summary>
	[Editor(typeof(IxdaLio.DrariRix.Design.ShapePrimitiveCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class ShapePrimitiveCollection : ExtendedCollectionBase, ICloneable
	{
		private Shape owner;

		#region Constructors

		public ShapePrimitiveCollection(Shape owner)
			: base(false)
		{
			this.owner = owner;
		}

		[Description("Constructor.")]
		private ShapePrimitiveCollection(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Adds the primitive under a name the collection makes up.
		/// </summary>
		public int Add(ShapePrimitive primitive)
		{
			return Add(primitive, null);
		}

		/// <summary>
		/// Adds the primitive under the given name; a name already in use is replaced by a new one.
		/// </summary>
		public int Add(ShapePrimitive primitive, string name)
		{
			if (primitive == null)
				throw new ArgumentNullException("primitive");
			if (name == null || name.Length == 0)
				name = (primitive.Name.Length > 0) ? primitive.Name : "Primitive";
			primitive.Name = CreateUniqueName(name, primitive);
			return List.Add(primitive);
		}

		/// <summary>
		/// Creates a copy holding copies of the primitives, without an owner.
		/// </summary>
		public object Clone()
		{
			ShapePrimitiveCollection clone = new ShapePrimitiveCollection((Shape)null);
			foreach (ShapePrimitive primitive in InnerList)
				clone.InnerList.Add(primitive.Clone());
			return clone;
		}

		public bool Contains(ShapePrimitive primitive)
		{
			return InnerList.Contains(primitive);
		}

		/// <summary>
		/// Returns whether a primitive of the given name is in the collection.
		/// </summary>
		public bool Contains(string name)
		{
			return this[name] != null;
		}

		public override void Dispose()
		{
			foreach (ShapePrimitive primitive in InnerList)
				primitive.Dispose();
			base.Dispose();
			InnerList.Clear();
			owner = null;
		}

		public int IndexOf(ShapePrimitive primitive)
		{
			return InnerList.IndexOf(primitive);
		}

		public void Insert(int index, ShapePrimitive primitive)
		{
			if (primitive == null)
				throw new ArgumentNullException("primitive");
			primitive.Name = CreateUniqueName(primitive.Name.Length > 0 ? primitive.Name : "Primitive", primitive);
			List.Insert(index, primitive);
		}

		public void Remove(ShapePrimitive primitive)
		{
			if (InnerList.Contains(primitive))
				List.Remove(primitive);
		}

		#endregion

		#region Protected methods

		protected override void InitializeItem(object item)
		{
			base.InitializeItem(item);
			if (owner != null && item is ShapePrimitive)
				owner.AddShapePrimitive((ShapePrimitive)item);
		}

		protected override void ResetItem(object item)
		{
			if (owner != null && item is ShapePrimitive)
				owner.RemoveShapePrimitive((ShapePrimitive)item);
			base.ResetItem(item);
		}

		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData(archive);
			archive.ReadVersion(1, 0, 0, 0);
			owner = archive.ReadObject() as Shape;
		}

		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData(archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(owner);
		}

		#endregion

		#region Private methods

		private string CreateUniqueName(string name, ShapePrimitive primitive)
		{
			ShapePrimitive existing = this[name];
			if (existing == null || existing == primitive)
				return name;
			for (int i = 1; ; i++)
			{
				string candidate = name + "_" + i.ToString();
				existing = this[candidate];
				if (existing == null || existing == primitive)
					return candidate;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the shape owning the primitives; setting it also sets each primitive's owner.
		/// </summary>
		[Browsable(false)]
		public Shape Owner
		{
			get { return owner; }
			set
			{
				owner = value;
				foreach (ShapePrimitive primitive in InnerList)
					primitive.Owner = value;
			}
		}

		public ShapePrimitive this[int index]
		{
			get { return (ShapePrimitive)InnerList[index]; }
		}

		/// <summary>
		/// Gets the primitive of the given name (case sensitive), or null.
		/// </summary>
		public ShapePrimitive this[string name]
		{
			get
			{
				foreach (ShapePrimitive primitive in InnerList)
				{
					if (primitive.Name == name)
						return primitive;
				}
				return null;
			}
		}

		#endregion
	}
}
