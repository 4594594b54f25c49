using System;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// One geometric part of a <see cref="Shape"/>: a geometry in the shape's local coordinates,
	/// drawn with its own style or with the shape's style, with its own visibility, opacity,
	/// name and tooltip.
	/// </summary>
	public class ShapePrimitive : ICloneable, IDisposable, IInlineSerialization
	{
		#region Private fields

		private Shape owner;
		private IGeometryPrimitive geometry;
		private Style style;
		private bool usesOwnerStyle;
		private bool visible;
		private float opacity;
		private string name;
		private string tooltip;
		private bool disposed;
		private bool deserializing;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a visible primitive drawn with the owner's style.
		/// </summary>
		public ShapePrimitive(Shape owner, IGeometryPrimitive geometry)
			: this(owner, geometry, null, true)
		{
		}

		/// <summary>
		/// Creates a primitive; a null style makes it use the owner's style.
		/// </summary>
		public ShapePrimitive(Shape owner, IGeometryPrimitive geometry, Style style, bool visible)
		{
			if (geometry == null)
				throw new ArgumentNullException("geometry");
			this.owner = owner;
			this.geometry = geometry;
			this.style = style;
			this.usesOwnerStyle = (style == null);
			this.visible = visible;
			this.opacity = 1;
			this.name = string.Empty;
			this.tooltip = string.Empty;
			HookStyleEvents();
		}

		[Description("Constructor.")]
		private ShapePrimitive(StructuredDeserializationArchive archive)
		{
			this.opacity = 1;
			this.name = string.Empty;
			this.tooltip = string.Empty;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates a copy with a copy of the geometry and of the own style; the owner is not set.
		/// </summary>
		public object Clone()
		{
			ShapePrimitive clone = new ShapePrimitive(null, (IGeometryPrimitive)geometry.Clone(), style != null ? (Style)style.Clone() : null, visible);
			clone.usesOwnerStyle = usesOwnerStyle;
			clone.opacity = opacity;
			clone.name = name;
			clone.tooltip = tooltip;
			return clone;
		}

		public void Dispose()
		{
			if (!disposed)
			{
				UnhookStyleEvents();
				if (style != null)
					style.Dispose();
				style = null;
				if (geometry is IDisposable)
					((IDisposable)geometry).Dispose();
				owner = null;
				disposed = true;
			}
		}

		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			owner = archive.ReadObject() as Shape;
			geometry = archive.ReadObject() as IGeometryPrimitive;
			style = archive.ReadObject() as Style;
			usesOwnerStyle = archive.ReadBoolean();
			visible = archive.ReadBoolean();
			opacity = archive.ReadSingle();
			name = archive.ReadString();
			tooltip = archive.ReadString();
			HookStyleEvents();
		}

		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(owner);
			archive.WriteObject(geometry);
			archive.WriteObject(style);
			archive.Write(usesOwnerStyle);
			archive.Write(visible);
			archive.Write(opacity);
			archive.Write(name);
			archive.Write(tooltip);
		}

		/// <summary>
		/// Scales the geometry about the origin of the owner's shape rectangle.
		/// </summary>
		public void Scale(float scaleX, float scaleY)
		{
			if (owner != null)
				owner.ShapePrimitiveGeometryChanging(this);
			geometry.Scale(scaleX, scaleY);
			if (owner != null)
				owner.ShapePrimitiveGeometryChanged(this);
		}

		public override string ToString()
		{
			return name;
		}

		#endregion

		#region Private methods

		private void HookStyleEvents()
		{
			if (style != null)
			{
				style.ValueChanging += new StylePropertyValueChangedEventHandler(OnStyleValueChanging);
				style.ValueChanged += new StylePropertyValueChangedEventHandler(OnStyleValueChanged);
			}
		}

		private void UnhookStyleEvents()
		{
			if (style != null)
			{
				style.ValueChanging -= new StylePropertyValueChangedEventHandler(OnStyleValueChanging);
				style.ValueChanged -= new StylePropertyValueChangedEventHandler(OnStyleValueChanged);
			}
		}

		private void OnStyleValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (owner != null)
				owner.ShapePrimitiveStyleChanging(this);
		}

		private void OnStyleValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (owner != null)
				owner.ShapePrimitiveStyleChanged(this);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the deserializing flag.
		/// </summary>
		[Browsable(false)]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		/// <summary>
		/// Gets or sets the geometry, in the local coordinates of the owner's shape rectangle.
		/// </summary>
		[Browsable(false)]
		public IGeometryPrimitive Geometry
		{
			get { return geometry; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (owner != null)
					owner.ShapePrimitiveGeometryChanging(this);
				geometry = value;
				if (owner != null)
					owner.ShapePrimitiveGeometryChanged(this);
			}
		}

		/// <summary>
		/// Gets or sets the name of the primitive, unique within its shape.
		/// </summary>
		[Category("General")]
		public string Name
		{
			get { return name; }
			set { name = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets the opacity the primitive is drawn with, from 0 to 1.
		/// </summary>
		[Category("Appearance")]
		[Editor(typeof(IxdaLio.ToolBox.Design.OpacityEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public float Opacity
		{
			get { return opacity; }
			set
			{
				if (value < 0 || value > 1)
					throw new ArgumentOutOfRangeException("value", value, "Opacity must be between 0 and 1.");
				if (opacity != value)
				{
					if (owner != null)
						owner.ShapePrimitiveStyleChanging(this);
					opacity = value;
					if (owner != null)
						owner.ShapePrimitiveStyleChanged(this);
				}
			}
		}

		/// <summary>
		/// Gets the shape the primitive belongs to.
		/// </summary>
		[Browsable(false)]
		public Shape Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Gets or sets the primitive's own style; null while it uses the owner's style. Setting a
		/// style makes the primitive use it.
		/// </summary>
		[Category("Appearance")]
		public Style Style
		{
			get { return usesOwnerStyle ? null : style; }
			set
			{
				if (style != value || usesOwnerStyle == (value != null))
				{
					if (owner != null)
						owner.ShapePrimitiveStyleChanging(this);
					UnhookStyleEvents();
					style = value;
					usesOwnerStyle = (value == null);
					HookStyleEvents();
					if (owner != null)
						owner.ShapePrimitiveStyleChanged(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets the tooltip shown while the mouse is over the primitive.
		/// </summary>
		[Category("General")]
		public string Tooltip
		{
			get { return tooltip; }
			set { tooltip = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets whether the primitive is drawn with the owner's style instead of its own.
		/// </summary>
		[Category("Appearance")]
		public bool UsesOwnerStyle
		{
			get { return usesOwnerStyle || style == null; }
			set
			{
				if (usesOwnerStyle != value)
				{
					if (owner != null)
						owner.ShapePrimitiveStyleChanging(this);
					usesOwnerStyle = value;
					if (owner != null)
						owner.ShapePrimitiveStyleChanged(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the primitive is drawn.
		/// </summary>
		[Category("Appearance")]
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					if (owner != null)
						owner.ShapePrimitiveVisibilityChanging(this);
					visible = value;
					if (owner != null)
						owner.ShapePrimitiveVisibilityChanged(this);
				}
			}
		}

		#endregion
	}
}
