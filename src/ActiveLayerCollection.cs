namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using IxdaLio.Serialization;

	/// <summary>
	/// The active layers of a page (<see cref="Layer.Active"/>). New elements placed on the page
	/// are added to every active layer that is not locked.
	/// </summary>
	[ContentsHookable(false)]
	public sealed class ActiveLayerCollection : OwnedCollectionBase<Page, Layer>, IList, ICollection, IEnumerable, IInlineSerialization
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Page that owns the collection.</param>
		public ActiveLayerCollection(Page owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private ActiveLayerCollection(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Checks the layer belongs to the page before it is made active.
		/// </summary>
		protected override void OnInsert(int index, object item)
		{
			if (!Deserializing)
			{
				Layer layer = item as Layer;
				if (Owner != null && layer.Page != Owner)
					throw new Exception("Only a layer of the page can be made active on the page");
				if (InnerList.Contains(layer))
					throw new Exception("Specified layer is already active. Duplicates are not allowed");
			}
			base.OnInsert(index, item);
		}

		/// <summary>
		/// Reads the owner page after the layers.
		/// </summary>
		[Description("Deserializes extra data for the collection.")]
		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData(archive);
			ReadOwner(archive);
		}

		/// <summary>
		/// Writes the owner page after the layers.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData(archive);
			WriteOwner(archive);
		}

		#endregion
	}
}
