using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Base of the composite style properties (<see cref="Style"/> and the fill, outline and text
	/// properties): the external source they inherit from and the work done on all the style
	/// properties they contain at once.
	/// </summary>
	/// <typeparam name="T">The composite type itself; its external source is of the same type.</typeparam>
	public abstract class CompositeStyleProperty<T> : BaseStyleProperty, ICompositeTypeStyleProperty
		where T : CompositeStyleProperty<T>
	{
		#region Private fields

		/// <summary>
		/// The composite this one inherits its values from, or null.
		/// </summary>
		private T external;

		#endregion

		#region Constructors

		// Each constructor creates the contained properties (CreateProperties of the derived
		// class) before the initialization is marked completed.

		protected CompositeStyleProperty()
			: base()
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		protected CompositeStyleProperty(string name)
			: base(name)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		protected CompositeStyleProperty(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor used when the object is read from an archive; Deserialize restores the rest.
		/// </summary>
		protected CompositeStyleProperty(StructuredDeserializationArchive archive)
			: base(archive)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		/// <summary>
		/// Creates the contained style properties, with this object as their parent.
		/// </summary>
		protected abstract void CreateProperties();

		#endregion

		#region Public methods

		public override void ClearLocalValue()
		{
			bool raise = HasLocalValue;
			DelayValueChangedEvent(true, raise);
			try
			{
				StylePropertyHelper.ClearLocalValues(ContainedProperties);
			}
			finally
			{
				DelayValueChangedEvent(false, raise);
			}
		}

		public override void Dispose()
		{
			if (!Disposed)
			{
				StylePropertyHelper.Dispose(ContainedProperties);
				external = null;
			}
			base.Dispose();
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			PrepareLocalChange();
			StylePropertyHelper.Localize(ContainedProperties, replaceCurrentLocalValue);
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as T, keepLocalValue);
		}

		/// <summary>
		/// Sets the composite this one inherits from; without keepLocalValue the local values are cleared.
		/// </summary>
		public void SetExternalSource(T external, bool keepLocalValue)
		{
			CheckExternalSource(external);
			bool raise = this.external != external || (!keepLocalValue && HasLocalValue);
			DelayValueChangedEvent(true, raise);
			try
			{
				this.external = external;
				OnExternalSourceSet();
				StylePropertyHelper.SetExternalSources(ContainedProperties, external != null ? external.ContainedProperties : null, keepLocalValue);
			}
			finally
			{
				DelayValueChangedEvent(false, raise);
			}
		}

		#endregion

		#region Serialization

		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			Deserializing = true;
			try
			{
				base.Deserialize(archive);
				archive.ReadVersion(1, 0, 0, 0);
				SetName(archive.ReadString());
				DeserializeValues(archive);
			}
			finally
			{
				Deserializing = false;
			}
		}

		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(Name);
			SerializeValues(archive);
		}

		/// <summary>
		/// Reads what SerializeValues wrote after the name.
		/// </summary>
		protected abstract void DeserializeValues(StructuredDeserializationArchive archive);

		/// <summary>
		/// Writes what follows the name: the external source and the local values.
		/// </summary>
		protected abstract void SerializeValues(StructuredSerializationArchive archive);

		#endregion

		#region Protected and internal methods

		/// <summary>
		/// Throws when the given composite cannot be the external source of this one.
		/// </summary>
		protected virtual void CheckExternalSource(T external)
		{
			if (external == this)
				throw new ArgumentException("Style properties cannot inherit from themselves.", "external");
		}

		/// <summary>
		/// Called by SetExternalSource right after the external source is stored, before the
		/// contained properties take their new sources.
		/// </summary>
		protected virtual void OnExternalSourceSet()
		{
		}

		/// <summary>
		/// Returns the name of the merge of this composite with another: this one's name, unless
		/// it is empty and the other's differs.
		/// </summary>
		protected string GetMergedName(T mergeWith)
		{
			return (Name == mergeWith.Name || Name.Length > 0) ? Name : mergeWith.Name;
		}

		/// <summary>
		/// A style that shares another style holds no values of its own: before a value of it
		/// becomes local it takes over the values of the shared style (see <see cref="Style.SharedStyle"/>).
		/// Here the parent style is unshared.
		/// </summary>
		internal virtual void PrepareLocalChange()
		{
			Style style = Parent as Style;
			if (style != null)
				style.Unshare();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the composite this one inherits its values from, or null.
		/// </summary>
		protected T External
		{
			get { return external; }
		}

		/// <summary>
		/// Gets whether any value is local.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public bool HasLocalValue
		{
			get { return StylePropertyHelper.HasLocalValue(ContainedProperties); }
		}

		/// <summary>
		/// The contained style properties in a fixed order.
		/// </summary>
		internal abstract IStyleProperty[] ContainedProperties { get; }

		#endregion
	}
}
