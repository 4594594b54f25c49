using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

using IxdaLio.Serialization;
using IxdaLio.Utility;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;



namespace IxdaLio.DrariRix
	{
		/// <summary>
		/// The diagram page object.  Contains the elements in a Document.
		/// </summary>
		public partial class Page : BaseObject, IElementContainer, ITraversableHierarchicalObject, ICloneable
			{
			/// <summary>
			/// Presentation properties that define how guides are rendered. Guides
			/// are used to simplify the alignment of elements and element points
			/// during interactive move operations.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(true)]
			[TypeConverter(typeof(GuideOutlinePropertiesConverter))]
			[Category("Guides")]
			[Hookable(true)]
			[Description("Presentation properties that define how guides are rendered. Guides are used to simplify the alignment of elements and element points during interactive move operations.")]
			public OutlineProperties GuideOutlineProperties
			{
				get
				{
					return this.guideOutlineProperties;
				}
				set
				{
					// Compared by reference before the null check, so reassigning the current
					// instance is a no-op and raises no events.
					if (this.guideOutlineProperties != value)
					{
						if (value == null)
						{
							throw new ArgumentNullException("value");
						}

						// Changing is raised while the old properties are still assigned and
						// hooked, so listeners can still read the previous value.
						RaisePropertyChangingEvent("GuideOutlineProperties");
						UnhookGuideOutlinePropertiesEvents();
						if (this.guideOutlineProperties != null)
						{
							// The replaced properties are handed to DisposableObjects for the
							// root, not disposed here.
							DisposableObjects.AddDisposableObject(this.Root, this.guideOutlineProperties, false);
						}

						this.guideOutlineProperties = value;
						// While deserializing the value is not flagged, so only changes made after
						// loading mark the property for serialization.
						if (! this.Deserializing)
						{
							this.needsSerialization["GuideOutlineProperties"] = true;
						}
						// Hooked only after assignment, so change events from the new instance
						// reach the page and none come from the old one.
						HookGuideOutlinePropertiesEvents();
						RaisePropertyChangedEvent("GuideOutlineProperties");
					}
				}
			}

			/// <summary>
			/// Hit testing grid to optimize mouse hit testing.
			/// </summary>
			[Browsable(false)]
			[Hookable(false)]
			public HitTestingGrid HitTestingGrid
			{
				get
				{
					// Created lazily on first access and bound to this page. Code that reads the
					// hitTestingGrid field directly may see null.
					if (this.hitTestingGrid == null)
                    {
                        this.hitTestingGrid = new HitTestingGrid(this);
                    }

					return this.hitTestingGrid;
				}
			}

			/// <summary>
			/// Collection of the horizontal dynamic guides that help to align horizontally
			/// elements and element points during interactive move operations.
			/// </summary>
			[Recordable(false)]
			[Description("Collection of the horizontal dynamic guides that help to align horizontally elements and element points during interactive move operations.")]
			[Browsable(false)]
			[Category("Guides")]
			[Hookable(false)]
			public GuideCollection HorizontalDynamicGuides
			{
				get
				{
					return this.horzDynamicGuides;
				}
			}

			/// <summary>
			/// Properties that determine the appearance of the horizontal grid.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Properties that determine the appearance of the horizontal grid.")]
			[Category("Rulers and grids")]
			[Hookable(true)]
			public Grid HorizontalGrid
			{
				get
				{
					return this.horzGrid;
				}
			}

			/// <summary>
			/// Collection of horizontal guides that help to align elements and element
			/// points during interactive move operations.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Collection of horizontal guides that help to align elements and element points during interactive move operations.")]
			[Category("Guides")]
			[Hookable(true)]
			public GuideCollection HorizontalGuides
			{
				get
				{
					return this.horzGuides;
				}
			}

			/// <summary>
			/// Properties that determine the behavior and appearance of the horizontal ruler.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Properties that determine the behavior and appearance of the horizontal ruler.")]
			[Category("Rulers and grids")]
			[Hookable(true)]
			public Ruler HorizontalRuler
			{
				get
				{
					return this.horzRuler;
				}
			}

			/// <summary>
			/// Collection of layers that belong to the page.
			/// Layers are used to logically group a page's diagram elements.
			/// </summary>
			[MergableProperty(false)]
			[Recordable(false)]
			[TypeConverter(typeof(StaticNameObjectConverter))]
			[Category("Data")]
			[Hookable(true)]
			[Description("Collection of layers that belong to the page.\nLayers are used to logically group a page's diagram elements.")]
			public PageLayerCollection Layers
			{
				get
				{
					return this.layers;
				}
			}

			/// <summary>
			/// The direction in which diagram elements will be laid out.
			/// </summary>
			[Recordable(true)]
			[Category("Layout")]
			[Description("The direction in which diagram elements will be laid out.")]
			public LayoutDirection LayoutDirection
			{
				get
				{
					return this.layoutDirection;
				}
				set
				{
					if (this.layoutDirection != value)
					{
						// The atomic progress event is raised before Changing, ahead of any
						// element notification.
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change layout direction");
						RaisePropertyChangingEvent("LayoutDirection");
						if (!this.Deserializing)
						{
							// Elements are told before the field changes, so they can still read
							// the old direction. This is skipped entirely while deserializing.
							foreach (Element element in this.Elements)
							{
								element.ContainerLayoutDirectionChanging(this);
							}
						}
						this.layoutDirection = value;
						if (!this.Deserializing)
						{
							if (this.layoutEngine != null)
							{
								// The layout engine is notified before the elements, so it has
								// reacted to the new direction by the time elements handle
								// ContainerLayoutDirectionChanged.
								this.layoutEngine.ContainerLayoutDirectionChanged();
							}
							foreach (Element element in this.Elements)
							{
								element.ContainerLayoutDirectionChanged(this);
							}
						}
						RaisePropertyChangedEvent("LayoutDirection");
					}
				}
			}

			/// <summary>
			/// Layout engine. Used to layout elements on the page according to the type of
			/// layout engine and layout properties.
			/// </summary>
			[XmlIgnore]
			[RefreshProperties(RefreshProperties.All)]
			[Browsable(true)]
			[Recordable(false)]
			[TypeConverter(typeof(NoNameExpandableObjectConverter))]
			[Category("Layout")]
			[Hookable(true)]
			[Description("Layout engine. Used to layout elements on the page according to the type of layout engine and layout properties.")]
			public ILayoutEngine LayoutEngine
			{
				get
				{
					// Built lazily, but never once disposal has started, so this getter can return
					// null. BuildLayoutEngine may also return null. Events are hooked in either
					// case.
					if (this.layoutEngine == null && ! Disposed && ! Disposing)
					{
						this.layoutEngine = this.BuildLayoutEngine();
						if (this.layoutEngine != null)
						{
							// Registering name and type lets the name returned by LayoutStyle be
							// passed back to LayoutEngines.CreateEngineInstance.
							LayoutEngines.Register(this.layoutEngine.Name, this.layoutEngine.GetType());
						}
						HookLayoutEngineEvents();
					}
					return this.layoutEngine;
				}
				set
				{
					// Reference comparison, so assigning the current engine raises no events.
					if (value != this.layoutEngine)
					{
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change layout engine");
						RaisePropertyChangingEvent("LayoutEngine");
						// The old engine is unhooked before elements are notified, so it raises
						// nothing into the page during the swap.
						UnhookLayoutEngineEvents();
						if (!this.Deserializing)
						{
							foreach (Element element in this.Elements)
							{
								// Elements see the old engine in Changing and the new one in
								// Changed. Neither call is made while deserializing.
								element.ContainerLayoutEngineChanging(this);
							}
						}
						this.layoutEngine = value;
						if (this.layoutEngine != null)
						{
							LayoutEngines.Register(this.layoutEngine.Name, this.layoutEngine.GetType());
						}
						if (!this.Deserializing)
						{
							foreach (Element element in this.Elements)
							{
								element.ContainerLayoutEngineChanged(this);
							}
						}
						// Hooking is skipped inside HookLayoutEngineEvents' target only if the
						// engine is null. The call is made unconditionally here.
						HookLayoutEngineEvents();
						RaisePropertyChangedEvent("LayoutEngine");
					}
				}
			}

			/// <summary>
			/// Sets the style for how the shapes will be laid out on this page.
			/// </summary>
			[Browsable(true)]
			[RefreshProperties(RefreshProperties.All)]
			[Recordable(true)]
			[TypeConverter(typeof(LayoutStyleConverter))]
			[Category("Layout")]
			[Hookable(false)]
			[Description("Sets the style for how the shapes will be laid out on this page.")]
			public string LayoutStyle
			{
				get
				{
					// Reads the field rather than the LayoutEngine property, so asking for the
					// style never triggers lazy engine creation. With no engine the style is
					// "None".
					if (this.layoutEngine != null)
					{
						return this.layoutEngine.Name;
					}
					else
					{
						return "None";
					}
				}
				set
				{
					if (value != this.LayoutStyle)
					{
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change layout style");
						RaisePropertyChangingEvent("LayoutStyle");
						// Null, empty and "None" all mean no engine.
						if (value == null || value.Length == 0 || value == "None")
						{
							this.LayoutEngine = null;
						}
						else
						{
							ILayoutEngine engine = LayoutEngines.CreateEngineInstance(value, this);
							{
								this.LayoutEngine = engine;
							}
							// Force-directed and radial layouts switch routing off through the
							// RoutingStyle setter, which raises its own change events nested
							// inside this one.
							if (engine is ForceDirectedLayoutEngineBase
								|| engine is RadialLayoutEngine)
							{
								this.RoutingStyle = "None";
							}
						}
						RaisePropertyChangedEvent("LayoutStyle");
					}
				}
			}

			/// <summary>
			/// Defines the orientation as well as the logical size, display size, and
			/// the scale of the page.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(true)]
			[Editor(typeof(PageSizeTypeEditor), typeof(UITypeEditor))]
			[Hookable(true)]
			[Category("Appearance")]
			[Description("Defines the orientation as well as the logical size, display size, and the scale of the page.")]
			public PageSize PageSize
			{
				get
				{
					return this.pageSize;
				}
				set
				{
					// Compared by reference before the null check.
					if (this.pageSize != value)
					{
						if (value == null)
						{
							throw new ArgumentNullException("value");
						}

						RaisePropertyChangingEvent("PageSize");
						UnhookPageSizeEvents();
						// The old size is cloned before replacement, so the LogicalSize and Scale
						// comparisons below run against the previous values. This requires
						// pageSize to be non-null already.
						this.lastUsedPageSize = this.pageSize.Clone() as PageSize;
						this.pageSize = value;
						if (! this.Deserializing)
						{
							this.needsSerialization["PageSize"] = true;
						}
						HookPageSizeEvents();
						// During a bulk update the bounding rectangle and pad area are not
						// recomputed here. Flags are set instead so the work can be done once the
						// update ends.
						if (! this.BulkUpdate)
						{
							this.UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), CombineMode.Replace);
							this.PageView.NormalizePadArea();
						}
						else
						{
							this.needUpdatePageBoundingRectangleAfterBulkUpdate
								= true;
							this.needNormalizePadAreaAfterBulkUpdate
								= true;
						}
						if (! this.Deserializing)
						{
							// The cached coordinate transforms are dropped so they are rebuilt for
							// the new size.
							this.Cache.Remove("ContainerToCartesianTransforms");
							this.Cache.Remove("CartesianToContainerTransforms");
							// The routing and layout engines are notified only when the logical
							// size actually changed. A change of scale alone does not reach them.
							if (this.lastUsedPageSize.LogicalSize != this.pageSize.LogicalSize)
							{
								if (this.routingEngine != null)
								{
									this.routingEngine.ContainerSizeChanged();
								}
								if (this.layoutEngine != null)
								{
									this.layoutEngine.ContainerSizeChanged();
								}
							}
							// Scale changes propagate to the hit-testing grid and every element
							// inside Begin/EndUpdate. The finally block closes the update even if
							// an element throws.
							if (this.lastUsedPageSize.Scale != this.pageSize.Scale)
							{
								this.BeginUpdate(true, false, false);
								try
								{
									// The field is checked rather than the property, so a grid
									// that was never created is not built just to be notified.
									if (this.hitTestingGrid != null)
									{
										this.hitTestingGrid.PageScaleChanged();
									}
									foreach (Element element in this.Elements)
									{
										element.PageScaleChanged();
									}
								}
								finally
								{
									this.EndUpdate(true, false, false);
								}
							}
						}
						RaisePropertyChangedEvent("PageSize");
					}
				}
			}

			/// <summary>
			/// Value that specifies the measurement unit type that will be used
			/// by default for the diagram elements on the page. Also
			/// it defines the unit type of the vertical and horizontal rulers.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(true)]
			[Category("Data")]
			[Description("Value that specifies the measurement unit type that will be used by default for the diagram elements on the page. Also it defines the unit type of the vertical and horizontal rulers.")]
			public MeasurementUnitType PageUnitType
			{
				get
				{
					return this.pageUnitType;
				}
				set
				{
					if (this.pageUnitType != value)
					{
						RaisePropertyChangingEvent("PageUnitType");
						bool isKnownValueType;
						// Captured before assignment; it is needed below to tell whether the page
						// size still uses the old default unit.
						MeasurementUnitType lastDefaultUnitType = this.pageUnitType;

						this.pageUnitType = value;
						// Rulers and grids always follow the page unit type.
						this.HorizontalRuler.UnitType = value;
						this.VerticalRuler.UnitType = value;
						this.HorizontalGrid.UnitType = value;
						this.VerticalGrid.UnitType = value;
						// All tools called by the environment when the docuemnt is initialized set the unit
						// size to logical system unit size.  So if the tool has not otherwise changed the
						// logical size of the page then it should match the logical size defined by the page
						// size property. In that case the unit size can be reinitialized.
						Size2D pgSize = this.PageSize.LogicalSize;
						MeasurementUnitType pgSizeUnitType = pgSize.GetUnitType(out isKnownValueType);
						if (!isKnownValueType && pgSizeUnitType == lastDefaultUnitType)
						{
							pgSize.SetUnitType(this.pageUnitType);
							this.PageSize.SetLogicalSize(pgSize, true);
						}
						RaisePropertyChangedEvent("PageUnitType");
					}
				}
			}

			/// <summary>
			/// The current view of this page.
			/// </summary>
			[Browsable(false)]
			[Recordable(false)]
			[MarkDocumentDirty(false)]
			[Hookable(false)]
			[Category("Appearance")]
			[Description("The current view of this page.")]
			public PageView PageView
			{
				get
				{
					return this.pageView;
				}
			}

			[Hookable(false)]
			[Recordable(false)]
			[Browsable(false)]
			public override BaseObject Parent
			{
				get
				{
					// The parent is the document's Pages collection. It is null while the page is
					// not attached to a document.
					return (this.Document != null ? this.Document.Pages : null);
				}
			}

			/// <summary>
			/// The bitmask of parts for this object.
			/// </summary>
			[Browsable(false)]
			[ReadOnly(true)]
			[Description("The bitmask of parts for this object.")]
			public override int Parts
			{
				get
				{
					int parts = base.Parts;

					parts |= 2;
					return parts;
				}
			}

			/// <summary>
			/// Routing engine. Used to generate a route for connectors that are set to
			/// be routed automatically.
			/// </summary>
			[XmlIgnore]
			[Recordable(false)]
			[RefreshProperties(RefreshProperties.All)]
			[Hookable(true)]
			[TypeConverter(typeof(NoNameExpandableObjectConverter))]
			[Browsable(true)]
			[Category("Layout")]
			[Description("Routing engine. Used to generate a route for connectors that are set to be routed automatically.")]
			public IRoutingEngine RoutingEngine
			{
				get
				{
					return this.routingEngine;
				}
				set
				{
					// Follows the same unhook, notify, register and hook order as the LayoutEngine
					// setter.
					if (value != this.routingEngine)
					{
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change routing engine");
						RaisePropertyChangingEvent("RoutingEngine");
						UnhookRoutingEngineEvents();
						if (!this.Deserializing)
						{
							foreach (Element element in this.Elements)
							{
								element.ContainerRoutingEngineChanging(this);
							}
						}
						this.routingEngine = value;
						if (this.routingEngine != null)
						{
							// Registering lets the name returned by RoutingStyle be passed back to
							// RoutingEngines.CreateEngineInstance.
							RoutingEngines.Register(this.routingEngine.Name, this.routingEngine.GetType());
						}
						if (!this.Deserializing)
						{
							foreach (Element element in this.Elements)
							{
								element.ContainerRoutingEngineChanged(this);
							}
						}
						HookRoutingEngineEvents();
						RaisePropertyChangedEvent("RoutingEngine");
					}
				}
			}

			/// <summary>
			/// Sets the style for how the connectors will be routed on this page.
			/// </summary>
			[Browsable(true)]
			[RefreshProperties(RefreshProperties.All)]
			[Recordable(true)]
			[TypeConverter(typeof(RoutingStyleConverter))]
			[Category("Layout")]
			[Hookable(false)]
			[Description("Sets the style for how the connectors will be routed on this page.")]
			public string RoutingStyle
			{
				get
				{
					// Unlike LayoutEngine, the routing engine is never created lazily, so "None"
					// is returned until one is assigned.
					if (this.routingEngine != null)
					{
						return this.routingEngine.Name;
					}
					else
					{
						return "None";
					}
				}
				set
				{
					if (value != this.RoutingStyle)
					{
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change routing style");
						RaisePropertyChangingEvent("RoutingStyle");
						// Null, empty and "None" all clear the routing engine.
						if (value == null || value.Length == 0 || value == "None")
						{
							this.RoutingEngine = null;
						}
						else
						{
							{
								IRoutingEngine engine = RoutingEngines.CreateEngineInstance(value, this);
								this.RoutingEngine = engine;
							}
						}
						RaisePropertyChangedEvent("RoutingStyle");
					}
				}
			}

			/// <summary>
			/// Collection of page elements that are marked as being selected.
			/// </summary>
			[MarkDocumentDirty(false)]
			[MergableProperty(false)]
			[Recordable(false)]
			[Hookable(true)]
			[Category("Data")]
			[Description("Collection of page elements that are marked as being selected.")]
			public SelectedElementCollection SelectedElements
			{
				get
				{
					// Created lazily only while the page is not disposing or disposed; afterwards
					// this returns null.
					if (this.selectedElements == null && ! Disposed && ! Disposing)
					{
						this.selectedElements = new SelectedElementCollection(this);
						HookSelectedElementsEvents();
					}
					return this.selectedElements;
				}
			}

			/// <summary>
			/// An offset that is applied to a diagram element's silhouette when
			/// its shadow is rendered. Positive 'width' and 'height' values result
			/// in a shadow rendered to the 'right' and 'down' from the element's
			/// border. Negative values result in 'left' and 'up' offsets from
			/// the element's border.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(true)]
			[Category("Appearance")]
			[Description("An offset that is applied to a diagram element's silhouette when its shadow is rendered. Positive 'width' and 'height' values result in a shadow rendered to the 'right' and 'down' from the element's border. Negative values result in 'left' and 'up' offsets from the element's border.")]
			public Size2D ShadowOffset
			{
				get
				{
					return this.shadowOffset;
				}
				set
				{
					if (this.shadowOffset != value)
					{
						// Each component must lie within plus or minus the page display size. For
						// example, with an 800 by 600 display size, (-800, 600) is accepted and
						// (801, 0) throws.
						Size2D pageDispSize = this.PageSize.DisplaySize.Size;

						if (
								value.Width < -pageDispSize.Width ||
								value.Width > pageDispSize.Width ||
								value.Height < -pageDispSize.Height ||
								value.Height > pageDispSize.Height)
						{
							throw new ArgumentOutOfRangeException("ShadowOffset", value.ToString(), "Specified shadow horizontal and vertical offset values must not exceed " + pageDispSize.ToString());
						}

						RaisePropertyChangingEvent("ShadowOffset");
						this.shadowOffset = value;
						// After elements update their shadows, the page bounding rectangle is
						// recomputed from them. Both steps are skipped while deserializing.
						if (! this.Deserializing)
						{
							foreach (Element element in this.Elements)
							{
								element.PageShadowOffsetChanged();
							}
							this.UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), CombineMode.Replace);
						}
						RaisePropertyChangedEvent("ShadowOffset");
					}
				}
			}

			/// <summary>
			/// A table that determines the snapping options of the diagram element
			/// points during interactive move operations.
			/// </summary>
			[RefreshProperties(RefreshProperties.Repaint)]
			[Hookable(true)]
			[XmlIgnore]
			[Category("Behavior")]
			[Description("A table that determines the snapping options of the diagram element points during interactive move operations.")]
			public SnappingPoints SnappingPoints
			{
				get
				{
					return this.snappingPoints;
				}
			}

			/// <summary>
			/// A table that determines the snapping strength for all snapping options
			/// employed on the page.\nSnapping strength defines the distance in pixels
			/// that must be traveled to remove the diagram object from its 'snapped to'
			/// location during an interactive move operation. The higher the value the
			/// stronger the snapping.
			/// </summary>
			[RefreshProperties(RefreshProperties.Repaint)]
			[Hookable(true)]
			[XmlIgnore]
			[Category("Behavior")]
			[Description("A table that determines the snapping strength for all snapping options employed on the page.\nSnapping strength defines the distance in pixels that must be traveled to remove the diagram object from its 'snapped to' location during an interactive move operation. The higher the value the stronger the snapping.")]
			public SnappingStrength SnappingStrength
			{
				get
				{
					return this.snappingStrength;
				}
			}

			/// <summary>
			/// Determines the snapping behavior of the elements or element points
			/// when they are being moved in interactive mode.
			/// </summary>
			[Recordable(true)]
			[Category("Behavior")]
			[Description("Determines the snapping behavior of the elements or element points when they are being moved in interactive mode.")]
			public SnappingOptions SnapTo
			{
				get
				{
					return this.snapTo;
				}
				set
				{
					if (this.snapTo != value)
					{
						RaisePropertyChangingEvent("SnapTo");
						this.snapTo = value;
						RaisePropertyChangedEvent("SnapTo");
					}
				}
			}

			/// <summary>
			/// Set of properties that determines the recommended distances
			/// between elements on a page. These are used by the page's
			/// layout and routing engines.
			/// </summary>
			[Recordable(true)]
			[Hookable(true)]
			[Category("Layout")]
			[Description("Set of properties that determines the recommended distances between elements on a page. These are used by the page's layout and routing engines.")]
			public Spacing Spacing
			{
				get
				{
					return this.spacing;
				}
				set
				{
					if (this.spacing != value)
					{
						if (value == null)
						{
							throw new ArgumentNullException("value");
						}
						ActionUtility.RaiseAllowAtomicProgressEvent(this.DiagramHostInstanceId, "Change element spacing");
						RaisePropertyChangingEvent("Spacing");
						UnhookSpacingEvents();
						if (! this.Deserializing)
						{
							// Dynamic guides are removed before the old spacing is replaced and
							// rebuilt after the new one is assigned, so they are never built from
							// a mix of old and new spacing.
							RemoveAllDynamicGuides();
						}
						if (this.spacing != null)
						{
							DisposableObjects.AddDisposableObject(this.Root, this.spacing, false);
						}
						this.spacing = value;
						if (! this.Deserializing)
						{
							this.needsSerialization["Spacing"] = true;
							// The rebuild and engine notifications run only outside
							// deserialization.
							BuildDynamicGuides();
							if (this.routingEngine != null)
							{
								this.routingEngine.ContainerSpacingChanged();
							}
							if (this.layoutEngine != null)
							{
								this.layoutEngine.ContainerSpacingChanged();
							}
						}
						HookSpacingEvents();
						RaisePropertyChangedEvent("Spacing");
					}
				}
			}

			[Recordable(false)]
			[Hookable(false)]
			protected internal bool UseSelectedElementThreshold
			{
				get
				{
					return this.useSelectedElementThreshold;
				}
				set
				{
					this.useSelectedElementThreshold = value;
				}
			}

			/// <summary>
			/// Collection of the vertical dynamic guides that help to align vertically
			/// elements and element points during interactive move operations.
			/// </summary>
			[Recordable(false)]
			[Description("Collection of the vertical dynamic guides that help to align vertically elements and element points during interactive move operations.")]
			[Category("Guides")]
			[Browsable(false)]
			[Hookable(false)]
			public GuideCollection VerticalDynamicGuides
			{
				get
				{
					return this.vertDynamicGuides;
				}
			}

			/// <summary>
			/// Properties that determine the appearance of the vertical grid.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Properties that determine the appearance of the vertical grid.")]
			[Category("Rulers and grids")]
			[Hookable(true)]
			public Grid VerticalGrid
			{
				get
				{
					return this.vertGrid;
				}
			}

			/// <summary>
			/// Collection of vertical guides that help to align elements and element
			/// points during interactive move operations.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Collection of vertical guides that help to align elements and element points during interactive move operations.")]
			[Category("Guides")]
			[Hookable(true)]
			public GuideCollection VerticalGuides
			{
				get
				{
					return this.vertGuides;
				}
			}

			/// <summary>
			/// Properties that determine the behavior and appearance of the vertical ruler.
			/// </summary>
			[InvalidateOnChanged(true)]
			[Recordable(false)]
			[Description("Properties that determine the behavior and appearance of the vertical ruler.")]
			[Category("Rulers and grids")]
			[Hookable(true)]
			public Ruler VerticalRuler
			{
				get
				{
					return this.vertRuler;
				}
			}

			/// <summary>
			/// The current zoom level of the page. This is a calculated value
			/// if the zoom option is 'WholePage' or 'PageWidth'. Changing the zoom
			/// level value will result in the zoom option being set to 'Constant'.
			/// </summary>
			[Recordable(false)]
			[MarkDocumentDirty(false)]
			[Category("Appearance")]
			[Description("The current zoom level of the page. This is a calculated value if the zoom option is 'WholePage' or 'PageWidth'. Changing the zoom level value will result in the zoom option being set to 'Constant'.")]
			[Hookable(false)]
			public ZoomLevel ZoomLevel
			{
				get
				{
					// With no view yet, 100 percent is reported.
					if (this.pageView == null)
						return new ZoomLevel(PredefinedZoomValue.Zoom_100);
					else
						return this.pageView.ZoomLevel;
				}
				set
				{
					// Requires an existing view; unlike the getter there is no null fallback.
					this.pageView.SetZoomLevel(value, true);
				}
			}

			/// <summary>
			/// The zoom option defines the zoom level used when viewing the page. The 'WholePage'
			/// option can be used to enforce that the whole page is visible at all times. The
			/// 'PageWidth' option can be used to ensure that the whole width of the page is
			/// visible. The 'Constant' option indicates that the zoom level has been set explicitly
			/// by a user.
			/// </summary>
			[Recordable(false)]
			[Description("The zoom option defines the zoom level used when viewing the page. The 'WholePage' option can be used to enforce that the whole page is visible at all times. The 'PageWidth' option can be used to ensure that the whole width of the page is visible. The 'Constant' option indicates that the zoom level has been set explicitly by a user.")]
			[Category("Appearance")]
			[Hookable(false)]
			public PageZoomOption ZoomOption
			{
				get
				{
					return (this.pageView == null ? PageZoomOption.Constant : this.pageView.ZoomOption);
				}
				set
				{
					// The current render size is kept and only the zoom option changes. This also
					// requires an existing view.
					this.pageView.SetRenderSize(this.pageView.RenderSize, value);
				}
			}
		}
	}
