using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a 2D shape that understands its data
	/// </summary>
	[Description("Polyspline")]
	public class ElementPolyspline: PrimitiveElement, ITraversableHierarchicalObject, IExposeGeometryPoints
	{
		#region Public properties

		/// <summary>
		/// Gets element capabilities.
		/// </summary>
		public override ElementCapabilities Capabilities
		{
			get
			{
				ElementCapabilities shapeCapabilities = base.Capabilities;

				// The flag is cleared with XOR, which only removes it because this branch has
				// already checked that it is set.
				if ((shapeCapabilities & ElementCapabilities.CanChangeAspectRatio) ==
					ElementCapabilities.CanChangeAspectRatio)
				{
					// do not allow aspect ratio change if polyspline contains any arc
					foreach (object obj in InternalPolyspline.Elements)
						if (obj is CircularArc)
							return (shapeCapabilities ^ ElementCapabilities.CanChangeAspectRatio);
				}
				return shapeCapabilities;
			}
		}

		/// <summary>
		/// The color to draw selected segment geometry in.
		/// </summary>
		public static Color SelectedSegmentColor = Color.Red;

		/// <summary>
		/// Gets the friendly type name for the element.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				string friendlyTypeName = "Polyspline";

				string baseName = base.FriendlyTypeName;
				if (baseName != GetType().Name)
				{
					// base.FriendlyTypeName is overriden in derivation
					friendlyTypeName= baseName;
				}
				return friendlyTypeName;
			}
		}

		/// <summary>
		/// The geometry primitive.
		/// </summary>
		[Category("Size and location"),
		Hookable(true),
		Description("Geometry polyspline."),
		Recordable(true),
		RecordingCollapsible(true),
		MergableProperty(false)]
		protected internal Polyspline InternalPolyspline
		{
			get
			{
				return polyspline;
			}
			set
			{
				if (polyspline != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");
					RaisePropertyChangingEvent("InternalGeometry");
					RaisePropertyChangingEvent("InternalPolyspline");
					RaiseSizePositionChangingEvent();
					UnhookInternalGeometryEvents();

					// The index is read before the field changes, because SelectedSegmentIndex
					// looks the segment up in the current polyspline.
					int index = SelectedSegmentIndex;

					Polyspline oldPolyspline= polyspline;
					polyspline = value;

					if (index != -1)
					{
						// Unhooking must run while selectedSegment still points at the old
						// segment, because the unhook method reads SelectedSegment to find what to
						// detach from.
						UnhookSelectedSegmentGeometryEvents();
						if (selectedSegment != null && selectedSegment is IDisposable
							&& (oldPolyspline == null || !oldPolyspline.Elements.Contains(selectedSegment)))
							((IDisposable) selectedSegment).Dispose();
						// The selection moves to the segment at the same position in the new
						// polyspline. If the new path has fewer segments, the selection is
						// cleared.
						if (polyspline!= null && index < polyspline.Elements.Count)
							selectedSegment = polyspline.Elements[index];
						else
							selectedSegment = null;
						HookSelectedSegmentGeometryEvents();
					}

					// Control points are rebuilt before the new geometry's events are hooked, so
					// the rebuild does not trigger the change handlers.
					UpdatePolysplineControlPoints();
					HookInternalGeometryEvents();

					// A closed path has no ends, so it exposes no plug points. An open path gets a
					// start and an end plug point, added only when the collection is empty, so
					// repeated assignments do not add them twice.
					if (polyspline.Closed)
						PlugPoints.Clear();
					else
					{
						if (PlugPoints.Count == 0)
						{
							PlugPoints.Add(new PlugPoint(PlugPointType.Start, ElementPointPositionType .StartPoint));
							PlugPoints.Add(new PlugPoint(PlugPointType.End, ElementPointPositionType.EndPoint));
						}
					}
					// The old polyspline is not disposed here. It goes to the disposable list
					// owned by Root, or by this element when it has a proxy owner.
					if (oldPolyspline != null)
						DisposableObjects.AddDisposableObject((ProxyOwner == null) ? Root : this, oldPolyspline, false);
					// The saved scaling geometry belonged to the old polyspline, so it is dropped.
					SavedGeometryForScaling = null;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalPolyspline");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// Selected geometry segment.
		/// </summary>
		[Description("The interactive polyspline element. When an element in polyspline is marked as interactive then its control points are displayed, which allows changing the geometry interactively"),
		Category("Data"),
		Hookable(false),
		Recordable(true),
		MergableProperty(false),
		InvalidateOnChanged(true),
		InvalidateOnChanging(true)]
		protected internal IGeometry1DPrimitive SelectedSegment
		{
			get
			{
				return selectedSegment;
			}
			set
			{
				if (SelectedSegment != value)
				{
					// Only a segment that belongs to this polyspline can be selected; null clears
					// the selection.
					if (value != null && !InternalPolyspline.Elements.Contains(value))
						throw new ArgumentException("Specified geometry does not represent a valid polyspline element", "value");

					RaisePropertyChangingEvent("SelectedSegment");

					// Unhook before assigning and hook after, so events stay attached to exactly
					// one segment.
					UnhookSelectedSegmentGeometryEvents();
					selectedSegment = value;
					RegenerateSelectedSegmentControlPoints();
					HookSelectedSegmentGeometryEvents();

					RaisePropertyChangedEvent("SelectedSegment");
				}
			}
		}

		/// <summary>
		/// Index of selected segment.
		/// </summary>
		[TypeConverterAttribute(typeof(SelectedPolysplineSegmentIndexConverter)),
		Description("The index of the selected polyspline segment. When a segment in polyspline is marked as selected then its control points are displayed, which allows for changing the geometry of the segment interactively."),
		Category("Size and location"),
		Hookable(false),
		Recordable(false),
		RefreshPropertiesAttribute(RefreshProperties.All)]
		public int SelectedSegmentIndex
		{
			get
			{
				if (SelectedSegment == null)
					return -1;
				else
					return InternalPolyspline.Elements.IndexOf(SelectedSegment);
			}
			set
			{
				// -1 clears the selection. Any other value indexes Elements directly, so an
				// out-of-range index throws from the indexer.
				SelectedSegment = (value == -1 ? null : InternalPolyspline.Elements[value]);
			}
		}

		/// <summary>
		/// Collection of points that define the geometry of the selected polyspline segment.
		/// </summary>
		[Category("Size and location"),
		Description("Collection of points that define the geometry of the selected polyspline segment."),
		TypeConverterAttribute(typeof(StaticNamePoint2DCollectionConverter)),
		Editor(typeof(ReadOnlyPoint2DCollectionEditor), typeof(UITypeEditor)),
		BrowseInCartesianCoordinates(true),
		Hookable(false),
		Recordable(false),
		MergableProperty(false)]
		public ElementGeometryPoints SelectedSegmentPoints
		{
			get
			{
				// Created lazily and kept; it wraps this element, so it follows later changes to
				// the selection.
				if (selectedSegmentPoints == null)
				{
					PolysplineSelectedSegmentGeometry polylineSelectedSegment= new PolysplineSelectedSegmentGeometry(this);
					selectedSegmentPoints = new ElementGeometryPoints(polylineSelectedSegment, true);
				}
				return selectedSegmentPoints;
			}
		}

		/// <summary>
		/// Gets element shape type.
		/// </summary>
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get
			{
				// A missing or open polyspline counts as one-dimensional; only a closed one is
				// two-dimensional.
				if (InternalPolyspline == null)
					return ElementShapeType.OneDimensional;
				if (!InternalPolyspline.Closed)
					return ElementShapeType.OneDimensional;
				return ElementShapeType.TwoDimensional;
			}
		}

		/// <summary>
		/// Geometry of an element.
		/// </summary>
		[Browsable(false),
		Hookable(false),
		Recordable(false)]
		protected internal override IGeometryPrimitive InternalGeometry
		{
			get
			{
				return InternalPolyspline;
			}
			set
			{
				// A value that is not a Polyspline becomes null, which the InternalPolyspline
				// setter rejects with ArgumentNullException.
				InternalPolyspline= value as Polyspline;
			}
		}

		/// <summary>
		/// Collection of points that define the coordinates of the connection points for polyline segments.
		/// </summary>
		[Category("Size and location"),
		Description("Collection of points that define the coordinates of the connection points for polyline segments."),
		TypeConverterAttribute(typeof(StaticNamePoint2DCollectionConverter)),
		Editor(typeof(ReadOnlyPoint2DCollectionEditor), typeof(UITypeEditor)),
		BrowseInCartesianCoordinates(true),
		Hookable(false),
		Recordable(false),
		MergableProperty(false)]
		public ElementGeometryPoints Points
		{
			get
			{
				if (points == null)
					points = new ElementGeometryPoints(this, true);
				return points;
			}
		}

		/// <summary>
		/// Collection of points that define geometry of an element.
		/// </summary>
		[Recordable(false),
		Hookable(false)]
		private PolysplinePointCollection GeometryControlPoints
		{
			get
			{
				return InternalPolyspline.Points;
			}
		}

		int IExposeGeometryPoints.PointsCount
		{
			get
			{
				return GeometryControlPoints.Count;
			}
		}

		object IExposeGeometryPoints.PointsSyncRoot
		{
			get
			{
				return null;
			}
		}

		bool IExposeGeometryPoints.PointsSynchronized
		{
			get
			{
				return true;
			}
		}

		int IExposeGeometryPoints.MinNumberOfPointsInEditor
		{
			get
			{
				// Zero lets the editor remove every point.
				return 0;
			}
		}

		#endregion
		#region Public methods
		/// <summary>
		/// Creates instance of element polyspline.
		/// </summary>
		public ElementPolyspline()
		{
			lastSelectedSegmentIndex		= -1;
			contextMenuPolysplineElementIndex= -1;
			contextMenuBreakPointLocation	= Point2D.Empty;
			contextMenuSectionIndex			= -1;
			// The default constructor starts from an empty polyspline, so InternalPolyspline is
			// never null after it.
			polyspline						= new Polyspline();
			HookInternalGeometryEvents();
		}

		/// <overloads>Creates instance of element polyspline</overloads>
		/// <summary>
		/// Creates instance of element polyspline.
		/// </summary>
		/// <param name="polyspline">Polyspline that defines the geometry of an element.</param>
		public ElementPolyspline(Polyspline polyspline)
		{
			lastSelectedSegmentIndex		= -1;
			contextMenuPolysplineElementIndex= -1;
			contextMenuBreakPointLocation	= Point2D.Empty;
			contextMenuSectionIndex			= -1;

			// The caller's polyspline is used directly, not copied.
			this.polyspline= polyspline;
			UpdatePolysplineControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementPolyspline(StructuredDeserializationArchive archive): base(archive)
		{
			// The polyspline itself is read later, in DeserializeData.
			lastSelectedSegmentIndex		= -1;
			contextMenuPolysplineElementIndex= -1;
			contextMenuBreakPointLocation	= Point2D.Empty;
			contextMenuSectionIndex			= -1;
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			// This version number must match the one written in SerializeData.
			archive.ReadVersion(1, 0, 0, 0);

			// The control points are rebuilt and the events hooked only after the geometry has
			// been read.
			polyspline = archive.ReadObject() as Polyspline;
			UpdatePolysplineControlPoints();

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			archive.WriteVersion(1, 0, 0, 0);

			archive.WriteObject(polyspline);
		}

		/// <summary>
		/// Converts an element to closed figure.
		/// </summary>
		/// <returns>Closed figure element.</returns>
		/// <factsheet Shape2D/>
		public override Element ConvertToClosedFigure()
		{
			if (!CanConvertToClosedFigure())
				throw new NotSupportedException("Conversion to closed figure is not supported - element already represents a closed figure");

			ElementPolyspline element= new ElementPolyspline();
			Element.CopyInternalData(this, element);
			// The clone is closed rather than this element's geometry, so the source element is
			// left unchanged.
			Polyspline polyspline= (Polyspline) InternalPolyspline.Clone();

			polyspline.CloseFigure();
			element.InternalPolyspline = polyspline;

			element.Behavior.ShowInSelectedState= ShowElementAttributes.All;

			return element;
		}

		/// <summary>
		/// Converts element to open figure.
		/// </summary>
		/// <returns>Open figure element.</returns>
		/// <factsheet Shape2D/>
		public override Element ConvertToOpenFigure()
		{
			if (!CanConvertToOpenFigure())
				throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");

			Polyspline polyspline= (Polyspline) InternalPolyspline.Clone();
			polyspline.OpenFigure();

			// An open path with a single segment becomes an element of that segment's own kind
			// instead of a one-segment polyspline.
			if (polyspline.Elements.Count == 1)
			{
				Element element= polyspline.Elements[0].ToElement();
				Element.CopyInternalData(this, element);
				if (element.GetGeometry(false).Length == 1)
				{
					IGeometryPrimitive geometry= element.GetGeometry(false)[0];
					// Resizing handles are hidden for a single open one-dimensional segment.
					if (geometry is IGeometry1DPrimitive && !((IGeometry1DPrimitive) geometry).Closed)
						element.Behavior.ShowInSelectedState= ShowElementAttributes.AllExceptResizing;
				}
				return element;
			}
			else
			{
				ElementPolyspline element= new ElementPolyspline();
				Element.CopyInternalData(this, element);
				element.InternalPolyspline = polyspline;
				return element;
			}
		}

		/// <summary>
		/// Determines whether an element can be converted to a closed figure.
		/// </summary>
		/// <returns>True if the element can be converted to a closed figure, false otherwise.</returns>
		/// <factsheet Shape2D/>
		public override bool CanConvertToClosedFigure()
		{
			if (!CanBeConverted())
				return false;

			bool rc = (InternalPolyspline != null && !InternalPolyspline.Closed);

			// A path made of one line cannot be closed, so it is reported as not convertible.
			if (rc)
				if (InternalPolyspline.Elements.Count == 1 && InternalPolyspline.Elements[0] is Line)
					rc = false;

			return rc;
		}

		/// <summary>
		/// Determines whether an element can be converted to an open figure.
		/// </summary>
		/// <returns>True if the element can be converted to an open figure, false otherwise.</returns>
		/// <factsheet Shape2D/>
		public override bool CanConvertToOpenFigure()
		{
			if (!CanBeConverted())
				return false;

			return (InternalPolyspline != null && InternalPolyspline.Closed);
		}

		/// <summary>
		/// Hit test for an element.
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that contains the coordinates to check.</param>
		/// <returns>An index of a polyline element that is hit with the current hit test option.</returns>
		public int HitTestPolysplineElement(Point2D point)
		{
			return HitTestPolysplineElement(point, MeasurementUnit.Empty);
		}

		/// <summary>
		/// Hit test for an element.
		/// </summary>
		/// <param name="point">A <see cref="Point2D"/> that contains the coordinates to check.</param>
		/// <param name="padWidth">Defines a border around this Point2D that adds to the hit test option.</param>
		/// <returns>An index of a polyline element that is hit with the current hit test option.</returns>
		public virtual int HitTestPolysplineElement(Point2D point, IMeasurementUnit padWidth)
		{
			if (!InternalPolyspline.IsEmpty)
			{
				// The first segment hit in index order wins, even where segments overlap.
				for (int i = 0; i < InternalPolyspline.Elements.Count; ++i)
				{
					IGeometryPrimitive geometry = InternalPolyspline.Elements[i];
					IGeometryPrimitive transformedGeometry = GetTransformedGeometryPrimitive(geometry);

					bool isHit= HitTestGeometryPrimitive(transformedGeometry, point, padWidth);

					// Only a temporary transformed copy is disposed; the segment owned by the
					// polyspline is left alone.
					if (transformedGeometry is IDisposable && transformedGeometry != geometry)
						(transformedGeometry as IDisposable).Dispose();

					if (isHit)
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Exterior geometry of an element.
		/// </summary>
		/// <returns>An array of exterior geometry outlines (if any).</returns>
		protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
		{
			// if the polyline is not closed then do basic processing
			if (!InternalPolyspline.Closed)
				return base.GetGeometry(includeElementText);

			// There are separate cache entries with and without text. Callers get a copy of the
			// cached array, so replacing items in the result does not change the cache.
			// Array.Clone is shallow, though, so the primitives themselves are shared.
			string key= "ElementGeometry" + (includeElementText ? "_WithText" : "");
			if (Cache.Contains(key))
				return ((IGeometryPrimitive[]) Cache[key]).Clone() as IGeometryPrimitive[];

			IGeometryPrimitive[] geometry = new IGeometryPrimitive[] { InternalPolyspline.Clone() as IGeometryPrimitive };

			// When there is no text, the text-aware entry holds only the outline.
			if (!includeElementText || Text.Length == 0)
			{
				Cache.Add(key, geometry, false);

				return geometry.Clone() as IGeometryPrimitive[];
			}
			// add text outline
			ArrayList arrayList = new ArrayList(geometry);
			using (ElementParagraphText textElement = new ElementParagraphText(Text, FrameRectangle))
			{
				textElement.ProxyOwner = this;
				IGeometryPrimitive[] textGeometry = textElement.GetGeometry(true);
				for (int i = 0; i < textGeometry.Length; ++i)
				{
					IGeometryPrimitive primitive = textGeometry[i];
					// Disposable primitives are cloned so the cached array holds copies separate
					// from the text element, which is disposed when the using block ends.
					if (primitive is IDisposable)
						// returned array has processed elements
						textGeometry[i] = primitive.Clone() as IGeometryPrimitive;
				}
				// Text outlines are placed first and the polyspline outline comes last.
				arrayList.InsertRange(0, textGeometry);
			}
			geometry = new IGeometryPrimitive[arrayList.Count];
			if (arrayList.Count > 0)
				arrayList.CopyTo(geometry, 0);
			Cache.Add(key, geometry, false);

			return geometry.Clone() as IGeometryPrimitive[];
		}

		/// <summary>
		/// Gets the properties of the element; segment selection properties are hidden when segments cannot be selected.
		/// </summary>
		protected internal override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Attribute[] filter)
		{
			PropertyDescriptorCollection properties = base.GetProperties(context, filter);
			// When segments cannot be selected, the selection properties are removed from the
			// property list instead of being shown disabled.
			if (CanSelectSegment())
				return properties;

			ArrayList propertyList = new ArrayList(properties);
			// The loop runs backwards so that RemoveAt does not shift entries that have not been
			// visited yet.
			for (int i = propertyList.Count - 1; i >= 0; --i)
			{
				PropertyDescriptor descriptor = propertyList[i] as PropertyDescriptor;
				if (descriptor.Name == "SelectedSegmentIndex" || descriptor.Name == "SelectedSegmentPoints")
					propertyList.RemoveAt(i);
			}
			return new PropertyDescriptorCollection(propertyList.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
		}

		/// <summary>
		/// Builds specified the default attributes for element behavior.
		/// </summary>
		protected override ElementBehavior BuildBehavior()
		{
			ElementBehavior behavior = base.BuildBehavior();

			behavior.ShowInSelectedState = ShowElementAttributes.All;

			return behavior;
		}

		/// <summary>
		/// Checks whether selecting a segment is supported or not.
		/// </summary>
		public virtual bool CanSelectSegment()
		{
			// Segment selection depends on whether geometry control points are shown in the
			// selected state.
			return ((Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0);
		}

		int IExposeGeometryPoints.AddPoint(Point2D point)
		{
			// Points arrive in transformed coordinates and are stored inverted, in untransformed
			// geometry space.
			return GeometryControlPoints.Add(GetInvertedPoint(point));
		}

		void IExposeGeometryPoints.ClearPoints()
		{
			GeometryControlPoints.Clear();
		}

		void IExposeGeometryPoints.CopyPointsTo(Point2D[] array, int index)
		{
			GeometryControlPoints.CopyTo(array, index);
			// The transform is applied in place from index to the end of the array, which assumes
			// the points were copied starting at index.
			if (!IsTransformQueueEmpty)
			{
				for (int i = index; i < array.Length; ++i)
					array[i] = GetTransformedPoint(array[i]);
			}
		}

		IEnumerator IExposeGeometryPoints.GetPointsEnumerator()
		{
			// avoid wrapping arrays if possible
			if (IsTransformQueueEmpty || GeometryControlPoints.Count == 0)
				return GeometryControlPoints.GetEnumerator();
			// avoid modification of a collection
			Point2D[] points= new Point2D[GeometryControlPoints.Count];
			((IExposeGeometryPoints) this).CopyPointsTo(points, 0);
			Point2DCollection invertedGeometryControlPoints= new Point2DCollection(points, 0);
			return invertedGeometryControlPoints.GetEnumerator();
		}

		Point2D IExposeGeometryPoints.GetPoint(int index)
		{
			Point2D point= GeometryControlPoints[index];
			return GetTransformedPoint(point);
		}

		void IExposeGeometryPoints.InsertPoint(int index, Point2D point)
		{
			GeometryControlPoints.Insert(index, GetInvertedPoint(point));
		}

		void IExposeGeometryPoints.RemovePoint(int index)
		{
			GeometryControlPoints.RemoveAt(index);
		}

		void IExposeGeometryPoints.SetPoint(int index, Point2D point)
		{
			GeometryControlPoints[index] = GetInvertedPoint(point);
		}

		#endregion
		#region Protected methods
		/// <summary>
		/// Hooks the required events of the internal geometry.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			if (polyspline != null)
			{
				polyspline.PropertyChanging += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				polyspline.PropertyChanged += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				polyspline.Elements.CollectionChanging += new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryElementsCollectionChanging);
				polyspline.Elements.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryElementsCollectionChanged);
				polyspline.Points.CollectionChanging += new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryConnectionPointsCollectionChanging);
				polyspline.Points.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryConnectionPointsCollectionChanged);
			}
		}
		/// <summary>
		/// Unhooks events from the internal geometry.
		/// </summary>
		private void UnhookInternalGeometryEvents()
		{
			if (polyspline != null)
			{
				polyspline.PropertyChanging -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				polyspline.PropertyChanged -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				polyspline.Elements.CollectionChanging -= new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryElementsCollectionChanging);
				polyspline.Elements.CollectionChanged -= new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryElementsCollectionChanged);
				polyspline.Points.CollectionChanging -= new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryConnectionPointsCollectionChanging);
				polyspline.Points.CollectionChanged -= new System.ComponentModel.CollectionChangeEventHandler(OnInternalGeometryConnectionPointsCollectionChanged);
			}
		}

		/// <summary>
		/// Hooks events from the selected segment geometry.
		/// </summary>
		private void HookSelectedSegmentGeometryEvents()
		{
			if (SelectedSegment != null)
			{
				// Segment types differ in which events they expose, so each event is looked up by
				// name and skipped if it is absent.
				EventInfo ei = SelectedSegment.GetType().GetEvent("PropertyChanging");
				if (ei != null)
					ei.AddEventHandler(SelectedSegment, new PropertyChangedEventHandler(OnSelectedSegmentGeometryPropertyChanging));
				ei = SelectedSegment.GetType().GetEvent("PropertyChanged");
				if (ei != null)
					ei.AddEventHandler(SelectedSegment, new PropertyChangedEventHandler(OnSelectedSegmentGeometryPropertyChanged));
				ei = SelectedSegment.GetType().GetEvent("CollectionChanging");
				if (ei != null)
					ei.AddEventHandler(SelectedSegment, new System.ComponentModel.CollectionChangeEventHandler(OnSelectedSegmentGeometryCollectionChanging));
				ei = SelectedSegment.GetType().GetEvent("CollectionChanged");
				if (ei != null)
					ei.AddEventHandler(SelectedSegment, new System.ComponentModel.CollectionChangeEventHandler(OnSelectedSegmentGeometryCollectionChanged));
			}
		}

		/// <summary>
		/// Unhooks events from the selected segment geometry.
		/// </summary>
		private void UnhookSelectedSegmentGeometryEvents()
		{
			if (SelectedSegment != null)
			{
				EventInfo ei = SelectedSegment.GetType().GetEvent("PropertyChanging");
				if (ei != null)
					ei.RemoveEventHandler(SelectedSegment, new PropertyChangedEventHandler(OnSelectedSegmentGeometryPropertyChanging));
				ei = SelectedSegment.GetType().GetEvent("PropertyChanged");
				if (ei != null)
					ei.RemoveEventHandler(SelectedSegment, new PropertyChangedEventHandler(OnSelectedSegmentGeometryPropertyChanged));
				ei = SelectedSegment.GetType().GetEvent("CollectionChanging");
				if (ei != null)
					ei.RemoveEventHandler(SelectedSegment, new System.ComponentModel.CollectionChangeEventHandler(OnSelectedSegmentGeometryCollectionChanging));
				ei = SelectedSegment.GetType().GetEvent("CollectionChanged");
				if (ei != null)
					ei.RemoveEventHandler(SelectedSegment, new System.ComponentModel.CollectionChangeEventHandler(OnSelectedSegmentGeometryCollectionChanged));
			}
		}

		/// <summary>
		/// Gets the flatten internal geometry.
		/// </summary>
		protected IGeometryPrimitive GetFlattenInternalGeometry(Measurement.MeasurementUnitType unitType)
		{
			// There is one cached flattened geometry per unit type. The invalidation calls remove
			// these entries by passing the shared key start with true.
			string key = "FlattenInternalGeometry_" + unitType.ToString();
			if (Cache.Contains(key))
				return (IGeometryPrimitive) Cache[key];

			IGeometryPrimitive transformedGeometry= GetTransformedGeometryPrimitive(InternalPolyspline);
			IGeometryPrimitive containerGeometry= CoordinateConverter.ContainerToPage(this, transformedGeometry);
			// The transformed geometry is disposed only when it is a temporary object, distinct
			// from both the owned polyspline and the page-space result.
			if (transformedGeometry is IDisposable && transformedGeometry != InternalPolyspline && transformedGeometry != containerGeometry)
				(transformedGeometry as IDisposable).Dispose();

			IGeometryPrimitive flatGeometry= null;
			// An empty or non-polyspline result returns null and is not cached, so it is
			// recomputed on the next call.
			if (containerGeometry is Polyspline && !((Polyspline) containerGeometry).IsEmpty)
			{
				flatGeometry= ((Polyspline) containerGeometry).Flatten(unitType);
				Cache.Add(key, flatGeometry, false);
			}

			if (containerGeometry is IDisposable)
			{
				// The page-space geometry is disposed unless it is the owned polyspline itself,
				// which only happens when neither conversion created a new object.
				if (containerGeometry != transformedGeometry || transformedGeometry != InternalPolyspline)
					(containerGeometry as IDisposable).Dispose();
			}
			return flatGeometry;
		}

		/// <summary>
		/// Checks whether the coordinates need to be initialized.
		/// </summary>
		protected override bool NeedInitializeCoordinates()
		{
			return false;
		}

		/// <summary>
		/// Draws the shape.
		/// </summary>
		/// <param name="engine">An instance of <see cref="IRenderEngine"/> to draw with.</param>
		protected internal override void DrawShape(IRenderEngine engine)
		{
			// Only a closed path is filled; the outline is always drawn.
			if (InternalPolyspline.Closed)
				Rendering.FillGeometryPrimitive(engine, InternalPolyspline);
			Rendering.DrawGeometryPrimitive(engine, InternalPolyspline);
			if (Selected && SelectedSegment != null)
			{
				IRenderGraphics graphics = engine.Graphics;
				using (RenderGraphicsState state= new RenderGraphicsState(graphics))
				{
					// The outline properties are restored afterwards, so the highlight colour and
					// flat caps do not carry over into later drawing.
					state.SaveOutlineProperties();
					graphics.OutlineProperties.Color = SelectedSegmentColor;
					graphics.OutlineProperties.StartCap = LineCap.Flat;
					graphics.OutlineProperties.EndCap = LineCap.Flat;
					Rendering.DrawGeometryPrimitive(engine, SelectedSegment);
					state.RestoreOutlineProperties();
				}
			}
		}
		/// <summary>
		/// Executes object disposing.
		/// </summary>
		protected override void ExecuteDispose()
		{
			// Events are unhooked before the polyspline is disposed, so disposal does not call
			// back into this element.
			UnhookInternalGeometryEvents();
			if (polyspline != null)
			{
				polyspline.Dispose();
				polyspline= null;
			}
			points = null;
			selectedSegment = null;
			selectedSegmentPoints = null;
			contextMenuPolysplineElementControlPoint = null;
			base.ExecuteDispose();
		}
		/// <summary>
		/// Builds element from template.
		/// </summary>
		/// <param name="template">Template to build the element from.</param>
		protected override void OnBuildElementFromTemplate(Template template)
		{
			ElementClipping elementClipping = template.DocumentClipping as ElementClipping;
			// A template holding exactly one primitive element is copied into this element.
			// Anything else goes to the base logic.
			if (elementClipping.Elements.Count == 1 && elementClipping.Elements[0].Element.GetType().IsSubclassOf(typeof(PrimitiveElement)))
			{
				ElementClippingData elementClippingData= elementClipping.Elements[0];
				Element.CopyInternalData(elementClippingData.Element as PrimitiveElement, this);

				// make sure this element has a unique name in a parent collection
				string name = Name;
				if (Parent != null && !Parent.IsUniqueChildObjectName(this, name))
				{
					Name = ObjectNameGenerator.CreateUniqueObjectName(this, Parent, name);
				}

				// paste template's objects into design group
				elementClippingData.PasteReferencedObjects(this);

				// A tooltip that is already set is kept. Otherwise the first non-empty value among
				// description, title and name is used.
				if (Tooltip.Length == 0)
				{
					if (template.TemplateInfo.Description != null && template.TemplateInfo.Description.Length > 0)
						Tooltip = template.TemplateInfo.Description;
					else if (template.TemplateInfo.Title != null && template.TemplateInfo.Title.Length > 0)
						Tooltip = template.TemplateInfo.Title;
					else
						Tooltip = template.Name;
				}
			}
			else
			{
				// if template represents some other element type, do the regular logic
				base.OnBuildElementFromTemplate(template);
			}
		}

		/// <summary>
		/// Checks if the template can be made out the element.
		/// </summary>
		/// <param name="template">A template to make out the element.</param>
		/// <param name="message">If method returns <b>false</b>, then this contains a more detailed reference message.</param>
		/// <returns>True if an element can be presentable as a template, false otherwise.</returns>
		protected override bool OnCheckCanAssignToTemplate(Template template, out string message)
		{
			message = null;
			ElementClipping elementClipping = template.DocumentClipping as ElementClipping;
			if (elementClipping.Elements.Count == 1 && elementClipping.Elements[0].Element.GetType().IsSubclassOf(typeof(PrimitiveElement)))
				return true;
			else
				return base.OnCheckCanAssignToTemplate (template, out message);
		}

		/// <summary>
		/// Handles behavior changed event.
		/// </summary>
		protected override void OnBehaviorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// While deserializing, the selection is kept even if segment selection is not yet
			// allowed.
			if (!Deserializing)
			{
				if (!CanSelectSegment())
					SelectedSegment= null;
			}

			base.OnBehaviorPropertyChanged (sender, e);
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			// The selected index is saved before the Elements change, so the changed handler can
			// reselect by position once the old segment object is gone.
			if (!Deserializing && e.PropertyName == "Elements")
				lastSelectedSegmentIndex = SelectedSegmentIndex;

			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalPolyspline");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaiseSizePositionChangedEvent();

			if (!Deserializing)
			{
				// Toggling Closed changes which control points exist and whether plug points
				// exist.
				if (e.PropertyName == "Closed")
				{
					UpdatePolysplineControlPoints();
					if (polyspline.Closed)
						PlugPoints.Clear();
					else
					{
						if (PlugPoints.Count == 0)
						{
							PlugPoints.Add(new PlugPoint(PlugPointType.Start, ElementPointPositionType .StartPoint));
							PlugPoints.Add(new PlugPoint(PlugPointType.End, ElementPointPositionType.EndPoint));
						}
					}
				}
				else if (e.PropertyName == "Elements")
				{
					// The selection is only moved when the selected segment object has left the
					// polyspline. It then falls to the segment at the saved index, or to null.
					if (SelectedSegment != null && !InternalPolyspline.Elements.Contains(SelectedSegment))
					{
						UnhookSelectedSegmentGeometryEvents();
						if (lastSelectedSegmentIndex >= 0 && polyspline.Elements.Count > lastSelectedSegmentIndex)
							selectedSegment= polyspline.Elements[lastSelectedSegmentIndex];
						else
							selectedSegment= null;
						HookSelectedSegmentGeometryEvents();
						UpdatePolysplineControlPoints();
					}
				}
			}
			RaisePropertyChangedEvent("InternalPolyspline");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryElementsCollectionChanging(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			// A Refresh with no element means the whole list is being replaced, so the selected
			// index is saved for restoration.
			if (!Deserializing && e.Action == CollectionChangeAction.Refresh && e.Element == null)
				lastSelectedSegmentIndex = SelectedSegmentIndex;
			
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalPolyspline");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryElementsCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				switch (e.Action)
				{
				case CollectionChangeAction.Add:
					// add control point: only if polyspline represent sequantial segments and it is break point
					if (InternalPolyspline.Elements.Count > 1 && InternalPolyspline.Elements.Count < InternalPolyspline.Points.Count)
						ControlPoints.Add(new PolysplineControlPoint(InternalPolyspline, InternalPolyspline.Elements.Count - 1));
					break;
				case CollectionChangeAction.Remove:
					// remove control point: it will be last control point in polyspline
					for (int i = ControlPoints.Count - 1; i >= 0; --i)
					{
						if (ControlPoints[i] is PolysplineControlPoint)
						{
							PolysplineControlPoint controlPoint = (PolysplineControlPoint) ControlPoints[i];
							// After a removal, Elements.Count equals the former last index, so the
							// control point at that index is the one removed.
							if (controlPoint.PolysplinePointIndex == InternalPolyspline.Elements.Count)
							{
								ControlPoints.Remove(controlPoint);
								break;
							}
						}
					}

					// The removed segment was selected, so its events are detached;
					// selectedSegment itself is not changed here.
					if (selectedSegment == e.Element)
						UnhookSelectedSegmentGeometryEvents();
					break;
				case CollectionChangeAction.Refresh:
					if (e.Element == null)
					{
						UnhookSelectedSegmentGeometryEvents();
						if (lastSelectedSegmentIndex >= 0 && polyspline.Elements.Count > lastSelectedSegmentIndex)
							selectedSegment= polyspline.Elements[lastSelectedSegmentIndex];
						else
							selectedSegment= null;
						HookSelectedSegmentGeometryEvents();

						// difficult to trace changes, just refresh all control points
						UpdatePolysplineControlPoints();
					}
					break;
				default:
					// Any other action is rejected, so new action kinds must be handled
					// explicitly.
					throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
			}

			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalPolyspline");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryConnectionPointsCollectionChanging(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
		}

		/// <summary>
		/// Proceeds polyspline events.
		/// </summary>
		protected virtual void OnInternalGeometryConnectionPointsCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				switch (e.Action)
				{
				case CollectionChangeAction.Add:
					// add control point: only if polyspline represent has at least 2 points or is closed
					if (InternalPolyspline.Points.Count > 2 || InternalPolyspline.Closed)
						ControlPoints.Add(new PolysplineControlPoint(InternalPolyspline, InternalPolyspline.Points.Count - ((InternalPolyspline.Closed) ? 1 : 2)));
					break;
				case CollectionChangeAction.Remove:
					// remove control point: it will be last control point in polyspline
					UnhookControlPointsEvents();
					bool mustNotifyAboutCollectionChanges= false;
					try
					{
						for (int i = ControlPoints.Count - 1; i >= 0; --i)
						{
							if (ControlPoints[i] is PolysplineControlPoint)
							{
								PolysplineControlPoint controlPoint = (PolysplineControlPoint) ControlPoints[i];
								// Every control point at the new last point index is removed, not
								// just the first one found.
								if (controlPoint.PolysplinePointIndex == InternalPolyspline.Points.Count - 1)
								{
									if (!mustNotifyAboutCollectionChanges)
									{
										ControlPoints.DelayCollectionChangedEvent(true, true);
										mustNotifyAboutCollectionChanges= true;
									}

									ControlPoints.Remove(controlPoint);
								}
							}
						}
					}
					finally
					{
						if (mustNotifyAboutCollectionChanges)
							ControlPoints.DelayCollectionChangedEvent(false, true);

						HookControlPointsEvents();
					}
					break;
				case CollectionChangeAction.Refresh:
					if (e.Element == null)
					{
						// difficult to trace changes, just refresh all control points
						UpdatePolysplineControlPoints();
					}
					break;
				default:
					throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
			}
		}
		/// <summary>
		/// Proceeds events coming from selected geometry.
		/// </summary>
		protected virtual void OnSelectedSegmentGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("SelectedSegment");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Proceeds events coming from selected geometry.
		/// </summary>
		protected virtual void OnSelectedSegmentGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("SelectedSegment");
		}

		/// <summary>
		/// Proceeds events coming from selected geometry.
		/// </summary>
		protected virtual void OnSelectedSegmentGeometryCollectionChanging(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("SelectedSegment");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Proceeds events coming from selected geometry.
		/// </summary>
		protected virtual void OnSelectedSegmentGeometryCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				if (e.Action == CollectionChangeAction.Add || e.Action == CollectionChangeAction.Remove
					|| (e.Action == CollectionChangeAction.Refresh && e.Element == null))
				{
					// Adding, removing or replacing the selected segment's points changes its
					// control points, so they are rebuilt.
					RegenerateSelectedSegmentControlPoints();
				}
			}
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("SelectedSegment");
		}

		/// <summary>
		/// Handles page scale changed event.
		/// </summary>
		protected override void OnPageScaleChanged()
		{
			if (!Deserializing)
			{
				// Flattened geometry depends on page scale and position, so every unit type's
				// entry is dropped. During deserialization this is skipped, except for container
				// moves, which always clear it.
				Cache.Remove("FlattenInternalGeometry", true);
			}

			base.OnPageScaleChanged ();
		}

		/// <summary>
		/// Handles container size position changed event.
		/// </summary>
		protected override void OnContainerSizePositionChanged(IElementContainer container)
		{
			Cache.Remove("FlattenInternalGeometry", true);

			base.OnContainerSizePositionChanged(container);
		}

		/// <summary>
		/// Handles size position changed event.
		/// </summary>
		protected override void OnSizePositionChanged(System.EventArgs e)
		{
			if (!Deserializing)
			{
				Cache.Remove("FlattenInternalGeometry", true);
			}

			base.OnSizePositionChanged (e);
		}

		/// <summary>
		/// Forces polyspline element to refresh all of its control points if needed.
		/// </summary>
		protected virtual void UpdatePolysplineControlPoints()
		{
			UnhookControlPointsEvents();
			bool mustNotifyAboutCollectionChanges= false;

			try
			{
				// correct overall collection of control points
				// second, removed old unnecessary control points
				int endControlPoint = 0;
				// The first break point, index 0, is needed only on a closed path. It is added
				// later unless an existing control point already has index 0.
				bool mustAddFirstPoint = InternalPolyspline != null && InternalPolyspline.Closed;
				for (int i = ControlPoints.Count - 1; i >= 0; --i)
				{
					if (ControlPoints[i].GetType().GetInterface(typeof(IGeometryControlPoint).FullName) != null)
					{
						IGeometryControlPoint gcp = (IGeometryControlPoint) ControlPoints[i];
						if (gcp.ControlPoint is PolysplineControlPoint)
						{
							PolysplineControlPoint polysplineControlPoint= (PolysplineControlPoint) gcp;
							// A polyspline control point is removed when its index is past the
							// last element, or when it is index 0 on an open path.
							if (InternalPolyspline == null || polysplineControlPoint.PolysplinePointIndex >= InternalPolyspline.Elements.Count
								|| (polysplineControlPoint.PolysplinePointIndex == 0 && !InternalPolyspline.Closed))
							{
								if (!mustNotifyAboutCollectionChanges)
								{
									ControlPoints.DelayCollectionChangedEvent(true, true);
									mustNotifyAboutCollectionChanges= true;
								}

								ControlPoints.RemoveAt(i);
							}
							else
							{
								// overribe geometry to avoid subsequent refresh calls if geometry is different
								if (gcp.Geometry != InternalPolyspline)
								{
									if (!mustNotifyAboutCollectionChanges)
									{
										ControlPoints.DelayCollectionChangedEvent(true, true);
										mustNotifyAboutCollectionChanges= true;
									}

									gcp.Geometry = InternalPolyspline;
								}
								// endControlPoint tracks the highest index still present, so only
								// higher indices are created below.
								if (endControlPoint < polysplineControlPoint.PolysplinePointIndex)
									endControlPoint = polysplineControlPoint.PolysplinePointIndex;
							}
							// if there is already first point present among the regular points then do not add it again
							if (InternalPolyspline != null && InternalPolyspline.Closed)
							{
								if (polysplineControlPoint.PolysplinePointIndex == 0)
									mustAddFirstPoint = false;
							}
						}
						else
						{
							// Non-polyspline geometry control points belong to the selected
							// segment and are re-targeted to it.
							if (SelectedSegment != null)
								gcp.Geometry = SelectedSegment;
						}
					}
				}
				// third, add missing control points
				if (InternalPolyspline != null)
				{
					if (mustAddFirstPoint)
					{
						// Index 0 is added when other break points exist or when there are no
						// control points at all. With 0 present and three elements, indices 1 and
						// 2 follow.
						if (endControlPoint > 0 || ControlPoints.Count == 0)
						{
							if (!mustNotifyAboutCollectionChanges)
							{
								ControlPoints.DelayCollectionChangedEvent(true, true);
								mustNotifyAboutCollectionChanges= true;
							}

							ControlPoints.Add(new PolysplineControlPoint(InternalPolyspline, 0));
						}
					}
					// For example, with four elements and kept indices 0 to 2, only index 3 is
					// added. With none kept, the loop starts at 1.
					for (int i = endControlPoint + 1; i < InternalPolyspline.Elements.Count; ++i)
					{
						if (!mustNotifyAboutCollectionChanges)
						{
							ControlPoints.DelayCollectionChangedEvent(true, true);
							mustNotifyAboutCollectionChanges= true;
						}

						ControlPoints.Add(new PolysplineControlPoint(InternalPolyspline, i));
					}
				}
			}
			finally
			{
				if (mustNotifyAboutCollectionChanges)
					ControlPoints.DelayCollectionChangedEvent(false, true);

				HookControlPointsEvents();
			}
		}

		/// <summary>
		/// Regenerates selected segment control points.
		/// </summary>
		private void RegenerateSelectedSegmentControlPoints()
		{
			UnhookControlPointsEvents();
			bool mustNotifyAboutCollectionChanges= false;

			try
			{
				// correct overall collection of control points
				// first remove all geometry control points, if needed
				for (int i = ControlPoints.Count - 1; i >= 0; --i)
				{
					// Every geometry control point not bound to the polyspline is removed; these
					// are the previous segment's handles.
					if (ControlPoints[i].GetType().GetInterface(typeof(IGeometryControlPoint).FullName) != null && ((IGeometryControlPoint) ControlPoints[i]).Geometry != InternalPolyspline)
					{
						if (!mustNotifyAboutCollectionChanges)
						{
							ControlPoints.DelayCollectionChangedEvent(true, true);
							mustNotifyAboutCollectionChanges= true;
						}

						ControlPoints.RemoveAt(i);
					}
				}
				// second, add new control points
				if (SelectedSegment != null)
				{
					// A temporary element is built from the selected segment only to take the
					// control points that are bound to that segment.
					Element element= SelectedSegment.ToElement();
					for (int i = element.ControlPoints.Count - 1; i >= 0; --i)
					{
						ControlPoint controlPoint = element.ControlPoints[i];
						if (controlPoint.GetType().GetInterface(typeof(IGeometryControlPoint).FullName) != null && ((IGeometryControlPoint) controlPoint).Geometry == SelectedSegment)
						{
							if (!mustNotifyAboutCollectionChanges)
							{
								ControlPoints.DelayCollectionChangedEvent(true, true);
								mustNotifyAboutCollectionChanges= true;
							}

							ControlPoints.Add(controlPoint);
						}
					}
				}
			}
			finally
			{
				if (mustNotifyAboutCollectionChanges)
					ControlPoints.DelayCollectionChangedEvent(false, true);
				
				HookControlPointsEvents();
			}
		}

		#endregion
		#region Private fields
		[NonSerialized]
		private int lastSelectedSegmentIndex;
		[NonSerialized]
		private ElementGeometryPoints points;
		private Polyspline polyspline;
		[NonSerialized]
		private IGeometry1DPrimitive selectedSegment;
		[NonSerialized]
		private ElementGeometryPoints selectedSegmentPoints;

		// context menu specific members
		private Point2D contextMenuBreakPointLocation;
		[NonSerialized]
		private ControlPoint contextMenuPolysplineElementControlPoint;
		private int contextMenuPolysplineElementIndex;
		private int contextMenuSectionIndex;

		#endregion
		#region Context menu for element polyspline
		#region Context menu handlers for element polyspline

		/// <summary>
		/// Completes the context menu for element polyspline.
		/// </summary>
		/// <param name="activeObjects">Active objects that needs to be applied with the context menu.</param>
		/// <param name="context">Context of the context menu.</param>
		/// <param name="interactiveLogicalLocation">Cursor position in logical coordinates</param>
		/// <param name="menu">Context menu to complete.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				MenuItem siblingMenuItem= null;
				// This records whether earlier items exist, so a separator is inserted only
				// between earlier items and these.
				bool isSomethingCompletedBeforeThis = menu.MenuItems.Count > 0;
				int itemIndex= 0;

				// is only one object to process
				if (ContextMenuObjects.Count == 1)
				{
					// 1. PrimitiveElement completion

					Point2D localPoint = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
					PolysplineControlPoint polysplineControlPoint = HitTestElementPoint(typeof(PolysplineControlPoint), localPoint, true) as PolysplineControlPoint;
					// The section items are skipped when the click lands on one of the
					// polyspline's own break points.
					if (polysplineControlPoint == null || polysplineControlPoint.Geometry != InternalPolyspline)
					{
						if (CanBeConverted())
						{
							int elementIndex = HitTestPolysplineElement(localPoint, GetDefaultHitTestPadSize());
							if (elementIndex != -1)
							{
								// The index is stored for the click handlers, which run after the
								// menu closes.
								contextMenuPolysplineElementIndex= elementIndex;

								if (InternalPolyspline.Elements.Count > 1)
								{
									siblingMenuItem = new MenuItem("Delete section", new EventHandler(OnContextMenuDeleteSectionItemClicked));
									menu.MenuItems.Add(itemIndex, siblingMenuItem);
									++itemIndex;
								}

								int currentItemsCount= menu.MenuItems.Count;
								CompletePolysplineElementContextMenu(elementIndex, activeObjects, context, interactiveLogicalLocation, menu);

								// itemIndex advances by the number of items the nested call
								// inserted, so the separator lands after all of them.
								itemIndex += menu.MenuItems.Count - currentItemsCount;
							}

						}
					}
				}

				if (isSomethingCompletedBeforeThis && itemIndex > 0)
					menu.MenuItems.Add(itemIndex, new MenuItem("-"));
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete section' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete section' item.")]
		private void OnContextMenuDeleteSectionItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.DeleteSection(this, contextMenuPolysplineElementIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete point' item.")]
		private void OnContextMenuDeletePointFromCardinalCurveItemClicked(object sender, EventArgs e)
		{
			// The cast relies on this item being offered only for cardinal curves, with the
			// clicked control point stored at that time.
			PrimitiveElementFunctionality.DeletePoint(this, (CardinalCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], ((CardinalCurveControlPoint) contextMenuPolysplineElementControlPoint).CardinalCurvePointIndex, true);
		}

		#endregion
		#region Context menu completion for polyspline element

		/// <summary>
		/// Complete the context menu of the polyspline element.
		/// </summary>
		/// <param name="indexElement">Index of a polyline element for which to complete the polyspline element context menu.</param>
		/// <param name="activeObjects">Active objects that needs to be applied with the context menu.</param>
		/// <param name="context">Context of the context menu.</param>
		protected virtual void CompletePolysplineElementContextMenu(int indexElement, IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
		{
			// Out-of-range indices throw before any menu item is added.
			if (indexElement < 0 || indexElement >= InternalPolyspline.Elements.Count)
				throw new ArgumentOutOfRangeException("indexElement");

			if (context == ContextMenuContext.Element)
			{
				MenuItem menuItem= null;
				IGeometry1DPrimitive geometry = InternalPolyspline.Elements[indexElement];
				bool isSomethingCompletedBeforeThis = menu.MenuItems.Count > 0;
				int itemIndex= 0;

				Point2D localPoint = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
				ControlPoint controlPoint= HitTestElementPoint(typeof(ControlPoint), localPoint, true) as ControlPoint;
				if (controlPoint != null)
				{
					contextMenuPolysplineElementControlPoint = controlPoint;

					// element control point: most common case
					if (geometry is CardinalCurve)
					{
						// break point removal supported only for internal polyspline
						// geometry, not yet for selected segment geometry
						menuItem = new MenuItem("Delete point", new EventHandler(OnContextMenuDeletePointFromCardinalCurveItemClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;
					}
				}
				else
				{
					// The click is snapped to the outline in container space, then inverted into
					// untransformed geometry space, the space the break handlers expect.
					contextMenuBreakPointLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
					ConvertToClosestLocationOnGeometryOutline(ref contextMenuBreakPointLocation, GetDefaultHitTestPadSize());
					contextMenuBreakPointLocation = GetInvertedPoint(contextMenuBreakPointLocation);

					// element curve context menu processing
					if (geometry is Line)
					{
						menuItem = new MenuItem("Add point", new EventHandler(OnPolysplineElementContextMenuAddBreakPointToLineItemClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menu.MenuItems.Add(itemIndex, new MenuItem("-"));
						++itemIndex;

						menuItem = new MenuItem("Line to cardinal curve", new EventHandler(OnPolysplineElementContextMenuLineToCardinalCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Line to Bezier curve", new EventHandler(OnPolysplineElementContextMenuLineToBezierCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Line to arc", new EventHandler(OnPolysplineElementContextMenuLineToArcClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;
					}
					else if (geometry is CircularArc)
					{
						menuItem = new MenuItem("Arc to line", new EventHandler(OnPolysplineElementContextMenuArcToLineClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Arc to cardinal curve", new EventHandler(OnPolysplineElementContextMenuArcToCardinalCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Arc to Bezier curve", new EventHandler(OnPolysplineElementContextMenuArcToBezierCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;
					}
					else if (geometry is Curve)
					{
						// element bezier curve context menu processing
						menuItem = new MenuItem("Add point", new EventHandler(OnPolysplineElementContextMenuAddBreakPointToCurveItemClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menu.MenuItems.Add(itemIndex, new MenuItem("-"));
						++itemIndex;

						// element curve context menu processing
						menuItem = new MenuItem("Curve to line", new EventHandler(OnPolysplineElementContextMenuCurveToLineClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Curve to arc", new EventHandler(OnPolysplineElementContextMenuCurveToArcClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Curve to cardinal curve", new EventHandler(OnPolysplineElementContextMenuCurveToCardinalCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Curve to Bezier curve", new EventHandler(OnPolysplineElementContextMenuCurveToBezierCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;
					}
					else if (geometry is BezierCurve)
					{
						// element bezier curve context menu processing
						menuItem = new MenuItem("Add point", new EventHandler(OnPolysplineElementContextMenuAddBreakPointToBezierCurveItemClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menu.MenuItems.Add(itemIndex, new MenuItem("-"));
						++itemIndex;

						// element curve context menu processing
						menuItem = new MenuItem("Bezier curve to line", new EventHandler(OnPolysplineElementContextMenuBezierCurveToLineClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;

						menuItem = new MenuItem("Bezier curve to cardinal curve", new EventHandler(OnPolysplineElementContextMenuBezierCurveToCardinalCurveClicked));
						menu.MenuItems.Add(itemIndex, menuItem);
						++itemIndex;
					}
					else if (geometry is CardinalCurve)
					{
						Element element = geometry.ToElement();
						using (element)
						{
							element.ProxyOwner= this;
							Point2D elementPoint = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(contextMenuBreakPointLocation));
							// A cardinal curve gets items only when a section is hit. The section
							// index is stored for the section handlers.
							contextMenuSectionIndex = ((ElementCardinalCurve)element).HitTestSection(elementPoint, GetDefaultHitTestPadSize());
							if (contextMenuSectionIndex != -1)
							{
								// element curve context menu processing
								menuItem = new MenuItem("Add point", new EventHandler(OnPolysplineElementContextMenuAddBreakPointToCardinalCurveItemClicked));
								menu.MenuItems.Add(itemIndex, menuItem);
								++itemIndex;

								menu.MenuItems.Add(itemIndex, new MenuItem("-"));
								++itemIndex;

								// element cardinal curve section context menu processing
								menuItem = new MenuItem("Curve section to line", new EventHandler(OnPolysplineElementContextMenuCardinalCurveSectionToLineClicked));
								menu.MenuItems.Add(itemIndex, menuItem);
								++itemIndex;

								menuItem = new MenuItem("Curve section to arc", new EventHandler(OnPolysplineElementContextMenuCardinalCurveSectionToArcClicked));
								menu.MenuItems.Add(itemIndex, menuItem);
								++itemIndex;

								menuItem = new MenuItem("Curve section to Bezier curve", new EventHandler(OnPolysplineElementContextMenuCardinalCurveSectionToBezierCurveClicked));
								menu.MenuItems.Add(itemIndex, menuItem);
								++itemIndex;
							}
						}
					}
				}

				if (isSomethingCompletedBeforeThis && itemIndex > 0)
					menu.MenuItems.Add(itemIndex, new MenuItem("-"));
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnPolysplineElementContextMenuAddBreakPointToLineItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.BreakLine(this, (Line) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuBreakPointLocation, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnPolysplineElementContextMenuAddBreakPointToCurveItemClicked(object sender, EventArgs e)
		{
			// All three points passed are the same break location, with a symmetric shared point
			// type.
			PrimitiveElementFunctionality.BreakCurve(this, (Curve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuBreakPointLocation, contextMenuBreakPointLocation, contextMenuBreakPointLocation, BezierCurvesSharedPointType.Symmetric, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnPolysplineElementContextMenuAddBreakPointToBezierCurveItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.BreakCurve(this, (BezierCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuBreakPointLocation, contextMenuBreakPointLocation, contextMenuBreakPointLocation, BezierCurvesSharedPointType.Symmetric, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnPolysplineElementContextMenuAddBreakPointToCardinalCurveItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.BreakSection(this, (CardinalCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuSectionIndex, contextMenuBreakPointLocation, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Line to arc' item.")]
		private void OnPolysplineElementContextMenuLineToArcClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCircularArc(this, (Line) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.")]
		private void OnPolysplineElementContextMenuLineToCardinalCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, (Line) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.")]
		private void OnPolysplineElementContextMenuLineToBezierCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, (Line) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Arc to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Arc to line' item.")]
		private void OnPolysplineElementContextMenuArcToLineClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, (CircularArc) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Arc to cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Arc to cardinal curve' item.")]
		private void OnPolysplineElementContextMenuArcToCardinalCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, (CircularArc) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Arc to Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Arc to cardinal curve' item.")]
		private void OnPolysplineElementContextMenuArcToBezierCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, (CircularArc) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to line' item.")]
		private void OnPolysplineElementContextMenuCurveToLineClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, (Curve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to arc' item.")]
		private void OnPolysplineElementContextMenuCurveToArcClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCircularArc(this, (Curve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to cardinal curve' item.")]
		private void OnPolysplineElementContextMenuCurveToCardinalCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, (Curve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to Bezier curve' item.")]
		private void OnPolysplineElementContextMenuCurveToBezierCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, (Curve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Bezier curve to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Bezier curve to line' item.")]
		private void OnPolysplineElementContextMenuBezierCurveToLineClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, (BezierCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Bezier curve to cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Bezier curve to cardinal curve' item.")]
		private void OnPolysplineElementContextMenuBezierCurveToCardinalCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, (BezierCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To line' item.")]
		private void OnPolysplineElementContextMenuCardinalCurveSectionToLineClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, (CardinalCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To arc' item.")]
		private void OnPolysplineElementContextMenuCardinalCurveSectionToArcClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCircularArc(this, (CardinalCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To Bezier curve' item.")]
		private void OnPolysplineElementContextMenuCardinalCurveSectionToBezierCurveClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, (CardinalCurve) InternalPolyspline.Elements[contextMenuPolysplineElementIndex], contextMenuSectionIndex, true);
		}

		#endregion
		#endregion
	}
}
