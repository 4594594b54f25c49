using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using System;
using System.ComponentModel;
using IxdaLio.Serialization;
using System.Windows.Forms;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents an ellipse.
	/// </summary>
	[Description("Ellipse")]
	public class ElementEllipse: 
		PrimitiveElement,
		ITraversableHierarchicalObject
	{
		private Geometry2D.Ellipse ellipse;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementEllipse()
		{
			// Subscribes to the ellipse's change events so that direct edits are re-raised as
			// element property and size changes.
			this.ellipse = Geometry2D.Ellipse.Empty;

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ellipse">Internal geometry ellipse.</param>
		public ElementEllipse(Geometry2D.Ellipse ellipse)
		{
			this.ellipse = ellipse;

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor - constructs the element based on the specified bounding rectangle.
		/// </summary>
		/// <param name="boundingRect">Bounding rectangle in which the ellipse is constructed.</param>
		public ElementEllipse(Geometry2D.Rectangle2D boundingRect)
		{
			this.ellipse = new Geometry2D.Ellipse(boundingRect);

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementEllipse(StructuredDeserializationArchive archive) : 
			base(archive)
		{
		}

		/// <summary>
		/// When overridden in derived class, checks if element can be converted to closed figure.
		/// </summary>
		/// <returns>True if element can be converted to closed figure.</returns>
		public override bool CanConvertToClosedFigure()
		{
			return false;
		}

		/// <summary>
		/// When overridden in derived class, checks if element can be converted to open figure.
		/// </summary>
		/// <returns>True if element can be converted to open figure.</returns>
		public override bool CanConvertToOpenFigure()
		{
			return false;
		}

		/// <summary>
		/// Converts element to closed figure and returns a new element that represents it.
		/// Some data may be lost during the process, meaning that this element may not
		/// be equivalent to the resulting element.
		/// </summary>
		/// <returns>Closed figure element created based on this element.</returns>
		public override Element ConvertToClosedFigure()
		{
			throw new NotSupportedException("Conversion to closed figure is not supported - element already represents closed figure");
		}

		/// <summary>
		/// Converts element to open figure and returns a new element that represents it.
		/// Some data may be lost during the process, meaning that this element may not
		/// be equivalent to the resulting element.
		/// </summary>
		/// <returns>Open figure element created based on this element.</returns>
		public override Element ConvertToOpenFigure() 
		{
			throw new NotSupportedException("Conversion to open figure is not supported");
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		/// <param name="archive">Deserialization archive that holds the data.</param>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			// Must match the version written in SerializeData before the ellipse object.
			archive.ReadVersion(1, 0, 0, 0);
			this.ellipse = archive.ReadObject() as Geometry2D.Ellipse;
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Initiates high-level drawing based on internal geometry.
		/// </summary>
		/// <param name="engine">Rendering engine.</param>
		protected internal override void DrawShape(IRenderEngine engine)
		{
			// The ellipse is filled before it is outlined, so the outline is drawn on top of the
			// fill.
			Rendering.FillGeometryPrimitive(engine, this.InternalEllipse);
			Rendering.DrawGeometryPrimitive(engine, this.InternalEllipse);
		}

		/// <summary>
		/// Internal implementation of IDisposable.Dispose()
		/// </summary>
		protected override void ExecuteDispose()
		{
			// The ellipse is unhooked before the field is cleared, so it no longer holds this
			// element through its event handlers.
			this.UnhookInternalGeometryEvents();
			this.ellipse = null;

			base.ExecuteDispose ();
		}

		/// <summary>
		/// Attaches event handlers to the internal geometry events.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			if (this.ellipse != null)
			{
				this.ellipse.PropertyChanging += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
				this.ellipse.PropertyChanged += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
			}
		}

		/// <summary>
		/// Handles geometry PropertyChanged event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RaiseSizePositionChangedEvent();
			this.RaisePropertyChangedEvent("InternalEllipse");
			this.RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Handles geometry PropertyChanging event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChangingEvent("InternalGeometry");
			this.RaisePropertyChangingEvent("InternalEllipse");
			this.RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		/// <param name="archive">Serialization archive that holds the data.</param>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(this.ellipse);
		}

		/// <summary>
		/// Detaches event handlers to the internal geometry events.
		/// </summary>
		private void UnhookInternalGeometryEvents()
		{
			if (this.ellipse != null)
			{
				this.ellipse.PropertyChanging -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
				this.ellipse.PropertyChanged -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
			}
		}

		/// <summary>
		/// Gets friendly class name.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{				
				string friendlyName = "Ellipse";
				string internalFriendlyName = base.FriendlyTypeName;
				if (internalFriendlyName != GetType().Name)
					friendlyName = internalFriendlyName;

				return friendlyName;
			}
		}

		/// <summary>
		/// Gets or sets geometry ellipse.
		/// </summary>
		[Recordable(true)]
		[Browsable(false)]
		[Description("Geometry ellipse.")]
		[Category("Size and location")]
		[RecordingCollapsible(true)]
		[Hookable(true)]
		[MergableProperty(false)]
		protected internal Geometry2D.Ellipse InternalEllipse
		{
			get { return this.ellipse; }
			set
			{
				if (this.ellipse != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					this.RaisePropertyChangingEvent("InternalGeometry");
					this.RaisePropertyChangingEvent("InternalEllipse");
					this.RaiseSizePositionChangingEvent();
					// Swaps the event subscription from the old ellipse to the new one, then
					// clears the cached scaling geometry, which was based on the old ellipse.
					this.UnhookInternalGeometryEvents();
					this.ellipse = value;
					this.HookInternalGeometryEvents();
					this.SavedGeometryForScaling = null;
					this.RaiseSizePositionChangedEvent();
					this.RaisePropertyChangedEvent("InternalEllipse");
					this.RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// Gets or sets geometry primitive that represents geometry of this element - without transformation.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		protected internal override Geometry2D.IGeometryPrimitive InternalGeometry
		{
			get { return this.InternalEllipse; }
			// A primitive that is not an Ellipse becomes null through the "as" cast, and the
			// setter then throws ArgumentNullException.
			set { this.InternalEllipse = value as Geometry2D.Ellipse; }
		}

		/// <summary>
		/// Gets element shape type.
		/// </summary>
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get { return ElementShapeType.TwoDimensional; }
		}

		/// <summary>
		/// Gets or sets element's size.
		/// </summary>
		public override Size2D Size
		{
			get { return base.Size; }
			set 
			{
                MeasurementUnit zero = MeasurementUnit.Empty;
				if (value.Width < zero || value.Height < zero)
					throw new ArgumentException("Element width and height must be non-negative.", "value");

				this.RaisePropertyChangingEvent("Size");
				bool propertyChanged = true;
				if (this.Size != value)
				{
					// A scale factor is 1 when both the old and new widths are empty, and 0 when
					// only one of them is. Otherwise it is the new width over the old. For
					// example, going from 50 to 100 gives 2.
					float scaleX = (value.Width.IsEmpty || this.Width.IsEmpty) ? ((value.Width.IsEmpty && this.Width.IsEmpty) ? 1.0f : 0.0f) : (float) new Scale(value.Width, this.Width).Value;
					float scaleY = (value.Height.IsEmpty || this.Height.IsEmpty) ? ((value.Height.IsEmpty && this.Height.IsEmpty) ? 1.0f : 0.0f) : (float) new Scale(value.Height, this.Height).Value;

					Point2D center = (this.GetTransformedPoint(this.InternalEllipse.BoundingRectangle.Center));
					
					bool adjusted = false;
					// When the full resize is refused, the method tries scaling only the width,
					// then only the height, keeping the other size. If neither is allowed, nothing
					// changes.
					if (this.CanScale(scaleX, scaleY, center))
						adjusted = true;
					else if(this.CanScale(scaleX, 1.0f, center))
					{
						value.Height = this.Size.Height;
						scaleY = 1.0f;
						adjusted = true;
					}
					else if(this.CanScale(1.0f, scaleY, center))
					{
						value.Width = this.Size.Width;
						scaleX = 1.0f;
						adjusted = true;
					}					
					
					if (adjusted)
					{
						// An empty ellipse is placed with its bounding rectangle at the origin.
						// Otherwise it keeps its center and is resized around it.
						if (this.InternalEllipse.BoundingRectangle.IsEmpty)
							this.InternalEllipse.BoundingRectangle = new Rectangle2D(Point2D.Empty, value);
						else
							this.InternalEllipse.BoundingRectangle = Rectangle2D.FromCenter(this.InternalEllipse.BoundingRectangle.Center, value);
					}
					else
						propertyChanged = false;

					// When the resize is refused, a changed event is raised here to pair with the
					// changing event already raised, and the unit types are left as they were.
					if (!propertyChanged)
						this.RaisePropertyChangedEvent("Size");
				}

				if (propertyChanged)
				{
					// Unit types are taken only from non-empty sizes, so an empty width or height
					// keeps the previous unit type.
					if (!value.Width.IsEmpty)
						this.WidthUnitType = (int) value.Width.UnitType;
					if (!value.Height.IsEmpty)
						this.HeightUnitType = (int) value.Height.UnitType;

					this.RaisePropertyChangedEvent("Size");
				}
			}
		}
	}
}
