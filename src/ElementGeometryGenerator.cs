/*
 * Records the drawing calls an element makes as geometry primitives instead of drawing pixels.
 * GetGeometry binds an element, its resolved style and its unit, then has the element draw its
 * shape and, if asked, its text into this object. Each Draw or Fill call builds a primitive in
 * page units and passes it to AddGeometryPrimitive. That method may drop an adjacent duplicate,
 * then ProcessGeometry offsets the primitive by the origin and converts it to world coordinates.
 * The per-call fields must be set before any drawing callback, and a small bitmap-backed Graphics
 * serves measurement and visibility queries. The pool at the end creates generators and clears the
 * local style values of a reused one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// This class produces geometry of an element. It implements the same interface as
	/// any other rendering engine, referenced by an IRenderEngine interface.
	/// </summary>
	public sealed class ElementGeometryGenerator : IRenderEngine, IRenderGraphics, IDisposable
	{
		/// <summary>
		/// This class never draws onto this bitmap itself; it exists only so Graphics.FromImage can
		/// give a Graphics for MeasureString, IsVisible and the IRenderGraphics.Graphics property.
		/// </summary>
		private Bitmap graphicsImage = new Bitmap( 10, 10 );
		private Graphics graphics = null;

		private Element element = null;
		/// <summary>
		/// True for Custom1DElement and Custom2DElement. It turns on adjacent-duplicate filtering
		/// and cloning before the origin offset, and it makes the Fill methods emit geometry.
		/// </summary>
		private bool customDrawnElement = false;

		/// <summary>
		/// Primitives for the current GetGeometry call, newest first, because each one is inserted
		/// at index 0.
		/// </summary>
		private ArrayList geometryPrimitives = new ArrayList();

		/// <summary>
		/// When non-zero, ProcessGeometry shifts every primitive by the negated origin. GetGeometry
		/// does not reset it, so a value set through IRenderGraphics.Origin stays for later calls.
		/// </summary>
		public PointF originPoint = PointF.Empty;

		/// <summary>
		/// Unit in which every incoming PointF, RectangleF and size is read. GetGeometry sets it
		/// from element.UnitType on each call.
		/// </summary>
		private MeasurementUnitType pageUnitType = MeasurementUnitType.Inch;

		/// <summary>
		/// The three property objects are kept for the life of the generator. Style changes
		/// redirect their external source rather than replacing them, so the getters always return
		/// the same instances.
		/// </summary>
		private FillProperties fillProperties = new FillProperties();
		private OutlineProperties outlineProperties = new OutlineProperties();
		private TextProperties textProperties = new TextProperties();

		/// <summary>
		/// Raw primitive last passed to AddGeometryPrimitive, recorded before ProcessGeometry. Only
		/// custom-drawn elements use it, and only the immediately preceding primitive is compared.
		/// </summary>
		private IGeometryPrimitive lastPrimitive = null;

		private bool disposed = false;

		/// <summary>
		/// Initializes a new instance of the ElementGeometryGenerator class.
		/// </summary>
		public ElementGeometryGenerator()
		{
			// One Graphics per instance, kept until Dispose.
			this.graphics = Graphics.FromImage( this.graphicsImage );
		}

		/// <summary>
		/// Generates a geometry of an element.
		/// </summary>
		/// <param name="element">An element for which geometry will be generated.</param>
		/// <param name="includeElementText">If true element's text will be included
		/// in a geometry generation.</param>
		public IGeometryPrimitive[] GetGeometry( Element element, bool includeElementText )
		{
			if( element == null )
				throw new ArgumentNullException( "element" );

			// The element and custom-drawn flag must be set before DrawShape, because the
			// callbacks read them through AddGeometryPrimitive and ProcessGeometry.
			this.element = element;
			customDrawnElement = this.element is Custom1DElement || this.element is Custom2DElement;

			// A shared style, when present, replaces the element's own style as the source of
			// fill, outline and text properties.
			Style elementStyle = this.element.Style;
			if( elementStyle.SharedStyle != null )
				elementStyle = elementStyle.SharedStyle;

			this.fillProperties.SetExternalSource( elementStyle.FillProperties, false );
			this.outlineProperties.SetExternalSource( elementStyle.OutlineProperties, false );
			this.textProperties.SetExternalSource( elementStyle.TextProperties, false );

			pageUnitType = element.UnitType;
			// Clearing the list and lastPrimitive keeps primitives and duplicate checks from a
			// previous element out of this result.
			geometryPrimitives.Clear();

			lastPrimitive = null;

			// Locking on the instance keeps two threads from interleaving their DrawShape and
			// DrawText callbacks into the same list.
			lock( this )
			{
				// The element receives this object as its render engine, so any drawing calls it
				// makes land in the Draw and Fill methods below.
				element.DrawShape( this );
				if( includeElementText )
					element.DrawText( this );
			}

			// The array keeps the list order, last drawn first. For example, a rectangle drawn by
			// DrawShape followed by text from DrawText yields [text, rectangle].
			IGeometryPrimitive[] result = new IGeometryPrimitive[ geometryPrimitives.Count ];
			geometryPrimitives.CopyTo( result, 0 );

			return result;
		}

		/// <summary>
		/// Single entry point for every Draw and Fill method: optional duplicate filtering, then
		/// coordinate processing, then insertion at the front.
		/// </summary>
		private void AddGeometryPrimitive( IGeometryPrimitive primitive )
		{
			if( customDrawnElement )
			{
				// For the custom drawn element Geometry form "DrawShape" method
				// will be added twice. To fix it, filter duplicate primitives.
				if( this.lastPrimitive != null )
				{
					// A duplicate returns before ProcessGeometry, so it is neither offset,
					// converted nor stored. Equality is whatever the primitive's Equals defines.
					if( lastPrimitive.Equals( primitive ) )
						return;
				}

				lastPrimitive = primitive;
			}

			primitive = ProcessGeometry( primitive );
			// Inserting at index 0 reverses drawing order in the result.
			geometryPrimitives.Insert( 0, primitive );
		}

		/// <summary>
		/// Post-processes geometry to make it usable.
		/// </summary>
		/// <param name="primitive">Geometry primitive to process.</param>
		/// <returns><see cref="IGeometryPrimitive"/> interface which represents
		/// processed primitive.</returns>
		/// <remarks>Geometry in a Cycad consists of primitives.</remarks>
		private IGeometryPrimitive ProcessGeometry( IGeometryPrimitive primitive )
		{
			IGeometryPrimitive oldPrimitive = null;

			// PointF.IsEmpty is true only when both X and Y are zero, so an origin of (0, 0) skips
			// the offset entirely.
			if( !originPoint.IsEmpty )
			{
				// The origin is negated in page units; an origin of (2, 3) starts as the vector
				// (-2, -3).
				Point2D offsetPoint = -( new Point2D( originPoint, pageUnitType ) );
				offsetPoint = CoordinateConverter.PageToContainer(
					element, offsetPoint
				);
				// The vector is taken into container space and passed through the element's
				// inverted vector transform. It then goes through each enclosing
				// ElementContainer's, innermost first, stopping at the first container that is not
				// an ElementContainer. Finally it goes back to page space.
				offsetPoint = element.GetInvertedVector( offsetPoint );

				for( ElementContainer cont = element.Container as ElementContainer;
					cont != null; cont = cont.Container as ElementContainer )
				{
					offsetPoint = cont.GetInvertedVector( offsetPoint );
				}

				offsetPoint = CoordinateConverter.ContainerToPage(
					element, offsetPoint
				);

				if( customDrawnElement )
				{
					// We must not modify primitive object here because it will
					// break shape drawing.
					oldPrimitive = primitive;
					// For custom-drawn elements the offset is applied to a clone rather than to
					// the primitive passed in.
					primitive = primitive.Clone() as IGeometryPrimitive;
					if( oldPrimitive is IDisposable )
						( oldPrimitive as IDisposable ).Dispose();
				}

				// Offset moves the primitive by the computed vector.
				primitive.Offset( offsetPoint );
			}

			oldPrimitive = primitive;
			// PageToWorld may return a different object than it received.
			primitive = CoordinateConverter.PageToWorld( element, primitive );

			// The object casts force a reference comparison, so the input is disposed only when
			// the conversion returned a new object.
			if( ( oldPrimitive is IDisposable ) &&
				( (object)oldPrimitive != (object)primitive ) )
			{
				( oldPrimitive as IDisposable ).Dispose();
			}


			return primitive;
		}

		/// <summary>
		/// Releases the resources used by the ElementGeometryGenerator object.
		/// </summary>
		public void Dispose()
		{
			// The disposed flag makes a second Dispose call do nothing. Each field is nulled after
			// release.
			if( !this.disposed )
			{
				if( this.graphics != null )
				{
					this.graphics.Dispose();
					this.graphics = null;
				}

				if( this.graphicsImage != null )
				{
					this.graphicsImage.Dispose();
					this.graphicsImage = null;
				}

				if( fillProperties != null )
				{
					fillProperties.Dispose();
					fillProperties = null;
				}

				if( outlineProperties != null )
				{
					outlineProperties.Dispose();
					outlineProperties = null;
				}

				if( textProperties != null )
				{
					textProperties.Dispose();
					textProperties = null;
				}

				DisposableObjects.DisposeObjects( this );
			}

			this.disposed = true;
		}

		#region IRenderEngine implementation

		#region IRenderEngine property implementation

		/// <summary>
		/// Cloning is not supported; callers receive null.
		/// </summary>
		IRenderEngine IRenderEngine.CloneEngine( IRenderGraphics graphics )
		{
			// Not supported
			return null;
		}

		string IRenderEngine.DeviceName
		{
			get
			{
				return "ElementGeometryGenerator";
			}
		}

		/// <summary>
		/// Gets a <see cref="IRenderGraphics"/> interface used for drawing.
		/// </summary>
		IRenderGraphics IRenderEngine.Graphics
		{
			get
			{
				// The engine and its graphics are the same object, so drawing through either
				// reaches the same primitive list.
				return this;
			}
		}

		/// <summary>
		/// Gets or sets if selection attributes of elements must be rendered.
		/// </summary>
		/// <returns>True if selection attributes are rendered, false otherwise.</returns>
		bool IRenderEngine.RenderSelectionAttributes
		{
			get
			{
				// Not supported
				return false;
			}
			set
			{
				// Do nothing
			}
		}

		BaseObject IRenderEngine.CurrentObject
		{
			get
			{
				// The element bound by the last GetGeometry call; null before the first call.
				return this.element;
			}
		}

		#endregion


		#region IRenderEngine method implementation

		void IRenderEngine.OnStartRendering( BaseObject obj )
		{
			// Do nothing
		}

		void IRenderEngine.OnFinishRendering( BaseObject obj )
		{
			// Do nothing
		}

		#endregion

		#endregion


		#region IRenderGraphics implementation

		#region IRenderGraphics property implementation

		System.Drawing.Graphics IRenderGraphics.Graphics
		{
			get
			{
				// Drawing directly on this Graphics only touches the hidden bitmap and produces no
				// primitives.
				return this.graphics;
			}
		}

		IRenderGraphics IRenderGraphics.CloneFromImage( System.Drawing.Image image )
		{
			// Not supported
			return null;
		}

		MeasurementUnitType IRenderGraphics.UnitType
		{
			get
			{
				return this.pageUnitType;
			}
		}

		float IRenderGraphics.DpiX
		{
			get
			{
				// DPI comes from the primary output device, not from the hidden bitmap.
				return UnitPixel.PrimaryOutputDeviceDpiX;
			}
		}

		float IRenderGraphics.DpiY
		{
			get
			{
				return UnitPixel.PrimaryOutputDeviceDpiY;
			}
		}

		double IRenderGraphics.ZoomLevel
		{
			get
			{
				// Zoom is fixed at 100 and the setter is ignored, so primitives are never scaled
				// by zoom.
				return 100;
			}
			set
			{
				// Not supported
			}
		}

		float IRenderGraphics.Opacity
		{
			get
			{
				// Not supported
				return 1;
			}
			set
			{
				// Not supported
			}
		}

		PointF IRenderGraphics.Origin
		{
			get
			{
				return this.originPoint;
			}
			set
			{
				this.originPoint = value;
			}
		}

		RectangleF IRenderGraphics.RenderArea
		{
			get
			{
				// Reports an area from (0, 0) to Int32.MaxValue on both axes; the setter is
				// ignored.
				return RectangleF.FromLTRB( 0, 0,
					System.Int32.MaxValue, System.Int32.MaxValue );
			}
			set
			{
				// Not supported
			}
		}

		FillMode IRenderGraphics.FillMode
		{
			get
			{
				return FillMode.Winding;
			}
			set
			{
				// Not supported
			}
		}

		Matrix IRenderGraphics.Transform
		{
			get
			{
				// Returns a new identity matrix each time and ignores sets. A transform set by a
				// caller therefore never reaches the primitives; only Origin and ProcessGeometry
				// move them.
				return new Matrix();
			}
			set
			{
				// Not supported
			}
		}

		bool IRenderGraphics.RenderShadow
		{
			get
			{
				// Not supported
				return false;
			}
			set
			{
				// Not supported
			}
		}

		SizeF IRenderGraphics.ShadowOffset
		{
			get
			{
				// Not supported
				return new SizeF( 0, 0 );
			}
			set
			{
				// Not supported
			}
		}

		FillProperties IRenderGraphics.FillProperties
		{
			get
			{
				return this.fillProperties;
			}
			set
			{
				// Redirects the existing object's source instead of replacing it. SetStyle passes
				// null here when given a null style.
				fillProperties.SetExternalSource( value, false );
			}
		}

		OutlineProperties IRenderGraphics.OutlineProperties
		{
			get
			{
				return this.outlineProperties;
			}
			set
			{
				outlineProperties.SetExternalSource( value, false );
			}
		}

		TextProperties IRenderGraphics.TextProperties
		{
			get
			{
				return this.textProperties;
			}
			set
			{
				textProperties.SetExternalSource( value, false );
			}
		}

		LayerFilter IRenderGraphics.Filter
		{
			get
			{
				// Reads the bound element, so it requires a prior GetGeometry call.
				return this.element.Filter;
			}
			set
			{
				// Not supported
			}
		}

		#endregion


		#region IRenderGraphics methods implementation

		/// <summary>
		/// The snapshot is taken by RenderGraphicsState from this object's current values.
		/// </summary>
		IRenderGraphicsState IRenderGraphics.SaveState()
		{
			RenderGraphicsState state = new RenderGraphicsState( this );
			state.SaveState();

			return state;
		}

		void IRenderGraphics.RestoreState( IRenderGraphicsState state )
		{
			// The state is disposed after restoring when it is disposable, so a saved state is
			// meant to be restored once.
			state.RestoreState();

			if( state is IDisposable )
				( state as IDisposable ).Dispose();
		}

		public bool IsVisible( PointF point )
		{
			// Visibility is tested against the hidden 10x10 bitmap's Graphics.
			return this.graphics.IsVisible( point );
		}

		public bool IsVisible( RectangleF rect )
		{
			return this.graphics.IsVisible( rect );
		}

		/// <summary>
		/// The shared style takes precedence here too. A null style sends null to each property
		/// setter.
		/// </summary>
		void IRenderGraphics.SetStyle( Style style )
		{
			if( style != null && style.SharedStyle != null )
				style = style.SharedStyle;

			( this as IRenderGraphics ).FillProperties = style == null ? null : style.FillProperties;
			( this as IRenderGraphics ).OutlineProperties = style == null ? null : style.OutlineProperties;
			( this as IRenderGraphics ).TextProperties = style == null ? null : style.TextProperties;
		}

		void IRenderGraphics.DrawPolygon( PointF[] points )
		{
			Polygon geometry = new Polygon();

			for( int i = 0; i < points.Length; i++ )
				geometry.Add( new Point2D( points[ i ], this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawArc( RectangleF rect, float startAngle, float sweepAngle )
		{
			Arc geometry = new Arc( new Rectangle2D( rect, this.pageUnitType ), startAngle, sweepAngle );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawBezier( PointF pt1, PointF pt2, PointF pt3, PointF pt4 )
		{
			// In GDI+ order, pt1 and pt4 are the endpoints and pt2 and pt3 the control points;
			// BezierCurve receives the endpoints first.
			BezierCurve geometry = new BezierCurve(
				new Point2D( pt1, this.pageUnitType ),
				new Point2D( pt4, this.pageUnitType ),
				new Point2D( pt2, this.pageUnitType ),
				new Point2D( pt3, this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawBeziers( PointF[] points )
		{
			// Points 0 to 3 form the first curve. Each following triple gives two control points
			// and an end point, and the end point is passed first. With 7 points, the loop at i =
			// 4 appends end 6 with controls 4 and 5, then stops at i = 7. The array needs 3n + 1
			// points: with 6 points, i = 4 reads index 6 and throws IndexOutOfRangeException.
			BezierCurves geometry = new BezierCurves( 
				new BezierCurve(
					new Point2D( points[ 0 ], this.pageUnitType ),
					new Point2D( points[ 3 ], this.pageUnitType ),
					new Point2D( points[ 1 ], this.pageUnitType ),
					new Point2D( points[ 2 ], this.pageUnitType ) ) );

			for( int i = 4; i < points.Length; i += 3 )
			{
				geometry.AddToTail( new Point2D( points[ i + 2 ], this.pageUnitType ),
					new Point2D( points[ i ], this.pageUnitType ),
					new Point2D( points[ i + 1 ], this.pageUnitType ),
					BezierCurvesSharedPointType.Cubic );
			}

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawClosedCurve( PointF[] points, float tension )
		{
			ClosedCardinalCurve geometry = new ClosedCardinalCurve( tension );

			for( int i = 0; i < points.Length; i++ )
				geometry.Add( new Point2D( points[ i ], this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawCurve( PointF[] points, float tension )
		{
			CardinalCurve geometry = new CardinalCurve( tension );

			for( int i = 0; i < points.Length; i++ )
				geometry.Add( new Point2D( points[ i ], this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawLines( PointF[] points )
		{
			Lines geometry = new Lines();

			for( int i = 0; i < points.Length; i++ )
				geometry.Add( new Point2D( points[ i ], this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawEllipse( RectangleF rect )
		{
			Ellipse geometry = new Ellipse( new Rectangle2D( rect, this.pageUnitType ) );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawImage( Image image, RectangleF destRect,
			bool highQualityInterpolation )
		{
			// highQualityInterpolation is ignored, and this overload records full opacity.
			Picture geometry = new Picture( image, new Rectangle2D( destRect, this.pageUnitType ), 1f );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawImage( Image image, RectangleF destRect,
			bool highQualityInterpolation, float opacity )
		{
			Picture geometry = new Picture( image, new Rectangle2D( destRect, this.pageUnitType ), opacity );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawLine( PointF pt1, PointF pt2 )
		{
			Line geometry = new Line( new Point2D( pt1, this.pageUnitType ),
				new Point2D( pt2, this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawPath( GraphicsPath path )
		{
			// The false flag marks an outline path; FillPath passes true for the same data.
			Path geometry = new Path( path, this.pageUnitType, false );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawPie( RectangleF rect, float startAngle, float sweepAngle )
		{
			Pie geometry = new Pie( new Rectangle2D( rect, this.pageUnitType ), startAngle, sweepAngle );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawRectangle( RectangleF rect )
		{
			Rectangle2D geometry = new Rectangle2D( rect, this.pageUnitType );
			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawScaledString( string text,
			RectangleF layoutRect )
		{
			// Unlike DrawString, this applies no margins and no page scale.
			ArtisticText geometry = new ArtisticText( text, this.textProperties.Font,
				new Rectangle2D( layoutRect, this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawString( string text, RectangleF layoutRect )
		{
			// Margins are cut from the layout rectangle before the text primitive is built.
			Margins2DExtended margins = this.textProperties.Margins;
			if( ( margins != null ) && ( !( margins.IsEmpty ) ) )
			{
				float marginLeft = 0;

				// Absolute margins are converted into the page unit. Relative ones are percentages
				// of the rectangle's width for left and right, and of its height for top and
				// bottom.
				if( margins.Left.IsAbsoluteValue )
				{
					marginLeft = (float)MeasurementUnit.ConvertValue(
						margins.Left.AbsoluteValue, this.pageUnitType );
				}
				else
				{
					marginLeft = (float)margins.Left.RelativeValue.Value * layoutRect.Width / 100;
				}

				float marginTop = 0;

				if( margins.Top.IsAbsoluteValue )
				{
					marginTop = (float)MeasurementUnit.ConvertValue(
						margins.Top.AbsoluteValue, this.pageUnitType );
				}
				else
				{
					marginTop = (float)margins.Top.RelativeValue.Value * layoutRect.Height / 100;
				}

				float marginRight = 0;

				if( margins.Right.IsAbsoluteValue )
				{
					marginRight = (float)MeasurementUnit.ConvertValue(
						margins.Right.AbsoluteValue,
						this.pageUnitType );
				}
				else
				{
					marginRight = (float)margins.Right.RelativeValue.Value * layoutRect.Width / 100;
				}

				float marginBottom = 0;
				if( margins.Bottom.IsAbsoluteValue )
				{
					marginBottom = (float)MeasurementUnit.ConvertValue(
						margins.Bottom.AbsoluteValue, this.pageUnitType );
				}
				else
				{
					marginBottom = (float)margins.Bottom.RelativeValue.Value * layoutRect.Height / 100;
				}

				// Example: a rectangle 4 wide and 2 high with left and right margins of 10% each
				// gives 0.4 + 0.4 = 0.8 horizontal cut.
				SizeF cut = new SizeF( marginLeft + marginRight, marginTop + marginBottom );

				// If the cuts use up the whole width or height, the rectangle becomes empty, yet a
				// text primitive is still added.
				if( ( cut.Width >= layoutRect.Size.Width ) ||
					( cut.Height >= layoutRect.Size.Height ) )
				{
					layoutRect = RectangleF.Empty;
				}
				else
				{
					PointF point = new PointF( marginLeft, marginTop );

					// Continuing the example, the rectangle moves right by 0.4 and down by the top
					// margin, and its width shrinks from 4 to 3.2.
					layoutRect.Offset( point );
					layoutRect.Size = layoutRect.Size - cut;
				}
			}

			// Uses the page's scale, or Scale.NoScale when the element is not on a page.
			ParagraphText geometry = new ParagraphText( text, this.textProperties.Font,
				element.Page != null ? element.Page.PageSize.Scale : Scale.NoScale,
				this.textProperties.GetStringFormat(), new Rectangle2D( layoutRect, this.pageUnitType ) );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawUnscaledImage( Image image, PointF destLocation )
		{
			// The rectangle's size comes from image.Size, tagged with the page unit.
			Picture geometry = new Picture( image,
				new Rectangle2D( new Point2D( destLocation, this.pageUnitType ),
				new Size2D( image.Size, this.pageUnitType ) ), 1f );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.DrawUnscaledImage( Image image, PointF destLocation, float opacity )
		{
			Picture geometry = new Picture( image,
				new Rectangle2D( new Point2D( destLocation,
				this.pageUnitType ), new Size2D( image.Size, this.pageUnitType ) ),
				opacity );

			AddGeometryPrimitive( geometry );
		}

		void IRenderGraphics.FillPath( GraphicsPath path )
		{
			Path geometry = new Path( path, this.pageUnitType, true );
			AddGeometryPrimitive( geometry );
		}

		/// <summary>
		/// Fill calls record geometry only for custom-drawn elements; other elements get their
		/// outline solely from Draw calls. When a fill is followed by the same draw, the
		/// adjacent-duplicate check may drop the second copy, depending on the primitive's Equals.
		/// </summary>
		void IRenderGraphics.FillClosedCurve( PointF[] points, float tension )
		{
			if( this.customDrawnElement )
				( this as IRenderGraphics ).DrawClosedCurve( points, tension );
		}

		void IRenderGraphics.FillEllipse( RectangleF rect )
		{
			if( this.customDrawnElement )
				( this as IRenderGraphics ).DrawEllipse( rect );
		}

		void IRenderGraphics.FillPie( RectangleF rect, float startAngle,
			float sweepAngle )
		{
			if( this.customDrawnElement )
				( this as IRenderGraphics ).DrawPie( rect, startAngle, sweepAngle );
		}

		void IRenderGraphics.FillPolygon( PointF[] points )
		{
			if( this.customDrawnElement )
				( this as IRenderGraphics ).DrawPolygon( points );
		}

		void IRenderGraphics.FillRectangle( RectangleF rect )
		{
			if( this.customDrawnElement )
				( this as IRenderGraphics ).DrawRectangle( rect );
		}

		/// <summary>
		/// The text is measured in graphics units from the origin with the current font and string
		/// format, which is disposed after use. Both dimensions are then converted back to the page
		/// unit.
		/// </summary>
		SizeF IRenderGraphics.MeasureString( string text )
		{
			StringFormat stringFormat = this.textProperties.GetStringFormat();
			SizeF size = graphics.MeasureString( text, this.textProperties.Font,
				new PointF( 0, 0 ), stringFormat );
			stringFormat.Dispose();

			return new SizeF( (float)MeasurementUnit.ConvertFromGraphicsUnitValue(
				size.Width, graphics, this.pageUnitType ),
				(float)MeasurementUnit.ConvertFromGraphicsUnitValue(
				size.Height, graphics, this.pageUnitType ) );
		}

		SizeF IRenderGraphics.MeasureString( string text, float maxWidth )
		{
			// maxWidth is converted to graphics units and then truncated to int, so 150.7 becomes
			// 150.
			maxWidth = (float)MeasurementUnit.ConvertToGraphicsUnitValue(
				new MeasurementUnit( maxWidth, this.pageUnitType ), graphics );

			StringFormat stringFormat = this.textProperties.GetStringFormat();
			SizeF size = graphics.MeasureString( text, this.textProperties.Font,
				(int)maxWidth, stringFormat );
			stringFormat.Dispose();

			return new SizeF( (float)MeasurementUnit.ConvertFromGraphicsUnitValue(
				size.Width, graphics, this.pageUnitType ),
				(float)MeasurementUnit.ConvertFromGraphicsUnitValue(
				size.Height, graphics, this.pageUnitType ) );
		}

		#endregion
		#endregion
	}

	/// <summary>
	/// Provides a thread-safe collection of <see cref="ElementGeometryGenerator"/> objects.
	/// </summary>
	/// <remarks>
	/// ElementGeometryGeneratorPool can store up to the
	/// <see cref="ObjectPool.MaxPoolSize"/> number of ElementGeometryGenerator objects.
	/// <para>Application can specify a number of objects initially stored in the pool
	/// (see <see cref="ObjectPool.InitialObjectCount"/>).</para>
	/// <para>To obtain an object from the pool it is necessary to call the GetObject method.</para>
	/// </remarks>
	/// <note type="caution">ElementGeometryGeneratorPool is thread-safe and uses locking methods
	/// to synchronize access to the collection's members.</note>
	/// <seealso cref="ElementGeometryGenerator"/>
	public class ElementGeometryGeneratorPool : ObjectPoolBase
	{
		/// <summary>
		/// Creates a new instance of the ElementGeometryGenerator.
		/// </summary>
		/// <returns>A new instance of the ElementGeometryGenerator.</returns>
		protected override object CreateNewInstance()
		{
			// Each new generator creates its own bitmap and Graphics.
			return new ElementGeometryGenerator();
		}

		/// <summary>
		/// Gets <see cref="ElementGeometryGenerator"/> object from the pool.
		/// </summary>
		/// <returns>ElementGeometryGenerator instance.</returns>
		public ElementGeometryGenerator GetObject()
		{
			// The as cast yields null if the pool hands back anything other than an
			// ElementGeometryGenerator.
			return ( ObjectPool.GetObject() as ElementGeometryGenerator );
		}

		/// <summary>
		/// Prepares ElementGeometryGenerator to be stored in the pool.
		/// </summary>
		/// <param name="obj">ElementGeometryGenerator instance to be stored.</param>
		/// <exception cref="System.Exception">When parameter is not of type ElementGeometryGenerator.</exception>
		/// <param name="firstUse">True if object was used first time, false otherwise.</param>
		protected override void OnActivate( object obj, bool firstUse )
		{
			if( !( obj is ElementGeometryGenerator ) )
				throw new Exception(
					"Wrong object type. ElementGeometryGeneratorPool supports pooling " +
					"of ElementGeometryGenerator type only." );

			// On reuse, local values set directly on the property objects during the previous use
			// are cleared so they do not carry over.
			if( !firstUse )
			{
				( obj as IRenderGraphics ).FillProperties.ClearLocalValue();
				( obj as IRenderGraphics ).OutlineProperties.ClearLocalValue();
				( obj as IRenderGraphics ).TextProperties.ClearLocalValue();
			}
		}


		/// <summary>
		/// Releases ElementGeometryGenerator object back to the pool.
		/// </summary>
		/// <param name="obj">ElementGeometryGenerator instance to be returned to the pool.</param>
		/// <param name="keepInUse">If true, the pool does not decrement objects usage count.
		/// This parameter is used in order to keep <see cref="ObjectPool.OperationMode"/> property advisability.</param>
		/// <remarks>It is recommended to use this method in conjunction with <see cref="GetObject()"/> method.</remarks>
		/// <exception cref="System.Exception">When <see cref="ObjectPool.OperationMode"/> is custom and method is called
		/// by pool's owner.</exception>
		public void ReleaseObject( ElementGeometryGenerator obj, bool keepInUse )
		{
			// keepInUse is forwarded unchanged to the underlying pool.
			ObjectPool.ReleaseObject( obj, keepInUse );
		}
	}
}
