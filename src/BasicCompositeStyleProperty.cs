using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Base of the composite style properties made of basic style properties only (fill, outline
	/// and text properties): comparing, copying, merging and serializing their values.
	/// </summary>
	/// <remarks>
	/// Each value is kept in a basic style property held in a field named after the property with
	/// its first letter lower-cased (see <see cref="StylePropertyHelper"/>). A value is either
	/// local or taken from the matching property of the external source.
	/// </remarks>
	/// <typeparam name="T">The composite type itself.</typeparam>
	public abstract class BasicCompositeStyleProperty<T> : CompositeStyleProperty<T>
		where T : BasicCompositeStyleProperty<T>
	{
		#region Constructors

		protected BasicCompositeStyleProperty()
			: base()
		{
		}

		protected BasicCompositeStyleProperty(string name)
			: base(name)
		{
		}

		protected BasicCompositeStyleProperty(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
		}

		protected BasicCompositeStyleProperty(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		/// <summary>
		/// Creates empty properties of the same type with the given name and, when not null, parent.
		/// </summary>
		internal abstract T CreateInstance(string name, BaseStyleProperty parent);

		#endregion

		#region Public methods

		/// <summary>
		/// Creates a copy with the same name, parent, external source and local values.
		/// </summary>
		public override object Clone()
		{
			T clone = CreateInstance(Name, Parent);
			CopyValue(clone);
			return clone;
		}

		/// <summary>
		/// Returns true when every value in effect equals the one of the given properties.
		/// </summary>
		public bool CompareValue(T other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			return StylePropertyHelper.CompareValues(Properties, other.Properties);
		}

		/// <summary>
		/// Copies only the local values (and local flags) to the given properties; their external
		/// source is left as it is.
		/// </summary>
		public void CopyLocalValue(T copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.PrepareLocalChange();
			StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
		}

		/// <summary>
		/// Copies the external source and the local values to the given properties.
		/// </summary>
		public void CopyValue(T copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.DelayValueChangedEvent(true, true);
			try
			{
				copyTo.SetExternalSource(External, true);
				StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
			}
			finally
			{
				copyTo.DelayValueChangedEvent(false, true);
			}
		}

		/// <summary>
		/// Makes local every inherited value that differs from the given properties.
		/// </summary>
		public void LocalizeDifference(T other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			PrepareLocalChange();
			StylePropertyHelper.LocalizeDifference(Properties, other.Properties);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((T)mergeWith, parent);
		}

		/// <summary>
		/// Returns new properties holding the local values of both; where both are local this side wins.
		/// </summary>
		public T Merge(T mergeWith, BaseStyleProperty parent)
		{
			T merged = CreateInstance(GetMergedName(mergeWith), parent);
			merged.SetExternalSource(External != null ? External : mergeWith.External, false);
			StylePropertyHelper.MergeLocalValues(merged.Properties, Properties, mergeWith.Properties);
			return merged;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Reads the external source and the local values.
		/// </summary>
		protected override void DeserializeValues(StructuredDeserializationArchive archive)
		{
			SetExternalSource(archive.ReadObject() as T, false);
			ReadLocalValues(archive);
		}

		/// <summary>
		/// Writes the external source and the local values.
		/// </summary>
		protected override void SerializeValues(StructuredSerializationArchive archive)
		{
			archive.WriteObject(External);
			WriteLocalValues(archive);
		}

		/// <summary>
		/// Reads the local values written by WriteLocalValues.
		/// </summary>
		internal void ReadLocalValues(StructuredDeserializationArchive archive)
		{
			StylePropertyHelper.ReadLocalValues(archive, Properties);
		}

		/// <summary>
		/// Writes the local values; the owner of these properties writes their external source.
		/// </summary>
		internal void WriteLocalValues(StructuredSerializationArchive archive)
		{
			StylePropertyHelper.WriteLocalValues(archive, Properties);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the properties this one inherits its values from, or null.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public T ExternalSource
		{
			get { return External; }
		}

		/// <summary>
		/// The basic properties in a fixed order.
		/// </summary>
		internal abstract IBasicTypeStyleProperty[] Properties { get; }

		internal override IStyleProperty[] ContainedProperties
		{
			get { return Properties; }
		}

		#endregion
	}
}
