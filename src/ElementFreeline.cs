using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Actions;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Element representing open or closed "freeline" in the diagram.
	/// </summary>
	[Description("Freeline")]
	public class ElementFreeline : PolyPrimitiveElement, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable
	{
		#region Construction

		/// <summary>
		/// Default constructor, required for the serialization support.
		/// </summary>
		public ElementFreeline()
		{
			// An empty collection keeps lines non-null from the start, as the InternalLines setter
			// rejects null.
			this.lines = new Lines();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Initializes a new instance of the ElementFreeline class.
		/// </summary>
		/// <param name="lines">Lines that connect multiple points to form freeline path, such points are specified in logical units.</param>
		public ElementFreeline(Lines lines)
		{
			// The passed collection is used as is rather than copied, so later changes to it are
			// seen by this element.
			this.lines = lines;
			HookInternalGeometryEvents();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">An archive where the object data are deserialized from.</param>
        [Description("Constructor.")]
        protected ElementFreeline(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        #endregion //Construction

		#region Methods

		/// <summary>
		/// Builds a base behavior for this element.
		/// </summary>
		/// <returns>A built behavior.</returns>
		protected override ElementBehavior BuildBehavior()
		{
			ElementBehavior behavior = base.BuildBehavior();
			behavior.ShowInSelectedState = DefaultAttributesFor2DElementInSelectedState;
			return behavior;
		}

		/// <summary>
		/// Creates and returns a built plug-points collection for this element.
		/// </summary>
		/// <returns>A built plug-point collection.</returns>
		protected override PlugPointCollection BuildPlugPoints()
		{
			return new PlugPointCollection(this);
		}

		/// <summary>
		/// Determines whether this element can be converted to closed figure.
		/// </summary>
		/// <returns>True if this element can be converted to closed figure; otherwise - false.</returns>
		public override bool CanConvertToClosedFigure()
		{
			// Conversion to a closed figure depends only on the shared convertibility check.
			if (!CanBeConverted())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines whether this element can be converted to open figure.
		/// </summary>
		/// <returns>True if this element can be converted to open figure; otherwise - false.</returns>
		public override bool CanConvertToOpenFigure()
		{
			// A freeline is already open, so this is always false and ConvertToOpenFigure always
			// throws.
			return false;
		}

		/// <summary>
		/// Allows to customize a context menu for a specific client context.
		/// </summary>
		/// <param name="activeObjects">A collection of active objects where active element is the first item, might not be null.</param>
		/// <param name="context">A context where the given menu will be shown (for example, in a element view, in an element list view, in a page tabs view, in the object browser view).</param>
		/// <param name="interactiveLogicalLocation">Interactive logical location.</param>
		/// <param name="menu">An existing context menu, not null.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, IxdaLio.DrariRix.Geometry2D.Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			// Pass to base
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			// Do nothing further if not an element context
			if (context != ContextMenuContext.Element)
			{
				return;
			}

			// Determine state of the base functionality
			bool enabled = CanBeConverted();

			// When multiple selected - ensure any with the state
			if (ContextMenuObjects.Count > 1)
			{
				foreach (object obj in ContextMenuObjects)
				{
					if (!(obj is ElementFreeline))
					{
						enabled = false;
						break;
					}

					// With several objects selected, the menu is enabled when every object is a
					// freeline and at least one of them can be converted, even if the clicked
					// element itself cannot.
					if (!enabled && (obj as ElementFreeline).CanBeConverted())
					{
						enabled = true;
					}
				}
			}

			// Additional menu commands
			if (enabled)
			{
				// More
				MenuItem item = null;

				// Captured before inserting, so a separator is added only when base items already
				// exist below the new commands.
				bool bSeparator = menu.MenuItems.Count > 0;

				// To lines
				item = new MenuItem("To polyline", new EventHandler(OnContextMenuToLinesClicked));
				// Inserted at fixed indexes 0 and 1 so the conversion commands appear at the top,
				// ahead of whatever the base added.
				menu.MenuItems.Add(0, item);

				// To cardinal curve
				item = new MenuItem("To cardinal curve", new EventHandler(OnContextMenuToCardinalCurveClicked));
				menu.MenuItems.Add(1, item);

				// Separator
				if (bSeparator)
				{
					menu.MenuItems.Add(2, new MenuItem("-"));
				}
			}
		}

		/// <summary>
		/// Converts this open figure element into associated closed figure element.
		/// </summary>
		/// <returns>A built closed figure element.</returns>
		public override Element ConvertToClosedFigure()
		{
            // Creation and initialization
			ElementPolyspline elem = new ElementPolyspline();
            // Saved before CopyInternalData, which may overwrite behavior, so the polyspline keeps
            // its own selected-state display attributes.
            ShowElementAttributes showAttributes = elem.Behavior.ShowInSelectedState;
            Element.CopyInternalData(this, elem);
            Polyspline poly = new Polyspline();
            // The polyspline is built from the same lines and then closed, turning the open path
            // into a closed curved figure.
            poly.AddToTail(InternalLines);
            poly.CloseFigure();
            elem.InternalPolyspline = poly;

            // Restore attributes
            elem.Behavior.ShowInSelectedState = showAttributes;
				
			return elem;
		}

		/// <summary>
		/// Converts closed figure element into associated open figure element.
		/// </summary>
		/// <returns>A built open figure element.</returns>
		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		#endregion //Methods

		#region Serialization & Deserialization

		/// <summary>
		/// Serializes data part of this element into the specified archive. Inheritors override this method to serialize additional data when needed.
		/// Please make sure that base class version of the method is always called from the override.
		/// </summary>
		/// <param name="archive">An archive to serialize to.</param>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			// Pass to base
			base.SerializeData (archive);

			// Signature - current version of the element data
			archive.WriteVersion(1, 0, 0, 0);

			// [List]
			archive.WriteObject(lines);
		}

		/// <summary>
		/// Deserializes data part of this element from the specified archive. Inheritors override this method to deserialize additional data when needed.
		/// Please make sure that base class version of the method is always called from the override.
		/// </summary>
		/// <param name="archive">An archive to deserialize from.</param>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			// Pass to base
			base.DeserializeData (archive);

			// Signature - supported versions of the element data
			// 1 - 1.0
			archive.ReadVersion(1, 0, 0, 0);

			// [List]
			lines = archive.ReadObject() as Lines;

			// Post actions
			HookInternalGeometryEvents();
		}

		#endregion //Serialization & Deserialization

		#region Drawing

		/// <summary>
		/// Draws element shape.
		/// </summary>
		/// <param name="engine">Rendering engine to use for drawing.</param>
		protected internal override void DrawShape(IxdaLio.DrariRix.IRenderEngine engine)
		{
			// Draw
			Rendering.DrawGeometryPrimitive(engine, InternalLines);
		}

		#endregion //Drawing		

		#region DisposableObject

		/// <summary>
		/// Disposes associated resources.
		/// </summary>
		protected override void ExecuteDispose()
		{
			// Unhook events
			UnhookInternalGeometryEvents();

			// Dispose
			if (lines != null)
			{
                // Disposed only after the handlers are unhooked so no change events reach a
                // disposing element; null is left behind so a second dispose and the hook helpers
                // skip it.
                lines.Dispose();
				lines = null;
			}

			// Pass to base
			base.ExecuteDispose();
		}

		#endregion //DisposableObject

		#region Data

		/// <summary>
		/// Casts the InternalGeometry property value.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		protected internal override IGeometryPrimitive InternalGeometry
		{
			get
			{
				return InternalLines;
			}
			set
			{
				// Dependent
				InternalLines =  value as Lines;
			}
		}

		/// <summary>
		/// Collection of connected geometry lines.
		/// </summary>
		[Category("Size and location")]
		[Hookable(true)]
		[Recordable(true)]
        [RecordingCollapsible(true)]
		[MergableProperty(false)]
		[Description("Collection of connected geometry lines.")]
		protected internal Lines InternalLines
		{
			get
			{
				return lines;
			}
			set
			{
				// Assigning the same instance is a no-op and raises no events.
				if (lines != value)
				{
					// Validation
					if (value == null)
					{
						// Null is rejected, so after construction lines stays non-null until
						// dispose.
						throw new ArgumentNullException("value");
					}

					// Pre actions
					RaisePropertyChangingEvent("InternalGeometry");
                    RaisePropertyChangingEvent("InternalLines");
					RaiseSizePositionChangingEvent();
					// Handlers are moved off the old collection before it is replaced so it no
					// longer raises events on this element.
					UnhookInternalGeometryEvents();

                    // Remove existing object if needed
                    if (lines != null)
                    {
                        // The old collection is handed to the disposable list of the root, or of
                        // this element when it has a proxy owner, instead of being disposed at
                        // once.
                        DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, lines, false);
                    }
                    
					// Change
					lines = value;

					// Post actions
					HookInternalGeometryEvents();
					// Cached scaling geometry belongs to the old lines, so it is dropped.
					this.SavedGeometryForScaling = null;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalLines");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

        /// <summary>
        /// Element's friendly type name. Found as [Friendly TypeName] property in the extended properties.
        /// </summary>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                // Start with default name that is always available
                string friendlyTypeName = "Freeline";

                // Look for custom name available
                string typeName = base.FriendlyTypeName;
                // The base name differs from the CLR type name only when a custom name is set;
                // otherwise the fixed default is returned.
                if (typeName != GetType().Name)
                {
                    friendlyTypeName = typeName;
                }

                // Done
                return friendlyTypeName;
            }
        }

        /// <summary>
        /// Determines the type of the element shape: ZeroDimensional (line, polyline), OneDimensional (letter, polygon), TwoDimensional (code bar), ThreeDimensional (box).
        /// </summary>
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.OneDimensional;
            }
        }

		#region Internals

		/// <summary>
		/// Connected lines forming the freeline, every point of which is stored in logical units.
		/// </summary>
		private Lines lines;
		#endregion //Internals

		#endregion //Data

		#region Events Handlers

		/// <summary>
		/// Hooks events of the internal lines collection.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			if (lines != null)
			{
				lines.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				lines.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		/// <summary>
		/// Handles the internal lines Changing event.
		/// </summary>
		/// <param name="sender">An object the event is sent by.</param>
		/// <param name="e">Event data.</param>
		protected virtual void OnInternalGeometryCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			// Collection edits are reported as changes of both geometry properties, in the same
			// order as the setter.
			RaisePropertyChangingEvent("InternalGeometry");
            RaisePropertyChangingEvent("InternalLines");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Handles the internal lines Changed event.
		/// </summary>
		/// <param name="sender">An object the event is sent by.</param>
		/// <param name="e">Event data.</param>
		protected virtual void OnInternalGeometryCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaiseSizePositionChangedEvent();
            RaisePropertyChangedEvent("InternalLines");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Unhooks events of the internal geometry.
		/// </summary>
		private void UnhookInternalGeometryEvents()
		{
			if (lines != null)
			{
				// Removing a freshly built delegate works because delegate removal matches on
				// target and method.
				lines.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				lines.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		#endregion //Events Handlers

		#region Overrides

        /// <summary>
        /// Determines whether derived element needs more coordinates initialization after the element has been zero-initialized.
        /// Override relevant method to make base functionality do the job instead.
        /// </summary>
        /// <returns>True if derived element needs more initialization; otherwise - false.</returns>
        protected override bool NeedInitializeCoordinates()
        {
            return false;
        }

		/// <summary>
		/// Handle the context menu item.
		/// </summary>
		/// <param name="sender">A sender of the event.</param>
		/// <param name="e">Event's data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To polyline' item.")]
		private void OnContextMenuToLinesClicked(Object sender, EventArgs e)
		{
			// Determine if needed actions
			Guid instanceId = Guid.Empty;
			bool needHostActions = false;
			IElementContainer diagram = this.Container;
			Page page = this.Page;

			// When more than one - postpone updates
			if (ContextMenuObjects.Count > 1)
			{
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(instanceId, "Convert to connected lines", "Convert a set of freeline elements to connected line elements");
				// With two or more selected, the whole loop is bracketed by one atomic action, so
				// the batch undoes as a single step. Host updates are also suspended above 30
				// elements, or above 10 when more than half of the container's elements are
				// selected; for example, 12 selected out of 20 qualifies but 12 out of 30 does
				// not.
				needHostActions = (ContextMenuObjects.Count > 30 || ((ContextMenuObjects.Count > diagram.Elements.Count / 2) && ContextMenuObjects.Count > 10));
				if (needHostActions)
				{
					diagram.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// Convert
			foreach (ElementFreeline eff in ContextMenuObjects)
			{
				// Elements that cannot be converted are skipped, so a mixed selection converts
				// only the eligible ones.
				if (eff.CanBeConverted())
				{
					PrimitiveElementFunctionality.ConvertToLines(eff, true);
				}
			}

			// Wrap-up updates
			if (ContextMenuObjects.Count > 1)
			{
				// The release runs in reverse order of the suspend above and only when it was
				// taken, so every BeginUpdate and delayed selection event gets its matching call
				// before the atomic action is closed.
				if (needHostActions)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					diagram.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
			}
		}

		/// <summary>
		/// Handle the context menu item.
		/// </summary>
		/// <param name="sender">A sender of the event.</param>
		/// <param name="e">Event's data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
		private void OnContextMenuToCardinalCurveClicked(Object sender, EventArgs e)
		{
			// Determine if needed actions
			Guid instanceId = Guid.Empty;
			bool needHostActions = false;
			IElementContainer diagram = this.Container;
			Page page = this.Page;

			// When more than one - postpone updates
			if (ContextMenuObjects.Count > 1)
			{
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(instanceId, "Convert to cardinal curves", "Convert a set of freeline elements to cardinal curve elements");
				// Same thresholds as the polyline command: more than 30, or more than 10 and over
				// half of the container's elements.
				needHostActions = (ContextMenuObjects.Count > 30 || ((ContextMenuObjects.Count > diagram.Elements.Count / 2) && ContextMenuObjects.Count > 10));
				if (needHostActions)
				{
					diagram.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// Convert
			foreach (ElementFreeline eff in ContextMenuObjects)
			{
				if (eff.CanBeConverted())
				{
					PrimitiveElementFunctionality.ConvertToCardinalCurve(eff, true);
				}
			}

			// Wrap-up updates
			if (ContextMenuObjects.Count > 1)
			{
				if (needHostActions)
				{
					// Undo the suspension in reverse order before ending the atomic action,
					// matching the setup above.
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					diagram.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
			}
		}

		#endregion //Overrides
	}
}
