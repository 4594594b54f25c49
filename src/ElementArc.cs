using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Diagram element (1-dimensional shape) representing an elliptical arc.
	/// </summary>
	[Description("Arc")]
	public class ElementArc : PrimitiveElement, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable
	{
		private Arc arc;

		/// <summary>
		/// Constructs a new ElementArc object.
		/// </summary>
		public ElementArc()
		{
			this.arc = Arc.Empty;
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructs an element over the given arc geometry; the arc is kept by reference.
		/// </summary>
		/// <param name="arc">Arc geometry.</param>
		public ElementArc(Arc arc)
		{
			this.arc = arc;
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructs a new arc element on the ellipse bounded by <paramref name="boundingRect"/>.
		/// </summary>
		/// <param name="boundingRect">Bounding rectangle of the ellipse.</param>
		/// <param name="startAngle">Start angle in degrees, clockwise from the x-axis.</param>
		/// <param name="sweepAngle">Sweep angle in degrees, clockwise from the start angle.</param>
		public ElementArc(Rectangle2D boundingRect, float startAngle, float sweepAngle)
		{
			this.arc = new Arc(boundingRect, startAngle, sweepAngle);
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructs an instance using the supplied <see cref="StructuredDeserializationArchive"/>.
		/// </summary>
		[Description("Constructor.")]
		protected ElementArc(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// An arc can be closed into a closed polyspline.
		/// </summary>
		public override bool CanConvertToClosedFigure()
		{
			return this.CanBeConverted();
		}

		/// <summary>
		/// An arc is an open figure already.
		/// </summary>
		public override bool CanConvertToOpenFigure()
		{
			return false;
		}

		/// <summary>
		/// Completes preparation of the context menu for the active element.
		/// </summary>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				bool canBeConverted = this.CanBeConverted();

				// With several objects, the items are offered only when all are arcs and at least
				// one of them can be converted.
				if (this.ContextMenuObjects.Count > 1)
				{
					foreach (object o in this.ContextMenuObjects)
					{
						if (!(o is ElementArc))
						{
							canBeConverted = false;
							break;
						}
						else if (!canBeConverted && (o as ElementArc).CanBeConverted())
						{
							canBeConverted = true;
						}
					}
				}

				if (canBeConverted)
				{
					bool hasMenuItems = menu.MenuItems.Count > 0;
					menu.MenuItems.Add(0, new System.Windows.Forms.MenuItem("To Bezier curve", new EventHandler(this.OnContextMenuToBezierCurveClicked)));
					menu.MenuItems.Add(1, new System.Windows.Forms.MenuItem("To cardinal curve", new EventHandler(this.OnContextMenuToCardinalCurveClicked)));
					menu.MenuItems.Add(2, new System.Windows.Forms.MenuItem("To circular arc", new EventHandler(this.OnContextMenuToCircularArcClicked)));
					menu.MenuItems.Add(3, new System.Windows.Forms.MenuItem("To curve", new EventHandler(this.OnContextMenuToCurveClicked)));
					menu.MenuItems.Add(4, new System.Windows.Forms.MenuItem("To pie", new EventHandler(this.OnContextMenuToPieClicked)));

					if (hasMenuItems)
					{
						menu.MenuItems.Add(5, new System.Windows.Forms.MenuItem("-"));
					}
				}
			}
		}

		/// <summary>
		/// Converts to a closed polyspline made of the arc and the chord joining its ends.
		/// </summary>
		/// <returns>A new element which can be used to replace this element.</returns>
		public override Element ConvertToClosedFigure()
		{
			ElementPolyspline result = new ElementPolyspline();
			ShowElementAttributes behavior = result.Behavior.ShowInSelectedState;
			CopyInternalData(this, result);
			Polyspline poly = new Polyspline();
			poly.AddToTail((Arc)this.InternalArc.Clone());
			poly.CloseFigure();
			result.InternalPolyspline = poly;
			result.Behavior.ShowInSelectedState = behavior;
			return result;
		}

		/// <summary>
		/// Not supported: the element already represents an open figure.
		/// </summary>
		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			this.arc = archive.ReadObject() as Arc;
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Draws the arc.
		/// </summary>
		protected internal override void DrawShape(IRenderEngine engine)
		{
			Rendering.DrawGeometryPrimitive(engine, this.InternalArc);
		}

		/// <summary>
		/// Called from <see cref="Element.DisposeComponent">DisposeComponent</see> method.
		/// </summary>
		protected override void ExecuteDispose()
		{
			this.UnhookInternalGeometryEvents();
			this.arc = null;
			base.ExecuteDispose();
		}

		private void HookInternalGeometryEvents()
		{
			if (this.arc != null)
			{
				this.arc.PropertyChanging += this.OnInternalGeometryPropertyChanging;
				this.arc.PropertyChanged += this.OnInternalGeometryPropertyChanged;
			}
		}

		private void UnhookInternalGeometryEvents()
		{
			if (this.arc != null)
			{
				this.arc.PropertyChanging -= this.OnInternalGeometryPropertyChanging;
				this.arc.PropertyChanged -= this.OnInternalGeometryPropertyChanged;
			}
		}

		/// <summary>
		/// The default arc is the upper half of the ellipse that fills the default size, running
		/// from its left end to its right end.
		/// </summary>
		protected override void InitializeCoordinates()
		{
			Size2D preferredSize = this.GetDefaultElementSizeToInitializeCoordinates();
			this.InternalArc = new Arc(Rectangle2D.FromCenter(Point2D.Empty, preferredSize), 180, 180);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To Bezier curve' item.")]
		private void OnContextMenuToBezierCurveClicked(object sender, EventArgs e)
		{
			this.ConvertContextMenuObjects("Convert to Bezier curves", "Convert a set of arc elements to Bezier curve elements", element => PrimitiveElementFunctionality.ConvertToBezierCurve(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
		private void OnContextMenuToCardinalCurveClicked(object sender, EventArgs e)
		{
			this.ConvertContextMenuObjects("Convert to cardinal curves", "Convert a set of arc elements to cardinal curve elements", element => PrimitiveElementFunctionality.ConvertToCardinalCurve(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To circular arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To circular arc' item.")]
		private void OnContextMenuToCircularArcClicked(object sender, EventArgs e)
		{
			this.ConvertContextMenuObjects("Convert to circular arcs", "Convert a set of arc elements to circular arc elements", element => PrimitiveElementFunctionality.ConvertToCircularArc(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To curve' item.")]
		private void OnContextMenuToCurveClicked(object sender, EventArgs e)
		{
			this.ConvertContextMenuObjects("Convert to curves", "Convert a set of arc elements to curve elements", element => PrimitiveElementFunctionality.ConvertToCurve(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To pie' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To pie' item.")]
		private void OnContextMenuToPieClicked(object sender, EventArgs e)
		{
			this.ConvertContextMenuObjects("Convert to pies", "Convert a set of arc elements to pie elements", element => PrimitiveElementFunctionality.ConvertToPie(element, true));
		}

		/// <summary>
		/// Converts the context menu objects that can be converted, as one undoable action when there
		/// are several of them.
		/// </summary>
		/// <param name="actionName">The name of the action over several objects.</param>
		/// <param name="actionDescription">The description of the action over several objects.</param>
		/// <param name="convert">Converts one element.</param>
		private void ConvertContextMenuObjects(string actionName, string actionDescription, Action<ElementArc> convert)
		{
			Guid instanceId = Guid.Empty;
			bool containerUpdateStarted = false;
			IElementContainer container = this.Container;
			Page page = this.Page;

			if (this.ContextMenuObjects.Count > 1)
			{
				instanceId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(instanceId, actionName, actionDescription);

				containerUpdateStarted = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
				if (containerUpdateStarted)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// The items are offered only when every context object is an ElementArc.
			foreach (ElementArc element in this.ContextMenuObjects)
			{
				if (element.CanBeConverted())
					convert(element);
			}

			if (this.ContextMenuObjects.Count > 1)
			{
				if (containerUpdateStarted)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}

				ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
			}
		}

		/// <summary>
		/// Handles the internal geometry property changed event.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RaiseSizePositionChangedEvent();
			this.RaisePropertyChangedEvent("InternalArc");
			this.RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Handles the internal geometry property changing event.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChangingEvent("InternalGeometry");
			this.RaisePropertyChangingEvent("InternalArc");
			this.RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.WriteObject(this.arc);
		}

		/// <summary>
		/// The coordinates of the end point of the arc.
		/// </summary>
		[Description("The coordinates of the end point of the arc.")]
		[Browsable(true)]
		public override Point2D EndPoint
		{
			get { return base.EndPoint; }
			set { base.EndPoint = value; }
		}

		/// <summary>
		/// Gets a user-friendly name for the class of element.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				string typeName = "Arc";
				string baseTypeName = base.FriendlyTypeName;
				if (baseTypeName != this.GetType().Name)
					typeName = baseTypeName;
				return typeName;
			}
		}

		/// <summary>
		/// Geometry arc.
		/// </summary>
		[Description("Geometry arc.")]
		[Recordable(true)]
		[MergableProperty(false)]
		[Category("Size and location")]
		[Hookable(true)]
		[RecordingCollapsible(true)]
		protected internal Arc InternalArc
		{
			get { return this.arc; }
			set
			{
				if (this.arc != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					this.RaisePropertyChangingEvent("InternalGeometry");
					this.RaisePropertyChangingEvent("InternalArc");
					this.RaiseSizePositionChangingEvent();

					this.UnhookInternalGeometryEvents();
					this.arc = value;
					this.HookInternalGeometryEvents();
					this.SavedGeometryForScaling = null;

					this.RaiseSizePositionChangedEvent();
					this.RaisePropertyChangedEvent("InternalArc");
					this.RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// The geometry of the element.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		protected internal override IGeometryPrimitive InternalGeometry
		{
			get { return this.InternalArc; }
			set { this.InternalArc = value as Arc; }
		}

		/// <summary>
		/// An arc is one-dimensional.
		/// </summary>
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get { return ElementShapeType.OneDimensional; }
		}

		/// <summary>
		/// Gets the element size.
		/// </summary>
		[Browsable(false)]
		public override Size2D Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		/// <summary>
		/// The coordinates of the start point of the arc.
		/// </summary>
		[Description("The coordinates of the start point of the arc.")]
		[Browsable(true)]
		public override Point2D StartPoint
		{
			get { return base.StartPoint; }
			set { base.StartPoint = value; }
		}

		/// <summary>
		/// Start angle of the arc, in degrees, measured clockwise from the x-axis.
		/// </summary>
		[Description("Start angle of the arc, in degrees, measured clockwise from the x-axis.")]
		[Category("Size and location")]
		[Recordable(false)]
		[Hookable(false)]
		public float StartAngle
		{
			get { return this.InternalArc.StartAngle; }
			set { this.InternalArc.StartAngle = value; }
		}

		/// <summary>
		/// Sweep angle of the arc, in degrees, measured clockwise from the start point.
		/// </summary>
		[Description("Sweep angle of the arc, in degrees, measured clockwise from the start point.")]
		[Category("Size and location")]
		[Recordable(false)]
		[Hookable(false)]
		public float SweepAngle
		{
			get { return this.InternalArc.SweepAngle; }
			set { this.InternalArc.SweepAngle = value; }
		}
	}
}
