#region Using directives

using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

using IxdaLio.DrariRix.Design;

#endregion

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Ruler object.
	/// </summary>
	[
	DefaultProperty("UnitType")	,
	DefaultEvent("PropertyChanged")	,
	TypeConverter(typeof(NoNameExpandableObjectConverter))
	]
	public sealed class Ruler:
		ICloneable ,IDisposable ,IInlineSerialization
		{

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Ruler()
			{
			// Every member must exist before InitializePresentationProperties, which writes
			// through these fields without null checks.
			this.visibility = new RenderVisibility(false);
			this.border = new Border(true);
			this.background = new Background(true);

			this.majorTickOutlineProperties = new OutlineProperties("MajorTickOutline");
			this.minorTickOutlineProperties = new OutlineProperties("MinorTickOutline");
			this.rulerHintOutlineProperties = new OutlineProperties("RulerHintOutline");
			this.labelTextProperties = new TextProperties("LabelTextProperties");
			// The default height is 20 pixels expressed in points.
			this.height = UnitPixel.FromPixel(20 ,MeasurementUnitType.Point);

			this.rulerHints = new RulerHintCollection();
			
			this.unitType = MeasurementUnitType.Inch;

			// Default styling is applied before the handlers are hooked, so setting the defaults
			// raises no PropertyChanging or PropertyChanged events.
			InitializePresentationProperties();							

			// Hook up RenderVisibility events.
			HookRenderVisibilityEvents();

			HookBorderEvents();
			HookBackgroundEvents();

			HookMajorTickOutlinePropertiesEvents();
			HookMinorTickOutlinePropertiesEvents();
			HookRulerHintOutlinePropertiesEvents();
			HookLabelTextPropertiesEvents();

			HookRulerHintsEvents();
			}

		/// <summary>
		/// Alternative constructor.
		/// </summary>
		public Ruler(MeasurementUnitType unitType)
			{
			this.visibility = new RenderVisibility(false);
			this.border = new Border(true);
			this.background = new Background(true);

			this.majorTickOutlineProperties = new OutlineProperties("MajorTickOutline");
			this.minorTickOutlineProperties = new OutlineProperties("MinorTickOutline");
			this.rulerHintOutlineProperties = new OutlineProperties("RulerHintOutline");
			this.labelTextProperties = new TextProperties("LabelTextProperties");
			this.height = UnitPixel.FromPixel(20 ,MeasurementUnitType.Point);

			this.rulerHints = new RulerHintCollection();
			
			this.unitType = unitType;
			
			InitializePresentationProperties();							

			// Hook up RenderVisibility events.
			HookRenderVisibilityEvents();

			HookBorderEvents();
			HookBackgroundEvents();

			HookMajorTickOutlinePropertiesEvents();
			HookMinorTickOutlinePropertiesEvents();
			HookRulerHintOutlinePropertiesEvents();
			HookLabelTextPropertiesEvents();

			HookRulerHintsEvents();					
			}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		[
		Description("Constructor.")
		]
		private Ruler(StructuredDeserializationArchive archive)
			{
			// This creates placeholder members with default styling and hooks no events.
			// Deserialize replaces them with the members it reads, which keep their saved
			// styling, and hooks those.
			this.visibility = new RenderVisibility(false);
			this.border = new Border(true);
			this.background = new Background(true);

			this.majorTickOutlineProperties = new OutlineProperties("MajorTickOutline");
			this.minorTickOutlineProperties = new OutlineProperties("MinorTickOutline");
			this.rulerHintOutlineProperties = new OutlineProperties("RulerHintOutline");
			this.labelTextProperties = new TextProperties("LabelTextProperties");
			this.height = UnitPixel.FromPixel(20 ,MeasurementUnitType.Point);

			this.rulerHints = new RulerHintCollection();

			InitializePresentationProperties();
			}
		#endregion 
		
		#region Events

		/// <summary>
		/// The PropertyChanged event, raised after any object property value has been changed.
		/// </summary>
		[
		Description("The PropertyChanged event, raised after any object property value has been changed.")
		]
		public event PropertyChangedEventHandler PropertyChanged;
						
		/// <summary>
		/// The PropertyChanging event, raised when any object property value is about to be changed.
		/// </summary>
		[
		Description("The PropertyChanging event, raised when any object property value is about to be changed.")
		]
		public event PropertyChangedEventHandler PropertyChanging;		

		#endregion
		
		#region Public Methods

		#region Clone

		/// <summary>
		/// Clones this object to a new object.
		/// </summary>
		/// <returns>A new cloned object.</returns>
		public object Clone()
			{
			// The clone is built through the public constructor, so it starts with default members
			// and hooked events. The property setters below then swap in copies, and the clone's
			// defaults are queued for disposal with the clone.
			Ruler clone = new Ruler(this.UnitType);
			clone.subdivisionStyle = this.subdivisionStyle;
			clone.height = this.height;

			if(this.border != null)
				{
				clone.Border = (Border) this.border.Clone();
				}

			if(this.background != null)
				{
				clone.Background = (Background) this.background.Clone();
				}

			if(this.majorTickOutlineProperties != null)
				{
				clone.MajorTickOutlineProperties = (OutlineProperties) this.majorTickOutlineProperties.Clone();
				}

			if(this.minorTickOutlineProperties != null)
				{
				clone.MinorTickOutlineProperties = (OutlineProperties) this.minorTickOutlineProperties.Clone();
				}

			if(this.rulerHintOutlineProperties != null)
				{
				clone.RulerHintOutlineProperties = (OutlineProperties) this.rulerHintOutlineProperties.Clone();
				}
			
			if(this.labelTextProperties != null)
				{
				clone.LabelTextProperties = (TextProperties) this.labelTextProperties.Clone();
				}

			// Clone visibility.
			if(this.visibility != null)
				{
				// RenderVisibility has no setter, so the field is replaced directly. Handlers are
				// moved off the clone's default instance and onto the copy.
				clone.UnhookRenderVisibilityEvents();

				clone.visibility = (RenderVisibility) this.visibility.Clone();

				// Restore the RenderVisibility events in the clone.
				clone.HookRenderVisibilityEvents();
				}

			if(this.rulerHints != null)
				{
				// Temporarily unhook the events to avoid usage of possible disposed objects.
				clone.UnhookRulerHintsEvents();
			
				if(clone.rulerHints != null)
					{
					DisposableObjects.AddDisposableObject(clone ,clone.rulerHints ,false);
					}
			
				clone.rulerHints = (RulerHintCollection) this.rulerHints.Clone();
			
				clone.HookRulerHintsEvents();
				}

			return(clone);
			}
		
		#endregion

		#region Deserialize
				
		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[
		Description("Deserializes the object using the given archive.")
		]
		public void Deserialize(StructuredDeserializationArchive archive)
			{			
			#region Object Versioning
			// The read order below must match the write order in Serialize exactly: visibility,
			// border, background, the three outlines, label text, unit type, subdivision style,
			// then height.
			archive.ReadVersion((byte) 1 ,(byte) 0 ,(byte) 0 ,(byte) 0);
			#endregion

			#region Read Properties

			// A stored object of another type becomes null through as. The hook methods skip null
			// members.
			this.visibility = archive.ReadObject() as RenderVisibility;

			this.border = archive.ReadObject() as Border;
			this.background = archive.ReadObject() as Background;

			this.majorTickOutlineProperties = archive.ReadObject() as OutlineProperties;
			this.minorTickOutlineProperties = archive.ReadObject() as OutlineProperties;
			this.rulerHintOutlineProperties = archive.ReadObject() as OutlineProperties;
			this.labelTextProperties = archive.ReadObject() as TextProperties;

			this.unitType = (MeasurementUnitType) archive.ReadInt32();
			this.subdivisionStyle = (RulerSubdivisionStyle) archive.ReadInt32();
			this.height = DomSerializationHelper.ReadMeasurementUnit(archive);

			// Ruler hints are not stored, so a loaded ruler always starts with an empty hint
			// collection.
			this.rulerHints = new RulerHintCollection();
			#endregion			

			// Hook up the events.
			HookRenderVisibilityEvents();

			HookBorderEvents();
			HookBackgroundEvents();

			HookMajorTickOutlinePropertiesEvents();
			HookMinorTickOutlinePropertiesEvents();
			HookRulerHintOutlinePropertiesEvents();
			HookLabelTextPropertiesEvents();

			HookRulerHintsEvents();			
			}
		#endregion 

		#region Dispose

		/// <summary>
		/// Releases the resources used by this object.
		/// </summary>
		public void Dispose()
			{
			if(!this.disposed)
				{
				// Remove event handlers.
				UnhookBorderEvents();
				UnhookBackgroundEvents();

				UnhookMajorTickOutlinePropertiesEvents();
				UnhookMinorTickOutlinePropertiesEvents();
				UnhookRulerHintOutlinePropertiesEvents();
				UnhookLabelTextPropertiesEvents();

				UnhookRulerHintsEvents();

				// Handlers are removed before the children are disposed, so changes raised while
				// they are torn down no longer reach this ruler's events.
				UnhookRenderVisibilityEvents();

				// Now dispose the private objects.
				if(this.border != null)
					{
					this.border.Dispose();
					this.border = null;
					}

				if(this.background != null)
					{
					this.background.Dispose();
					this.background = null;
					}

				if(this.majorTickOutlineProperties != null)
					{
					this.majorTickOutlineProperties.Dispose();
					this.majorTickOutlineProperties = null;
					}

				if(this.minorTickOutlineProperties != null)
					{
					this.minorTickOutlineProperties.Dispose();
					this.minorTickOutlineProperties = null;
					}

				if(this.rulerHintOutlineProperties != null)
					{
					this.rulerHintOutlineProperties.Dispose();
					this.rulerHintOutlineProperties = null;
					}
			
				if(this.labelTextProperties != null)
					{
					this.labelTextProperties.Dispose();
					this.labelTextProperties = null;
					}

				if(this.rulerHints != null)
					{
					this.rulerHints.Dispose();
					this.rulerHints = null;
					}

				// There is no need to dispose the visibility object.
				// It has been disposed already by the object owner.
				this.visibility = null;

				// Finally dispose any disposable objects added using AddDisposableObject call.
				DisposableObjects.DisposeObjects(this);
				}

			// The flag makes repeated Dispose calls do nothing after the first.
			this.disposed = true;
			}		
		#endregion
				
		#region DrawRulerLabel

		private void DrawRulerLabel(IRenderGraphics graphics, double tickValue, Point2D tickPosition, IMeasurementUnit tickLength, IMeasurementUnit tickHeight, Orientation orientation)
			{
			bool isVertical = orientation == Orientation.Vertical;
			// The label box is one major interval long and the full ruler thickness high. Text
			// that does not fit is trimmed per character by the default label properties.
			Rectangle2D textRectangle = new Rectangle2D(tickPosition, new Size2D(tickLength, tickHeight));

			System.Drawing.Drawing2D.Matrix originalTransform = graphics.Transform;
			System.Drawing.Drawing2D.Matrix newTransform = null;

			// Render ruler labels.
			if(isVertical)
				{
				PointF location = textRectangle.Location.ToPointF(graphics.UnitType);
				SizeF size = textRectangle.Size.ToSizeF(graphics.UnitType);

				newTransform = originalTransform.Clone();			
				// After a 90° turn about the label's corner, the box would extend to the left of
				// the tick. The appended shift by the box height moves it back inside the ruler
				// band.
				newTransform.RotateAt(90, location);
				newTransform.Translate(size.Height, 0, MatrixOrder.Append);

				// Set the new transform.
				graphics.Transform = newTransform;
				}
			
			// The format keeps up to six decimals and drops trailing zeros: 3 prints as "3", 2.5
			// as "2.5", and 0.125 as "0.125".
			graphics.DrawString(tickValue.ToString("0.######") ,textRectangle.ToRectangleF(graphics.UnitType));

			// Reset the transform to the original value.
			graphics.Transform = originalTransform;			

			// Dispose new graphics transform.
			if(newTransform != null)
				{
				newTransform.Dispose();
				}

			// Dispose original graphics transform.
			if(originalTransform != null)
				{
				originalTransform.Dispose();
				}
			}
		#endregion
	
		#region DrawRulerTick
		
		private void DrawRulerTick(IRenderGraphics graphics, Point2D tickPosition, IMeasurementUnit tickHeight, Orientation orientation)
			{
			// Is the ruler scroll bar element oriented vertically or horizontally?			
			bool isVertical = orientation == Orientation.Vertical;

			// End position of tick.
			Point2D tickEnd = Point2D.Empty;

			// A vertical ruler grows its ticks along X from the left edge. A horizontal one grows
			// them along Y from the top edge.
			if(isVertical)
				{
				tickEnd = new Point2D((tickPosition.X.AddValue(tickHeight)) ,tickPosition.Y);
				}
			else
				{
				tickEnd = new Point2D(tickPosition.X ,(tickPosition.Y.AddValue(tickHeight)));
				}

			// Create tick geometry.
			Line tick = new Line(tickPosition ,tickEnd);

			// Render the tink.
			tick.RenderOutline(graphics);
			}
		
		#endregion
	
		#region GetMajorTickInterval
		
		/// <summary>
		/// Calculates the interval between major ticks on the ruler based on the ZoomLevel and Scale.
		/// </summary>
		/// <param name="zoomLevel">The ZoomLevel object that define the current value of ZoomLevel in a routine.</param>
		/// <param name="scale">The Scale object that defines the current value of Scale in a routine.</param>
		/// <returns>The interval between major ticks on the ruler.</returns>
		public MeasurementUnit GetMajorTickInterval(ZoomLevel zoomLevel, Scale scale)
			{
			// The original major tick interval.
			MeasurementUnit originalTickInterval = new MeasurementUnit(1 ,this.UnitType);

			// If zoom level is 0 then return the original unscaled major tick interval.
			if(zoomLevel.Value == 0)
				{
				// A zero zoom returns one plain ruler unit and is never cached.
				// GetMinorTickInterval returns Empty for the same case, so no minor ticks are
				// drawn.
				return(originalTickInterval);
				}

			// Construct the cached key.
			string cachedKey = this.UnitType.ToString() + "_" + 
				zoomLevel.ToString() + "_" + 
				scale.ToString();

			// Lock the cache and search.
			lock(CachedMajorTickIntervals.SyncRoot)
				{
				// The cache is static and shared by every Ruler instance. Its key depends on
				// ToString of the unit, zoom and scale, so two zoom or scale values that print the
				// same share one entry. Each lookup and each store takes the lock, but the
				// calculation runs outside it. Two threads that miss on the same key both compute
				// it, and the last store wins with an equal value. Entries are only ever added.
				if(CachedMajorTickIntervals.Contains(cachedKey))
					{
					return((MeasurementUnit) CachedMajorTickIntervals[cachedKey]);
					}
				}
			
			// If the key was not found in the cache then proceed with regular calculation.
			
			// Scale the original major tick interval.
			// The scale factor represents the original tick measurement unit to the original measurement unit of the toplevel ruler object.
			// Bring the scale into range.
			originalTickInterval = scale.OriginalToScaled(originalTickInterval);

			// Zoom it to see value in the current zoom level.
			originalTickInterval = zoomLevel.OriginalToZoomed(originalTickInterval);

			// The loop looks for the on-screen span of one major interval, after scale and zoom,
			// that falls inside minSize..maxSize. Once it does, the result is rebuilt as one ruler
			// unit times scaleFactorM / scaleFactorD, so major ticks stay on round products of 2,
			// 5 and 10 of the unit. The zoomed value only decides the factors. The value returned
			// and cached is in scaled page units, not zoomed.
			MeasurementUnit minSize = new MeasurementUnit(1 ,MeasurementUnitType.Inch);	// 1 inch min
			MeasurementUnit maxSize = new MeasurementUnit(2 ,MeasurementUnitType.Inch);	// 2 inch max

			// The measurement unit is metric!
			if(this.UnitType == MeasurementUnitType.Centimeter || 
				this.UnitType == MeasurementUnitType.Kilometer ||
				this.UnitType == MeasurementUnitType.Meter ||
				this.UnitType == MeasurementUnitType.Micron)
				{
				minSize = new MeasurementUnit(1 ,MeasurementUnitType.Centimeter);	// 1 cm min
				maxSize = new MeasurementUnit(4 ,MeasurementUnitType.Centimeter);	// 4 cm max

				if(this.UnitType == MeasurementUnitType.Kilometer)
					{
					// Kilometer rulers keep at least 2 cm between major ticks, which narrows their
					// range to 2–4 cm.
					minSize *= 2;
					}
				}
			
			// Scaling factors.
			// Multiplication factor.
			int scaleFactorM = 1;

			// Division factor.
			int scaleFactorD = 1;

			// Scale the ruler tick to bring it into range.
			// Doubling the ruler value represents zooming the ruler in or out.
			while(true)
				{
				// It is in the range already!
				if(minSize <= originalTickInterval && maxSize >= originalTickInterval)
					{
					// Redefine the rendering interval.
					originalTickInterval = (new MeasurementUnit(1 ,this.UnitType)) * (double) scaleFactorM / (double) scaleFactorD;
					
					// Scale the interval back.
					originalTickInterval = scale.OriginalToScaled(originalTickInterval);

					// Lock the cache and update the cache.
					lock(CachedMajorTickIntervals.SyncRoot)
						{
						// Set the value in the cache.
						CachedMajorTickIntervals[cachedKey] = originalTickInterval;					
						}

					// Return the end value.
					return(originalTickInterval);
					}

				// Tick interval is less than min allowed!
				if(minSize > originalTickInterval)
					{
					// The amplifier is how many whole copies of the current interval fit into
					// maxSize. The largest step of 10, 5 or 2 that still fits is taken, so growing
					// never passes maxSize. Because the interval is below minSize here, and
					// maxSize is 2 or 4 times minSize, the amplifier is at least 2. Example: a
					// zoomed interval of 0.25 inch gives floor(2 / 0.25) = 8, so the interval
					// grows by 5 to 1.25 inch, which lies inside 1–2 inches, and scaleFactorM
					// becomes 5.
					int amplifier = (int) Math.Floor((double)(maxSize.Inch / originalTickInterval.Inch));

					// Make it bigger.
					if(amplifier >= 10)
						{
						originalTickInterval *= 10;

						// Scale the factors.
						scaleFactorM *= 10;
						}
					else if(amplifier >= 5)
						{
						originalTickInterval *= 5;

						// Scale the factors.
						scaleFactorM *= 5;
						}
					else 
						{
						originalTickInterval *= 2;
							
						// Scale the factors.
						scaleFactorM *= 2;
						}
					}
				else if(maxSize < originalTickInterval)		// Tick interval is more than max allowed!
					{
					int amplifier = (int) Math.Ceiling((double)(originalTickInterval.Inch / minSize.Inch));

					// Make it smaller.
					if(amplifier >= 10)
						{
						originalTickInterval /= 10;

						// Scale the factors.
						scaleFactorD *= 10;
						}
					else if(amplifier >= 5)
						{
						originalTickInterval /= 5;

						// Scale the factors.
						scaleFactorD *= 5;
						}
					else 
						{
						originalTickInterval /= 2;

						// Scale the factors.
						scaleFactorD *= 2;
						}
					}
				}
			}
		
		#endregion

		#region GetMinorTickInterval
		
		/// <summary>
		/// Calculates the interval between minor ticks on the ruler based on the ZoomLevel, Scale, and the Subdivision Style.
		/// </summary>
		/// <param name="zoomLevel">The ZoomLevel object that define the current value of ZoomLevel in a routine.</param>
		/// <param name="scale">The Scale object that defines the current value of Scale in a routine.</param>
		/// <returns>The interval between minor ticks on the ruler.</returns>
		public MeasurementUnit GetMinorTickInterval(ZoomLevel zoomLevel, Scale scale)
			{
			// None returns Empty. Render turns an interval whose Value is 0 into a minor tick
			// count of zero.
			if(this.subdivisionStyle == RulerSubdivisionStyle.None)
				{
				// Return an empty value.
				return(MeasurementUnit.Empty);
				}
				
			// If zoom level is 0 then return the original unscaled minor tick interval.
			if(zoomLevel.Value == 0)
				{
				return(MeasurementUnit.Empty);
				}
			
			// Construct the cached key.
			string cachedKey = this.UnitType.ToString() + "_" + 
				this.SubdivisionStyle.ToString() + "_" + 
				zoomLevel.ToString() + "_" + 
				scale.ToString();

			// Lock the cache and search.
			lock(CachedMinorTickIntervals.SyncRoot)
				{
				if(CachedMinorTickIntervals.Contains(cachedKey))
					{
					return((MeasurementUnit) CachedMinorTickIntervals[cachedKey]);
					}
				}

			// If the key was not found in the cache then proceed with regular calculation.
			MeasurementUnit majorTickInterval = GetMajorTickInterval(zoomLevel ,scale);

			// The scaled to the current screen zoom level version of the major tick interval.
			MeasurementUnit scaledMajorTickInterval = zoomLevel.OriginalToZoomed(majorTickInterval);

			int outerTickSubdivisionFactor = 10;

			if(this.UnitType == MeasurementUnitType.Foot ||
				this.UnitType == MeasurementUnitType.Mile ||
				this.UnitType == MeasurementUnitType.Inch)
				{
				// Converts the major interval back to unscaled ruler units, so the choice below
				// follows the numbers printed on the labels. Example: a major interval of 5 inches
				// gives 5 % 5 == 0, which keeps decimal tenths. A value of 0.5 is below 1 and also
				// keeps tenths. A value of 1 or 2 switches to sixteenths for inches or twelfths
				// for feet and miles.
				double originalMeasurement = MeasurementUnit.ConvertValue(scale.ScaledToOriginal(majorTickInterval) ,this.UnitType);

				// If the tick interval is > 1 and divisible by 5 then use 10 fine subdivisions.
				if(originalMeasurement < 1 || ((int) originalMeasurement) % 5 == 0)
					{
					outerTickSubdivisionFactor = 10;
					}
				else
					{
					outerTickSubdivisionFactor = this.UnitType == MeasurementUnitType.Inch ? 
						16 : 
						12;
					}
				}

			// Decimal subdivision is doubled to 20 only when the zoomed major interval is wide
			// enough on screen: at least 20 mm for metric units, or at least 1 inch otherwise.
			// Example: 1 cm at 100% zoom is 10 mm, so it stays at 10.
			if(outerTickSubdivisionFactor == 10)
				{			
				if(this.UnitType == MeasurementUnitType.Centimeter || 
					this.UnitType == MeasurementUnitType.Kilometer ||
					this.UnitType == MeasurementUnitType.Meter ||
					this.UnitType == MeasurementUnitType.Micron)
					{
					if(scaledMajorTickInterval.Millimeter >= 20)
						{
						outerTickSubdivisionFactor = 20;
						}
					}
				else
					{
					if(scaledMajorTickInterval.Inch >= 1)
						{
						outerTickSubdivisionFactor = 20;
						}					
					}
				}

			// Normal scale.
			if(this.subdivisionStyle == RulerSubdivisionStyle.Normal)
				{
				// Normal halves the factor: 16→8, 12→6, 20→10, 10→5.
				outerTickSubdivisionFactor /= 2;
				}
			else if(this.subdivisionStyle == RulerSubdivisionStyle.Sparse)
				{
				// Integer division is used here. Feet and miles give 12/3 = 4. Inches give 16/4 =
				// 4. Decimal gives 20/4 = 5 or 10/4 = 2, so a metric 1 cm at 100% zoom has minor
				// ticks every 5 mm under Sparse. Fine keeps the full factor. Example: 1 inch / 16
				// = 1/16 inch.
				if(this.UnitType == MeasurementUnitType.Foot || this.UnitType == MeasurementUnitType.Mile)
					{
					outerTickSubdivisionFactor /= 3;
					}
				else
					{
					outerTickSubdivisionFactor /= 4;
					}
				}
			else if(this.subdivisionStyle != RulerSubdivisionStyle.Fine)
				{
				// Any style other than None, Normal, Sparse or Fine throws here after the cache
				// lookup has missed. The style is part of the cache key, so results for different
				// styles never mix.
				throw new NotSupportedException(string.Format("RulerSubdivisionStyle.{0} is not supported by Ruler.CalculateMinorTickInterval method" ,this.SubdivisionStyle));
				}

			// Minor tick interval.
			MeasurementUnit minorTickInterval = majorTickInterval / (double) outerTickSubdivisionFactor;

			// Lock the cache and update the cache.
			lock(CachedMinorTickIntervals.SyncRoot)
				{
				// Set the value in the cache.
				CachedMinorTickIntervals[cachedKey] = minorTickInterval;					
				}

			// Return calculated interval.
			return(minorTickInterval);
			}		
		#endregion
		
		#region HookBackgroundEvents
		
		/// <summary>
		/// Hooks background events.
		/// </summary>
		private void HookBackgroundEvents()
			{
			// Make sure the background object is not null.
			if(this.background != null)
				{
				// Each call adds another subscription. It is always paired with the matching
				// Unhook call so that a member is hooked only once.
				this.background.PropertyChanging += new PropertyChangedEventHandler(OnBackgroundPropertyChanging);
				this.background.PropertyChanged += new PropertyChangedEventHandler(OnBackgroundPropertyChanged);
				}
			}
		#endregion 
		
		#region HookBorderEvents

		/// <summary>
		/// Hooks border events.
		/// </summary>
		private void HookBorderEvents()
			{
			// Make sure the border object is not null.
			if(this.border != null)
				{
				this.border.PropertyChanging += new PropertyChangedEventHandler(OnBorderPropertyChanging);
				this.border.PropertyChanged += new PropertyChangedEventHandler(OnBorderPropertyChanged);
				}
			}
		#endregion 
		
		#region HookLabelTextPropertiesEvents

		/// <summary>
		/// Hooks Labels TextProperties events.
		/// </summary>
		private void HookLabelTextPropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.labelTextProperties != null)
				{
				this.labelTextProperties.ValueChanging	+= new StylePropertyValueChangedEventHandler(OnLabelTextPropertiesChanging);
				this.labelTextProperties.ValueChanged	+= new StylePropertyValueChangedEventHandler(OnLabelTextPropertiesChanged);
				}
			}
		#endregion 
		
		#region HookMajorTickOutlinePropertiesEvents
		
		/// <summary>
		/// Hooks major tick outline events.
		/// </summary>
		private void HookMajorTickOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.majorTickOutlineProperties != null)
				{
				this.majorTickOutlineProperties.ValueChanging	+= new StylePropertyValueChangedEventHandler(OnMajorTickOutlinePropertiesChanging);
				this.majorTickOutlineProperties.ValueChanged	+= new StylePropertyValueChangedEventHandler(OnMajorTickOutlinePropertiesChanged);
				}
			}
		#endregion 

		#region HookMinorTickOutlinePropertiesEvents

		/// <summary>
		/// Hooks minor tick outline events.
		/// </summary>
		private void HookMinorTickOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.minorTickOutlineProperties != null)
				{
				this.minorTickOutlineProperties.ValueChanging	+= new StylePropertyValueChangedEventHandler(OnMinorTickOutlinePropertiesChanging);
				this.minorTickOutlineProperties.ValueChanged	+= new StylePropertyValueChangedEventHandler(OnMinorTickOutlinePropertiesChanged);
				}
			}		
		#endregion 
		
		#region HookRenderVisibilityEvents
		
		/// <summary>
		/// Hooks render visibility events.
		/// </summary>
		private void HookRenderVisibilityEvents()
			{
			if(this.visibility != null)
				{
				this.visibility.PropertyChanging		+= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				this.visibility.PropertyChanged			+= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);

				this.visibility.CollectionChanging	+= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				this.visibility.CollectionChanged	+= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
				}
			}
		#endregion 

		#region HookRulerHintOutlinePropertiesEvents
		
		/// <summary>
		/// Hooks ruler hint outline events.
		/// </summary>
		private void HookRulerHintOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.rulerHintOutlineProperties != null)
				{
				this.rulerHintOutlineProperties.ValueChanging	+= new StylePropertyValueChangedEventHandler(OnRulerHintOutlinePropertiesChanging);
				this.rulerHintOutlineProperties.ValueChanged	+= new StylePropertyValueChangedEventHandler(OnRulerHintOutlinePropertiesChanged);
				}
			}		
		#endregion 
		
		#region HookRulerHintsEvents
		
		/// <summary>
		/// Hooks ruler hints events.
		/// </summary>
		private void HookRulerHintsEvents()
			{
			// Make sure the shape object is not null.
			if(this.rulerHints != null)
				{
				this.rulerHints.CollectionChanging	+= new CollectionChangeEventHandler(OnRulerHintsCollectionChanging);
				this.rulerHints.CollectionChanged	+= new CollectionChangeEventHandler(OnRulerHintsCollectionChanged);
				}
			}		
		#endregion
		
		#region InitializePresentationProperties
		
		private void InitializePresentationProperties()
			{
			#region Border

			// This runs from the constructors only, on the members they have just created, so
			// styling read by Deserialize is kept.
			this.border.Type = BorderType.Solid;				
			this.border.Color = Color.FromArgb(150 ,150 ,150);

			#endregion
			
			#region Background

			this.background.Fill.Type = FillType.Solid;
			this.background.Fill.Color = Color.FromArgb(253 ,253 ,253);

			#endregion

			#region MajorTickOutlineProperties

			this.majorTickOutlineProperties.Localize(false);

			this.majorTickOutlineProperties.DashStyle = LineDashStyle.Solid;						
			this.majorTickOutlineProperties.JoinStyle = LineJoinStyle.Square;
			this.majorTickOutlineProperties.Color = Color.FromArgb(130 ,130 ,130);
			this.majorTickOutlineProperties.EnableAntialiasing = true;

			#endregion

			#region MinorTickOutlineProperties

			this.minorTickOutlineProperties.Localize(false);
			
			this.minorTickOutlineProperties.DashStyle = LineDashStyle.Solid;						
			this.minorTickOutlineProperties.JoinStyle = LineJoinStyle.Square;			
			this.minorTickOutlineProperties.Color = Color.FromArgb(130 ,130 ,130);
			this.minorTickOutlineProperties.EnableAntialiasing = true;
			#endregion

			#region RulerHintOutlineProperties
		
			this.rulerHintOutlineProperties.Localize(false);

			this.rulerHintOutlineProperties.DashStyle = LineDashStyle.Dash;						
			this.rulerHintOutlineProperties.JoinStyle = LineJoinStyle.Square;			
			// An alpha of 192 out of 255 makes hint lines partly see-through over the ticks.
			this.rulerHintOutlineProperties.Color = Color.FromArgb(192, Color.DarkBlue);
			this.rulerHintOutlineProperties.EnableAntialiasing = true;

			#endregion 
			
			#region LabelTextProperties

			this.labelTextProperties.Localize(false);

			this.labelTextProperties.Font = new Font("Segoe UI" ,7 ,FontStyle.Bold);
			
			this.labelTextProperties.Color = Color.FromArgb(130 ,130 ,130);
			this.labelTextProperties.Wrap = true;
			this.labelTextProperties.EnableAntialiasing = true;
			this.labelTextProperties.HorizontalAlignment = StringAlignment.Near;
			this.labelTextProperties.VerticalAlignment = VerticalAlignment.Bottom;
			this.labelTextProperties.Trimming = StringTrimming.Character;			
			this.labelTextProperties.Margins = new Margins2DExtended(new Margins2D(new Margins(2,2,2,2)));

			#endregion
			}
		
		#endregion 
		
		#region OnBackgroundPropertyChanged
		
		private void OnBackgroundPropertyChanged(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{			
			// Raise the changed event.		
			RaisePropertyChangedEvent("Background");
			}
		#endregion 
		
		#region OnBackgroundPropertyChanging

		private void OnBackgroundPropertyChanging(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("Background");
			}
		#endregion 
		
		#region OnBorderPropertyChanged
		
		private void OnBorderPropertyChanged(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{			
			// Raise the changed event.		
			RaisePropertyChangedEvent("Border");
			}
		#endregion 
		
		#region OnBorderPropertyChanging

		private void OnBorderPropertyChanging(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("Border");
			}
		#endregion 
		
		#region OnLabelTextPropertiesChanged
		
		private void OnLabelTextPropertiesChanged(object sender ,StylePropertyValueChangedEventArgs e)
			{
			// Raise the changed event.			
			RaisePropertyChangedEvent("LabelTextProperties");
			}
		#endregion 
		
		#region OnLabelTextPropertiesChanging

		private void OnLabelTextPropertiesChanging(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("LabelTextProperties");
			}
		#endregion 
		
		#region OnMajorTickOutlinePropertiesChanged
		
		private void OnMajorTickOutlinePropertiesChanged(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.		
			RaisePropertyChangedEvent("MajorTickOutlineProperties");
			}
		#endregion 
		
		#region OnMajorTickOutlinePropertiesChanging

		private void OnMajorTickOutlinePropertiesChanging(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("MajorTickOutlineProperties");
			}
		#endregion 
		
		#region OnMinorTickOutlinePropertiesChanged
		
		private void OnMinorTickOutlinePropertiesChanged(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.		
			RaisePropertyChangedEvent("MinorTickOutlineProperties");
			}
		#endregion 
		
		#region OnMinorTickOutlinePropertiesChanging

		private void OnMinorTickOutlinePropertiesChanging(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("MinorTickOutlineProperties");
			}
		#endregion 
		
		#region OnRenderVisibilityCollectionChanged
		
		private void OnRenderVisibilityCollectionChanged(object sender ,CollectionChangeEventArgs e)
			{
			RaisePropertyChangedEvent("RenderVisibility");
			}
		#endregion 
		
		#region OnRenderVisibilityCollectionChanging

		private void OnRenderVisibilityCollectionChanging(object sender ,CollectionChangeEventArgs e)
			{
			RaisePropertyChangingEvent("RenderVisibility");
			}
		#endregion 
		
		#region OnRenderVisibilityPropertyChanged

		private void OnRenderVisibilityPropertyChanged(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{
			RaisePropertyChangedEvent("RenderVisibility");
			}
		#endregion 
		
		#region OnRenderVisibilityPropertyChanging

		private void OnRenderVisibilityPropertyChanging(object sender ,System.ComponentModel.PropertyChangedEventArgs e)
			{
			RaisePropertyChangingEvent("RenderVisibility");
			}
		#endregion 
		
		#region OnRulerHintOutlinePropertiesChanged
		
		private void OnRulerHintOutlinePropertiesChanged(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.		
			RaisePropertyChangedEvent("RulerHintOutlineProperties");
			}
		#endregion 
		
		#region OnRulerHintOutlinePropertiesChanging

		private void OnRulerHintOutlinePropertiesChanging(object sender ,StylePropertyValueChangedEventArgs e)
			{			
			// Raise the changed event.
			RaisePropertyChangingEvent("RulerHintOutlineProperties");
			}
		#endregion 
		
		#region OnRulerHintsCollectionChanged

		private void OnRulerHintsCollectionChanged(object sender ,CollectionChangeEventArgs e)
			{
			RaisePropertyChangedEvent("RulerHints");
			}
		#endregion 
		
		#region OnRulerHintsCollectionChanging

		private void OnRulerHintsCollectionChanging(object sender ,CollectionChangeEventArgs e)
			{
			RaisePropertyChangingEvent("RulerHints");
			}
		#endregion 
	
		#region RaisePropertyChangedEvent

		/// <summary>
		/// Raises PropertyChanged event.
		/// </summary>
		private void RaisePropertyChangedEvent(string propertyName)
			{
			// 
			// If the object is deserializing then do not raise PropertyChanged event.
			// This decision is being made since we do not want the property changed events to cause recursive internal
			// method calls at this time.
			//
			if(!this.Deserializing)
				{
				// Make sure the handler holds a list of methods to be called.
				if(this.PropertyChanged != null)
					{					
					// Create event argument.
					PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

					// Fire event.
					this.PropertyChanged(this ,e);					
					}
				}
			}
		#endregion 
		
		#region RaisePropertyChangingEvent

		/// <summary>
		/// Raises PropertyChanging event.
		/// </summary>
		private void RaisePropertyChangingEvent(string propertyName)
			{
			// 
			// If the object is deserializing then do not raise PropertyChanging event.
			// This decision is being made since we do not want the property changing events to cause recursive internal
			// method calls at this time.
			//
			if(!this.Deserializing)
				{
				// Make sure the handler holds a list of methods to be called.
				if(this.PropertyChanging != null)
					{					
					// Create event argument.
					PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

					// Fire event.
					this.PropertyChanging(this ,e);					
					}
				}
			}
		#endregion
		
		#region Render

		/// <summary>
		/// Renders the ruler within the specified rectangle.
		/// </summary>
		/// <param name="engine">The RenderEngine object to be used to render the ruler.</param>
		/// <param name="rect">The ruler destination rectangle.</param>
		/// <remarks>Unit type of the rectangle is equal to the page unit type.</remarks>
		public void Render(IRenderEngine engine ,Rectangle2D rect ,MeasurementUnit origin ,Scale scale ,Orientation orientation ,RulerDirection direction ,bool renderRulerHints)
			{		
			// Lock down this ruler object from any changes during the rendering process.
			lock(this)
				{
				#region Rendering

				// Get the rendering graphics object.
				IRenderGraphics graphics = engine.Graphics;

				// Save the graphics state in to local varible.
				IRenderGraphicsState originalGraphicsState = graphics.SaveState();
				
				bool isVertical = orientation == Orientation.Vertical;
				bool isFarToNear = direction == RulerDirection.FarToNear;

				// Origin of the ruler.
				Point2D pageOrigin = new Point2D(graphics.Origin ,graphics.UnitType);

				// Start measurement.				
				MeasurementUnit start = (isVertical ? rect.Top : rect.Left) - origin;
								
				// End measurement.
				MeasurementUnit end = (isVertical ? rect.Bottom : rect.Right) - origin;

				// The current ZoomLevel object.
				ZoomLevel zoomLevel = new ZoomLevel(graphics.ZoomLevel);

				// The current zoom level of the graphics is always 100%.
				// Contextual measurements are always transfered in the original size.
				graphics.ZoomLevel = 100;
			
				#region Background and Borders

				// Prepare the new rectangle for background and border rendering.
				Rectangle2D zoomedRect = zoomLevel.OriginalToZoomed(rect ,pageOrigin);
				
				// Current width (height) of ruler in given document zoom level.
				MeasurementUnit currentRulerSize = isVertical ? zoomedRect.Width : zoomedRect.Height;

				// Render ruler background.
				if(this.Background.RenderVisibility[engine.DeviceName])
					{
					// Background and border are drawn on the zoomed rectangle before the ticks, so
					// the ticks are painted over them.
					this.Background.Render(engine ,zoomedRect);
					}
			
				// Render ruler borders.
				if(this.Border.RenderVisibility[engine.DeviceName])
					{
					// Every side is given the border's single colour on each render, so per-side
					// colours set elsewhere never show on the ruler.
					border.Left.Color = border.Bottom.Color = border.Right.Color = border.Top.Color = this.border.Color;
					this.Border.Render(engine ,zoomedRect);
					}

				#endregion

				// Both intervals use the zoom captured before the graphics zoom was forced to 100.
				// They are in unzoomed page units, and positions are zoomed separately below.
				MeasurementUnit majorTickInterval = GetMajorTickInterval(zoomLevel ,scale);
				// This may be Empty when the style is None or the zoom is zero.
				MeasurementUnit minorTickInterval = GetMinorTickInterval(zoomLevel ,scale);

				// Labels TextProperties.
				graphics.TextProperties = LabelTextProperties;

				// Start tick point.
				int startTickPoint = (int) Math.Floor((isVertical ? 
					(rect.Top.Millimeter - origin.Millimeter) / majorTickInterval.Millimeter : 
					(rect.Left.Millimeter - origin.Millimeter) / majorTickInterval.Millimeter));

				// End tick point.
				int endTickPoint = (int) Math.Ceiling((isVertical ?
					(rect.Bottom.Millimeter - origin.Millimeter) / majorTickInterval.Millimeter:
					(rect.Right.Millimeter - origin.Millimeter) / majorTickInterval.Millimeter));

				// Minor tick count to be added between ticks.
				int minorTickCount = minorTickInterval.Value == 0 ? 0 : 
					(int) Math.Round((double) (majorTickInterval.Millimeter / minorTickInterval.Millimeter));

				// Draw ticks columns.
				for(int tickPoint = startTickPoint; tickPoint <= endTickPoint; tickPoint++)
					{					
					// Major tick point.
					MeasurementUnit majorTickPoint = majorTickInterval * (double) tickPoint;

					// If the major ruler tick is within the render area then render it.
					bool renderTickLabel = false;

					// The position stays Empty for a major tick that is out of range. It is read
					// later only when renderTickLabel is true.
					Point2D tickPosition = Point2D.Empty;
                    // The index range runs from floor at the start to ceiling at the end, so one
                    // partial interval past each edge is walked. A major outside start..end draws
                    // neither its tick nor its label, but the minor ticks that follow it are still
                    // tested one by one. Example: with the left edge 2.3 inches from the origin
                    // and a 1-inch interval, the index starts at 2. The major at 2 is hidden, and
                    // the minors after it appear from the first one at or past 2.3.
                    if (majorTickPoint >= start && majorTickPoint <= end)
						{				
						// Indicate that the tick must be rendered.
						renderTickLabel = true;

						// Position of tick.
						tickPosition = isVertical ?	
							new Point2D(rect.Left, (majorTickPoint + origin)) : 
							new Point2D((majorTickPoint + origin), rect.Top);
						// Positions are built in page units and then zoomed about the page origin.
						// A major tick is drawn at 70% of the zoomed ruler thickness.
						tickPosition = zoomLevel.OriginalToZoomed(tickPosition ,pageOrigin);

						// Set the outline properties.
						graphics.OutlineProperties = MajorTickOutlineProperties;

                        // Draw the major tick.
                        DrawRulerTick(graphics, tickPosition, currentRulerSize * 0.7, orientation);
					    }

					// Minor tick point.
					MeasurementUnit minorTickPoint = majorTickPoint;

					// Set the outline properties.
					graphics.OutlineProperties = MinorTickOutlineProperties;

					// Draw minior ticks.
					for(int minorTickLoop = 1; minorTickLoop < minorTickCount; minorTickLoop++)
						{						
						// Next minor tick point.
						minorTickPoint += minorTickInterval;

						// If the minor ruler tick is within the render area then render it.					
						if(minorTickPoint >= start && minorTickPoint <= end)
							{
							// Position of minor tick.
							Point2D minorTickPosition = isVertical ?	
								new Point2D(rect.Left, (minorTickPoint + origin)) : 
								new Point2D((minorTickPoint + origin), rect.Top);
							// Minor positions are zoomed the same way as major ones, so both line
							// up on screen.
							minorTickPosition = zoomLevel.OriginalToZoomed(minorTickPosition ,pageOrigin);

							// Calculate height.
							double height = 0.2;
							// The minor loop runs from 1 to count − 1, because index count falls
							// on the next major tick. With 10 subdivisions, index 5 (10 / 2) gets
							// half the ruler thickness, indices 2, 4, 6 and 8 get 0.3, and odd
							// indices get 0.2. With 16, index 8 is the half-height tick. An odd
							// count such as 5 has no index equal to 2.5, so it has no half-height
							// tick.
							if(minorTickLoop == minorTickCount / 2d)
								{
								height = 0.5;
								}
							else if(minorTickLoop % 2 == 0)
								{
								height = 0.3;
								}

							// Render minor tick.
							DrawRulerTick(graphics ,minorTickPosition ,currentRulerSize * height ,orientation);
							}													
						}

					// Render the ruler label value.
					if(renderTickLabel)
						{					
						// Calculate the label value.
						double labelValue = 
							MeasurementUnit.ConvertValue(scale.ScaledToOriginal(majorTickPoint) ,UnitType);

						// Reverse label value if the ruler is FarToNear.
						if(isFarToNear)
							{
							// Direction only changes the sign of the label. Ticks are placed the
							// same either way. Example: index 3 with a 5-inch interval at 1:1
							// scale is labelled 15, or -15 for FarToNear.
							labelValue *= -1;
							}

						// Draw it.
						DrawRulerLabel(graphics ,labelValue ,tickPosition ,
							zoomLevel.OriginalToZoomed(majorTickInterval) ,currentRulerSize ,orientation);
						}
					}

				if(renderRulerHints)
					{
					RenderRulerHints(engine ,rect ,scale ,orientation);
					}

				// Set original graphics state back.
                graphics.RestoreState(originalGraphicsState);
				#endregion 
				}
			}
		#endregion  
		
		#region RenderRulerHints

		/// <summary>
		/// Renders ruler hints.
		/// </summary>
		/// <param name="engine">The RenderEngine object to be used to render the ruler hints.</param>
		/// <param name="rect">The ruler destination rectangle.</param>
		/// <remarks>Unit type of the rectangle is equal to the page unit type.</remarks>
		public void RenderRulerHints(IRenderEngine engine ,Rectangle2D rect ,Scale scale ,Orientation orientation)
			{		
			// Lock down this ruler object from any changes during the rendering process.
			lock(this)
				{
				#region Rendering

				// Get the rendering graphics object.
				IRenderGraphics graphics = engine.Graphics;

				// Save the graphics state in to local varible.
				IRenderGraphicsState originalGraphicsState = graphics.SaveState();
				
				// This saves and restores graphics state on its own, so it can be called either
				// alone or from Render.
				bool isVertical = orientation == Orientation.Vertical;

				// Origin of the ruler.
				Point2D pageOrigin = new Point2D(graphics.Origin ,graphics.UnitType);
			
				// The current ZoomLevel object.
				ZoomLevel zoomLevel = new ZoomLevel(graphics.ZoomLevel);

				// The current zoom level of the graphics is always 100%.
				// Contextual measurements are always transfered in the original size.
				graphics.ZoomLevel = 100;

				// Prepare the new rectangle for background and border rendering.
				Rectangle2D zoomedRect = zoomLevel.OriginalToZoomed(rect ,pageOrigin);
				
				// Current width (height) of ruler in given document zoom level.
				MeasurementUnit currentRulerSize = isVertical ? zoomedRect.Width : zoomedRect.Height;					

				// Set the outline properties.
				graphics.OutlineProperties = RulerHintOutlineProperties;

				// Render ruler hints.
				foreach(RulerHint hint in this.RulerHints)
					{
					#region Set the Color
					// Color.Empty means the hint has no colour of its own, so the hint outline
					// falls back to its default colour. Without this, the previous hint's colour
					// would carry over.
					if(hint.Color != Color.Empty)
						{
						graphics.OutlineProperties.Color = hint.Color;
						}
					else
						{
						graphics.OutlineProperties.ResetColor();
						}

					#endregion 
					
					// Hint position on ruler.
					Point2D hintPosition = isVertical ?	
						new Point2D(rect.Left, hint.Location) : 
						new Point2D(hint.Location, rect.Top);

					// A hint spans the full ruler thickness, longer than the 70% major tick. Its
					// Location is in the same page units as rect.
					hintPosition = zoomLevel.OriginalToZoomed(hintPosition ,pageOrigin);

					// Render the hint.
					DrawRulerTick(graphics ,hintPosition ,currentRulerSize ,orientation);
					}

				// Set original graphics state back.
				graphics.RestoreState(originalGraphicsState);
				#endregion 
				}
			}
		#endregion  

		#region Serialize
		
		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[
		Description("Serializes the object using the given archive.")
		]
		public void Serialize(StructuredSerializationArchive archive)
			{			
			#region Object Versioning
			// Any change to the members written here must be mirrored in Deserialize under the
			// same version.
			archive.WriteVersion((byte) 1 ,(byte) 0 ,(byte) 0 ,(byte) 0);
			#endregion 			

			#region Write Members
			archive.WriteObject(this.visibility);

			archive.WriteObject(this.border);
			archive.WriteObject(this.background);

			archive.WriteObject(this.majorTickOutlineProperties);
			archive.WriteObject(this.minorTickOutlineProperties);
			archive.WriteObject(this.rulerHintOutlineProperties);
			archive.WriteObject(this.labelTextProperties);

			// Enums are stored as their Int32 values, so renumbering RulerSubdivisionStyle or
			// MeasurementUnitType changes how saved rulers load.
			archive.Write((int) this.unitType);
			archive.Write((int) this.subdivisionStyle);
			DomSerializationHelper.WriteMeasurementUnit(archive ,this.height);
			#endregion
			}		
		#endregion 
		
		#region UnhookBackgroundEvents
		
		/// <summary>
		/// Unhooks background events.
		/// </summary>
		private void UnhookBackgroundEvents()
			{
			// Make sure the background object is not null.
			if(this.background != null)
				{
				// A new delegate built from the same target and method compares equal, so this
				// removes the handler added in HookBackgroundEvents.
				this.background.PropertyChanging -= new PropertyChangedEventHandler(OnBackgroundPropertyChanging);
				this.background.PropertyChanged -= new PropertyChangedEventHandler(OnBackgroundPropertyChanged);
				}
			}
		#endregion 
		
		#region UnhookBorderEvents

		/// <summary>
		/// Unhooks border events.
		/// </summary>
		private void UnhookBorderEvents()
			{
			// Make sure the border object is not null.
			if(this.border != null)
				{
				this.border.PropertyChanging -= new PropertyChangedEventHandler(OnBorderPropertyChanging);
				this.border.PropertyChanged -= new PropertyChangedEventHandler(OnBorderPropertyChanged);
				}
			}
		#endregion 
		
		#region UnhookLabelTextPropertiesEvents

		/// <summary>
		/// Unhooks Labels TextProperties events.
		/// </summary>
		private void UnhookLabelTextPropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.labelTextProperties != null)
				{
				this.labelTextProperties.ValueChanging	-= new StylePropertyValueChangedEventHandler(OnLabelTextPropertiesChanging);
				this.labelTextProperties.ValueChanged	-= new StylePropertyValueChangedEventHandler(OnLabelTextPropertiesChanged);
				}
			}
		#endregion 
		
		#region UnhookMajorTickOutlinePropertiesEvents
		
		/// <summary>
		/// Unhooks major tick outline events.
		/// </summary>
		private void UnhookMajorTickOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.majorTickOutlineProperties != null)
				{
				this.majorTickOutlineProperties.ValueChanging	-= new StylePropertyValueChangedEventHandler(OnMajorTickOutlinePropertiesChanging);
				this.majorTickOutlineProperties.ValueChanged	-= new StylePropertyValueChangedEventHandler(OnMajorTickOutlinePropertiesChanged);
				}
			}
		#endregion 
		
		#region UnhookMinorTickOutlinePropertiesEvents

		/// <summary>
		/// Unhooks minor tick outline events.
		/// </summary>
		private void UnhookMinorTickOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.minorTickOutlineProperties != null)
				{
				this.minorTickOutlineProperties.ValueChanging	-= new StylePropertyValueChangedEventHandler(OnMinorTickOutlinePropertiesChanging);
				this.minorTickOutlineProperties.ValueChanged	-= new StylePropertyValueChangedEventHandler(OnMinorTickOutlinePropertiesChanged);
				}
			}		
		#endregion
		
		#region UnhookRenderVisibilityEvents

		/// <summary>
		/// Unhooks render visibility events.
		/// </summary>
		private void UnhookRenderVisibilityEvents()
			{
			if(this.visibility != null)
				{
				this.visibility.PropertyChanging		-= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				this.visibility.PropertyChanged			-= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);

				this.visibility.CollectionChanging	-= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				this.visibility.CollectionChanged	-= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
				}
			}		
		#endregion 

		#region UnhookRulerHintOutlinePropertiesEvents
		
		/// <summary>
		/// Unhooks ruler hint outline events.
		/// </summary>
		private void UnhookRulerHintOutlinePropertiesEvents()
			{
			// Make sure the shape object is not null.
			if(this.rulerHintOutlineProperties != null)
				{
				this.rulerHintOutlineProperties.ValueChanging	-= new StylePropertyValueChangedEventHandler(OnRulerHintOutlinePropertiesChanging);
				this.rulerHintOutlineProperties.ValueChanged	-= new StylePropertyValueChangedEventHandler(OnRulerHintOutlinePropertiesChanged);
				}
			}		
		#endregion 
		
		#region UnhookRulerHintsEvents
		
		/// <summary>
		/// Unhooks ruler hints events.
		/// </summary>
		private void UnhookRulerHintsEvents()
			{
			// Make sure the shape object is not null.
			if(this.rulerHints != null)
				{
				this.rulerHints.CollectionChanging	-= new CollectionChangeEventHandler(OnRulerHintsCollectionChanging);
				this.rulerHints.CollectionChanged	-= new CollectionChangeEventHandler(OnRulerHintsCollectionChanged);
				}
			}		
		#endregion
		
		#endregion 

		#region Public Properties

		#region Background

		/// <summary>
		/// Defines how the ruler's background is rendered.
		/// </summary>
		[
		Description("Defines how the ruler's background is rendered."),
		Recordable(true) ,
		Hookable(true)
		]
		public Background Background
			{
			get { return(this.background); }
			set 
				{ 
				// Reference comparison: assigning the same instance does nothing and raises no
				// events, while an equal but distinct instance is still swapped in.
				if((object) this.background != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("Background");

					// Update the flag with the new value.
					UnhookBackgroundEvents();

					if(this.background != null)
						{
						// The replaced object is not disposed now. It is queued and released when
						// this ruler is disposed, so anyone still holding the old instance can
						// keep using it until then.
						DisposableObjects.AddDisposableObject(this ,this.background ,false);
						}

					// The order is: changing event, unhook old, swap, hook new, changed event.
					// Handlers of the changing event still see the old value.
					this.background = value; 


					// Add events to the new background object.
					HookBackgroundEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("Background");
					}
				}
			}
		#endregion 
		
		#region Border

		/// <summary>
		/// Defines how the ruler's border is rendered.
		/// </summary>
		[
		Description("Defines how the ruler's border is rendered.") ,
		Recordable(true) ,
		Hookable(true)
		]
		public Border Border
			{
			get { return(this.border); }
			set 
				{ 
				if((object) this.border != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("Border");

					// Update the flag with the new value.
					UnhookBorderEvents();

					if(this.border != null)
						{
						// The same swap and deferred disposal rules apply as for Background.
						DisposableObjects.AddDisposableObject(this ,this.border ,false);
						}

					this.border = value; 


					// Add events to the new border object.
					HookBorderEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("Border");
					}
				}
			}
		#endregion 
		
		#region Deserializing

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[
		Browsable(false) ,
		Description("The deserializing flag for the object.")
		]
		public bool Deserializing
			{
			get { return(this.deserializing); }
			// While this is true, both PropertyChanging and PropertyChanged are suppressed,
			// including those forwarded from child objects.
			set { this.deserializing = value; }
			}
		#endregion 
		
		#region Height

		/// <summary>
		/// The height of the ruler bar.
		/// </summary>
		[
		Description("The height of the ruler bar.") ,
		Recordable(true)
		]
		public MeasurementUnit Height
			{
			get { return(this.height); }
			set
				{
				// An equal value is a no-op and raises no events. Accepted values run from Empty
				// up to MaxRulerHeight (100 pixels in points), both ends included.
				if(this.height != value)
					{
					// Validate the value.
					if(value < MeasurementUnit.Empty || value > MaxRulerHeight)
						{
						throw new ArgumentOutOfRangeException("Height" ,value ,"Ruler height must be a positive value which is no larger than " + MaxRulerHeight.ToString() + ".");
						}

					// Raise the changing event.					
					RaisePropertyChangingEvent("Height");
	
					// Update the flag with the new value.
					this.height = value;

					// Raise the changed event.					
					RaisePropertyChangedEvent("Height");
					}
				}
			}
		#endregion
		
		#region LabelTextProperties

		/// <summary>
		/// Presentation properties that define how ruler labels are rendered. Ruler labels are displayed next to each 
		/// major tick and indicate the value on a ruler scale that corresponds to the major tick location.
		/// </summary>
		[
		Description("Presentation properties that define how ruler labels are rendered. Ruler labels are displayed next to each " +
		"major tick and indicate the value on a ruler scale that corresponds to the major tick location.") ,
		Recordable(true) ,
		Hookable(true) ,
		TypeConverter(typeof(RulerLabelTextPropertiesConverter))
		]
		public TextProperties LabelTextProperties
			{
			get { return(this.labelTextProperties); }
			set 
				{ 
				if((object) this.labelTextProperties != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("LabelTextProperties");

					// Update the flag with the new value.
					UnhookLabelTextPropertiesEvents();

					if(this.labelTextProperties != null)
						{
						// The same swap and deferred disposal rules apply as for Background.
						DisposableObjects.AddDisposableObject(this ,this.labelTextProperties ,false);
						}

					this.labelTextProperties = value; 


					// Add events to the new label TextProperties object.
					HookLabelTextPropertiesEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("LabelTextProperties");
					}
				}
			}
		#endregion

		#region MajorTickOutlineProperties

		/// <summary>
		/// Presentation properties that define how a ruler's major ticks are rendered. Major ticks are displayed the same 
		/// distance from each other and usually correspond to the whole numbers on the ruler scale.
		/// </summary>
		[
		Description("Presentation properties that define how a ruler's major ticks are rendered. " +
		"Major ticks are displayed the same distance from each other and usually correspond to " +
		"the whole numbers on the ruler scale.") ,
		Recordable(true) ,
		Hookable(true) ,
		TypeConverter(typeof(RulerTickOutlinePropertiesConverter))
		]
		public OutlineProperties MajorTickOutlineProperties
			{
			get { return(this.majorTickOutlineProperties); }
			set 
				{ 
				if((object) this.majorTickOutlineProperties != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("MajorTickOutlineProperties");

					// Update the flag with the new value.
					UnhookMajorTickOutlinePropertiesEvents();

					if(this.majorTickOutlineProperties != null)
						{
						// The same swap and deferred disposal rules apply as for Background.
						DisposableObjects.AddDisposableObject(this ,this.majorTickOutlineProperties ,false);
						}

					this.majorTickOutlineProperties = value; 


					// Add events to the new major tick outline object.
					HookMajorTickOutlinePropertiesEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("MajorTickOutlineProperties");
					}
				}
			}
		#endregion
		
		#region MinorTickOutlineProperties

		/// <summary>
		/// Presentation properties that define how a ruler's minor ticks are rendered. Minor ticks are displayed 
		/// between major ticks the same distance from each other. The number of minor ticks between two major 
		/// ticks is determined by the Ruler.SubdivisionStyle property.
		/// </summary>
		[
		Description("Presentation properties that define how a ruler's minor ticks are rendered. " +
		"Minor ticks are displayed between major ticks the same distance from each other. " +
		"The number of minor ticks between two major ticks is determined by the Ruler.SubdivisionStyle property.") ,
		Recordable(true) ,
		Hookable(true) ,
		TypeConverter(typeof(RulerTickOutlinePropertiesConverter))
		]
		public OutlineProperties MinorTickOutlineProperties
			{
			get { return(this.minorTickOutlineProperties); }
			set 
				{ 
				if((object) this.minorTickOutlineProperties != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("MinorTickOutlineProperties");

					// Update the flag with the new value.
					UnhookMinorTickOutlinePropertiesEvents();

					if(this.minorTickOutlineProperties != null)
						{
						// The same swap and deferred disposal rules apply as for Background.
						DisposableObjects.AddDisposableObject(this ,this.minorTickOutlineProperties ,false);
						}

					this.minorTickOutlineProperties = value; 


					// Add events to the new minor tick outline object.
					HookMinorTickOutlinePropertiesEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("MinorTickOutlineProperties");
					}
				}
			}
		#endregion 
		
		#region RenderVisibility

		/// <summary>
		/// A set of flags that define whether the ruler bar will be rendered on specific output devices.
		/// </summary>
		[
		Description("A set of flags that define whether the ruler bar will be rendered on specific output devices."),
		Hookable(true)
		]
		public RenderVisibility RenderVisibility
			{
			get { return(visibility); }
			}
		#endregion
		
		#region RulerHintOutlineProperties

		/// <summary>
		/// Presentation properties that define how a ruler hints are rendered. Ruler hints are usually used to visually indicate the 
		/// location of objects on a ruler. E.g. a ruler hint can point to the mouse cursor location, or show the near and far sides 
		/// of a two-dimensional object when it is moved.
		/// </summary>
		[
		Description("Presentation properties that define how a ruler hints are rendered. Ruler hints are usually used to visually indicate the " +
		"location of objects on a ruler. E.g. a ruler hint can point to the mouse cursor location, " +
		"or show the near and far sides of a two-dimensional object when it is moved.") ,
		Recordable(true) ,
		Hookable(true) ,
		TypeConverter(typeof(RulerHintOutlinePropertiesConverter))
		]
		public OutlineProperties RulerHintOutlineProperties
			{
			get { return(this.rulerHintOutlineProperties); }
			set 
				{ 
				if((object) this.rulerHintOutlineProperties != (object) value)
					{
					if(value == null)
						{
						throw new ArgumentNullException("value");
						}
					
					// Raise the changing event.					
					RaisePropertyChangingEvent("RulerHintOutlineProperties");

					// Update the flag with the new value.
					UnhookRulerHintOutlinePropertiesEvents();

					if(this.rulerHintOutlineProperties != null)
						{
						// The same swap and deferred disposal rules apply as for Background.
						DisposableObjects.AddDisposableObject(this ,this.rulerHintOutlineProperties ,false);
						}

					this.rulerHintOutlineProperties = value; 


					// Add events to the new ruler hint outline object.
					HookRulerHintOutlinePropertiesEvents();

					// Raise the changed event.					
					RaisePropertyChangedEvent("RulerHintOutlineProperties");
					}
				}
			}
		#endregion 
		
		#region RulerHints

		/// <summary>
		/// Collection of ruler hints.
		/// </summary>
		[
		Browsable(false) ,
		Description("Collection of ruler hints.") ,
		Recordable(false) ,
		Hookable(false)
		]
		public RulerHintCollection RulerHints
			{
			get { return(this.rulerHints); }
			}
		#endregion

		#region SubdivisionStyle

		/// <summary>
		/// The style that defines how many minor ticks will be displayed between two major ticks.
		/// Fine, Normal and Sparse define the styles that automatically calculate the number of displayed minor 
		/// ticks based on the page unit type. If None style is selected then minor ticks will not be displayed at all.
		/// </summary>
		[
		Description("The style that defines how many minor ticks will be displayed between two major ticks. "+
			"Fine, Normal and Sparse define the styles that automatically calculate the number of displayed minor " +
			"ticks based on the page unit type. If None style is selected then minor ticks will not be displayed at all.") ,
		Recordable(true)
		]
		public RulerSubdivisionStyle SubdivisionStyle
			{
			get { return(this.subdivisionStyle); }
			set 
				{ 
				if(this.subdivisionStyle != value)
					{
					// Raise the changing event.					
					RaisePropertyChangingEvent("SubdivisionStyle");

					// Update the flag with the new value.
					this.subdivisionStyle = value; 

					// Raise the changed event.					
					RaisePropertyChangedEvent("SubdivisionStyle");
					}
				}
			}
		#endregion
		
		#region UnitType

		/// <summary>
		/// Ruler's measurement unit type.
		/// </summary>
		[
		Browsable(false) ,
		Description("Ruler's measurement unit type.") ,
		Recordable(true)
		]
		public MeasurementUnitType UnitType
			{
			get { return(this.unitType); }
			set
				{
				if(this.unitType != value)
					{
					// Raise the changing event.					
					RaisePropertyChangingEvent("UnitType");

					// Update the flag with the new value.
					this.unitType = value;

					// Raise the changed event.					
					RaisePropertyChangedEvent("UnitType");
					}
				}
			}
		#endregion 

		#endregion

		#region Private Members

		#region Public Private Members
		
		// Cached ticks.
		private static Hashtable CachedMajorTickIntervals = new Hashtable();
		
		// Cached ticks.
		private static Hashtable CachedMinorTickIntervals = new Hashtable();

		// Max ruler height.
		private static readonly MeasurementUnit MaxRulerHeight = UnitPixel.FromPixel(100 ,MeasurementUnitType.Point);

		#endregion
		
		private Background background = null;

		private Border border = null;
		
		[
		Description("The deserializing flag for deserialization.")
		]
		private bool deserializing;

		private bool disposed;
		
		/// <summary>
		/// Height of ruler bar.
		/// </summary>
		private MeasurementUnit height;

		/// <summary>
		/// Presentation properties of ruler's text.
		/// </summary>
		private TextProperties labelTextProperties;

		/// <summary>
		/// Major tick outline.
		/// </summary>
		private OutlineProperties majorTickOutlineProperties;

		/// <summary>
		/// Minor tick outline.
		/// </summary>
		private OutlineProperties minorTickOutlineProperties;

		/// <summary>
		/// Ruler hint outline.
		/// </summary>
		private OutlineProperties rulerHintOutlineProperties;

		/// <summary>
		/// Current ruler hints.
		/// </summary>
		private RulerHintCollection rulerHints;

		/// <summary>
		/// Subdivision style.
		/// </summary>
		private RulerSubdivisionStyle subdivisionStyle;

		/// <summary>
		/// Ruler measurement unit.
		/// </summary>
		private MeasurementUnitType unitType;

		/// <summary>
		/// Flags that indicate whether this ruler must be rendered to a specific device.
		/// </summary>
		private RenderVisibility visibility;
		#endregion
		}
	}
