using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a paragraph of text.
	/// </summary>
	[Description("Paragraph text")]
	public class ElementParagraphText : PrimitiveElement, ITraversableHierarchicalObject, ICloneable
	{
		#region Fields

		private ParagraphText internalGeometry;
		private Rectangle2D layoutRect;
		bool needUpdateInternalGeometry;

		#endregion

		// Public constructors
		#region Public members

		/// <summary>
		/// Constructor.
		/// </summary>	
		public ElementParagraphText()
		{
			needUpdateInternalGeometry = true;
			this.layoutRect = Rectangle2D.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>	
		public ElementParagraphText( ParagraphText paragraphText )
		{
			needUpdateInternalGeometry = true;
			this.layoutRect = paragraphText.BoundingRectangle;
			this.Text = paragraphText.Text;
		}

		/// <summary>
		/// Constructor.
		/// </summary>	
		public ElementParagraphText( string text )
		{
			needUpdateInternalGeometry = true;
			this.layoutRect = Rectangle2D.Empty;
			this.Text = text;
		}

		/// <summary>
		/// Constructor.
		/// </summary>	
		public ElementParagraphText( string text, Rectangle2D layoutRect )
		{
			needUpdateInternalGeometry = true;
			this.layoutRect = layoutRect;
			this.Text = text;
		}

		#endregion

		// Protected constructors
		#region Protected members

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive">The archive to deserialize from.</param>
		[Description( "Constructor." )]
		protected ElementParagraphText( StructuredDeserializationArchive archive )
			: base( archive )
		{
			needUpdateInternalGeometry = true;
		}

		#endregion

		// Private methods
		#region Private methods

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Reset size' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Empty EventArgs object.</param>
		[Description( "Handles the MenuItem Click event for the context menu 'Reset size' item." )]
		private void OnContextMenuResetSizeClicked( Object sender, EventArgs e )
		{
			Guid instanceId = Guid.Empty;
			bool delayEvents = false;
			// Only a multi-element operation is wrapped in one atomic action. A single ResetSize
			// already opens its own action.
			if( ContextMenuObjects.Count > 1 )
			{
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent( instanceId, "Reset size", "Reset size of a set of paragraph text elements to match the size of the displayed text" );

				// Container updates are deferred for more than 30 elements, or for more than 10
				// elements that also make up over half the container.
				delayEvents = ( ContextMenuObjects.Count > 30 ) || ( ( ContextMenuObjects.Count > Container.Elements.Count / 2 ) && ( ContextMenuObjects.Count > 10 ) );
				if( delayEvents )
				{
					//optimization: if we are applying operation to all (or almost all) shape elements on the diagram do not update rectangle geometry until all operations are done
					Container.BeginUpdate( true, false, true );
				}
			}

			foreach( ElementParagraphText el in ContextMenuObjects )
			{
				// An element that cannot scale is skipped rather than stopping the whole batch.
				if( el.CanScaleXY() )
				{
					el.ResetSize();
				}
			}

			if( ContextMenuObjects.Count > 1 )
			{
				if( delayEvents )
				{
					//optimization: update rectangle geometry with end update
					Container.EndUpdate( true, false, true );
				}

				ActionUtility.RaiseEndAtomicActionEvent( instanceId, false );
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To artistic text' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Empty EventArgs object.</param>
		[Description( "Handles the MenuItem Click event for the context menu 'To artistic text' item." )]
		private void OnContextMenuToArtisticTextClicked( Object sender, EventArgs e )
		{
			Guid instanceId = Guid.Empty;
			bool delayEvents = false;

			IElementContainer containerForUpdate = Container;
			Page pageForUpdate = Page;

			if( ContextMenuObjects.Count > 1 )
			{
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent( instanceId, "Convert to artistic text", "Convert a set of paragraph text elements to artistic text elements" );

				// The container and page were captured before the loop because converting an
				// element may detach it. Begin and end must target the same objects.
				delayEvents = ( ContextMenuObjects.Count > 30 ) || ( ( ContextMenuObjects.Count > containerForUpdate.Elements.Count / 2 ) && ( ContextMenuObjects.Count > 10 ) );
				if( delayEvents )
				{
					//optimization: if we are applying operation to all (or almost all) shape elements on the diagram do not update rectangle geometry until all operations are done
					containerForUpdate.BeginUpdate( true, false, true );
					// Selection change events are held back during the batch, because each
					// conversion can replace a selected element.
					pageForUpdate.SelectedElements.DelayCollectionChangedEvent( true, true );
				}
			}

			foreach( ElementParagraphText el in ContextMenuObjects )
			{
				if( el.CanBeConverted() )
				{
					PrimitiveElementFunctionality.ConvertToArtisticText( el, true );
				}
			}

			if( ContextMenuObjects.Count > 1 )
			{
				if( delayEvents )
				{
					//optimization: update rectangle geometry with end update
					pageForUpdate.SelectedElements.DelayCollectionChangedEvent( false, true );
					containerForUpdate.EndUpdate( true, false, true );
				}

				ActionUtility.RaiseEndAtomicActionEvent( instanceId, false );
			}
		}

		#endregion

		// Internal members
		#region Protected internal members

		/// <summary>
		/// Paragraph layout rectangle.
		/// </summary>
		[Description( "Paragraph layout rectangle." )]
		[Recordable( true )]
		[RecordingCollapsible( true )]
		[MergableProperty( false )]
		[Category( "Size and location" )]
		[Browsable( false )]
		protected internal Rectangle2D InternalLayoutRectangle
		{
			get 
			{ 
				return this.layoutRect;
			}

			set
			{
				if( layoutRect != value )
				{
					// Changing events are raised from the outer property inward, and Changed
					// events are raised in the reverse order.
					RaisePropertyChangingEvent( "InternalGeometry" );
					RaisePropertyChangingEvent( "InternalLayoutRectangle" );
					RaiseSizePositionChangingEvent();

					layoutRect = value;
					// Changing the layout rectangle always marks the paragraph geometry as stale.
					NeedUpdateInternalGeometry = true;

					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent( "InternalLayoutRectangle" );
					RaisePropertyChangedEvent( "InternalGeometry" );
				}
			}
		}

		/// <summary>
		/// Draws the paragraph text shape.
		/// </summary>
		/// <param name="engine">Render engine.</param>
		protected internal override void DrawShape( IRenderEngine engine )
		{
			Rendering.DrawGeometryPrimitive( engine, InternalGeometry as ParagraphText );
		}

		/// <summary>
		/// Draws element text; the paragraph text is drawn as the shape itself.
		/// </summary>
		/// <param name="engine">Render engine.</param>
		protected internal override void DrawText( IRenderEngine engine )
		{
		}
		#endregion

		// Protected members
		#region Protected members

		/// <summary>
		/// Internal geometry.
		/// </summary>
		[Browsable( false )]
		[Recordable( false )]
		[Hookable( false )]
		protected internal override IGeometryPrimitive InternalGeometry 
		{			
			get {				
				// The paragraph geometry is built lazily and rebuilt after any change that marks
				// it stale. It uses the text, font, string format, layout rectangle and page
				// scale, or no scale when the element has no page.
				if( ( internalGeometry == null ) || NeedUpdateInternalGeometry ) 
				{
					// The old geometry is handed to DisposableObjects instead of being disposed
					// here, so earlier callers can keep using the instance they already hold.
					if( internalGeometry != null )
						DisposableObjects.AddDisposableObject( this, internalGeometry, false );
					// The flag is cleared before the geometry is rebuilt. Clearing it after would
					// leave it set if the constructor throws, and every read would retry the
					// rebuild.
					NeedUpdateInternalGeometry = false;

					internalGeometry = new ParagraphText( Text, Style.TextProperties.Font, ( Page != null ) ? Page.PageSize.Scale : IxdaLio.DrariRix.Scale.NoScale, Style.TextProperties.GetStringFormat(), InternalLayoutRectangle );
				}			
				return internalGeometry;				
			}
			set {
				// Only a ParagraphText is accepted. Its layout rectangle and text are copied, and
				// the geometry itself is rebuilt from them on the next read.
				ParagraphText pt = value as ParagraphText;
				InternalLayoutRectangle = pt.BoundingRectangle;
				Text = pt.Text;
			}
		}

		[Recordable( false )]
		protected bool NeedUpdateInternalGeometry
		{
			get
			{
				return needUpdateInternalGeometry;
			}

			set
			{
				// Invalidation only happens when the flag changes from false to true. Repeated
				// requests while the geometry is already stale do not fire extra render-area
				// events.
				if( needUpdateInternalGeometry != value )
				{
					if( value )
					{
						// The Changing event is raised before the caches are removed, so handlers
						// can still read the old render area.
						RaiseRenderAreaChangingEvent();

						// just recalculate it
						this.Cache.Remove( "ElementGeometry_WithText", true );
						this.Cache.Remove( "HitTestArea", true );
						this.Cache.Remove( "Bounds", false );
						this.Cache.Remove( "RenderArea", true );
					}

					needUpdateInternalGeometry = value;

					if( value )
					{
						RaiseRenderAreaChangedEvent();
					}
				}
			}
		}

		#endregion

		// Public methods
		#region Public methods

		/// <summary>
		/// Checks if element can be converted to closed figure.
		/// </summary>
		/// <returns>True if element can be converted to closed figure and false if conversion cannot be done.</returns>
		public override bool CanConvertToClosedFigure()
		{
			return false;
		}

		/// <summary>
		/// Checks if element can be converted to open figure.
		/// </summary>
		/// <returns>True if element can be converted to open figure and false if conversion cannot be done.</returns>
		public override bool CanConvertToOpenFigure()
		{
			return false;
		}

		/// <summary>
		/// This methods provides a means for multiple selected elements to interact with context menu opened by one of the elements.
		/// </summary>
		/// <param name="activeObjects">Active object.</param>
		/// <param name="context">Represents context for the context menu - location within the shape object from where context menu will be invoked (for compound path might refer to location within subpaths).</param>
		/// <param name="interactiveLogicalLocation">When provided, reperesents original user cursor location (the copy of which might have been reset to current object).</param>
		public override void CompleteContextMenu( IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu )
		{
			base.CompleteContextMenu( activeObjects, context, interactiveLogicalLocation, menu );

			if( context == ContextMenuContext.Element )
			{
				//indicates whether existing context menu items should be separated from the items that are shared/discovered for multiple objects and that will be added here
				bool separateExisitingFromNew = ( menu.MenuItems.Count > 0 );
				int insertIndex = 0;

				System.Windows.Forms.MenuItem miResetSize = null;
				bool enableResetSize = CanScaleXY() && FeatureEnabled( "Size" );
				// For several objects, an item is offered if every object is a paragraph text and
				// at least one of them supports the action. A single object of any other type
				// hides the item.
				if( ContextMenuObjects.Count > 1 )
				{
					foreach( Object o in ContextMenuObjects )
					{
						if( !( o is ElementParagraphText ) )
						{
							enableResetSize = false;
							break;
						}

						if( !enableResetSize && ( o as ElementParagraphText ).CanScaleXY() )
						{
							enableResetSize = true;
						}
					}
				}
				if( enableResetSize )
				{
					miResetSize = new System.Windows.Forms.MenuItem( "Re&set size", new EventHandler( OnContextMenuResetSizeClicked ) );
					menu.MenuItems.Add( insertIndex, miResetSize );
					insertIndex++;
				}

				bool convertFeatureEnabled = CanBeConverted();
				if( ContextMenuObjects.Count > 1 )
				{
					foreach( Object o in ContextMenuObjects )
					{
						if( !( o is ElementParagraphText ) )
						{
							convertFeatureEnabled = false;
							break;
						}

						if( !convertFeatureEnabled && ( o as ElementParagraphText ).CanBeConverted() )
						{
							convertFeatureEnabled = true;
						}
					}
				}
				if( convertFeatureEnabled )
				{
					if( enableResetSize )
					{
						menu.MenuItems.Add( insertIndex, new System.Windows.Forms.MenuItem( "-" ) );
						insertIndex++;
					}

					miResetSize = new System.Windows.Forms.MenuItem( "To artistic text", new EventHandler( OnContextMenuToArtisticTextClicked ) );
					menu.MenuItems.Add( insertIndex, miResetSize );
					insertIndex++;
				}

				// Items are inserted from index 0, so this separator sits between the new items
				// and the existing ones.
				if( separateExisitingFromNew && ( insertIndex > 0 ) )
				{
					menu.MenuItems.Add( insertIndex, new System.Windows.Forms.MenuItem( "-" ) );
					insertIndex++;
				}
			}
		}

		/// <summary>
		/// This method converts current element to closed figure.
		/// </summary>
		/// <returns>Conversion result.</returns>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		public override Element ConvertToClosedFigure()
		{
			throw new NotSupportedException( "Conversion to closed figure is not supported - element already represents closed figure" );
		}

		/// <summary>
		/// This method converts current element to open figure.
		/// </summary>
		/// <returns>Conversion result.</returns>
		/// <exception cref="NotSupportedException">Always thrown.</exception>
		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException( "Conversion to open figure is not supported" );
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		/// <param name="archive">The archive to deserialize from.</param>
		[Description( "Deserializes the data part for the element." )]
		protected override void DeserializeData( StructuredDeserializationArchive archive )
		{
			base.DeserializeData( archive );

			int dataVersion1 = archive.ReadVersion( 1, 0, 0, 1 );
			if( dataVersion1 < DottedVersion.BuildVersion( 1, 0, 0, 1 ) )
			{
				layoutRect = ( Rectangle2D )archive.ReadObject();
			}
			else
			{
				layoutRect = DomSerializationHelper.ReadRectangle2D( archive );
			}

			// Deserializing suppresses the change handlers, so the geometry has to be marked stale
			// here explicitly.
			NeedUpdateInternalGeometry = true;
		}


		/// <summary>
		/// Dispose the object and garbage colled it.
		/// </summary>
		protected override void ExecuteDispose()
		{
			if( internalGeometry != null )
			{
				internalGeometry.Dispose();
				internalGeometry = null;
			}

			base.ExecuteDispose();
		}

		/// <summary>
		/// Returns actual path as composite of so far collected list of paths.
		/// </summary>
		/// <returns>Path.</returns>
		protected internal override IGeometryPrimitive[] GetGeometry( bool includeElementText )
		{
			// The flag is forced to true because the paragraph text is itself the drawn shape.
			return base.GetGeometry( true );
		}

		/// <summary>
		/// Moves all the nodes for the offset distance specified.
		/// </summary>
		/// <param name="offsetX">Offset for x coordinate.</param>
		/// <param name="offsetY">Offset for y coordinate.</param>
		/// <returns>True if move successfully completed on all nodes, false otherwise.</returns>
		public override bool Move( IMeasurementUnit offsetX, IMeasurementUnit offsetY )
		{
			// A zero offset is treated as a successful move and skips validation.
			if( ( offsetX.Value != 0.0 ) || ( offsetY.Value != 0.0 ) )
			{
				// This is how we make sure Move is validated
				if( !CanMove( offsetX, offsetY ) )
				{
					return false;
				}

				// Move internal elements
				Point2D vec = GetInvertedVector( new Point2D( offsetX, offsetY ) );

				// Move path
				Rectangle2D r = InternalLayoutRectangle;
				r.Offset( vec );

				// The flag is reset in finally, so a throwing setter does not leave the cached
				// geometry kept on later changes.
				KeepCachedGeometryOnMove = true;  // don't invalidate entire element on move, simply offset element transformation instead
				try
				{
					InternalLayoutRectangle = r;
				}
				finally
				{
					KeepCachedGeometryOnMove = false;
				}
			}
			return true;
		}

		/// <summary>
		/// This method resets size of paragraph text element to match the text bounds.
		/// </summary>
		public void ResetSize()
		{
			// Empty text has nothing to measure, so the size stays as it is and no undo action is
			// opened.
			if( Text.Length > 0 )
			{
				ActionUtility.RaiseStartAtomicActionEvent( DiagramHostInstanceId, "Reset size", "Reset the size of the element to match the size of the displayed text" );
				bool execute = true;
				try
				{
					// The current width is measured in points because the Graphics object below
					// also uses points. That width sets the wrap width when wrapping is on.
					SizeF virtualSize = this.InternalLayoutRectangle.Size.ToSizeF( MeasurementUnitType.Point );

					// The small bitmap only supplies a Graphics object that can measure text. Its
					// pixel size does not affect the result.
					using( Bitmap bmp = new Bitmap( 10, 10 ) )
					{
						using( Graphics g = Graphics.FromImage( bmp ) )
						{
							g.PageUnit = GraphicsUnit.Point;
							if( Style.TextProperties.Wrap )
							{
								// With wrapping on, the text is measured against the current width
								// rounded down. For example, 120.7 points becomes a wrap width of
								// 120. Only the height can then grow freely.
								virtualSize = g.MeasureString( Text, Style.TextProperties.Font, ( int )System.Math.Floor( virtualSize.Width ) );
							}
							else
							{
								virtualSize = g.MeasureString( Text, Style.TextProperties.Font );
							}
						}
					}

					MeasurementUnitType widthUnitType = Width.UnitType;
					// The measured sizes are rounded up so the text is not clipped. For example,
					// 53.2 by 14.1 points becomes 54 by 15 points. The values are then converted
					// back to the element's existing width and height units.
					IMeasurementUnit virtualWidthMU = new MeasurementUnit( MeasurementUnit.ConvertValue( System.Math.Ceiling( virtualSize.Width ), MeasurementUnitType.Point, widthUnitType ), widthUnitType );
					MeasurementUnitType heightUnitType = Height.UnitType;
					IMeasurementUnit virtualHeightMU = new MeasurementUnit( MeasurementUnit.ConvertValue( System.Math.Ceiling( virtualSize.Height ), MeasurementUnitType.Point, heightUnitType ), heightUnitType );

					Size2D newVirtualSize = CoordinateConverter.PageToContainer( this, new Size2D( virtualWidthMU, virtualHeightMU ) );

					this.Size = newVirtualSize;

					// The margins are cleared because the new size already fits the text exactly.
					Style.TextProperties.Margins = Margins2DExtended.Empty;
				}
				catch
				{
					// If the step fails, the atomic action is closed as cancelled and the
					// exception is passed on.
					execute = false;
					throw;
				}
				finally
				{
					ActionUtility.RaiseEndAtomicActionEvent( DiagramHostInstanceId, !execute );
				}
			}
		}

		/// <summary>
		/// Scales the path for the offset distance specified.
		/// </summary>
		/// <param name="scaleX">Scale in x direction.</param>
		/// <param name="scaleY">Scale in y direction.</param>
		/// <param name="point">Point whose coordinates were used when scale was altering cursor to match sizing handle.</param>
		/// <returns>True if scale successfully completed, false otherwise.</returns>
		public override bool Scale( float scaleX, float scaleY, Point2D point )
		{
			if( ( scaleX != 1 ) || ( scaleY != 1 ) )
			{
				// This is how we make sure Scale is validated
				if( !CanScale( scaleX, scaleY, point ) )
				{
					return false;
				}

				// Scale internal elements
				point = GetInvertedPoint( point );

				Rectangle2D r = InternalLayoutRectangle;
				r.Scale( scaleX, scaleY, point );

				InternalLayoutRectangle = r;
			}
			return true;
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		/// <param name="archive">The archive to serialize to.</param>
		[Description( "Serializes the data part for the element." )]
		protected override void SerializeData( StructuredSerializationArchive archive )
		{
			base.SerializeData( archive );

			archive.WriteVersion( 1, 0, 0, 1 );
			DomSerializationHelper.WriteRectangle2D( archive, layoutRect );
		}

		#endregion

		// Public and Protected virtual methods
		#region Public and Protected virtual methods

		/// <summary>
		/// Changes page scale.
		/// </summary>
		protected override void OnPageScaleChanged()
		{
			// During deserialization the geometry is already marked stale by DeserializeData.
			if( !Deserializing )
			{
				NeedUpdateInternalGeometry = true;
			}

			base.OnPageScaleChanged();
		}

		/// <summary>
		/// Property changed handler.
		/// </summary>
		/// <param name="source">The source of the property change.</param>
		/// <param name="e">Event args containing the property changed event.</param>
		protected override void OnPropertyChanged( BaseObject source, PropertyChangedEventArgs e )
		{
			if( !Deserializing && ( source == this ) && ( e.PropertyName == "Text" ) )
			{
				NeedUpdateInternalGeometry = true;
			}

			base.OnPropertyChanged( source, e );
		}

		/// <summary>
		/// This method is called when a property value is changed on the style PropertyMap
		/// </summary>
		/// <param name="sender">The object originating the event.</param>
		/// <param name="e">An event details object.</param>
		protected override void OnStyleChanged( object sender, StylePropertyValueChangedEventArgs e )
		{
			// Only text property changes affect the paragraph layout, so other style changes keep
			// the cached geometry.
			if( !Deserializing && ( e.Source.Parent is TextProperties ) )
			{
				NeedUpdateInternalGeometry = true;
			}

			base.OnStyleChanged( sender, e );
		}

		#endregion

		#region Public and Protected virtual properties

		/// <summary>
		/// Element bounding rectangle.
		/// </summary>
		[Recordable( false )]
		[Browsable( false )]
		[Hookable( false )]
		public override Rectangle2D Bounds
		{
			get
			{
				if( this.Disposed || this.Disposing )
				{
					return Rectangle2D.Empty;
				}

				if( Cache.Contains( "Bounds" ) )
				{
					return ( Rectangle2D )Cache[ "Bounds" ];
				}

				Rectangle2D bounds = GetTransformedGeometryPrimitiveBounds( InternalLayoutRectangle );
				// The base bounds, which include the text area, are only added when margins can
				// move the text outside the layout rectangle.
				if( ( Text.Length > 0 ) && !Style.TextProperties.Margins.IsEmpty )
				{
					// unions text position so that the text position is also taken into consideration when calculating bounds
					// when text position is empty there is no need to to this, since text bounding rectangle overlaps with layout rect

					// get transformed geometry text bounds
					bounds.Union( base.Bounds );
				}

				Cache.Add( "Bounds", bounds, true );

				return bounds;
			}
		}

		/// <summary>
		/// The type name used in approriate UI.
		/// </summary>
		[Browsable( false )]
		public override String FriendlyTypeName
		{
			get
			{
				// derived types should use default friendly type name
				String friendlyType = ( "ParagraphText" );
				String defaultName = base.FriendlyTypeName;
				// A derived type whose base name differs from its type name keeps that name.
				// Otherwise "ParagraphText" is shown.
				if( defaultName != GetType().Name )
				{
					friendlyType = defaultName;
				}
				return friendlyType;
			}
		}

		/// <summary>
		/// Shape type.
		/// </summary>
		[Browsable( false )]
		public override ElementShapeType ShapeType
		{
			get
			{
				return ElementShapeType.TwoDimensional;
			}
		}

		/// <summary>
		/// Size.
		/// </summary>
		public override Size2D Size
		{
			get
			{
				return base.Size;
			}

			set
			{
				if( ( value.Width < MeasurementUnit.Empty ) || ( value.Height < MeasurementUnit.Empty ) )
				{
					throw new ArgumentException( "Element width and height must be non-negative.", "value" );
				}

				RaisePropertyChangingEvent( "Size" );

				// used to determine if actually set or only raised event
				bool actuallySet = true;

				if( Size != value )
				{
					// A new width over the current width gives the factor checked by CanScale.
					// When both are empty the factor is 1. When only one is empty no ratio exists,
					// so the factor is 0 and CanScale decides.
					float scaleX = ( !value.Width.IsEmpty && !Width.IsEmpty ) ? ( float )new Scale( value.Width, Width ).Value : ( ( value.Width.IsEmpty && Width.IsEmpty ) ? 1.0f : 0 );
					float scaleY = ( !value.Height.IsEmpty && !Height.IsEmpty ) ? ( float )new Scale( value.Height, Height ).Value : ( ( value.Height.IsEmpty && Height.IsEmpty ) ? 1.0f : 0 );

					// Scaling is checked around the layout centre, and the rectangle below is
					// rebuilt from that same centre. A size change therefore grows or shrinks the
					// element evenly on each side.
					Point2D fixedPoint = GetTransformedPoint( this.InternalLayoutRectangle.Center );
					bool performScale = false;
					// If the full change is rejected, width alone and then height alone are tried.
					// The axis that cannot change keeps its current size, so part of the request
					// can still apply.
					if( CanScale( scaleX, scaleY, fixedPoint ) )
					{
						//height and width changed
						performScale = true;
					}
					else if( CanScale( scaleX, 1.0f, fixedPoint ) )
					{
						//only width changed
						value.Height = Size.Height;
						scaleY = 1.0f;
						performScale = true;
					}
					else if( CanScale( 1.0f, scaleY, fixedPoint ) )
					{
						//only height changed
						value.Width = Size.Width;
						scaleX = 1.0f;
						performScale = true;
					}

					if( performScale )
					{
						// An empty layout rectangle has no meaningful centre, so it is placed at
						// the origin instead.
						if( InternalLayoutRectangle.IsEmpty )
							this.InternalLayoutRectangle = new Rectangle2D( Point2D.Empty, value );
						else
							this.InternalLayoutRectangle = Rectangle2D.FromCenter( this.InternalLayoutRectangle.Center, value );
					}
					else
					{
						// Nothing changed, but listeners that saw the Changing event still get a
						// matching Changed event.
						actuallySet = false;
					}

					if( !actuallySet )
					{
						RaisePropertyChangedEvent( "Size" );
					}
				}

				// The unit types are copied only when the size was set, and only from non-empty
				// sizes. An empty size never overwrites the stored unit type.
				if( actuallySet )
				{
					if( !value.Width.IsEmpty )
						WidthUnitType = ( int )value.Width.UnitType;
					if( !value.Height.IsEmpty )
						HeightUnitType = ( int )value.Height.UnitType;

					// this event notifies the ui that the event was SET (not just requested for the raisal)
					RaisePropertyChangedEvent( "Size" );
				}
			}
		}

		/// <summary>
		/// Geometry units. Unit type must inherit from BasicPrimitive.
		/// </summary>
		public override MeasurementUnitType UnitType
		{
			get
			{
				return layoutRect.GetUnitType();
			}

			set
			{
				RaisePropertyChangingEvent( "UnitType" );

				base.UnitType = value;

				layoutRect.SetUnitType( value );
				RaisePropertyChangedEvent( "UnitType" );
			}
		}

		#endregion
	}
}
