using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Clipboard {

	// DocumentClipping class

	#region DocumentClipping class

	[Description("Document Clipping class.")]
	public abstract class DocumentClipping : ICloneable, IInlineSerialization {

		/// <summary>
		/// Only stored and exposed through the Deserializing property; nothing in this class sets
		/// it.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool											deserializing;

		/// <summary>
		/// Set by the type constructor or read back in Deserialize; the archive constructor leaves
		/// it at its default value.
		/// </summary>
		[Description("Document clipping type for this clipping.")]
		private DocumentClippingType							type;


		// DocumentClipping

		#region DocumentClipping(DocumentClippingType type)

		[Description("Constructor.")]
		protected DocumentClipping(DocumentClippingType type) {

			// Save the type
			this.type = type;
		}

		#endregion
		#region DocumentClipping(StructuredDeserializationArchive archive)

		/// <summary>
		/// Reads nothing from the archive, so the type keeps its default until Deserialize is
		/// called.
		/// </summary>
		[Description("Constructor.")]
		protected DocumentClipping(StructuredDeserializationArchive archive) {
		}

		#endregion

		#region CanCopyFromDocument(Document document)

		[Description("Checks whether copying the selections or active portions from the document is allowed.")]
		public abstract bool CanCopyFromDocument(Document document);

		#endregion
		#region CanCutFromDocument(Document document)

		[Description("Checks whether cutting the selections or active portions from the document is allowed.")]
		public abstract bool CanCutFromDocument(Document document);

		#endregion
		#region CanDeleteFromDocument(Document document)

		[Description("Checks whether the selections or active portions can be deleted from the document.")]
		public abstract bool CanDeleteFromDocument(Document document);

		#endregion
		#region CanPasteToDocument(Document document);
	
		[Description("Checks whether the clipping can be pasted to the document.")]
		public abstract bool CanPasteToDocument(Document document);

		#endregion
		#region Clone()

		[Description("Implements ICloneable.Clone to allow cloning of document clippings.")]
		public abstract object Clone();

		#endregion
		#region CopyFromDocument(Document document)

		[Description("Copies the selections or active portions from the document.")]
		public abstract void CopyFromDocument(Document document);
	
		#endregion
		#region CutFromDocument(Document document)

		[Description("Cuts the selections or active portions from the document.")]
		public abstract void CutFromDocument(Document document);

		#endregion
		#region Deserialize(StructuredDeserializationArchive archive)

		/// <summary>
		/// Must read in the exact order Serialize writes: the version first, then the type as a
		/// 32-bit int. Overrides that add fields have to keep the base read ahead of their own so
		/// that positions line up.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive) {
            
			// Read the version
			archive.ReadVersion(1, 0, 0, 0);

			// Read class variables
			type = (DocumentClippingType)archive.ReadInt32();

		}

		#endregion
		#region DeleteFromDocument(Document document)

		[Description("Deletes the selections or active portions from the document.")]
		public abstract void DeleteFromDocument(Document document);

		#endregion
		#region PasteToDocument(Document document)

		[Description("Pastes the clipping to the document.")]
		public abstract ArrayList PasteToDocument(Document document);

		#endregion
		#region Serialize(StructuredSerializationArchive archive)

		/// <summary>
		/// Writes the enum as its int value; Deserialize casts that int straight back, so changing
		/// the enum's numeric values changes how stored clippings are read.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive) {

			// Write the version
			archive.WriteVersion(1, 0, 0, 0);

			// Write class variables
			archive.Write((int)type);
		}

		#endregion


		// DocumentClipping

		#region Deserializing

		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing {

			// Methods

			#region Deserializing { get; set; }

			get {
				return deserializing;
			}

			set {
				deserializing = value;
			}

			#endregion

		}
		#endregion
		#region Type

		/// <summary>
		/// Read-only after construction, except that Deserialize overwrites it with the stored
		/// value.
		/// </summary>
		[Description("The DocumentClippingType for this clipping.")]
		public DocumentClippingType Type {

			// Methods

			#region Type { get; }

			get {
				return type;
			}

			#endregion
		}

		#endregion
	}

	#endregion

}
