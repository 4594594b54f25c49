using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Xml.Serialization;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a diagram element. This is a base class for all types of diagram elements.
	/// </summary>
	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject
	{	
		/// <summary>
		/// Unhooks the connection points events.
		/// </summary>
		protected virtual void UnhookConnectionPointsEvents()
		{
			if (connectionPoints != null)
			{
				connectionPoints.CollectionChanging -= new CollectionChangeEventHandler(OnConnectionPointsCollectionChanging);
				connectionPoints.CollectionChanged -= new CollectionChangeEventHandler(OnConnectionPointsCollectionChanged);
				connectionPoints.PropertyChanging -= new PropertyChangedEventHandler(OnConnectionPointsPropertyChanging);
				connectionPoints.PropertyChanged -= new PropertyChangedEventHandler(OnConnectionPointsPropertyChanged);
			}
		}

		/// <summary>
		/// Unhooks the control points events.
		/// </summary>
		protected virtual void UnhookControlPointsEvents()
		{
			if (controlPoints != null)
			{
				controlPoints.CollectionChanging -= new CollectionChangeEventHandler(OnControlPointsCollectionChanging);
				controlPoints.CollectionChanged -= new CollectionChangeEventHandler(OnControlPointsCollectionChanged);
			}
		}

		protected virtual void UnhookLayersEvents()
		{
			if (layers != null)
			{
				layers.CollectionChanging -= new CollectionChangeEventHandler(OnLayersCollectionChanging);
				layers.CollectionChanged -= new CollectionChangeEventHandler(OnLayersCollectionChanged);
			}
		}

		protected virtual void UnhookPinPointEvents()
		{
			if (pinPoint != null)
			{
				pinPoint.PropertyChanging -= new PropertyChangedEventHandler(OnPinPointPropertyChanging);
				pinPoint.PropertyChanged -= new PropertyChangedEventHandler(OnPinPointPropertyChanged);
			}
		}

		/// <summary>
		/// Unhooks the plug points events.
		/// </summary>
		protected virtual void UnhookPlugPointsEvents()
		{
			if (plugPoints != null)
			{
				plugPoints.CollectionChanging -= new CollectionChangeEventHandler(OnPlugPointsCollectionChanging);
				plugPoints.CollectionChanged -= new CollectionChangeEventHandler(OnPlugPointsCollectionChanged);
			}
		}

		protected virtual void UnhookResizeHandlesEvents()
		{
			if (resizeHandles != null)
			{
				resizeHandles.CollectionChanging -= new CollectionChangeEventHandler(OnResizeHandlesCollectionChanging);
				resizeHandles.CollectionChanged -= new CollectionChangeEventHandler(OnResizeHandlesCollectionChanged);
			}
		}

		protected virtual void UnhookRotationPointsEvents()
		{
			if (rotationPoints != null)
			{
				rotationPoints.CollectionChanging -= new CollectionChangeEventHandler(OnRotationPointsCollectionChanging);
				rotationPoints.CollectionChanged -= new CollectionChangeEventHandler(OnRotationPointsCollectionChanged);
			}
		}
		
		/// <summary>
		/// Unhooks the element style events.
		/// </summary>
		protected virtual void UnhookStyleEvents()
		{
			if (style != null)
			{
				style.ValueChanging -= new StylePropertyValueChangedEventHandler(OnStyleChanging);
				style.ValueChanged -= new StylePropertyValueChangedEventHandler(OnStyleChanged);
			}
		}

		protected virtual void UnhookTransformQueueEvents()
		{
			if (transformQueue != null)
			{
				transformQueue.CollectionChanging -= new CollectionChangeEventHandler(OnTransformQueueCollectionChanging);
				transformQueue.CollectionChanged -= new CollectionChangeEventHandler(OnTransformQueueCollectionChanged);
			}
		}

		/// <summary>
		/// Called when the plug point has been unplugged from the connection point.
		/// </summary>
		/// <param name="plugPoint">The plug point.</param>
		/// <param name="connectionPoint">The connection point.</param>
		internal void UnpluggedFromConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
			if (plugPoint == null)
				throw new ArgumentNullException("plugPoint");
		
			// The plug point must belong to this element and the connection point to another one;
			// notification is raised before the connectivity handling.
			if (plugPoint.Owner != this)
				throw new ArgumentException("Specified plug point must be owned by this element", "plugPoint");

			if (connectionPoint == null)
				throw new ArgumentNullException("connectionPoint");

			if (connectionPoint.Owner == this)
				throw new ArgumentException("Specified connection point cannot be owned by this element", "connectionPoint");
		
			OnUnpluggedFromConnectionPoint(plugPoint, connectionPoint);
			
			HandleChangeInElementPointsConnectivity(plugPoint, connectionPoint, false, false);
		}


		internal void UnpluggingFromConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
			if (plugPoint == null)
				throw new ArgumentNullException("plugPoint");
		
			if (plugPoint.Owner != this)
				throw new ArgumentException("Specified plug point must be owned by this element", "plugPoint");

			if (connectionPoint == null)
				throw new ArgumentNullException("connectionPoint");

			if (connectionPoint.Owner == this)
				throw new ArgumentException("Specified connection point cannot be owned by this element", "connectionPoint");
		
			OnUnpluggingFromConnectionPoint(plugPoint, connectionPoint);
			
			HandleChangeInElementPointsConnectivity(plugPoint, connectionPoint, false, true);
		}


		/// <summary>
		/// Gets or sets the angle of rotation.
		/// </summary>
		/// <remarks>
		/// The Angle property returns the angle of rotation relative to the page. To rotate the element clockwise, 
		/// enter a positive value. To rotate the element counterclockwise, enter a negative value.
		/// </remarks>
		/// <value>The angle value.</value>
		[ Category("Size and location") ]
		[ Recordable(false) ]
		[ Description("Angle of rotation. To rotate the element clockwise, enter a positive value. To rotate the element counterclockwise, enter a negative value. The rotation is relative to the current location of the element's PinPoint.") ]
		[ Hookable(false) ]
		public IxdaLio.DrariRix.Measurement.Angle Angle
		{
			get
			{
				return angle;
			}
			set
			{
				if (angle != value)
				{
					// The stored angle is first converted to the unit of the new value so the
					// subtraction below works in one unit; the setter then applies only the
					// difference through Rotate.
					angle = new Angle(Angle.ConvertValue(angle, value.UnitType), value.UnitType);
					IxdaLio.DrariRix.Measurement.Angle deltaAngle = value - angle;

					Rotate(deltaAngle);
				}
			}
		}

		[ Browsable(false) ]
		[ Recordable(false) ]
		[ Hookable(false) ]
		[ XmlIgnore ]
		public override IDiagramHost Application
		{
			get
			{
				if (ProxyOwner != null)
					return ProxyOwner.Application;
				else
					return base.Application;
			}
			set
			{
				base.Application = value;
			}
		}

		/// <summary>
		/// Gets or sets the element behavior.
		/// </summary>
		/// <value>An instance of <see cref="ElementBehavior"/> type.</value>
		[ Category("Behavior") ]
		[ Recordable(true) ]
		[ Description("The set of properties that defines an element's interactive behavior.") ]
		[ Hookable(true) ]
		[ RefreshProperties(RefreshProperties.All) ]
		public ElementBehavior Behavior
		{
			get
			{
				return behavior;
			}
			set
			{
				if (behavior != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("Behavior");

					UnhookBehaviorEvents();

					// The replaced behaviour is not disposed here but handed to the disposable
					// list of the root, or of this element when it is a proxy.
					if (behavior != null)
						DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, behavior, false);
					
					behavior = value;
					
					// The new behaviour is marked for serialization only outside disposal.
					if (!Disposing)
						behaviorNeedsSerialization = true;
					
					HookBehaviorEvents();

					RaisePropertyChangedEvent("Behavior");
				}
			}
		}

		/// <summary>
		/// Returns a rectangle that represents the element's bounding rectangle.
		/// </summary>
		/// <remarks>
		/// This property returns a given element's _total_ bounding rectangle, as opposed to the Location
		/// property, which returns only the element's bounding box or various other
		/// element shapes. For example, the element's total bounding rectangle includes space for the element's 
		/// drop shadow, besides other occupied space.
		/// </remarks>
		/// <value>An instance of <see cref="Rectangle2D"/> type.</value>
		[ Hookable(false) ]
		[ Recordable(false) ]
		[ Browsable(false) ]
		public virtual Rectangle2D Bounds
		{
			get
			{
				// A disposed or disposing element reports an empty rectangle and never touches the
				// cache.
				if (Disposed || Disposing)
					return Rectangle2D.Empty;

				if (this.Cache.Contains("Bounds"))
					return (Rectangle2D) this.Cache["Bounds"];
	
				// The total bounds join the transformed geometry, the transformed frame rectangle
				// and, when needed, the text block; the result is cached under "Bounds".
				Rectangle2D rect = GetTransformedGeometryPrimitivesBounds(GetGeometry(false));

				IGeometryPrimitive framePrimitive = GetTransformedGeometryPrimitive(FrameRectangle);

				if (framePrimitive is Rectangle2D)
					rect.Union((Rectangle2D) framePrimitive);	

				if (Text.Length > 0)
				{
					// Added the element-type check to force including
					// the glued text into the bounds for connectors
					if (Style.TextProperties.Margins.IsEmpty == false
						|| ShapeType == ElementShapeType.OneDimensional)
					{
						// A temporary paragraph text is created with this element as proxy owner
						// so its geometry is measured in this element's context, and disposed
						// after the measurement.
						ElementParagraphText pt = new ElementParagraphText(Text, FrameRectangle);

						using (pt)
						{
							pt.ProxyOwner = this;
							ParagraphText paragraphText = pt.GetGeometry(true)[0] as ParagraphText;					
							rect.Union(GetTransformedGeometryPrimitiveBounds(paragraphText.MinBoundingRectangle));
						}
					}
				}
				
				this.Cache.Add("Bounds", rect, true);

				return (Rectangle2D) rect;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the move check is bypassed for the element.
		/// </summary>
		[ Recordable(true) ]
		protected internal bool BypassMoveCheck
		{
			get
			{
				return bypassMoveCheck;
			}
			set
			{
				if (bypassMoveCheck != value)
				{
					RaisePropertyChangingEvent("BypassMoveCheck");

					bypassMoveCheck = value;

					RaisePropertyChangedEvent("BypassMoveCheck");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the scale check is bypassed for the element.
		/// </summary>
		[ Recordable(true) ]
		protected internal bool BypassScaleCheck
		{
			get
			{
				return bypassScaleCheck;
			}
			set
			{
				if (bypassScaleCheck != value)
				{
					RaisePropertyChangingEvent("BypassScaleCheck");

					bypassScaleCheck = value;

					RaisePropertyChangedEvent("BypassScaleCheck");
				}
			}
		}

		/// <summary>
		/// Gets a collection of connection points.
		/// </summary>
		/// <value>Collection of ConnectionPoint objects.</value>
		[ InvalidateOnChanging(true) ]
		[ InvalidateOnChanged(true) ]
		[ Category("Element points") ]
		[ TypeConverter(typeof (NoNameExpandableObjectConverter)) ]
		[ Hookable(true) ]
		[ Description("The element's connection points. Connectors and other types of elements can be connected to the element via these connection points.") ]
		[ MergableProperty(false) ]
		public ConnectionPointCollection ConnectionPoints
		{
			get
			{
				// Built and hooked lazily on first access; while disposing or after disposal the
				// getter may return null.
				if ((connectionPoints == null) &&
					(!Disposed) &&
					(!Disposing))
				{
					connectionPoints = BuildConnectionPoints();

					HookConnectionPointsEvents();
				}
				
				return connectionPoints;
			}
		}

		/// <summary>
		/// Gets or changes the container within which the element resides.
		/// </summary>
		[ Description("The name of the diagram object that contains the element. Top level diagram elements are owned by a diagram page. An element can also be contained within a group, or other element containers.") ]
		[ RefreshProperties(RefreshProperties.All) ]
		[ Recordable(false)	 ]
		[ Category("Data")	 ]
		[ TypeConverter(typeof(ElementContainerConverter)) ]
		[ MergableProperty(false) ]
		[ Hookable(false) ]
		[ XmlIgnore ]
		public IElementContainer Container
		{
			get
			{
				if (ProxyOwner != null)
					return ProxyOwner.Container;
				else
					return container;
			}
			set
			{
				// The guard flag makes re-entrant sets during the change, such as those raised by
				// the collection removal or insertion below, fall through without effect; it is
				// cleared in the finally block even when the change fails.
				if (containerBeingChangedViaPropertyMutator == false &&
					container != value)
				{
					if (Container is Group && CanRemoveFromGroup() == false)
						throw new Exception("Element cannot be removed from the group");
				
					if (value is Group && CanAddToGroup() == false)
						throw new Exception("Element cannot be added to a group");
				
					containerBeingChangedViaPropertyMutator = true;

					// we must see if the element could possibly hold onto it's central
					// page data
					bool keepPageData = false;
					// Page data is kept only when the element stays on the same page, either
					// reassigned to that page or moved into an element on it; the flag is set here
					// and reset at the end only if this call set it.
					if (PreservePageDataOnContainerChange == false			// only if element has not preserved its data
						&& Page != null										// element has a page
						&& value != null)									// not removing from the page
					{
						if ((value is Page && value == Page)				// we are just reasigning to the same page
							|| (value is Element 
							&& ((Element) value).Page == Page))				// we are just re-asigning to the element
																			// glued to the same page
						{
							keepPageData = true;
							PreservePageDataOnContainerChange = true;
						}
					}

					bool containerChangedSuccessfully = true;

					// Collection-changed events of the old container are held back while the
					// changing notification is raised, so listeners see the property change before
					// any collection change.
					if (container != null)
						container.Elements.DelayCollectionChangedEvent(true, false);

					try
					{
						RaisePropertyChangingEvent("Container");
					}
					finally
					{
						if (container != null)
							container.Elements.DelayCollectionChangedEvent(false, false);
					}
	
					RaiseHierarchyChangingEvent();
				
					IElementContainer oldContainer = container;

					// The old index is captured before removal so a failed move can put the
					// element back at the same position.
					int oldContainerElementIndex = oldContainer == null ? -1 : oldContainer.Elements.IndexOf(this);

					bool isSelected = Selected;

					try
					{
						// Default is to append at the end of the new container; the branches below
						// adjust this from z-order when moving between an element and a page or
						// between two elements.
						int newPositionIndex = value == null ? -1 : value.Elements.Count;
					
						if (oldContainer is Element)
						{
							if (value is Element)
							{
								// If the new container is above the old one in z-order the element
								// goes on top of its new siblings, otherwise at the bottom.
								if ((value as Element).CompareZOrder(oldContainer as Element) > 0)
									newPositionIndex = value.Elements.Count;
								else
									newPositionIndex = 0;
							}
							else if (value is Page)
							{
								// Moving out of an element onto the page places the element next
								// to its former container; it goes after the container unless it
								// was the first child, in which case it takes the container's own
								// index.
								newPositionIndex = (oldContainer as Element).GetZOrder();

								if (oldContainer.Elements.IndexOf(this) != 0)
									newPositionIndex += 1;
							}
						}
						else if (oldContainer is Page && value is Element)
						{
							if ((value as Element).CompareZOrder(this) > 0)
								newPositionIndex = value.Elements.Count;
							else
								newPositionIndex = 0;
						}

						// detach the element from the old container
						if (container != null && container.Elements.Contains(this))
							container.Elements.Remove(this);

						container = value;
															
						// add to the new container
						if (value != null && value.Elements.Contains(this) == false)
						{
							value.Elements.InsertInternal(newPositionIndex, this);

							FinalizeForContainer(value);
						}
					}
					catch
					{
						// revert back
						containerChangedSuccessfully = false;

						if (value != null && value.Elements.Contains(this))
							value.Elements.Remove(this);

						container = oldContainer;

						if (oldContainer != null && !oldContainer.Elements.Contains(this))
						{
							oldContainer.Elements.InsertInternal(oldContainerElementIndex, this);

							FinalizeForContainer(oldContainer);
						}

						throw;
					}
					finally
					{
						// Removal from a container can clear the selection; it is restored when
						// the element still has a container.
						if (container != null && isSelected && !Selected)
							Selected = true;
						
						RaiseHierarchyChangedEvent();
					
						if (container != null)
							container.Elements.DelayCollectionChangedEvent(true, false);			
					
						try
						{
							RaisePropertyChangedEvent("Container");
						}
						finally
						{
							if (container != null)
								container.Elements.DelayCollectionChangedEvent(false, false);			
						}

						if (containerChangedSuccessfully)
						{
							// Only after a successful move, an old container that dissolves when
							// empty is dissolved when it has no elements left, or a group has only
							// one left; this is skipped during bulk update or while its collection
							// events are delayed.
							if (oldContainer != null && oldContainer.DissolveWhenEmpty && !oldContainer.AllowEmpty)
							{
								if (oldContainer.Elements.Count == 0 || (oldContainer is Group && oldContainer.Elements.Count == 1))
								{
									if (!oldContainer.BulkUpdate)
									{
										if (!oldContainer.Elements.IsCollectionChangedEventDelayed)
											oldContainer.Dissolve();
									}
								}
							}
						}

						if (keepPageData)
							PreservePageDataOnContainerChange = false;

						containerBeingChangedViaPropertyMutator = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets a collection of diagram element control points.
		/// </summary>
		/// <value>Collection of ControlPoint objects.</value>
		[ Browsable(false) ]
		[ Hookable(false) ]
		[ MergableProperty(false) ]
		public ControlPointCollection ControlPoints
		{
			get
			{
				if ((controlPoints == null) &&
					(!Disposed) &&
					(!Disposing))
				{
					controlPoints = BuildControlPoints();

					HookControlPointsEvents();
				}
				
				return controlPoints;
			}
		}

		/// <summary>
		/// Gets a description of this element (intended for use by the Toolbox editing and previews).
		/// </summary>
		/// <value>The elements descriptions.</value>
		[ Browsable(false) ]
		public virtual string Description
		{
			get
			{
				object [] attributes = GetType().GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes.Length > 0)
					return (attributes[0] as DescriptionAttribute).Description;
				else
					return FriendlyTypeName;
			}
		}

		/// <summary>
		/// Gets the document object that hosts this element.
		/// </summary>
		[ Browsable(false) ]
		[ Hookable(false) ]
		[ Recordable(false) ]
		public Document Document
		{
			get
			{
				Page page = Page;

				if (page != null)
					return page.Document;
				else
					return null;
			}
		}
		
		/// <summary>
		/// Gets a value indicating the rectangle that represents the element points origin in the coordinates relative to the element.
		/// </summary>
		[ Browsable(false) ]
		[ Hookable(false)	 ]
		[ Recordable(false) ]
		[ XmlIgnore ]
		protected internal virtual Rectangle2D ElementPointsOriginRectangle
		{
			get
			{
				return FrameRectangle;
			}
		}

		/// <summary>
		/// Gets or sets the end point for the element.
		/// </summary>
		/// <remarks>
		/// The EndPoint property returns the transformed coordinate of the middle of the right side of the element's frame.
		/// </remarks>
		/// <value>The <see cref="Point2D"/> object.</value>
		[ Description("The coordinates of the element's end point.") ]
		[ Recordable(false) ]
		[ BrowseInCartesianCoordinates(true) ]
		[ Browsable(false) ]
		[ Category("Size and location") ]
		[ Hookable(false) ]
		[ XmlIgnore ]
		public virtual Point2D EndPoint
		{
			get
			{
				Rectangle2D rect = FrameRectangle;
				Point2D endPoint = new Point2D(rect.Right, rect.Center.Y);
				return GetTransformedPoint(endPoint);
			}
			set
			{
				// Setting the end point changes the width to the start-to-end distance, moves the
				// element back so its start point stays fixed, then rotates about the start point
				// to aim at the new end.
				Point2D originalEndPoint = EndPoint;

				if (originalEndPoint != value)
				{
					Point2D originalStartPoint = StartPoint;
					
					MeasurementUnit originalElementLength = Width;

					MeasurementUnit newLength = new Line(value, originalStartPoint).Length;
					
					Width = newLength;

					// Because the element has been already rotated using the transform lists of Rotate,
					// we need to bring the point back to the unrotated location
					Point2D deltaStartPoint = originalStartPoint - StartPoint;

					Move(deltaStartPoint.X, deltaStartPoint.Y);

					if (newLength.IsEmpty == false)
					{
						// Now we need to rotate the element to match the start/end point
						Angle deltaAngle = Angle.Empty;
						// With zero original length there is no old direction to measure from, so
						// the angle is taken from a square of side twice the new length centred on
						// the target point, less the current angle plus 180 degrees.
						if (originalElementLength.IsEmpty)
						{
							// we have an empty lenght and therefore we need to calculate
							// the rotation by using the frame rect - thus making sure 
							// that source and target point make a straight line
							Angle rotatedAngle = Angle + Angle.Degree180;
							
							// need to build ane empty rect on the end point and use the target point to
							// determine the angle of rotation
							Rectangle2D rect = Rectangle2D.FromCenter(value, new Size2D(newLength * 2, newLength * 2));

							deltaAngle = Arc.CalculateAngle(originalStartPoint, rect) - rotatedAngle;
						}
						else
						{
							// With a non-zero length, the rotation is the angle swept from the old
							// end point to the new one around the start point.
							deltaAngle = Geometry2D.GenericGeometry2D.CalculateAngle(originalStartPoint, originalEndPoint, value);
						}

						// Rotation is skipped when the angle is empty or CanRotate refuses it,
						// leaving only the length change.
						if (!deltaAngle.IsEmpty)
						{
							if (CanRotate(deltaAngle, originalStartPoint))
								Rotate(deltaAngle, originalStartPoint);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the filter that the element is to apply to its geometry.
		/// </summary>
		/// <returns>An instance of the <see cref="LayerFilter"/> object.</returns>
		[ Category("Appearance") ]
		[ Hookable(false) ]
		[ Recordable(false) ]
		[ Description("Represents the layer filter that must be applied to the element.") ]
		[ Browsable(false) ]
		public virtual LayerFilter Filter
		{			
			get
			{
				// With no layers the filter is inherited from an element container; with one layer
				// that layer's filter is used.
				if (LayerCount == 0)
				{
					if (Container is Element)
						return (Container as Element).Filter;
					else
						return null;
				}
				else if (LayerCount == 1)
					return Layers[0].Filter;
				else
				{
					// With several layers the master layer's filter wins when set; otherwise the
					// first non-null filter is cloned and its empty foreground and background
					// colours are filled from later layers, stopping once both are set.
					if (MasterLayer != null && MasterLayer.Filter != null)
						return MasterLayer.Filter;
					
					LayerFilter returnFilter = null;

					foreach (Layer layer in this.Layers)
					{
						if (layer.Filter != null)
						{
							if (returnFilter == null)
							{
								// Cloned so filling in colours does not change the layer's own
								// filter.
								returnFilter = layer.Filter.Clone() as LayerFilter;
							}
							else
							{
								if (returnFilter.ForegroundColor == Color.Empty)
									returnFilter.ForegroundColor = layer.Filter.ForegroundColor;
								
								if (returnFilter.BackgroundColor == Color.Empty)
									returnFilter.BackgroundColor = layer.Filter.BackgroundColor;
							}

							if (returnFilter.ForegroundColor != Color.Empty
								&& returnFilter.BackgroundColor != Color.Empty)
							{
								break;
							}
						}
					}

					return returnFilter;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the element has been finalized for its container.
		/// </summary>
		[ Browsable(false) ]
		public bool FinalizedForContainer
		{
			get
			{
				return partOfDiagram;
			}
		}
		
		/// <summary>
		/// Gets a value indicating the rectangle that represents the element frame.
		/// </summary>
		[ Browsable(false) ]
		[ Hookable(false)	 ]
		[ Recordable(false) ]
		[ XmlIgnore ]
		protected internal virtual Rectangle2D FrameRectangle
		{
			get
			{
				if (Disposed || Disposing)		
					return Rectangle2D.Empty;

				if (this.Cache.Contains("FrameRectangle"))
					return (Rectangle2D) this.Cache["FrameRectangle"];

				IGeometryPrimitive [] geometryPrimitives = GetGeometry(false);

				// An element with no geometry caches and returns an empty frame, so later calls
				// skip rebuilding the path.
				if (geometryPrimitives.Length == 0)
				{
					this.Cache.Add("FrameRectangle", Rectangle2D.Empty, true);
					return Rectangle2D.Empty;
				}
				
				using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
				{	
					using (Geometry2D.Path path2d = new Geometry2D.Path(path, UnitType, true))
					{					
						foreach (IGeometryPrimitive geometryPrimitive in geometryPrimitives)
							path2d.Add(geometryPrimitive);
						
						// The path is flattened before taking its bounds so curves are measured by
						// their drawn extent.
						using (Geometry2D.Path flatPath2d = path2d.Flatten())
						{
							Rectangle2D rect = flatPath2d.Bounds;

							rect.SetUnitType(UnitType);

							this.Cache.Add("FrameRectangle", rect, true);

							return rect;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating the element's friendly type name.
		/// </summary>
		/// <remarks>
		/// The FriendlyTypeName property gets the type name for an element.
		/// </remarks>
		/// <value>A string value that contains a friendly type name.</value>
		[ Browsable(false) ]
		public override string FriendlyTypeName
		{
			get
			{
				object [] attributes = GetType().GetCustomAttributes(typeof(CustomElementTypeAttribute), false);
				
				if (attributes.Length > 0)
					return (attributes[0] as CustomElementTypeAttribute).FriendlyName;

				attributes = GetType().GetCustomAttributes(typeof(TemplateInstanceTypeAttribute), false);

				if (attributes.Length > 0)
					return (attributes[0] as TemplateInstanceTypeAttribute).FriendlyName;
				else
					return base.FriendlyTypeName;
			}
		}

		/// <summary>
		/// Gets a value indicating the element's friendly functional sub-unit name.
		/// </summary>
		[ Browsable(false) ]
		[ DefaultValue("Element") ]
		[ ReadOnly(true) ]
		public override string FunctionalSubUnitName
		{
			get
			{
				return "Element";
			}
		}
		
		/// <summary>
		/// Gets or sets the height of the diagram element.
		/// </summary>
		/// <remarks>
		/// The dimensions of the element's selection outline and/or bounding rectangle also change. This 
		/// property returns the height of the rectangle that encloses the element, irrespective of the 
		/// element's rotation angle.
		/// </remarks>
		/// <value>The height value.</value>
		[ Recordable(false) ]
		[ Hookable(false) ]
		[ Category("Size and location") ]
		[ Description("Height of the element.") ]
		[ Browsable(false) ]
		[ XmlIgnore ]
		public virtual MeasurementUnit Height
		{
			get
			{
				// Height is the distance between the transformed top-left and bottom-left frame
				// corners, so it is measured along the rotated side.
				Point2D startPoint = FrameRectangle.Location;
				Point2D endPoint = new Point2D(FrameRectangle.Left, FrameRectangle.Bottom);
				startPoint = GetTransformedPoint(startPoint);
				endPoint = GetTransformedPoint(endPoint);
				MeasurementUnit heightValue = new Line(startPoint, endPoint).Length;
				
				// When a height unit is recorded (not -1) and differs from the measured unit, the
				// height is converted into the recorded unit.
				if (HeightUnitType != -1 && (int) heightValue.UnitType != HeightUnitType)
				{
					MeasurementUnitType sourceUnit = (MeasurementUnitType) HeightUnitType;
					return new MeasurementUnit(MeasurementUnit.ConvertValue(heightValue, sourceUnit), sourceUnit);
				}
				else
					return heightValue;
			}
			set
			{
				Size = new Size2D(Size.Width, value);
			}
		}

		[ Browsable(false) ]
		[ Recordable(true) ]
		protected internal int HeightUnitType
		{
			get
			{
				return heightUnitType;
			}
			set
			{
				if (heightUnitType != value)
				{
					RaisePropertyChangingEvent("HeightUnitType");

					heightUnitType = value;

					RaisePropertyChangedEvent("HeightUnitType");
				}
			}
		}

		/// <summary>
		/// Gets or sets an value that indicates the URL links to which the element is linked.
		/// </summary>
		/// <value>URL links to which the element is linked.</value>
		[ Category("Data Web") ]
		[ DefaultValue("") ]
		[ Description("Hyperlinked reference associated with the element. When the mouse is clicked over the element the hosting application will attempt to navigate to the hyperlinked reference. Supported only in a Web environment.") ]
		[ Recordable(true) ]
		public virtual string Href
		{
			get
			{
				object hrefObject = ExtendedProperties[HrefPropertyHashCode];

				if (hrefObject == null)
					return string.Empty;
				else
					return (string) hrefObject;
			}
			set
			{
				if (value != Href)
				{
					RaisePropertyChangingEvent("Href");

					// A null or empty value removes the entry, so the getter returns an empty
					// string.
					if (value == null || value.Length == 0)
					{
						ExtendedProperties.Remove("Href");
					}
					else
					{
						ExtendedProperties[HrefPropertyHashCode] = value;
					}

					RaisePropertyChangedEvent("Href");
				}
			}
		}

		protected internal bool InitializingStyle
		{
			get
			{
				return initializingStyle;
			}
		}
		
		[ Browsable(false) ]
		[ Recordable(true) ]
		protected virtual bool IsBeingLayedOut
		{
			get
			{
				return (beingLayedOut > 0);
			}
			set
			{
				// The layout state is a counter so calls can nest; events are raised only when it
				// goes from 0 to 1 or from 1 to 0. Each true must be paired with a false.
				bool raiseEvents = (beingLayedOut == 0 && value == true) || (beingLayedOut == 1 && value == false);

				if (raiseEvents)
					RaisePropertyChangingEvent("IsBeingLayedOut");

				beingLayedOut += (value == true ? 1 : -1);

				if (raiseEvents)
					RaisePropertyChangedEvent("IsBeingLayedOut");
			}
		}

		/// <summary>
		/// Gets a value indicating whether this element acts as a connector. Connectors can glue themselves to other connectors.
		/// </summary>
		/// <value>true if the element acts as a connector; otherwise, false.</value>
		[ Description("The flag that specifies whether this element acts as a connector. Connector can rebroadcast events and can be dynamically glued to other connectors.") ]
		[ Category("Behavior") ]
		[ Browsable(false) ]
		public virtual bool IsConnector
		{
			get
			{
				return (this is IConnector);
			}
		}
		
		[ Recordable(true) ]
		[ Browsable(false) ]
		public bool IsPartOfBulkMove
		{
			get
			{
				return (partOfBulkMove > 0);
			}
			set
			{
				// Same nesting counter as the layout flag; when the last bulk move ends, glued
				// element points are told their positions changed before the changed event is
				// raised.
				bool raiseEvents = (partOfBulkMove == 0 && value == true) || (partOfBulkMove == 1 && value == false);

				if (raiseEvents)
				{
					RaisePropertyChangingEvent("IsPartOfBulkMove");
				}

				partOfBulkMove += (value == true ? 1 : -1);

				if (raiseEvents)
				{
					if (IsPartOfBulkMove == false)
						NotifyGluedElementPointsPositionChanged(false);

					RaisePropertyChangedEvent("IsPartOfBulkMove");
				}
			}
		}
		
		protected internal bool IsTransformQueueEmpty
		{
			get
			{	
				return (transformQueue == null || transformQueue.Count == 0);
			}
		}

		[ Recordable(true) ]
		protected bool KeepCachedGeometryOnMove
		{
			get
			{
				return keepCachedGeometryOnMove;
			}
			set
			{
				if (keepCachedGeometryOnMove != value)
				{
					RaisePropertyChangingEvent("KeepCachedGeometryOnMove");

					keepCachedGeometryOnMove = value;

					RaisePropertyChangedEvent("KeepCachedGeometryOnMove");
				}
			}
		}		
		
		/// <summary>
		/// Gets a value indicating the number of layers that this element has been assigned to.
		/// </summary>
		/// <value>The number of layers to which a diagram element has been assigned.</value>
		[ Browsable(false) ]
		[ Recordable(false) ]
		public int LayerCount
		{
			get
			{
				if (ProxyOwner != null)
					return ProxyOwner.LayerCount;
				else
				{
					if (layers == null)
						return 0;
					else
						return layers.Count;
				}
			}
		}

		/// <summary>
		/// 		Gets a collection of layers to which the diagram element is assigned.
		/// </summary>
		/// <value>Collection of layer objects.</value>
		[ Recordable(false) ]
		[ Hookable(false) ]
		[ MergableProperty(false) ]
		[ Description("The collection of layers that the element is assigned to. A layer is a diagramming unit that logically groups a page's diagram elements, and is used to: apply an appearance filter; apply snapping and gluing; and display or hide elements.") ]
		[ Category("Data") ]
		public ElementLayerCollection Layers
		{
			get
			{
				// A proxy element shares the layers and layer count of its owner.
				if (ProxyOwner != null)
					return ProxyOwner.Layers;
				
				if ((layers == null) &&
					(!Disposed) &&
					(!Disposing))
				{
					layers = new ElementLayerCollection(this);

					HookLayersEvents();
				}
				
				return layers;
			}
		}

		/// <summary>
		/// Gets a value indicating the length of the element (start to end point).
		/// </summary>
		/// <remarks>
		/// The Length property returns the distance between the elements's Start and End points.
		/// </remarks>
		[ Category("Size and location") ]
		[ Browsable(false) ]
		[ Hookable(false) ]
		[ Description("The length of the element, measured from its start point to its end point.") ]
		[ Recordable(false) ]
		public virtual MeasurementUnit Length
		{
			get
			{
				Line line = new Line(StartPoint, EndPoint);
				return line.Length;
			}
		}

		[ Recordable(false) ]
		private bool LinkToSourceTemplate
		{
			get
			{
				object [] attributes = GetType().GetCustomAttributes(typeof(TemplateInstanceTypeAttribute), false);
			
				if (attributes.Length == 0)
					return false;

				TemplateInstanceTypeAttribute instanceAttribute = attributes[0] as TemplateInstanceTypeAttribute;
				// True only for template instance types that are both instance types and linked to
				// their template.
				return instanceAttribute.IsInstanceType && instanceAttribute.LinkToTemplate;
			}
		}
	}
}
