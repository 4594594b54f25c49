/*
 * Covers four jobs for a page. It works out where the rulers and their crossing box sit for a
 * render engine. It computes the page's bounding rectangle and the margins around it. It copies
 * page internals onto a shallow copy during cloning, and it implements IElementContainer so
 * element notifications reach the page. Most element notifications call the matching On handler
 * and, unless Deserializing is set, also update the dynamic guides, the hit testing grid, the
 * routing engine and the layout engine. Cloning follows one pattern for each sub-object: raise
 * PropertyChanging, unhook events, swap in a clone, rehook, then raise PropertyChanged.
 * Deserialization reads the collections part from a separate "Collections" file, pausing routing
 * while elements load and hooking events only at the end.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
	public partial class Page : BaseObject, IElementContainer, ITraversableHierarchicalObject, ICloneable {

		// rulers and grids

		/// <summary>
		/// Gets the region occupied by the horizontal ruler. If application is null, it will always return a non-empty region.
		/// </summary>
		/// <param name="engine"></param>
		/// <returns></returns>
		public virtual Rectangle2D CalculateHorizontalRulerArea( IRenderEngine engine ) {
			// Starts empty, so every early exit below reports no ruler.
			Rectangle2D ruler = Rectangle2D.Empty;
			
			// see if we are showing rulers globally
			if( Application != null && !Application.ShowRulers ) {
				return ruler;
			}

			// see if we are showing rulers on the given device
			if( !horzRuler.RenderVisibility[ engine.DeviceName ] ) {
                return ruler;
            }

			// Ruler sizes are converted through the zoom level with ZoomedToOriginal so they are
			// in the same units as the render area they are combined with.
			Rectangle2D renderArea = new Rectangle2D( engine.Graphics.RenderArea, engine.Graphics.UnitType );
			ZoomLevel zoomLevel = new ZoomLevel( engine.Graphics.ZoomLevel );
			// The vertical ruler's thickness comes from its Height property, so Height here is the
			// ruler's width across the screen.
			MeasurementUnit vertRulerWidth = zoomLevel.ZoomedToOriginal( vertRuler.Height );
			MeasurementUnit horzRulerHeight = zoomLevel.ZoomedToOriginal( horzRuler.Height );

			// When the vertical ruler is also shown, the horizontal ruler starts to the right of
			// it. For example, with a render area of (0, 0, 500 wide) and both rulers 20 thick,
			// the result is (20, 0, 480, 20). If the area is not wider than the vertical ruler,
			// the result stays empty.
			if( vertRuler.RenderVisibility[ engine.DeviceName ] ) {
				if( renderArea.Width > vertRulerWidth ) {
					ruler = new Rectangle2D( renderArea.Left + vertRulerWidth, renderArea.Top, renderArea.Width - vertRulerWidth, horzRulerHeight );
				}
				return ruler;
			}
			else {
				// With no vertical ruler, the horizontal ruler spans the full width of the render
				// area.
				return new Rectangle2D( renderArea.Left, renderArea.Top, renderArea.Width, horzRulerHeight );
			}
		}

		/// <summary>
		/// Calculates the page's bounding rectangle in world coordinates including page size, shadow, border, and scrollbar margins.
		/// </summary>
		/// <returns>The bounding rectangle</returns>
		public Rectangle2D CalculatePageBoundingRectangle() {
			// Same as the two-argument overload with includePage and includeContents both true.
			return CalculatePageBoundingRectangle( true );
		}

		/// <summary>
		/// Calculates the page's bounding rectangle in world coordinates including page size, shadow, border, and scroll bar margins.
		/// </summary>
		/// <returns>The bounding rectangle</returns>
		public virtual Rectangle2D CalculatePageBoundingRectangle( bool includeRulers ) {
			return CalculatePageBoundingRectangle( includeRulers, true, true );
		}

		/// <summary>
		/// Calculates the page's bounding rectangle in page coordinates including page size, shadow, border, and scroll bar margins.
		/// </summary>
		/// <returns>The bounding rectangle</returns>
		public virtual Rectangle2D CalculatePageBoundingRectangle( bool includeRulers, bool includePage, bool includeContents ) {
			// Stays empty if neither the page nor any visible element contributes, and then no
			// margins are added either.
			Rectangle2D boundingRect = Rectangle2D.Empty;

			// start out with the page size in world coords
			if( includePage ) {
				// The page rectangle is anchored at the origin and sized from the page's display
				// size.
				boundingRect = new Rectangle2D( Point2D.Empty, pageSize.DisplaySize.Size );
			}

			// union up the extenst of all the objects
			if( includeContents ) {
				// When includePage is false, the first visible element's rectangle seeds the
				// bounds and later ones are unioned into it.
				foreach( Element element in Elements ) {
					if( element.Visible ) {
						// Each element's render area is converted from world to page coordinates
						// before being combined.
						Rectangle2D elementRect = WorldToPage( element.GetRenderArea( typeof( ElementPoint ) ) );
						if( boundingRect.IsEmpty ) {
							boundingRect = elementRect;
						}
						else {
							boundingRect.Union( elementRect );
						}
					} // invisible elements should not change the extent of the page
				}
			}

			// inflate for border and shadow
			if( !boundingRect.IsEmpty ) {
				// Margins are applied only to a non-empty rectangle, so an empty page with no
				// visible contents stays Rectangle2D.Empty.
				Margins2D pageMargins = CalculatePageMargins( includeRulers );
				boundingRect.Inflate( pageMargins );
			}

			return boundingRect;
		}

		/// <summary>
		/// Gets the page's surrounding margins in world coordinates relative to the center of the page to include the border, shadow, and optionally the rulers.
		/// </summary>
		/// <returns>The margins required</returns>
		public virtual Margins2D CalculatePageMargins( bool includeRulers ) {
			// Only half of each side of the border is counted as margin.
			Margins2D borderSize = Border.CalculateBorderSize(); 
			MeasurementUnit borderLeft = borderSize.Left / 2;
			MeasurementUnit borderTop = borderSize.Top / 2;
			MeasurementUnit borderRight = borderSize.Right / 2;
			MeasurementUnit borderBottom = borderSize.Bottom / 2;
			Margins2D margins;

			// figure out the rulers
			if( includeRulers && ( Application != null && Application.ShowRulers ) ) {
				// Uses the page's own ZoomLevel, whereas the ruler-area methods build the zoom
				// level from the engine's graphics.
				ZoomLevel zoomLevel = ZoomLevel;

				if( VerticalRuler.RenderVisibility[ Application.PrimaryRenderDeviceName ] ) {
					MeasurementUnit vertRulerWidth = zoomLevel.ZoomedToOriginal( VerticalRuler.Height );
						
					// The vertical ruler widens the left margin and the horizontal ruler widens
					// the top margin, matching where the ruler-area methods place them.
					borderLeft += vertRulerWidth;
				}
				if( HorizontalRuler.RenderVisibility[ Application.PrimaryRenderDeviceName ] ) {
					MeasurementUnit horzRulerHeight = zoomLevel.ZoomedToOriginal( HorizontalRuler.Height );

					borderTop += horzRulerHeight;
				}
			}

			// make room for the shadow
			if( ShadowOffset.Width > MeasurementUnit.Empty ) {
				borderRight += ShadowOffset.Width;
			} 
			else {
				borderLeft -= ShadowOffset.Width;
			}
			if( ShadowOffset.Height > MeasurementUnit.Empty ) {
				borderBottom += ShadowOffset.Height;
			} 
			else {
				borderTop -= ShadowOffset.Height;
			}

			margins = new Margins2D( borderLeft, borderTop, borderRight, borderBottom );
			// Stamps the result with the page's unit type so callers can combine it with
			// page-space rectangles.
			margins.SetUnitType( PageUnitType );
			return margins;
		}

		/// <summary>
		/// Gets the region occupied by the box where the rulers cross and form a crossbar. If application is null, it will always return a non-empty region.
		/// </summary>
		/// <param name="engine"></param>
		/// <returns></returns>
		public virtual Rectangle2D CalculateRulersCrossbarBoxArea( IRenderEngine engine ) {
			// Empty unless both rulers are visible on this engine's device.
			Rectangle2D crossbarBox = Rectangle2D.Empty;

			// see if we are showing rulers
			if( Application == null || Application.ShowRulers ) {
				// see if both rulers are visible
				if( horzRuler.RenderVisibility[ engine.DeviceName ] && vertRuler.RenderVisibility[ engine.DeviceName ] ) {
					Rectangle2D renderArea = new Rectangle2D( engine.Graphics.RenderArea, engine.Graphics.UnitType );
					ZoomLevel zoomLevel = new ZoomLevel( engine.Graphics.ZoomLevel );
					MeasurementUnit vertRulerWidth = zoomLevel.ZoomedToOriginal( vertRuler.Height );
					MeasurementUnit horzRulerHeight = zoomLevel.ZoomedToOriginal( horzRuler.Height );

					// The box sits at the top-left corner of the render area. It is as wide as the
					// vertical ruler and as tall as the horizontal ruler, which is the corner left
					// out of both ruler areas.
					crossbarBox = new Rectangle2D( renderArea.Location, new Size2D( vertRulerWidth, horzRulerHeight ) );
				}
			}
			return crossbarBox;
		}

		/// <summary>
		/// Gets the region occupied by the vertical ruler. If application is null, it will always return a non-empty region.
		/// </summary>
		/// <param name="engine"></param>
		/// <returns></returns>
		public virtual Rectangle2D CalculateVerticalRulerArea( IRenderEngine engine ) {
			Rectangle2D ruler = Rectangle2D.Empty;

			// see if we are showing rulers globally
			if( Application!= null && !Application.ShowRulers ) {
				return ruler;
			}

			// see if we are showing rulers on the given device
			if( !vertRuler.RenderVisibility[ engine.DeviceName ] ) {
                return ruler;
			}

			Rectangle2D renderArea = new Rectangle2D( engine.Graphics.RenderArea, engine.Graphics.UnitType );
			ZoomLevel zoomLevel = new ZoomLevel( engine.Graphics.ZoomLevel );
			MeasurementUnit vertRulerWidth = zoomLevel.ZoomedToOriginal( vertRuler.Height );
			MeasurementUnit horzRulerHeight = zoomLevel.ZoomedToOriginal( horzRuler.Height );

			// This mirrors the horizontal ruler. When the horizontal ruler is shown, the vertical
			// ruler starts below it and is shortened by its height. If the area is not taller than
			// that ruler, the result stays empty.
			if( horzRuler.RenderVisibility[ engine.DeviceName ] ) {
				if( renderArea.Height > horzRulerHeight ) {
					ruler = new Rectangle2D( renderArea.Left, renderArea.Top + horzRulerHeight, vertRulerWidth, renderArea.Height - horzRulerHeight );
				}
				return ruler;
			}
			else {
				return new Rectangle2D( renderArea.Left, renderArea.Top, vertRulerWidth, renderArea.Height );
			}
		}

		// cloning

		public virtual void CloneContentsToPage( Page sourcePage ) {
			// Layers are brought over first, so matching layers by name exist before the elements
			// are pasted.
			foreach( Layer layer in sourcePage.Layers ) {
				CloneLayerToPage( layer );
			}
			// Elements are pasted from the last index to the first.
			for( int index = sourcePage.Elements.Count - 1; index >= 0; index-- ) {
				CloneElementToPage( sourcePage.Elements[ index ] );
			}
		}

		public virtual Element CloneElementToPage( Element element ) {
			// Copies the element through its clipping data and pastes that into this page. The
			// pasted result is returned, not the element passed in.
			ElementClippingData clippingData = element.GetClippingData();
			// The paste starts at a context depth of zero and updates it by reference.
			int contextDepth = 0;
			return clippingData.Paste( this, ref contextDepth );
		}

		/// <summary>
		/// Here sourcePage is the shallow copy passed in. This page supplies the values, and each
		/// reference-type member is replaced on the copy with a clone so the two pages do not share
		/// it.
		/// </summary>
		protected override void CloneInternals( BaseObject shallowCopy, bool resetNontransferableData ) {
			base.CloneInternals( shallowCopy, resetNontransferableData );

			// Anything other than a Page gets only the base class handling.
			if( shallowCopy is Page ) {
				Page sourcePage = shallowCopy as Page;

				sourcePage.CoordinateSystem = CoordinateSystem;
				if( pageSize != null ) {
					sourcePage.PageSize = (PageSize)pageSize.Clone();
				}
				if( pageView != null ) {
					// The PageView is replaced with events unhooked, and its Owner is pointed at
					// the copy before hooking, so the copy's handlers see only the cloned view.
					sourcePage.RaisePropertyChangingEvent( "PageView" );
					sourcePage.UnhookPageViewEvents();
					sourcePage.pageView = (PageView)pageView.Clone();
					sourcePage.pageView.Owner = sourcePage;
					sourcePage.HookPageViewEvents();
					sourcePage.RaisePropertyChangedEvent( "PageView" );
				}
				if( background != null ) {
					sourcePage.Background = (Background)background.Clone();
				}
				if( border != null ) {
					sourcePage.Border = (Border)border.Clone();
				}
				if( guideOutlineProperties != null ) {
					sourcePage.GuideOutlineProperties = (OutlineProperties)guideOutlineProperties.Clone();
				}
				sourcePage.ShadowOffset = shadowOffset;
				// Rulers, grids and guides all follow the same steps. Raise Changing, unhook the
				// copy's handlers from the inherited reference, and register that reference with
				// DisposableObjects under the copy's Root. Then clone, rehook and raise Changed.
				if( horzRuler != null ) {
					sourcePage.RaisePropertyChangingEvent( "HorizontalRuler" );
					sourcePage.UnhookHorizontalRulerEvents();
					if( sourcePage.horzRuler != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.horzRuler, false );
					}
					sourcePage.horzRuler = (Ruler)horzRuler.Clone();
					sourcePage.HookHorizontalRulerEvents();
					sourcePage.RaisePropertyChangedEvent( "HorizontalRuler" );
				}
				if( vertRuler != null ) {
					sourcePage.RaisePropertyChangingEvent( "VerticalRuler" );
					sourcePage.UnhookVerticalRulerEvents();
					if( sourcePage.vertRuler != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.vertRuler, false );
					}
					sourcePage.vertRuler = (Ruler)vertRuler.Clone();
					sourcePage.HookVerticalRulerEvents();
					sourcePage.RaisePropertyChangedEvent( "VerticalRuler" );
				}
				if( horzGrid != null ) {
					sourcePage.RaisePropertyChangingEvent( "HorizontalGrid" );
					sourcePage.UnhookHorizontalGridEvents();
					if( sourcePage.horzGrid != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.horzGrid, false );
					}
					sourcePage.horzGrid = (Grid)horzGrid.Clone();
					sourcePage.HookHorizontalGridEvents();
					sourcePage.RaisePropertyChangedEvent( "HorizontalGrid" );
				}
				if( vertGrid != null ) {
					sourcePage.RaisePropertyChangingEvent( "VerticalGrid" );
					sourcePage.UnhookVerticalGridEvents();
					if( sourcePage.vertGrid != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.vertGrid, false );
					}
					sourcePage.vertGrid = (Grid)vertGrid.Clone();
					sourcePage.HookVerticalGridEvents();
					sourcePage.RaisePropertyChangedEvent( "VerticalGrid" );
				}
				if( horzGuides != null ) {
					sourcePage.RaisePropertyChangingEvent( "HorizontalGuides" );
					sourcePage.UnhookHorizontalGuidesEvents();
					if( sourcePage.horzGuides != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.horzGuides, false );
					}
					sourcePage.horzGuides = (GuideCollection)horzGuides.Clone();
					sourcePage.HookHorizontalGuidesEvents();
					sourcePage.RaisePropertyChangedEvent( "HorizontalGuides" );
				}
				if( vertGuides != null ) {
					sourcePage.RaisePropertyChangingEvent( "VerticalGuides" );
					sourcePage.UnhookVerticalGuidesEvents();
					if( sourcePage.vertGuides != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.vertGuides, false );
					}
					sourcePage.vertGuides = (GuideCollection)vertGuides.Clone();
					sourcePage.HookVerticalGuidesEvents();
					sourcePage.RaisePropertyChangedEvent( "VerticalGuides" );
				}
				// Snapping strength and points are assigned to the fields directly between the
				// Changing and Changed events, with no hook calls.
				sourcePage.SnapTo = snapTo;
				sourcePage.RaisePropertyChangingEvent( "SnappingStrength" );
				sourcePage.snappingStrength = snappingStrength.Clone() as SnappingStrength;
				sourcePage.RaisePropertyChangedEvent( "SnappingStrength" );
				sourcePage.RaisePropertyChangingEvent( "SnappingPoints" );
				sourcePage.snappingPoints = snappingPoints.Clone() as SnappingPoints;
				sourcePage.RaisePropertyChangedEvent( "SnappingPoints" );
				sourcePage.LayoutDirection = layoutDirection;
				if( spacing != null ) {
					sourcePage.RaisePropertyChangingEvent( "Spacing" );
					if( sourcePage.spacing != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.spacing, false );
					}
					// Spacing gets the copy as its Owner but has no event hooks to swap.
					sourcePage.spacing = (Spacing)spacing.Clone();
					sourcePage.spacing.Owner = sourcePage;
					sourcePage.RaisePropertyChangedEvent( "Spacing" );
				}
				if( layers != null ) {
					// ActiveLayers is raised around Layers because the active set is rebuilt from
					// the newly cloned layers.
					sourcePage.RaisePropertyChangingEvent( "ActiveLayers" );
					sourcePage.RaisePropertyChangingEvent( "Layers" );
					sourcePage.UnhookLayersEvents();
					if( sourcePage.layers != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.layers, false );
					}
					sourcePage.layers = (PageLayerCollection)layers.Clone();
					sourcePage.layers.Owner = sourcePage;
					// user may put this on the clipboard without any layers open (typically only for a layer) - so check for active layers
					if( activeLayers != null ) {
						sourcePage.UnhookActiveLayersEvents();
						if( sourcePage.activeLayers != null ) {
							DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.activeLayers, false );
						}
						sourcePage.activeLayers = new ActiveLayerCollection( sourcePage );
						foreach( Layer layer in activeLayers ) {
							sourcePage.activeLayers.Add( sourcePage.layers[ layers.IndexOf( layer ) ] );
						}
						sourcePage.HookActiveLayersEvents();
					}
					sourcePage.HookLayersEvents();
					sourcePage.RaisePropertyChangedEvent( "Layers" );
					sourcePage.RaisePropertyChangedEvent( "ActiveLayers" );
				}
				if( elements != null ) {
					sourcePage.RaisePropertyChangingEvent( "Elements" );
					sourcePage.UnhookElementsEvents();
					// Dynamic guides come from the elements, so they are removed before the
					// element collection is swapped and rebuilt from the new elements afterwards.
					sourcePage.RemoveAllDynamicGuides();
					if( sourcePage.elements != null ) {
						DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.elements, false );
					}
					sourcePage.elements = (ContainerElementCollection)elements.Clone();
					sourcePage.elements.Owner = sourcePage;
					// Special fixup on references after clone (which clones by MemberwiseClone)
					FixupReferences(this, sourcePage);
					sourcePage.HookElementsEvents();
					sourcePage.BuildDynamicGuides();
					sourcePage.RaisePropertyChangedEvent( "Elements" );
				}
				// user may put this on the clipboard when no elements are selected - we want to unhook but not clone
				sourcePage.RaisePropertyChangingEvent( "SelectedElements" );
				// The selection is never cloned; the copy always ends with no selected elements
				// and no last selection.
				sourcePage.UnhookSelectedElementsEvents();
				if( sourcePage.selectedElements != null ) {
					DisposableObjects.AddDisposableObject(sourcePage.Root, sourcePage.selectedElements, false );
				}
				sourcePage.selectedElements = null;
				sourcePage.lastSelectedElements = null;
				sourcePage.RaisePropertyChangedEvent( "SelectedElements" );
				if( layoutEngine != null ) {
					// Engines are cloned with the copy as their page, and a missing engine on this
					// page clears the copy's engine.
					sourcePage.LayoutEngine = layoutEngine.Clone( sourcePage );
				}
				else {
					sourcePage.LayoutEngine = null;
				}
				if( routingEngine != null ) {
					sourcePage.RoutingEngine = routingEngine.Clone( sourcePage );
				}
				else {
					sourcePage.RoutingEngine = null;
				}
				// drop the copied hit testing grid
				if( sourcePage.hitTestingGrid != null ) {
					// The copy's hit testing grid is disposed and left null rather than cloned.
					sourcePage.hitTestingGrid.Dispose();
					sourcePage.hitTestingGrid = null;
				}

				// Serialization flags are copied one entry at a time, with string keys and bool
				// values.
				sourcePage.needsSerialization.Clear();
				foreach( DictionaryEntry fileEntry in needsSerialization ) {
                    sourcePage.needsSerialization.Add( (string)fileEntry.Key, (bool)fileEntry.Value );
				}

				// Only when the caller asks for a reset does the copy lose its Document.
				// CopyInternalData passes false, so it keeps it.
				if( resetNontransferableData ) {
					sourcePage.Document = null;
				}
			}
		}

		public virtual Layer CloneLayerToPage( Layer layer ) {
			// fetch the layer off our colleciton if we have one there
			Layer pageLayer = Layers[ layer.Name ];

			if( pageLayer == null ) {
				// A new layer is unlocked while it is added, then its original Locked state is
				// restored.
				pageLayer = layer.Clone() as Layer;
				bool locked = pageLayer.Locked;
				pageLayer.Locked = false;
				Layers.Add( pageLayer );
				pageLayer.Locked = locked;
			}
			// Runs for both new and existing layers.
			pageLayer.CloneContentsToLayer( layer );
			return pageLayer;
		}

		[Description( "Completes an object-specific context menu for a given context." )]
		public override void CompleteContextMenu( IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu ) {
			base.CompleteContextMenu( activeObjects, context, interactiveLogicalLocation, menu );

			// Runs after the base class has filled the menu, so filter handlers see the completed
			// menu.
			RaiseContextMenuFilter( this, activeObjects, context, interactiveLogicalLocation, menu );
		}

		/// <summary>
		/// Copies every internal of pageFrom onto pageTo using the same logic as cloning, keeping
		/// pageTo's Document. Both arguments are required.
		/// </summary>
		protected internal static void CopyInternalData( Page pageFrom, Page pageTo ) {
			if( pageFrom == null ) {
				throw new ArgumentNullException( "pageFrom" );
			}
			if( pageTo == null ) {
				throw new ArgumentNullException( "pageTo" );
			}
			pageFrom.CloneInternals( pageTo, false );
		}

		#region IElementContainter Members

		void IElementContainer.AddElement( Element element ) {
			// The handler runs first. Page-side bookkeeping is skipped while deserializing,
			// because DeserializeCollections builds guides after loading.
			OnAddElement( element );
			if( !Deserializing ) {
				// setup a dynamic guide using this objects location as a source
				if( !element.PreservePageDataOnContainerChange && element.Behavior.DynamicGuides ) {
					AddDynamicGuides( element );
				}

				if( hitTestingGrid != null ) {
					hitTestingGrid.AddElement( element );
				}
				if( routingEngine != null ) {
					routingEngine.AddElement( this, element );
				}
				if( layoutEngine != null ) {
					layoutEngine.AddElement( this, element );
				}
			}
		}

		IGeometryPrimitive IElementContainer.CartesianToContainer( IGeometryPrimitive primitive ) {
			// A null transform queue means no conversion, and the input is returned unchanged.
			TransformOperationQueue queue = CartesianToContainerTransforms;
			if( queue != null ) {
				primitive = primitive.Transform( queue );
				// A transformed primitive that is disposable is registered with DisposableObjects
				// under the page's Root, with the flag set to true.
				if( primitive is IDisposable ) {
					DisposableObjects.AddDisposableObject( Root, ( primitive as IDisposable ), true );
				}
			}
			return primitive;
		}

		Point2D IElementContainer.CartesianToContainer( Point2D point ) {
			TransformOperationQueue queue = CartesianToContainerTransforms;
			if( queue == null ) {
				return point;
			}
			// Points go through TransformPoint, while sizes go through TransformVector.
			return queue.TransformPoint( point );
		}

		Rectangle2D IElementContainer.CartesianToContainer( Rectangle2D rect ) {
			TransformOperationQueue queue = CartesianToContainerTransforms;
			if( queue == null ) {
				return rect;
			}
			return (Rectangle2D)rect.Transform( queue );
		}

		Size2D IElementContainer.CartesianToContainer( Size2D size ) {
			TransformOperationQueue queue = CartesianToContainerTransforms;
			if( queue == null ) {
				return size;
			}
			// Sizes are treated as vectors, so they are transformed with TransformVector rather
			// than as positions.
			return (Size2D)queue.TransformVector( size );
		}

		Element IElementContainer.CloneElementToContainer( Element element ) {
			// The page pastes the element through the same clipping-data path as
			// CloneElementToPage.
			return CloneElementToPage( element );
		}

		IGeometryPrimitive IElementContainer.ContainerToCartesian( IGeometryPrimitive primitive ) {
			TransformOperationQueue queue = ContainerToCartesianTransforms;
			if( queue != null ) {
				primitive = primitive.Transform( queue );
				if( primitive is IDisposable ) {
					DisposableObjects.AddDisposableObject( Root, ( primitive as IDisposable ), true );
				}
			}
			return primitive;
		}

		Point2D IElementContainer.ContainerToCartesian( Point2D point ) {
			TransformOperationQueue queue = ContainerToCartesianTransforms;
			if( queue == null ) {
				return point;
			}
			return queue.TransformPoint( point );
		}

		Rectangle2D IElementContainer.ContainerToCartesian( Rectangle2D rect ) {
			TransformOperationQueue queue = ContainerToCartesianTransforms;
			if( queue == null ) {
				return rect;
			}
			return (Rectangle2D)rect.Transform( queue );
		}

		Size2D IElementContainer.ContainerToCartesian( Size2D size ) {
			TransformOperationQueue queue = ContainerToCartesianTransforms;
			if( queue == null ) {
				return size;
			}
			return (Size2D)queue.TransformVector( size );
		}

		IGeometryPrimitive IElementContainer.ContainerToWorld( IGeometryPrimitive primitive ) {
			// For a page, container coordinates are world coordinates, so the World and Container
			// conversions return their input.
			return primitive;
		}

		Point2D IElementContainer.ContainerToWorld( Point2D point ) {
			return point;
		}

		Size2D IElementContainer.ContainerToWorld( Size2D size ) {
			return size;
		}

		void IElementContainer.Dissolve() {
			// The page is the top container, so asking it to dissolve always throws.
			throw new Exception( "Page should never be dissolved." );
		}

		void IElementContainer.ElementRenderAreaChanged( Element element ) {
			OnElementRenderAreaChanged( element );
			
			if( !Deserializing ) {
				// Only elements that sit directly on this page and do not preserve page data
				// update the hit testing grid.
				if( element.Container == this && !element.PreservePageDataOnContainerChange && hitTestingGrid != null ) {
					hitTestingGrid.ElementRenderAreaChanged(element);
				}
			}
		}

		/// <summary>
		/// Before a change, the grid is updated before the handler runs; after a change
		/// (ElementRenderAreaChanged), the handler runs first.
		/// </summary>
		void IElementContainer.ElementRenderAreaChanging( Element element ) {
			if( !Deserializing ) {
				if( element.Container == this && !element.PreservePageDataOnContainerChange && hitTestingGrid != null ) {
					hitTestingGrid.ElementRenderAreaChanging(element);
				}
			}

			OnElementRenderAreaChanging( element );
		}

		void IElementContainer.ElementsConnected( Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint ) {
			OnElementsConnected( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
			if( !Deserializing ) {
				if( layoutEngine != null ) {
					// Only the layout engine is told about connections, and only once they are
					// done; the Connecting and Disconnecting calls just reach their handlers.
					layoutEngine.ElementsConnected( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
				}
			}
		}

		void IElementContainer.ElementsConnecting( Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint ) {
			OnElementsConnecting( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
		}

		void IElementContainer.ElementsDisconnected( Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint ) {
			OnElementsDisconnected( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
			if( !Deserializing ) {
				if( layoutEngine != null ) {
					layoutEngine.ElementsDisconnected( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
				}
			}
		}

		void IElementContainer.ElementsDisconnecting( Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint ) {
			OnElementsDisconnecting( element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint );
		}

		void IElementContainer.ElementSelectedStateChanged( Element element ) {
			OnElementSelectedStateChanged( element );
		}

		void IElementContainer.ElementSelectedStateChanging( Element element ) {
			OnElementSelectedStateChanging( element );
		}

		/// <summary>
		/// This is paired with ElementSizePositionChanging, which removes the element's guides
		/// before the move; here they are added back at the new position.
		/// </summary>
		void IElementContainer.ElementSizePositionChanged( Element element ) {
			OnElementSizePositionChanged( element );
			if( !Deserializing ) {
				if( !element.PreservePageDataOnContainerChange ) {
					if( routingEngine != null ) {
						routingEngine.ElementSizePositionChanged( element );
					}
					if( layoutEngine != null ) {
						layoutEngine.ElementSizePositionChanged( element );
					}

					// automatically update any page guides that may be missing from my new base location
					if( element.Behavior.DynamicGuides ) {
						AddDynamicGuides( element );
					}
				}
			}
		}

		void IElementContainer.ElementSizePositionChanging( Element element ) {
			if( !Deserializing ) {
				// remove my guides first since I might move
				if( !element.PreservePageDataOnContainerChange && element.Behavior.DynamicGuides) {
					RemoveDynamicGuides( element );
				}
			}
			OnElementSizePositionChanging( element );
		}

		void IElementContainer.ElementVisibilityChanged( Element element ) {
			// Only elements directly in this page notify the routing engine, layout engine and
			// grid. The handler runs last and is called even during deserialization.
			if( !Deserializing ) {
				if( element.Container == this ) {
					if( RoutingEngine != null ) {
						RoutingEngine.ElementVisibilityChanged( element );
					}
					if( LayoutEngine != null ) {
						LayoutEngine.ElementVisibilityChanged( element );
					}
					if( hitTestingGrid != null ) {
						hitTestingGrid.ElementVisibilityChanged( element );
					}
				}
			}
			OnElementVisibilityChanged( element );
		}

		void IElementContainer.ElementVisibilityChanging( Element element ) {
			OnElementVisibilityChanging( element );
		}

		void IElementContainer.RemoveElement( Element element ) {
			// This mirrors AddElement: page-side data is removed before OnRemoveElement runs, and
			// nothing is done while deserializing.
			if( !Deserializing ) {
				if( !element.PreservePageDataOnContainerChange && element.Behavior.DynamicGuides ) {
					RemoveDynamicGuides( element );
				}
				if( hitTestingGrid != null ) {
					hitTestingGrid.RemoveElement( element );
				}
				if( routingEngine != null ) {
					routingEngine.RemoveElement( this, element );
				}
				if( layoutEngine != null ) {
					layoutEngine.RemoveElement( this, element );
				}
			}
			OnRemoveElement( element );
		}

		IGeometryPrimitive IElementContainer.WorldToContainer( IGeometryPrimitive primitive ) {
			return primitive;
		}
		
		Point2D IElementContainer.WorldToContainer( Point2D point ) {
			return point;
		}

		Size2D IElementContainer.WorldToContainer( Size2D size ) {
			return size;
		}

		#endregion

		// serialization

		[Description( "Deserializes the requested parts." )]
		public override void Deserialize( StructuredDeserializationArchive archive, int parts ) {
			// Parts is a bit mask. Bit 2 is the collections part, which is loaded here on top of
			// whatever the base class reads.
			base.Deserialize( archive, parts );

			DocumentFile file = null;
			try {
				// deserialize collections part
				if( ( parts & 2 ) == 2 && ( DeserializedParts & 2 ) != 2 ) {
					// The collections live in a sibling file named "Collections" next to the
					// object info file, read with the same archive context.
					file = archive.Context.ObjectInfoFile.Parent.OpenFile( "Collections" );
					StructuredDeserializationArchive collectionsArchive = new StructuredDeserializationArchive( file.Stream, archive.Context );
					DeserializeCollections( collectionsArchive );
					DeserializedParts |= 2;
					DirtyParts &= ~2;
				}
			}
			finally {
				// The file is closed even if reading throws. In that case the part flags are left
				// unchanged, so a later call retries.
				if( file != null ) {
					file.Close();
				}
			}
		}

		[Description( "Deserializes the collections part for the page." )]
		protected virtual void DeserializeCollections( StructuredDeserializationArchive archive ) {
			// The version is read first, and it decides which optional objects follow in the
			// stream.
			int classVersion = archive.ReadVersion( 1, 0, 0, 2 );

			// we need to do this stuff since we will add stuff to the hit testing grid and possibly the unconnected queue
			if( classVersion >= DottedVersion.BuildVersion( 1, 0, 0, 2 ) ) {
				routingEngine = archive.ReadObject() as IRoutingEngine;
			}
			else {
				routingEngine = BuildRoutingEngine();
			}
			// stop this from happening repeatedly
			if( RoutingEngine != null ) {
				// Routing is paused while elements are read and guides are built, and resumed
				// afterwards.
				RoutingEngine.Pause();
			}

			// The read order is routing engine (if stored), elements, layers, active layers, then
			// layout engine (if stored). The stream's layout depends on this order.
			elements = archive.ReadObject() as ContainerElementCollection;
			layers = archive.ReadObject() as PageLayerCollection;
			activeLayers = archive.ReadObject() as ActiveLayerCollection;
			if( classVersion >= DottedVersion.BuildVersion( 1, 0, 0, 1 ) ) {
				layoutEngine = archive.ReadObject() as ILayoutEngine;
			}
			// build up dynamic guides
			BuildDynamicGuides();
			if( RoutingEngine != null ) {
				RoutingEngine.Resume();
			}
			// Event hooks are attached only after all collections and engines are in place.
			HookElementsEvents();
			HookLayersEvents();
			HookActiveLayersEvents();
			HookLayoutEngineEvents();
			HookRoutingEngineEvents();
		}
	}
}
