using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>Draft components are laid out on the screen with a grid to facilitate alignment. This grid is basically a mapping between document coordinates and device coordinates taking components resizing into account.</summary>
	[DefaultProperty("SpacingStyle")]
	[TypeConverter(typeof(NoNameExpandableObjectConverter))]
	[DefaultEvent("PropertyChanged")]
	public sealed class Grid : ICloneable, IDisposable, IInlineSerialization
	{
		#region Fields

		/// <summary>The deserializing flag for deserialization.</summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing = false;

		/// <summary>The disposed flag.</summary>
		private bool disposed = false;

		/// <summary>The fixed distance between grid lines.</summary>
		private MeasurementUnit fixedGridLineInterval = MeasurementUnit.Empty;

		/// <summary>The number of subdivisions between two grid lines</summary>
		private int fixedGridLineSubdivisionCount;

		/// <summary>Presentation properties that define how grid lines are rendered.</summary>
		private OutlineProperties gridlineOutlineProperties;

		/// <summary>The minimim allowed gridline interval.</summary>
		private static readonly MeasurementUnit MinFixedInterval = UnitPixel.FromPixel(1, MeasurementUnitType.Point);

		/// <summary>The number of the maximum number of allowed grid subdivisions.</summary>
		private static readonly int MaxSubdivisionCount = 100;

		/// <summary>Determines how grid lines will be displayed.</summary>
		private GridSpacingStyle spacingStyle = GridSpacingStyle.Normal;

		/// <summary>The hashtable with cached gridline intervals.</summary>
		private static Hashtable cachedGridlineIntervals = new Hashtable();

		/// <summary>The measurement unit type.</summary>
		private MeasurementUnitType unitType;

		/// <summary>A set of flags that define whether the grid lines will be rendered 
		/// on specific output devices.</summary>
		private RenderVisibility visibility;
		#endregion // Fields

		#region Events

		/// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion // Events

		#region Constructors

		/// <summary>Constructor.</summary>
		public Grid()
		{
			this.visibility = new RenderVisibility(false);
			this.gridlineOutlineProperties = new OutlineProperties("GridlineOutline");
			this.spacingStyle = GridSpacingStyle.Normal;
			this.fixedGridLineInterval = MeasurementUnit.Empty;
			this.unitType = MeasurementUnitType.Inch;
			// Defaults are applied before the hooks below are attached, so setting them raises no
			// PropertyChanging or PropertyChanged events.
			this.InitializePresentationProperties();
			this.HookRenderVisibilityEvents();
			this.HookGridlineOutlinePropertiesEvents();
		}

		/// <summary>Constructor.</summary>
		public Grid(
			MeasurementUnitType unitType)
		{
			this.visibility = new RenderVisibility(false);
			this.gridlineOutlineProperties = new OutlineProperties("GridlineOutline");
			this.spacingStyle = GridSpacingStyle.Normal;
			this.fixedGridLineInterval = MeasurementUnit.Empty;
			this.unitType = unitType;
			this.InitializePresentationProperties();
			this.HookRenderVisibilityEvents();
			this.HookGridlineOutlinePropertiesEvents();
		}

		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		private Grid(
			StructuredDeserializationArchive archive)
		{
			// Used only for deserialization. unitType and the subdivision count keep their default
			// values and no events are hooked; Deserialize reads every field and hooks the events
			// afterwards.
			this.visibility = new RenderVisibility(false);
			this.gridlineOutlineProperties = new OutlineProperties("GridlineOutline");
			this.spacingStyle = GridSpacingStyle.Normal;
			this.fixedGridLineInterval = MeasurementUnit.Empty;
		}
		#endregion // Constructors

		#region Methods

		#region Public methods

		/// <summary>Creates an independent deep copy of the object.</summary>
		public object Clone()
		{
			// The new grid builds and hooks its own RenderVisibility and outline properties, and
			// both are replaced below. Fields are assigned directly so the FixedGridLineInterval
			// setter does not reset SpacingStyle and no change events fire.
			Grid grid = new Grid(this.UnitType);
			grid.spacingStyle = this.SpacingStyle;
			grid.fixedGridLineInterval = this.fixedGridLineInterval;
			grid.fixedGridLineSubdivisionCount = this.fixedGridLineSubdivisionCount;

			if (this.visibility != null)
			{
				// Unhook before the swap, otherwise the new grid would keep handlers on the
				// discarded default object.
				grid.UnhookRenderVisibilityEvents();
				grid.visibility = (RenderVisibility) this.visibility.Clone();
				grid.HookRenderVisibilityEvents();
			}

			if (this.gridlineOutlineProperties != null)
			{
				grid.UnhookGridlineOutlinePropertiesEvents();
				if (grid.gridlineOutlineProperties != null)
				{
					// The default outline created by the constructor becomes unreachable once
					// replaced, so it is disposed here.
					grid.gridlineOutlineProperties.Dispose();
				}
				grid.gridlineOutlineProperties = (OutlineProperties)
					this.gridlineOutlineProperties.Clone();
				grid.HookGridlineOutlinePropertiesEvents();
			}

			return grid;
		}

		/// <summary>Deserializes the object using the given archive.</summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(
			StructuredDeserializationArchive archive)
		{
			int version = archive.ReadVersion(1, 0, 0, 1);

			// An object of another type yields null through the as cast; the hook helpers skip
			// null.
			this.visibility = archive.ReadObject() as RenderVisibility;
			this.gridlineOutlineProperties = archive.ReadObject() as OutlineProperties;
			this.unitType = (MeasurementUnitType)archive.ReadInt32();
			this.spacingStyle = (GridSpacingStyle)archive.ReadInt32();
			this.fixedGridLineInterval = DomSerializationHelper.ReadMeasurementUnit(archive);

			if (version >= DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				this.fixedGridLineSubdivisionCount = archive.ReadInt32();
			}
			else
			{
				this.fixedGridLineSubdivisionCount = 0;
			}
			// Hooks are attached only after all fields are read, so reading raises no change
			// events from the children.
			this.HookRenderVisibilityEvents();
			this.HookGridlineOutlinePropertiesEvents();
		}

		/// <summary>Disposes the object.</summary>
		public void Dispose()
		{
			if (!disposed)
			{
				// Handlers are detached first so the child objects no longer reference this grid.
				this.UnhookGridlineOutlinePropertiesEvents();
				this.UnhookRenderVisibilityEvents();

				if (this.gridlineOutlineProperties != null)
				{
					this.gridlineOutlineProperties.Dispose();
					this.gridlineOutlineProperties = null;
				}
				this.visibility = null;

				// This also releases outline properties that the GridlineOutlineProperties setter
				// registered when it replaced them.
				DisposableObjects.DisposeObjects(this);
			}
			// Repeated calls do nothing, because every step above is behind the flag.
			disposed = true;
		}

		/// <summary>Calculates grid line interval.</summary>
		public MeasurementUnit GetGridLineInterval(ZoomLevel zoomLevel, Scale scale)
		{
			// Fixed returns the stored interval as is, which is Empty when none was set; None
			// returns Empty. Neither result is cached.
			if (this.spacingStyle == GridSpacingStyle.Fixed)
			{
				// Explicit control over grid line interval
				return this.fixedGridLineInterval;
			}

			if (this.spacingStyle == GridSpacingStyle.None)
			{
				return MeasurementUnit.Empty;
			}

			// The cache is static and shared by all grids. It is keyed by the text of the unit
			// type, style, zoom level and scale, so inputs with matching ToString results share
			// one entry.
			string key = this.UnitType.ToString() + "_" + 
				this.SpacingStyle.ToString() + "_" + zoomLevel.ToString() 
				+ "_" + scale.ToString();

			// The lookup and the store take separate locks, so two threads can compute the same
			// key at once; the later store overwrites the earlier one.
			lock (cachedGridlineIntervals)
			{
				if (Grid.cachedGridlineIntervals.Contains(key))
				{
					return (MeasurementUnit)Grid.cachedGridlineIntervals[key];
				}
			}

			Ruler ruler = new Ruler(this.UnitType);

			using (ruler)
			{
				// Set ruler subdivision style
				switch (this.SpacingStyle)
				{
					// Only Fine, Normal and Sparse reach this switch, because Fixed and None
					// returned above; any other value throws.
					case GridSpacingStyle.Fine:
						ruler.SubdivisionStyle = RulerSubdivisionStyle.Fine;
						break;

					case GridSpacingStyle.Normal:
						ruler.SubdivisionStyle = RulerSubdivisionStyle.Normal;
						break;

					case GridSpacingStyle.Sparse:
						ruler.SubdivisionStyle = RulerSubdivisionStyle.Sparse;
						break;

					case GridSpacingStyle.None:
						ruler.SubdivisionStyle = RulerSubdivisionStyle.None;
						break;

					default:
						throw new NotSupportedException(
							string.Format("GridSpacingStyle.{0} is not supported by " 
							+ "Grid.CalculateGridLineInterval method", this.SpacingStyle));
				}

				// The minor tick interval of a ruler in the grid's unit type becomes the line
				// spacing.
				MeasurementUnit interval = ruler.GetMinorTickInterval(zoomLevel, scale);

				lock(cachedGridlineIntervals)
				{
					Grid.cachedGridlineIntervals[key] = interval;
				}
				return interval;
			}
		}
		#endregion // Public methods

		#region Private methods

		/// <summary>Hooks all required gridline outline properties events.</summary>
		private void HookGridlineOutlinePropertiesEvents()
		{
			if (this.gridlineOutlineProperties != null)
			{
				this.gridlineOutlineProperties.ValueChanging += this.OnGridlineOutlinePropertiesChanging;
				this.gridlineOutlineProperties.ValueChanged += this.OnGridlineOutlinePropertiesChanged;
			}
		}

		/// <summary>Hooks all required render visibility events.</summary>
		private void HookRenderVisibilityEvents()
		{
			if (this.visibility != null)
			{
				this.visibility.PropertyChanging += this.OnRenderVisibilityPropertyChanging;
				this.visibility.PropertyChanged += this.OnRenderVisibilityPropertyChanged;
				this.visibility.CollectionChanging += this.OnRenderVisibilityCollectionChanging;
				this.visibility.CollectionChanged += this.OnRenderVisibilityCollectionChanged;
			}
		}

		/// <summary>Sets the specified gridline presentation properties back to their defaults.</summary>
		private void InitializePresentationProperties()
		{
			// The colour is black with alpha 16 of 255, so grid lines draw faintly over the
			// content.
			this.gridlineOutlineProperties.Localize(false);
			this.gridlineOutlineProperties.DashStyle = LineDashStyle.Solid;
			this.gridlineOutlineProperties.JoinStyle = LineJoinStyle.Square;
			this.gridlineOutlineProperties.Color = Color.FromArgb(16, Color.Black);
			this.gridlineOutlineProperties.EnableAntialiasing = true;
		}

		/// <summary>Any of the gridline outline properties has been changed.</summary>
		private void OnGridlineOutlinePropertiesChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			this.RaisePropertyChangedEvent("GridlineOutlineProperties");
		}

		/// <summary>Any of the gridline outline properties is going to change.</summary>
		private void OnGridlineOutlinePropertiesChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			this.RaisePropertyChangingEvent("GridlineOutlineProperties");
		}

		/// <summary>Render visibility collection has been changed.</summary>
		private void OnRenderVisibilityCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			this.RaisePropertyChangedEvent("RenderVisibility");
		}

		/// <summary>Render visibility collection is going to change.</summary>
		private void OnRenderVisibilityCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			this.RaisePropertyChangingEvent("RenderVisibility");
		}

		/// <summary>Any of the render visibility properties has been changed.</summary>
		private void OnRenderVisibilityPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChangedEvent("RenderVisibility");
		}

		/// <summary>Any of the render visibility properties is going to change.</summary>
		private void OnRenderVisibilityPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChangingEvent("RenderVisibility");
		}

		/// <summary>Raises "PropertyChanged" event.</summary>
		private void RaisePropertyChangedEvent(string propertyName)
		{
			// Events are suppressed while Deserializing is set. Deserialize itself never sets the
			// flag, so callers must set it.
			if (!this.Deserializing && this.PropertyChanged != null)
			{
				PropertyChangedEventArgs args = new 
					PropertyChangedEventArgs(propertyName);

				this.PropertyChanged(this, args);
			}
		}

		/// <summary>Raises "PropertyChanging" event.</summary>
		private void RaisePropertyChangingEvent(string propertyName)
		{
			if (!this.Deserializing && this.PropertyChanging != null)
			{
				PropertyChangedEventArgs args = new 
					PropertyChangedEventArgs(propertyName);

				this.PropertyChanging(this, args);
			}
		}
		#endregion // Private methods

		/// <summary>Renders object to the GDI+ graphics interface.</summary>
		public void Render(
			IRenderEngine engine,
			Rectangle2D rect,
			MeasurementUnit origin,
			Scale scale,
			Orientation orientation)
		{
			// Locks on the grid instance, so concurrent renders of the same grid run one at a
			// time.
			lock (this)
			{
				IRenderGraphics graphics = engine.Graphics;
				IRenderGraphicsState savedRenderState = graphics.SaveState();

				bool isVertical = orientation == Orientation.Vertical;

				// The zoom is captured and the graphics zoom is reset to 100. Points are then
				// scaled once, by OriginalToZoomed around the graphics origin, rather than again
				// by the graphics. The saved state restores the zoom at the end.
				ZoomLevel zoomLevel = new ZoomLevel(graphics.ZoomLevel);
				graphics.ZoomLevel = 100.0;

				Point2D originPoint = new Point2D(graphics.Origin, graphics.UnitType);
				graphics.OutlineProperties = this.GridlineOutlineProperties;

				MeasurementUnit interval =
					this.GetGridLineInterval(zoomLevel, scale);

				MeasurementUnit from = isVertical ? rect.Top : rect.Left;
				MeasurementUnit to = isVertical ? rect.Bottom : rect.Right;

				// Floor and Ceiling widen the index range by up to one line at each end, and the
				// range test below drops positions outside from..to. Example: origin 0, interval 5
				// mm, Left 12 mm and Right 31 mm give indices 2..7 and positions 10..35 mm. The 10
				// and 35 positions are skipped, and lines are drawn at 15, 20, 25 and 30 mm.
				int startingGridLineIndex = (int)Math.Floor(isVertical
					? (rect.Top.Millimeter - origin.Millimeter) / interval.Millimeter
					: (rect.Left.Millimeter - origin.Millimeter) / interval.Millimeter);

				int endingGridLineIndex = (int)Math.Ceiling(isVertical
					? (rect.Bottom.Millimeter - origin.Millimeter) / interval.Millimeter
					: (rect.Right.Millimeter - origin.Millimeter) / interval.Millimeter);

				// An empty interval (style None, or Fixed without an interval) draws no lines.
				for (int i = startingGridLineIndex; !interval.IsEmpty && i <= endingGridLineIndex; i++)
				{
					MeasurementUnit position = interval * i + origin;

					if (position >= from && position <= to)
					{
						// Vertical orientation steps along Y and draws horizontal lines across
						// rect; horizontal orientation steps along X and draws vertical lines.
						Point2D beginPoint = isVertical
							? new Point2D(rect.Left, position)
							: new Point2D(position, rect.Top);

						beginPoint = zoomLevel.OriginalToZoomed(beginPoint, originPoint);

						Point2D endPoint = isVertical
							? new Point2D(rect.Right, position)
							: new Point2D(position, rect.Bottom);

						endPoint = zoomLevel.OriginalToZoomed(endPoint, originPoint);

						Line gridLine = new Line(beginPoint, endPoint);

						gridLine.RenderOutline(graphics);
					}
				}

				graphics.RestoreState(savedRenderState);
			}
		}

		/// <summary>Serializes the object using the given archive.</summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(
			StructuredSerializationArchive archive)
		{
			// Write order and version must stay in step with Deserialize. A new field needs a
			// version bump and a matching version branch there.
			archive.WriteVersion(1, 0, 0, 1);

			archive.WriteObject(this.visibility);
			archive.WriteObject(this.gridlineOutlineProperties);
			archive.Write((int)this.unitType);
			archive.Write((int)this.spacingStyle);
			DomSerializationHelper.WriteMeasurementUnit(archive, this.fixedGridLineInterval);
			archive.Write(this.fixedGridLineSubdivisionCount);
		}

		/// <summary>Unhooks all hooked gridline outline properties events.</summary>
		private void UnhookGridlineOutlinePropertiesEvents()
		{
			if (this.gridlineOutlineProperties != null)
			{
				this.gridlineOutlineProperties.ValueChanging -= this.OnGridlineOutlinePropertiesChanging;
				this.gridlineOutlineProperties.ValueChanged -= this.OnGridlineOutlinePropertiesChanged;
			}
		}

		/// <summary>Unhooks all hooked render visibility events.</summary>
		private void UnhookRenderVisibilityEvents()
		{
			if (this.visibility != null)
			{
				this.visibility.PropertyChanging -= this.OnRenderVisibilityPropertyChanging;
				this.visibility.PropertyChanged -= this.OnRenderVisibilityPropertyChanged;
				this.visibility.CollectionChanging -= this.OnRenderVisibilityCollectionChanging;
				this.visibility.CollectionChanged -= this.OnRenderVisibilityCollectionChanged;
			}
		}
		#endregion // Methods

		#region Properties

		/// <summary>The deserializing flag for the object.</summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return this.deserializing; }
			set { this.deserializing = value; }
		}

		/// <summary>The fixed distance between grid lines. Only used when the Grid.SpacingStyle 
		/// property is set to Fixed.</summary>
		[Recordable(true)]
		[Description("The fixed distance between grid lines. Only used when the Grid.SpacingStyle "
			+ "property is set to Fixed.")]
		public MeasurementUnit FixedGridLineInterval
		{
			get 
			{ 
				return this.fixedGridLineInterval; 
			}
			set 
			{
				if (this.fixedGridLineInterval != value)
				{
					// Empty is accepted and clears the fixed interval. Any other value below one
					// pixel expressed in points is rejected.
					if (value != MeasurementUnit.Empty && value < MinFixedInterval)
					{
						throw new ArgumentOutOfRangeException("FixedGridLineInterval", value, 
							"The fixed interval between two grid lines must be no smaller than " 
							+ MinFixedInterval.ToString() + ".");
					}
					this.RaisePropertyChangingEvent("FixedGridLineInterval");
					this.fixedGridLineInterval = value;

					// Assigning an interval also switches SpacingStyle, and its events fire nested
					// inside this property's changing and changed pair. A positive interval
					// selects Fixed; Empty selects Normal even if the style was Fine, Sparse or
					// None.
					if (this.fixedGridLineInterval > MeasurementUnit.Empty)
					{
						this.SpacingStyle = GridSpacingStyle.Fixed;
					}
					else
					{
						this.SpacingStyle = GridSpacingStyle.Normal;
					}

					this.RaisePropertyChangedEvent("FixedGridLineInterval");
				}
			}
		}

		/// <summary>The number of subdivisions between two grid lines, only used when the 
		///	Grid.SpacingStyle property is set to Fixed. Subdivisions do not have any visual 
		///	cue and are used as snapping points when an element or element point is being 
		///	moved interactively.</summary>
		[Description("The number of subdivisions between two grid lines, only used when the "
			+ "Grid.SpacingStyle property is set to Fixed. Subdivisions do not have any visual "
			+ "cue and are used as snapping points when an element or element point is being "
			+ "moved interactively.")]
		[Recordable(true)]
		public int FixedGridLineSubdivisionCount
		{
			get 
			{ 
				return this.fixedGridLineSubdivisionCount; 
			}
			set 
			{
				if (this.fixedGridLineSubdivisionCount != value)
				{
					// The valid range is 0 to MaxSubdivisionCount inclusive. Validation runs only
					// when the value differs, so assigning the current value never throws.
					if (value < 0 || value > MaxSubdivisionCount)
					{
						throw new ArgumentOutOfRangeException("FixedGridLineSubdivisionCount", value, 
							"The number of subdivisions between two grid lines must be " 
							+ " in 0 .. " + MaxSubdivisionCount.ToString() + " range.");
					}
					this.RaisePropertyChangingEvent("FixedGridLineSubdivisionCount");
					this.fixedGridLineSubdivisionCount = value;
					this.RaisePropertyChangedEvent("FixedGridLineSubdivisionCount");
				}
			}
		}

		/// <summary>Presentation properties that define how grid lines are rendered.</summary>
		[Recordable(true)]
		[Description("Presentation properties that define how grid lines are rendered.")]
		[TypeConverter(typeof(GridlineOutlinePropertiesConverter))]
		[Hookable(true)]
		public OutlineProperties GridlineOutlineProperties
		{
			get 
			{ 
				return this.gridlineOutlineProperties; 
			}
			set 
			{
				if (this.gridlineOutlineProperties != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					this.RaisePropertyChangingEvent("GridlineOutlineProperties");

					// The replaced object is not disposed here. It is registered with
					// DisposableObjects under this grid and released when Dispose runs.
					this.UnhookGridlineOutlinePropertiesEvents();
					if (this.gridlineOutlineProperties != null)
					{
						DisposableObjects.AddDisposableObject(this, 
							this.gridlineOutlineProperties, false);
					}
					this.gridlineOutlineProperties = value;

					this.HookGridlineOutlinePropertiesEvents();

					this.RaisePropertyChangedEvent("GridlineOutlineProperties");
				}
			}
		}

		/// <summary>A set of flags that define whether the grid lines will be rendered
		///	on specific output devices.</summary>
		[Hookable(true)]
		[Description("A set of flags that define whether the grid lines will be rendered " 
			+ "on specific output devices.")]
		public RenderVisibility RenderVisibility
		{
			get { return this.visibility; }
		}

		/// <summary>Determines how many grid lines will be displayed. Fine, Normal and Sparse 
		///	define the styles that automatically calculate the number of displayed grid lines 
		///	based on the page unit type. Use Fixed style to specify the exact interval between 
		///	grid lines. If None style is selected then grid lines will not be displayed.</summary>
		[Recordable(true)]
		[Description("Determines how many grid lines will be displayed. Fine, Normal and Sparse "
			+ "define the styles that automatically calculate the number of displayed grid lines "
			+ "based on the page unit type. Use Fixed style to specify the exact interval between "
			+ "grid lines. If None style is selected then grid lines will not be displayed.")]
		public GridSpacingStyle SpacingStyle
		{
			get 
			{ 
				return this.spacingStyle; 
			}
			set 
			{
				if (this.spacingStyle != value)
				{
					this.RaisePropertyChangingEvent("SpacingStyle");
					// Changing the style leaves fixedGridLineInterval untouched, so choosing Fixed
					// with no interval set makes GetGridLineInterval return Empty.
					this.spacingStyle = value;
					this.RaisePropertyChangedEvent("SpacingStyle");
				}
			}
		}

		/// <summary>Grid's measurement unit type.</summary>
		[Recordable(true)]
		[Description("Grid's measurement unit type.")]
		[Browsable(false)]
		public MeasurementUnitType UnitType
		{
			get 
			{ 
				return this.unitType; 
			}
			set 
			{
				if (this.unitType != value)
				{
					this.RaisePropertyChangingEvent("UnitType");
					this.unitType = value;
					this.RaisePropertyChangedEvent("UnitType");
				}
			}
		}
		#endregion // Properties
	}
}
