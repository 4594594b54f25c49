using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using IxdaLio.Utility;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Diagram element that serves as a node or link and has a unique location and size within diagram container. 
    /// </summary>
	public abstract partial class Element: BaseObject, System.ICloneable, ITraversableHierarchicalObject
	{
		/// <summary>
		/// Location of the the element, which is the same as the location of the element's pin point.
		/// </summary>
		/// <remarks>
		/// This property manages the value of the <see cref="PinPoint"/> property.
		/// </remarks>
		/// <seealso cref="ElementPinPoint.Location"/>
		[BrowseInCartesianCoordinates(true)]
		[Hookable(false)]
		[System.Xml.Serialization.XmlIgnore] 
		[System.ComponentModel.Category("Size and location")]
        [System.ComponentModel.Description("Element's location, which is the same as the location of the element's PinPoint.")]
        [Recordable(false)]
		public virtual Point2D Location
		{
			get
			{
				// A disposed or disposing element returns Point2D.Empty rather than touching its
				// pin point, which would otherwise be rebuilt lazily by the PinPoint getter.
				if(Disposed || Disposing)
					return Point2D.Empty;
				
				Point2D location = PinPoint.Location;

				// A stored unit type of -1 means no preferred unit for that axis, so that
				// coordinate keeps the pin point's own unit. Only when a preferred unit differs is
				// the point converted, e.g. an X in pixels with LocationXUnitType set to
				// millimeters comes back in millimeters. The underlying value is not changed.
				if(LocationXUnitType != -1 && (int)location.X.UnitType != LocationXUnitType || LocationYUnitType != -1 && (int)location.Y.UnitType != LocationYUnitType)
				{
					MeasurementUnitType unitTypeX = LocationXUnitType == -1 ? location.X.UnitType : (MeasurementUnitType)LocationXUnitType;
					MeasurementUnitType unitTypeY = LocationYUnitType == -1 ? location.Y.UnitType : (MeasurementUnitType)LocationYUnitType;
					
					return new Point2D(new MeasurementUnit(MeasurementUnit.ConvertValue(location.X, unitTypeX), unitTypeX), new MeasurementUnit(MeasurementUnit.ConvertValue(location.Y, unitTypeY), unitTypeY));
				}

				return location;
			}
			set
			{
				// The caller's unit types are remembered even when the point is equal and no move
				// follows, so the value keeps the unit it was entered in. An empty coordinate
				// leaves that axis's unit type as it was.
				if(!value.X.IsEmpty)
					LocationXUnitType = (int)value.X.UnitType;
				if(!value.Y.IsEmpty)
					LocationYUnitType = (int)value.Y.UnitType;

				if(Location != value)
				{
					Point2D delta = new Point2D(value.X - this.Location.X, value.Y - this.Location.Y);
					// If a combined move is not allowed, it falls back to moving along X only,
					// then Y only, and otherwise does nothing. A constrained element may therefore
					// end up at a location different from the value assigned.
					if(!CanMove(delta.X, delta.Y))
					{
						if(CanMove(delta.X, MeasurementUnit.Empty))
							delta.Y = MeasurementUnit.Empty;
						else if(CanMove(MeasurementUnit.Empty, delta.Y))
							delta.X = MeasurementUnit.Empty;
						else return;
					}
					
					this.Move(delta.X, delta.Y);
				}
			}
		}
		/// <summary>
		/// The unit type used for the element's  <see cref="Location"/> property and <see cref="PinPoint"/> property.
		/// </summary>
		/// <remarks>
		/// Changing of this property actually doesn't alter values of these two properties but just changes the appearance
		/// when the property is displayed in designer.
		/// </remarks>
		[Browsable(false)]
		[Recordable(true)]
		protected internal int LocationXUnitType
		{
			get{ return locationXUnitType; }
			set
			{
				if(locationXUnitType != value)
				{	
					RaisePropertyChangingEvent("LocationXUnitType");
					locationXUnitType = value;
					RaisePropertyChangedEvent("LocationXUnitType");
				}
			}
		}
		/// <summary>
		/// The unit type used for the element's  <see cref="Location"/> property and <see cref="PinPoint"/> property.
		/// </summary>
		/// <remarks>
		/// Changing of this property actually doesn't alter values of these two properties but just changes the appearance
		/// when the property is displayed in designer.
		/// </remarks>
		[Browsable(false)]
		[Recordable(true)]
		protected internal int LocationYUnitType
		{
			get{ return locationYUnitType; }
			set
			{
				if(locationYUnitType != value)
				{	
					RaisePropertyChangingEvent("LocationYUnitType");
					locationYUnitType = value;
					RaisePropertyChangedEvent("LocationYUnitType");
				}
			}
		}
		/// <summary>
		/// An arbitrary string which is added to the end of map area tag which is generated for this element during web rendering.
		/// This property is for advanced use only.
		/// </summary>
		[Category("Data Web")]
		[Recordable(true)]
        [Editor(typeof(MultilineTextEditor), typeof(UITypeEditor))]
        [Description("An arbitrary string which is added to the end of map area tag which is generated for this element during web rendering.\nThis property is for advanced use only.")]
        [DefaultValue("")]
		public virtual string MapAreaAttributes
		{
			get
			{
				object mapAreaAttributes = ExtendedProperties[MapAreaAttributesPropertyHashCode];
				if(mapAreaAttributes == null)
					return string.Empty;
				return (string)mapAreaAttributes;
			}
			set
			{
				if(value != MapAreaAttributes)
				{
					RaisePropertyChangingEvent("MapAreaAttributes");
					if(value == null || value.Length == 0)
						ExtendedProperties.Remove("MapAreaAttributes");
					else
						ExtendedProperties[MapAreaAttributesPropertyHashCode] = value;
					RaisePropertyChangedEvent("MapAreaAttributes");
				}
			}
		}
		/// <summary>
		/// Layer that's marked as the element's master layer.
		/// </summary>
		/// <remarks>
		/// The master layer defines element's auxiliary attributes, such as visibility. If the same element belongs to
		/// multiple layers the master layer properties have precedence.
		/// </remarks>
		[Hookable(false)]
		[InvalidateOnChanged(true)]
		[Recordable(true)]
		[MergableProperty(false)]
		[System.ComponentModel.TypeConverter(typeof(ElementMasterLayerConverter))]
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("The layer that is marked as the element's master layer. If an element is assigned to more than one layer then the settings of the master layer (such as layer filter and render visibility) will have precedence over other layers.")]
        public Layer MasterLayer
		{
			get
			{
				return (ProxyOwner != null ? ProxyOwner.MasterLayer : masterLayer);
			}
			set
			{
				if(masterLayer != value)
				{
					// The master layer must be one of the layers the element already belongs to;
					// null is always accepted and clears it.
					if(value != null && (layers == null || !layers.Contains(value)))
						throw new Exception("Cannot set the Master layer - the element is not assigned to the specified layer");

					RaisePropertyChangingEvent("MasterLayer");

					Document document = Document;
					// Visibility depends on the master layer, so "Visible" notifications are
					// raised around the change. Action recording is switched off just for those
					// two events so that only the MasterLayer change itself is recorded, and it is
					// switched back on right after each one.
					bool recordingActions = false;
					if(document != null && document.RecordingActions)
					{
						recordingActions = true;
						document.RecordingActions = false;
					}
					RaisePropertyChangingEvent("Visible");
					if(recordingActions)
						document.RecordingActions = true;

					// The container is notified only for a standalone element that has been
					// finalized for it. A proxy reads its master layer from its ProxyOwner, so the
					// field set here has no visible effect on it.
					if(ProxyOwner == null && Container != null && FinalizedForContainer)
						Container.ElementVisibilityChanging(this);

					this.masterLayer = value;

					if(ProxyOwner == null && Container != null && FinalizedForContainer)
						Container.ElementVisibilityChanged(this);
					
					if(recordingActions)
						document.RecordingActions = false;
					RaisePropertyChangedEvent("Visible");
					if(recordingActions)
						document.RecordingActions = true;

					RaisePropertyChangedEvent("MasterLayer");
				}
			}
		}
		/// <summary>
		/// Determines whether the shadow must be rendered for the element.
		/// </summary>
		/// <remarks>
		/// The returned value can never be true if all shadow colors (Style.FillProperties.ShadowColor, Style.OutlineProperties.ShadowColor and
		/// Style.TextProperties.ShadowColor) are defined with color values Color.Empty or Color.Transparent.
		/// </remarks>
		[Recordable(false)]
		[Browsable(false)]
		public virtual bool NeedRenderShadow
		{
			get
			{
				if(Disposed || Disposing)
					return false;
				
				// The result is cached until a new Style is assigned, which removes this entry.
				// Shadow colors changed inside the same style object are not handled here.
				if(Cache.Contains("NeedRenderShadow"))
					return (bool)Cache["NeedRenderShadow"];
				
				bool result = false;
				// Shadow rendering is needed if any one of the outline, fill or text shadow colors
				// is neither Empty nor Transparent.
				if(Style.OutlineProperties.ShadowColor != Color.Empty && Style.OutlineProperties.ShadowColor != Color.Transparent || Style.FillProperties.ShadowColor != Color.Empty && Style.FillProperties.ShadowColor != Color.Transparent || Style.TextProperties.ShadowColor != Color.Empty && Style.TextProperties.ShadowColor != Color.Transparent)
					result = true;

				Cache.Add("NeedRenderShadow", result, true);
				return result;
			}
		}
		/// <summary>
		/// Element opacity. This is a value in 0.0 to 1.0 range where 0.0 designates full transparency and 1.0 designates full opacity.
		/// </summary>
		[Recordable(true)] 
		[Hookable(false)]
		[InvalidateOnChanged(true), InvalidateOnChanging(true)]
		[MergableProperty(true)]
		[DefaultValue(1.0f)]
        [System.ComponentModel.Category("Appearance")]
        [Editor(typeof(IxdaLio.ToolBox.Design.OpacityEditor), typeof(UITypeEditor))]
        [System.ComponentModel.Description("Element opacity. This is a value in 0.0 to 1.0 range where 0.0 designates full transparency and 1.0 designates full opacity.")]
		public virtual float Opacity
		{
			get{ return opacity; }
			set
			{
				if(value != Opacity)
				{
					// The range check runs only when the value differs, so assigning the current
					// value never throws.
					if(value < 0.0f || value > 1.0f)
						throw new ArgumentException("Opacity value must be defined in 0.0 to 1.0 range where 0.0 designates full transparency and 1.0 designates full opacity.", "value");

					RaisePropertyChangingEvent("Opacity");
					this.opacity = value;
					RaisePropertyChangedEvent("Opacity");
				}
			}
		}
		/// <summary>
		/// Page that owns this element.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public Page Page
		{
			get
			{
				// A proxy always reports its owner's page. Otherwise the page is found through the
				// container, walking up nested element containers until a Page is reached, or null
				// if there is none.
				if(ProxyOwner != null)
					return ProxyOwner.Page;

				if(Container != null)
				{
					if(Container.Object is Page)
						return Container.Object as Page;
					if(Container.Object is Element)
						return ((Element)Container.Object).Page;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the parent object.
		/// </summary>
		/// <remarks>
		/// This property returns the element collection of the Element's Container. 
		/// </remarks>
		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public override BaseObject Parent
		{
			get
			{
				return (Container != null ? Container.Elements : null);
			}
		}
		
		/// <summary>
		/// The bitmask of parts for this object. 
		/// </summary>
		/// <seealso cref="ObjectPart"/>
		[Browsable(false)]
        [System.ComponentModel.Description("The bitmask of parts for this object.")]
        [ReadOnly(true)]
		public override int Parts
		{
			get 
			{
				return base.Parts | (int)ObjectPart.Visual;
			}
		}
        /// <summary>
        /// The element's pin point, which is used to define the element's location. It is also used as the origin point for interactive rotation and flip operations applied to the element.
        /// </summary>
        /// <seealso cref="Location"/>
		[Hookable(true)]
		[Recordable(true)]
		[MergableProperty(false)]
		[InvalidateOnChanging(true), InvalidateOnChanged(true)]
		[System.Xml.Serialization.XmlIgnore] 
        [System.ComponentModel.Category("Element points")]
        [System.ComponentModel.Description("The element's pin point, which is used to define the element's location. It is also used as the origin point for interactive rotation and flip operations applied to the element.")]
		public ElementPinPoint PinPoint
		{
			get
			{
				// Built on first access. After disposal this returns null instead of rebuilding.
				if(pinPoint == null && !Disposed && !Disposing)
				{
					pinPoint = BuildPinPoint();
					HookPinPointEvents();
				}
				return pinPoint;
			}
			set
			{
				if(pinPoint != value)
				{
					if(value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("PinPoint");

					UnhookPinPointEvents();

					// The replaced pin point is handed to the root's disposable list, or this
					// element's list for a proxy, instead of being disposed at once, since it may
					// still be referenced.
					if(pinPoint != null)
						DisposableObjects.AddDisposableObject(ProxyOwner != null ? (ITraversableHierarchicalObject)this : this.Root, pinPoint, false);
					
					pinPoint = value;

					// Marks an explicitly assigned pin point for serialization. An assignment made
					// while deserializing does not set this flag.
					if(!Deserializing)
						pinPointNeedsSerialization = true;

					HookPinPointEvents();

					RaisePropertyChangedEvent("PinPoint");
				}
			}
		}
		/// <summary>
		/// Collection of points where links can be attached to the element.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[Hookable(true)]
		[MergableProperty(false)]
		public PlugPointCollection PlugPoints
		{
			get
			{
				if(plugPoints == null && !Disposed && !Disposing)
				{
					plugPoints = BuildPlugPoints();
					HookPlugPointsEvents();
				}
				return plugPoints;
			}
		}
		/// <summary>
		/// Specifies whether page specific shapshot indices for data properties remain the same when the element container is changed.
		/// </summary>
		[Recordable(true)]
		[Browsable(false)]
		public bool PreservePageDataOnContainerChange
		{
			get{ return preservePageDataOnContainerChange; }
			set
			{
				if(value != PreservePageDataOnContainerChange)
				{
					RaisePropertyChangingEvent("PreservePageDataOnContainerChange");
					preservePageDataOnContainerChange = value;
					RaisePropertyChangedEvent("PreservePageDataOnContainerChange");
				}
			}
		}
		/// <summary>
		/// The element with which this element shares the properties. 
		/// </summary>
		/// <remarks>
		/// Setting this property to a non-null value will cause that the element to share all the properties 
		/// with the parent elements, including: Location (and UnitType), Size, Angle, Container, TransformQueue and Style. 
		/// Setting this property to a null value will break this element away from its parent and will convert it into a 
		/// regular diagram element that can be manipulated individually.
		/// </remarks>
		[System.ComponentModel.Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		[System.Xml.Serialization.XmlIgnore] 
		public Element ProxyOwner
		{
			get
			{
				return proxyOwner;
			}
			set
			{
				if(proxyOwner != value)
				{
					RaisePropertyChangingEvent("ProxyOwner");

					// An element becoming a proxy is first removed from its own container, because
					// a proxy shares its owner's container. Setting null afterwards does not
					// re-add it anywhere.
					if(proxyOwner == null && Container != null)
						Container = null;

					proxyOwner = value;

					// Shared data is copied from the new owner right away, so the proxy matches it
					// before the changed event fires.
					if(proxyOwner != null)
						CopyInternalData(proxyOwner, this);

					RaisePropertyChangedEvent("ProxyOwner");
				}
			}
		}
		/// <summary>
		/// The element's resize handle points. 
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[MergableProperty(false)]
		public ResizeHandleCollection ResizeHandles
		{
			get
			{
				if(resizeHandles == null && !Disposed && !Disposing)
				{
					resizeHandles = BuildResizeHandles();
					HookResizeHandlesEvents();
				}
				return resizeHandles;
			}
		}
		/// <summary>
		/// The element's rotation points.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[MergableProperty(false)]
		public RotationPointCollection RotationPoints
		{
			get
			{
				if(rotationPoints == null && !Disposed && !Disposing)
				{
					rotationPoints = BuildRotationPoints();
					HookRotationPointsEvents();
				}
				return rotationPoints;
			}
		}
		/// <summary>
		/// Tells whether the element is selected.
		/// </summary>
		/// <remarks>
		/// The element's page must be non-null in order for this property to be set to 'true'. Only page
		/// elements can be selected. When you assign false to Selected property, the Element will be removed 
		/// from Page.SelectedElements collection.
		/// </remarks>
		[Browsable(false)]
		[Recordable(false)]
		public virtual bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				if(Selected != value)
				{	
					// Selecting requires a page and throws without one. Deselecting an element
					// with no page is silently ignored.
					if(value && Page == null)
						throw new Exception("Element can be selected only if it is on a Page");

					if(value)
					{
						// A refused selection returns without raising any event or action.
						if(!CanSelect())
							return;

						// Selection changes are wrapped in an atomic action. If the collection
						// throws, the action is ended with the cancel flag set and the exception
						// is rethrown.
						ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Change selection", "Change the set of selected elements on the current page");
						bool actionCompleted = true;
						try
						{
							if(Page.AllowMultipleElementSelections || Page.SelectedElements.Count == 0)
								Page.SelectedElements.Add(this);
							else
							{
								// With single selection and something already selected, the
								// collection-changed notification is delayed across the Add so
								// that listeners receive it once the Add has completed.
								Page.SelectedElements.DelayCollectionChangedEvent(true, true);
								Page.SelectedElements.Add(this);
								Page.SelectedElements.DelayCollectionChangedEvent(false, true);
							}
						}
						catch
						{
							actionCompleted = false;
							throw;
						}
						finally
						{
							ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !actionCompleted);
						}
					}
					else if(Page != null)
					{
						ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Change selection", "Change the set of selected elements on the current page");
						bool actionCompleted = true;
						try
						{
							Page.SelectedElements.Remove(this);
						}
						catch
						{
							actionCompleted = false;
							throw;
						}
						finally
						{
							ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !actionCompleted);
						}
					}
				}
			}
		}
		/// <summary>
		/// Element's size.
		/// </summary>
        [Hookable(false)]
        [Recordable(false)]
        [System.ComponentModel.Category("Size and location")]
        [System.ComponentModel.Description("Width and height of the element.")]
		public virtual Size2D Size
		{
			get
			{
				return new Size2D(Width, Height);
			}
			set
			{
				// Negative sizes throw before any event is raised. Zero, i.e. empty, is allowed.
				if(value.Width < MeasurementUnit.Empty || value.Height < MeasurementUnit.Empty)
					throw new ArgumentException("Element width and height must be non-negative.", "value");

				RaisePropertyChangingEvent("Size");
				
				bool actionCompleted = true;
				if(Size != value)
				{
					// Scale factor per axis is new size / current size, e.g. a width going from 50
					// to 100 gives 2. An empty new size gives 0, which collapses the axis. An
					// empty current size gives 0 unless the new size is also empty, which gives 1,
					// since nothing can be scaled up from zero.
					float scaleX = !value.Width.IsEmpty ? (!Width.IsEmpty ? (float)(new Scale(value.Width, Width)).Value : 0.0f) : (Width.IsEmpty ? 1.0f : 0.0f);
					float scaleY = !value.Height.IsEmpty ? (!Height.IsEmpty ? (float)(new Scale(value.Height, Height)).Value : 0.0f) : (Height.IsEmpty ? 1.0f : 0.0f);
					// Scaling is done around the transformed center of the frame, so the element
					// grows or shrinks evenly about its visual center.
					Point2D scalePoint = this.GetTransformedPoint(FrameRectangle.Center);
					// The fallback order is both axes, then width only, then height only. If none
					// is allowed, the changed event is raised here so that it still pairs with the
					// changing event, and unit types are left untouched.
					if(CanScale(scaleX, scaleY, scalePoint))
						this.Scale(scaleX, scaleY, scalePoint);
					else if(CanScale(scaleX, 1.0f, scalePoint))
						this.Scale(scaleX, 1.0f, scalePoint);
					else if(CanScale(1.0f, scaleY, scalePoint))
						this.Scale(1.0f, scaleY, scalePoint);
					else
						actionCompleted = false;

					if(!actionCompleted)
						RaisePropertyChangedEvent("Size");
				}
				
				// This branch also runs when the size is unchanged, so the changed event always
				// follows the changing event exactly once.
				if(actionCompleted)
				{
					if(!value.Width.IsEmpty)
						WidthUnitType = (int)value.Width.UnitType;
					if(!value.Height.IsEmpty)
						HeightUnitType = (int)value.Height.UnitType;

					RaisePropertyChangedEvent("Size");
				}
			}
		}
		/// <summary>
		/// Id of the element or diagram from which this element was derived.
		/// </summary>
		[Recordable(false)] 
		private Guid SourceTemplateId
		{
			get
			{
				object sourceTemplateId = ExtendedProperties[SourceTemplateIdPropertyHashCode];
				if(sourceTemplateId == null)
					return Guid.Empty;
				return (Guid)sourceTemplateId;
			}
			set
			{
				if(value != SourceTemplateId)
				{
					RaisePropertyChangingEvent("SourceTemplateId");
					ExtendedProperties[SourceTemplateIdPropertyHashCode] = value;
					RaisePropertyChangedEvent("SourceTemplateId");
				}
			}
		}
		/// <summary>
		/// Name of the element or diagram from which this element was derived.
		/// </summary>
		[Recordable(false)] 
		private string SourceTemplateName
		{
			get
			{
				object sourceTemplateName = ExtendedProperties[SourceTemplateNamePropertyHashCode];
				if(sourceTemplateName == null)
					return string.Empty;
				return (string)sourceTemplateName;
			}
			set
			{
				if(value != SourceTemplateName)
				{
					// Clearing the name clears the whole template link: the Id and TimeStamp
					// entries are removed with it, and their events are nested in reverse order.
					if(value == null || value.Length == 0)
					{
						RaisePropertyChangingEvent("SourceTemplateName");
						RaisePropertyChangingEvent("SourceTemplateId");
						RaisePropertyChangingEvent("SourceTemplateTimeStamp");
						ExtendedProperties.Remove("SourceTemplateName");
						ExtendedProperties.Remove("SourceTemplateId");
						ExtendedProperties.Remove("SourceTemplateTimeStamp");
						RaisePropertyChangedEvent("SourceTemplateTimeStamp");
						RaisePropertyChangedEvent("SourceTemplateId");
						RaisePropertyChangedEvent("SourceTemplateName");
						return;
					}
					RaisePropertyChangingEvent("SourceTemplateName");
					ExtendedProperties[SourceTemplateNamePropertyHashCode] = value;
					RaisePropertyChangedEvent("SourceTemplateName");
				}
			}
		}
		/// <summary>
		/// Timestamp for the element or diagram from which this element was derived.
		/// </summary>
		[Recordable(false)] 
		private DateTime SourceTemplateTimeStamp
		{
			get
			{
				object lastModificationTimeStamp = ExtendedProperties[SourceTemplateTimeStampPropertyHashCode];
				// With no stored stamp, the getter returns the current time, so repeated reads can
				// differ.
				if(lastModificationTimeStamp == null)
					return DateTime.Now;
				return (DateTime)lastModificationTimeStamp;
			}
			set
			{
				if(value != SourceTemplateTimeStamp)
				{
					RaisePropertyChangingEvent("SourceTemplateTimeStamp");
					ExtendedProperties[SourceTemplateTimeStampPropertyHashCode] = value;
					RaisePropertyChangedEvent("SourceTemplateTimeStamp");
				}
			}
		}
		/// <summary>
		/// The coordinates of the element's start point.
		/// </summary>
        [Hookable(false)]
		[Recordable(false)]
		[BrowseInCartesianCoordinates(true)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("Size and location")]
        [System.ComponentModel.Description("The coordinates of the element's start point.")]
        public virtual Point2D StartPoint
		{
			get
			{
				Rectangle2D rect = FrameRectangle;
				Point2D pt = new Point2D(rect.Left, rect.Center.Y);
				Point2D startPoint = GetTransformedPoint(pt);

				return startPoint;
			}
			set
			{
				// Changing the start point keeps the end point fixed. The width is set to the new
				// start-to-end distance, the element is moved back so the end point is where it
				// was, and it is then rotated about the end point to face the new start.
				Point2D startPoint = this.StartPoint;
				
				if(startPoint != value)
				{
					Point2D oldEndPoint = this.EndPoint;
					MeasurementUnit width = this.Width;

					Line newLine = new Line(value, oldEndPoint);
					MeasurementUnit newLength = newLine.Length;
					this.Width = newLength;
					
					// Resizing moves the end point, so the shift is measured against the end point
					// saved before the resize.
					Point2D delta = oldEndPoint - this.EndPoint;
					this.Move(delta.X, delta.Y);

					if(!newLength.IsEmpty)
					{
						Angle newAngle = Angle.Empty;
						// With zero width the old start coincides with the end, so there is no old
						// direction to measure from. The absolute angle toward the new start is
						// taken and the current angle is subtracted.
						if(width.IsEmpty)
						{
							Angle oldAngle = this.Angle;
							Rectangle2D rect = Rectangle2D.FromCenter(value, new Size2D(newLength*2, newLength*2));
							newAngle = Arc.CalculateAngle(oldEndPoint, rect) - oldAngle;
						}
						else
							newAngle = GenericGeometry2D.CalculateAngle(oldEndPoint, startPoint, value);
						
						if(!newAngle.IsEmpty && CanRotate(newAngle, oldEndPoint))
							this.Rotate(newAngle, oldEndPoint);
					}
				}
			}
		}
		/// <summary>
		/// Element's style. Style consists of three different aspects of the visual properties of the element: <see cref="Style.FillProperties"/>, 
		/// <see cref="Style.OutlineProperties"/> and <see cref="Style.TextProperties"/>.
		/// </summary>
		/// <remarks>
		/// By default the element has its own style defined in its Style property, but it is possible
		/// to share the style with another element. In order to share the style, just assign another node's Style property.
		/// Sharing of the style may be useful in case when you want to adjust the elements to look the same.
		/// </remarks>
		[Recordable(true)]
		[Hookable(true)]
		[InvalidateOnChanging(true), InvalidateOnChanged(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Defines the element's visual presentation properties. Style consists of fill, outline and text properties.")]
        public virtual Style Style
		{
			get
			{
				// initializingStyle stops the setter call below from re-entering this lazy build.
				// After disposal this returns null.
				if(style == null && !initializingStyle && !Disposed && !Disposing)
				{
					initializingStyle = true;

					Style style = BuildStyle();
					this.Style = style;
					// ownsStyle is set after the assignment because the setter resets it to false.
					ownsStyle = style != null;

					initializingStyle = false;

					// If BuildStyle gives null, a share of the document's default normal style is
					// used. It is flagged as temporary, so the next real assignment replaces and
					// disposes it. This requires a non-null Document.
					if(this.style == null)
					{
						initializingStyle = true;
						this.Style = Document.DefaultNormalStyle.CreateShare(string.Empty);
						initializingStyle = false;
						usingTemporaryStyle = true;
						ownsStyle = true;
					}
				}
				return style;
			}
			set
			{
				if(style != value)
				{	
					// Lazy initialization raises no property events, so it is not recorded as a
					// user change.
					if(!initializingStyle)
						RaisePropertyChangingEvent("Style");

					UnhookStyleEvents();

					if(!Deserializing)
					{
						// Render-area events and cache removal are skipped while deserializing.
						// Cached bounds, render area, outline weight and shadow flag all depend on
						// the style.
						RaiseRenderAreaChangingEvent();

						Cache.Remove("OutlineWeight", false);
						Cache.Remove("NeedRenderShadow", false);
						Cache.Remove("Bounds", false);
						Cache.Remove("RenderArea", true);
					}

					if(style != null)
					{
						// Only a style this element owns or a temporary one is queued for
						// disposal. A style shared from another element is left alone.
						if(usingTemporaryStyle || ownsStyle)
							DisposableObjects.AddDisposableObject(ProxyOwner != null ? (ITraversableHierarchicalObject)this : this.Root, style, false);
					}

					style = value;

					if(!Deserializing)
						RaiseRenderAreaChangedEvent();

					HookStyleEvents();

					if(!initializingStyle)
						RaisePropertyChangedEvent("Style");

					// Any style assigned from outside is treated as shared and not owned. The
					// getter re-sets these flags for styles it builds itself.
					usingTemporaryStyle = false;
					ownsStyle = false;
				}
			}
		}
		/// <summary>
		/// Element's text displayed within the element's frame rectangle. 
		/// </summary>
		/// <remarks>
		/// Style's TextProperties property defines the text layout position and how it is rendered. 
		/// </remarks>
		/// <seealso cref="Style.TextProperties"/>
		/// <seealso cref="Tooltip"/>
		[Recordable(true)]
		[InvalidateOnChanging(true), InvalidateOnChanged(true)]
		[Editor(typeof(MultilineTextEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
		[System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Text associated with the element, which is displayed within the element's frame rectangle. The Style.TextProperties property defines the text layout position and how it is rendered.")]
        public virtual string Text
		{
			get{ return text; }
			set
			{
				if(text != value)
				{	
					RaisePropertyChangingEvent("Text");

					if(!Deserializing)
					{
						// Only nodes, or elements whose text has margins, have a render area that
						// depends on the text, so only those raise render-area events. Text
						// geometry and hit-test caches are dropped for every element.
						if(ShapeType == ElementShapeType.TwoDimensional || !Style.TextProperties.Margins.IsEmpty)
						{
							RaiseRenderAreaChangingEvent();
							Cache.Remove("Bounds", false);
							Cache.Remove("RenderArea", true);
						}

						Cache.Remove("ElementGeometry_WithText", true);
						Cache.Remove("HitTestArea", true);
					}

					text = value;

					if(!Deserializing)
					{
						if(ShapeType == ElementShapeType.TwoDimensional || !Style.TextProperties.Margins.IsEmpty)
							RaiseRenderAreaChangedEvent();
					}

					RaisePropertyChangedEvent("Text");
				}
			}
		}
		/// <summary>
		/// Element's tooltip displayed when mouse is hovered over the element. 
		/// </summary>
		/// <seealso cref="Text"/>
		[Recordable(true)]
        [DefaultValue("")]
        [Editor(typeof(MultilineTextEditor), typeof(UITypeEditor))]
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Tooltip associated with the element that provides a short description of its purpose or nature. Displayed when the mouse is positioned over the element and not moved for a short period of time.")]
        public virtual string Tooltip
		{
			get{ return tooltip; }
			set
			{
				if(tooltip != value)
				{
					RaisePropertyChangingEvent("Tooltip");
					tooltip = value;
					RaisePropertyChangedEvent("Tooltip");
				}
			}
		}
		/// <summary>
		/// Element's transformation queue that represents transformation applied to the element (such as rotation, flipping, etc).
		/// </summary>
		[Hookable(true)]
		[Browsable(false)]
		[Recordable(false)]
		protected internal TransformOperationQueue TransformQueue
		{
			get
			{
				if(transformQueue == null && !Disposed && !Disposing)
				{
					// A new queue uses the page's unit type when the element is on a page;
					// otherwise it uses the queue's default.
					transformQueue = Page != null ? new TransformOperationQueue(Page.PageUnitType) : new TransformOperationQueue();
					HookTransformQueueEvents();
				}
				return transformQueue;
			}
		}
		/// <summary>
		/// Measurement unit type that will be used for the element's coordinates.
		/// </summary>
		/// <seealso cref="Page.PageUnitType"/>
		[Hookable(false)]
		[Recordable(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[RecordingCollapsible(true)]
        [System.ComponentModel.Category("Size and location")]
        [System.ComponentModel.Description("Measurement unit type that will be used for the element's coordinates.")]
        public virtual MeasurementUnitType UnitType
		{
			get
			{
				// The first unit type that is set wins, checked in the order width, height,
				// location X, location Y. If none is set, the unit type falls back to the size's
				// own unit type.
				if(WidthUnitType != -1)
					return (MeasurementUnitType)WidthUnitType;
				if(HeightUnitType != -1)
					return (MeasurementUnitType)HeightUnitType;
				if(LocationXUnitType != -1)
					return (MeasurementUnitType)LocationXUnitType;
				if(LocationYUnitType != -1)
					return (MeasurementUnitType)LocationYUnitType;
				return Size.GetUnitType();
			}
			set
			{
				// Setting the unit type forces all four unit types to the same value and clears
				// the whole cache. It changes how the coordinates are displayed, not their stored
				// values.
				if(LocationXUnitType != (int)value || LocationYUnitType != (int)value || WidthUnitType != (int)value || HeightUnitType != (int)value)
				{
					RaisePropertyChangingEvent("UnitType");
					LocationXUnitType = (int)value;
					LocationYUnitType = (int)value;
					WidthUnitType = (int)value;
					HeightUnitType = (int)value;
					// The transform queue is only updated if it already exists, so the lazy getter
					// does not create it here.
					if(transformQueue != null)
						transformQueue.CurrentTranslationMeasurementUnitType = value;

					Cache.Clear();
					RaisePropertyChangedEvent("UnitType");
				}
			}
		}

		[Hookable(false)]
		[Recordable(true)]
		internal bool UpdatingConnectedPlugPointsPosition
		{
			get{ return updatingConnectedPlugPointsPosition; }
			set
			{
				if(updatingConnectedPlugPointsPosition != value)
				{
					RaisePropertyChangingEvent("UpdatingConnectedPlugPointsPosition");
					updatingConnectedPlugPointsPosition = value;
					RaisePropertyChangedEvent("UpdatingConnectedPlugPointsPosition");
				}
			}
		}

		/// <summary>
		/// Indicates whether the element is using a temporary object style instance that is going to be replaced when <see cref="Style"/> is accessed.
		/// </summary>
		protected internal bool UsingTemporaryStyle
		{
			get{ return usingTemporaryStyle; }
		}

		/// <summary>
		/// Gets or sets whether the element is shown. An element is shown only if its own flag is
		/// set and its layers (the master layer, when set) show it on the screen.
		/// </summary>
		[Recordable(true)]
		[Hookable(true)]
		[InvalidateOnChanging(true), InvalidateOnChanged(true)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Determines whether the element is visible.")]
		[System.ComponentModel.DefaultValue(true)]
		public virtual bool Visible
		{
			get
			{
				return IsVisible("Screen");
			}
			set
			{
				if(visible != value)
				{
					// As for the master layer, events and container notices are sent only when
					// the effective visibility changes.
					bool raiser = (IsVisible("Screen") != (value && IsLayerVisible("Screen")));

					if(raiser)
					{
						RaisePropertyChangingEvent("Visible");
						if(ProxyOwner == null && Container != null && FinalizedForContainer)
							Container.ElementVisibilityChanging(this);
					}

					visible = value;

					if(raiser)
					{
						if(ProxyOwner == null && Container != null && FinalizedForContainer)
							Container.ElementVisibilityChanged(this);
						RaisePropertyChangedEvent("Visible");
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the diagram element.
		/// </summary>
		/// <remarks>
		/// The dimensions of the element's selection outline and/or bounding rectangle also change. This 
		/// property returns the width of the rectangle that encloses the element, irrespective of the 
		/// element's rotation angle.
		/// </remarks>
		/// <value>The width value.</value>
		[ Recordable(false) ]
		[ Hookable(false) ]
		[ System.ComponentModel.Category("Size and location") ]
		[ System.ComponentModel.Description("Width of the element.") ]
		[ System.ComponentModel.Browsable(false) ]
		[ XmlIgnore ]
		public virtual MeasurementUnit Width
		{
			get
			{
				// Width is the distance between the transformed top-left and top-right frame
				// corners, so it is measured along the rotated side.
				Point2D startPoint = FrameRectangle.Location;
				Point2D endPoint = new Point2D(FrameRectangle.Right, FrameRectangle.Top);
				startPoint = GetTransformedPoint(startPoint);
				endPoint = GetTransformedPoint(endPoint);
				MeasurementUnit widthValue = new Line(startPoint, endPoint).Length;

				// When a width unit is recorded (not -1) and differs from the measured unit, the
				// width is converted into the recorded unit.
				if (WidthUnitType != -1 && (int) widthValue.UnitType != WidthUnitType)
				{
					MeasurementUnitType sourceUnit = (MeasurementUnitType) WidthUnitType;
					return new MeasurementUnit(MeasurementUnit.ConvertValue(widthValue, sourceUnit), sourceUnit);
				}
				else
					return widthValue;
			}
			set
			{
				Size = new Size2D(value, Size.Height);
			}
		}

		[ System.ComponentModel.Browsable(false) ]
		[ Recordable(true) ]
		protected internal int WidthUnitType
		{
			get
			{
				return widthUnitType;
			}
			set
			{
				if (widthUnitType != value)
				{
					RaisePropertyChangingEvent("WidthUnitType");

					widthUnitType = value;

					RaisePropertyChangedEvent("WidthUnitType");
				}
			}
		}

		/// <summary>
		/// Returns whether the element's layers show it on the given device, ignoring its own flag.
		/// </summary>
		private bool IsLayerVisible(string deviceName)
		{
			if (MasterLayer != null)
				return MasterLayer.RenderVisibility[deviceName];
			if (layers != null)
			{
				foreach (Layer layer in layers)
				{
					if (!layer.RenderVisibility[deviceName])
						return false;
				}
			}
			return true;
		}
	}
}
