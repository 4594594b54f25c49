/*
 * Defines a drawing element built on a circular arc, and a clipboard object that carries a cloned
 * element with its layers for pasting. The arc element holds one arc geometry object and listens
 * to its change events. It re-raises those as its own size, position and property events, and
 * offers conversion to a closed polyspline and, from the context menu, to line, Bezier and
 * cardinal curve elements. The clipping data clones an element with its referenced and master
 * layers and can serialize them. On paste it inserts a new clone into a page or container and
 * binds it to layers of the same name found or added there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using IxdaLio.Serialization;
namespace IxdaLio.DrariRix {
  [Description("Circular arc")]
  public class ElementCircularArc : PrimitiveElement, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable {
    ///<summary>Constructor.</summary>
    public ElementCircularArc() {
      // Each constructor that sets the arc must subscribe to it afterwards, so that edits made
      // directly on the geometry still reach this element's listeners.
      circularArc=IxdaLio.DrariRix.Geometry2D.CircularArc.Empty;
      HookInternalGeometryEvents();
    }
    ///<summary>Constructor.</summary>
    public ElementCircularArc(IxdaLio.DrariRix.Geometry2D.CircularArc circularArc) {
      this.circularArc=circularArc;
      HookInternalGeometryEvents();
    }
    ///<summary>Constructor.</summary>
    [Description("Constructor.")]
    protected ElementCircularArc(StructuredDeserializationArchive archive): base(archive) {}
    ///<summary>Constructor.</summary>
    public ElementCircularArc(IxdaLio.DrariRix.Geometry2D.Point2D startPoint, IxdaLio.DrariRix.Geometry2D.Point2D endPoint, IxdaLio.DrariRix.Geometry2D.Point2D controlPoint) {
      // The three points define the arc: it runs from the start point to the end point and passes
      // through the control point.
      circularArc=new IxdaLio.DrariRix.Geometry2D.CircularArc(startPoint, endPoint, controlPoint);
      HookInternalGeometryEvents();
    }
    ///<summary>Builds the collection of all defined control points.</summary>
    protected override ControlPointCollection BuildControlPoints() {
      // The arc control point goes after the base control points, so it is the last entry.
      // CircularArcControlPoint and UpdateCircularArcControlPoints search from the end of the list
      // to find it.
      ControlPointCollection controlPoints=base.BuildControlPoints();
      controlPoints.Add(new CircularArcControlPoint(InternalCircularArc));
      return controlPoints;
    }
    ///<summary>Specifies whether the element can be converted to a corresponding element with closed figure (for example a polygon or closed polyspline) or whether it represents a closed figure already.</summary>
    public override bool CanConvertToClosedFigure() {
      // The result simply follows CanBeConverted: true when it is true, false otherwise.
      if (!(CanBeConverted()))
        return false;
      return true;
    }
    ///<summary>Specifies whether the element can be converted to a corresponding element with open figure (for example a line or polyspline) or whether it represents an open figure already.</summary>
    public override bool CanConvertToOpenFigure() {
      // The element already is an open figure, so ConvertToOpenFigure throws instead of
      // converting.
      return false;
    }
    ///<summary>Completes a context menu for a specific context.</summary>
    public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, IxdaLio.DrariRix.Geometry2D.Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu) {
      base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
      // With several objects selected, the entries are offered only if every object is a circular
      // arc and at least one of them, this one included, can be converted. If a non-arc appears
      // anywhere in the list, the flag is set to false and the loop stops, even if an earlier arc
      // had set it to true.
      if (context == ContextMenuContext.Element) {
        bool canBeConverted=CanBeConverted();
        if (ContextMenuObjects.Count > 1) {
          foreach (object contextMenuObject in ContextMenuObjects) {
            if (!(contextMenuObject is ElementCircularArc)) {
              canBeConverted=false;
              break;
            }
 else {
              if (!(canBeConverted)&&(contextMenuObject as ElementCircularArc).CanBeConverted())
                canBeConverted=true;
            }
          }
        }
        if (canBeConverted) {
          // The count is taken before inserting, because the separator should appear only when the
          // menu already had entries to separate from.
          bool hasItems=menu.MenuItems.Count > 0;
          System.Windows.Forms.MenuItem newItem=null;
          newItem=new System.Windows.Forms.MenuItem("To line", new System.EventHandler(OnContextMenuToLineClicked));
          // The new entries are inserted at fixed positions 0 to 2, which puts them above any
          // existing items rather than after them.
          menu.MenuItems.Add(0, newItem);
          newItem=new System.Windows.Forms.MenuItem("To Bezier curve", new System.EventHandler(OnContextMenuToBezierCurveClicked));
          menu.MenuItems.Add(1, newItem);
          newItem=new System.Windows.Forms.MenuItem("To cardinal curve", new System.EventHandler(OnContextMenuToCardinalCurveClicked));
          menu.MenuItems.Add(2, newItem);
          if (hasItems)
            menu.MenuItems.Add(3, new System.Windows.Forms.MenuItem("-"));
        }
      }
    }
    ///<summary>Converts to closed figure.</summary>
    /// <returns>A new element which can be used to replace this element.</returns>
    public override Element ConvertToClosedFigure() {
      ElementPolyspline result=new ElementPolyspline();
      // The selected-state display setting is saved before CopyInternalData and restored
      // afterwards, so the new polyspline keeps its own default instead of the value copied from
      // this arc.
      ShowElementAttributes behavior=result.Behavior.ShowInSelectedState;
      CopyInternalData(this, result);
      IxdaLio.DrariRix.Geometry2D.Polyspline poly=new IxdaLio.DrariRix.Geometry2D.Polyspline();
      // The arc becomes the only segment of a new polyspline, and closing the figure joins the end
      // point back to the start point.
      poly.AddToTail(InternalCircularArc);
      poly.CloseFigure();
      result.InternalPolyspline=poly;
      result.Behavior.ShowInSelectedState=behavior;
      return result;
    }
    ///<summary>Converts to open figure.</summary>
    /// <returns>A new element which can be used to replace this element.</returns>
    public override Element ConvertToOpenFigure() {
      throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
    }
    ///<summary>Deserializes the data part for the element.</summary>
    [Description("Deserializes the data part for the element.")]
    protected override void DeserializeData(StructuredDeserializationArchive archive) {
      base.DeserializeData(archive);
      // The version read here must match the one written in SerializeData, and the arc is read
      // right after it, in the same order it was written.
      archive.ReadVersion(1, 0, 0, 0);
      circularArc=archive.ReadObject() as IxdaLio.DrariRix.Geometry2D.CircularArc;
      // The arc comes from the archive rather than from a constructor, so its events are
      // subscribed to here.
      HookInternalGeometryEvents();
    }
    ///<summary>Draws the shape.</summary>
    protected internal override void DrawShape(IRenderEngine engine) {
      Rendering.DrawGeometryPrimitive(engine, InternalCircularArc);
    }
    ///<summary>Disposes of managed and unmanaged resources.</summary>
    protected override void ExecuteDispose() {
      // Unsubscribing has to happen before the field is cleared, because
      // UnhookInternalGeometryEvents does nothing once the field is null.
      UnhookInternalGeometryEvents();
      circularArc=null;
      base.ExecuteDispose();
    }
    ///<summary>Hooks internal geometry events.</summary>
    private void HookInternalGeometryEvents() {
      if (circularArc!=null) {
        circularArc.PropertyChanging+=new System.ComponentModel.PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
        circularArc.PropertyChanged+=new System.ComponentModel.PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
      }
    }
    ///<summary>Initializes the coordinates of the circular arc.</summary>
    protected override void InitializeCoordinates() {
      IxdaLio.DrariRix.Geometry2D.Size2D size=GetDefaultElementSizeToInitializeCoordinates();
      // All three points share the same Y value. The end point lies at the default width and the
      // control point halfway along. For example, a default width of 100 puts the end at X 100 and
      // the control point at X 50.
      IxdaLio.DrariRix.Geometry2D.CircularArc circularArc=new IxdaLio.DrariRix.Geometry2D.CircularArc(IxdaLio.DrariRix.Geometry2D.Point2D.Empty, new IxdaLio.DrariRix.Geometry2D.Point2D(size.Width, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty), new IxdaLio.DrariRix.Geometry2D.Point2D(size.Width/2d, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty));
      // Assigning through the property, not the field, raises the change events and moves the
      // event subscriptions to the new arc.
      InternalCircularArc=circularArc;
    }
    ///<summary>Handles the MenuItem Click event for the context menu 'To Bezier curve' item.</summary>
    [Description("Handles the MenuItem Click event for the context menu 'To Bezier curve' item.")]
    private void OnContextMenuToBezierCurveClicked(object sender, System.EventArgs e) {
      Guid uniqueId=Guid.Empty;
      bool optimize=false;
      IElementContainer container=Container;
      Page page=Page;
      // A multi-element conversion is grouped into one atomic action, so it can be treated as a
      // single step. A single conversion raises no such events.
      if (ContextMenuObjects.Count > 1) {
        uniqueId=DiagramHostInstanceId;
        Actions.ActionUtility.RaiseStartAtomicActionEvent(uniqueId, "Convert to Bezier curves", "Convert a set of circular arc elements to Bezier curve elements");
        // The && binds tighter than ||, so updates are batched when more than 30 arcs are
        // converted, or when more than 10 arcs also make up over half of the container. For
        // example, 25 of 40 elements qualifies, because 25 > 20 and 25 > 10. But 15 of 100 does
        // not.
        optimize=(ContextMenuObjects.Count > 30||ContextMenuObjects.Count > (container.Elements.Count/2)&&ContextMenuObjects.Count > 10);
        if (optimize) {
          container.BeginUpdate(true, false, true);
          page.SelectedElements.DelayCollectionChangedEvent(true, true);
        }
      }
      // The cast in this loop relies on the menu entry being offered only when every context menu
      // object is an ElementCircularArc, as checked in CompleteContextMenu.
      foreach (ElementCircularArc element in ContextMenuObjects) {
        if (element.CanBeConverted()) {
          Actions.PrimitiveElementFunctionality.ConvertToBezierCurve(element, true);
        }
      }
      if (ContextMenuObjects.Count > 1) {
        if (optimize) {
          // Batching is ended in the reverse order it was started: the selection event delay
          // first, then the container update.
          page.SelectedElements.DelayCollectionChangedEvent(false, true);
          container.EndUpdate(true, false, true);
        }
        Actions.ActionUtility.RaiseEndAtomicActionEvent(uniqueId, false);
      }
    }
    ///<summary>Handles the MenuItem Click event for the context menu 'To cardinal curve' item.</summary>
    [Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
    private void OnContextMenuToCardinalCurveClicked(object sender, System.EventArgs e) {
      Guid uniqueId=Guid.Empty;
      bool optimize=false;
      IElementContainer container=Container;
      Page page=Page;
      if (ContextMenuObjects.Count > 1) {
        uniqueId=DiagramHostInstanceId;
        Actions.ActionUtility.RaiseStartAtomicActionEvent(uniqueId, "Convert to cardinal curves", "Convert a set of circular arc elements to cardinal curve elements");
        // Uses the same batching rule as the Bezier handler: more than 30 arcs, or more than 10
        // that are also over half of the container.
        optimize=(ContextMenuObjects.Count > 30||ContextMenuObjects.Count > (container.Elements.Count/2)&&ContextMenuObjects.Count > 10);
        if (optimize) {
          container.BeginUpdate(true, false, true);
          page.SelectedElements.DelayCollectionChangedEvent(true, true);
        }
      }
      foreach (ElementCircularArc element in ContextMenuObjects) {
        if (element.CanBeConverted()) {
          Actions.PrimitiveElementFunctionality.ConvertToCardinalCurve(element, true);
        }
      }
      if (ContextMenuObjects.Count > 1) {
        if (optimize) {
          page.SelectedElements.DelayCollectionChangedEvent(false, true);
          container.EndUpdate(true, false, true);
        }
        Actions.ActionUtility.RaiseEndAtomicActionEvent(uniqueId, false);
      }
    }
    ///<summary>Handles the MenuItem Click event for the context menu 'To line' item.</summary>
    [Description("Handles the MenuItem Click event for the context menu 'To line' item.")]
    private void OnContextMenuToLineClicked(object sender, System.EventArgs e) {
      Guid uniqueId=Guid.Empty;
      bool optimize=false;
      IElementContainer container=Container;
      Page page=Page;
      if (ContextMenuObjects.Count > 1) {
        uniqueId=DiagramHostInstanceId;
        Actions.ActionUtility.RaiseStartAtomicActionEvent(uniqueId, "Convert to line elements", "Convert a set of circular arc elements to line elements");
        // Uses the same batching rule as the other conversion handlers.
        optimize=(ContextMenuObjects.Count > 30||ContextMenuObjects.Count > (container.Elements.Count/2)&&ContextMenuObjects.Count > 10);
        if (optimize) {
          container.BeginUpdate(true, false, true);
          page.SelectedElements.DelayCollectionChangedEvent(true, true);
        }
      }
      foreach (ElementCircularArc element in ContextMenuObjects) {
        if (element.CanBeConverted()) {
          // Elements that cannot be converted are skipped. The others are converted one at a time
          // inside the same atomic action.
          Actions.PrimitiveElementFunctionality.ConvertToLine(element, true);
        }
      }
      if (ContextMenuObjects.Count > 1) {
        if (optimize) {
          page.SelectedElements.DelayCollectionChangedEvent(false, true);
          container.EndUpdate(true, false, true);
        }
        Actions.ActionUtility.RaiseEndAtomicActionEvent(uniqueId, false);
      }
    }
    /// <summary>
    /// Runs after the arc geometry has changed. It reports the element's size and position change,
    /// then the property change under both property names, in the reverse order of the changing
    /// handler.
    /// </summary>
    protected virtual void OnInternalGeometryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      RaiseSizePositionChangedEvent();
      RaisePropertyChangedEvent("InternalCircularArc");
      RaisePropertyChangedEvent("InternalGeometry");
    }
    protected virtual void OnInternalGeometryPropertyChanging(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Runs before the arc geometry changes. The changing events are raised in the same order the
      // InternalCircularArc setter uses, so listeners see the same sequence whether the arc is
      // replaced or edited in place.
      RaisePropertyChangingEvent("InternalGeometry");
      RaisePropertyChangingEvent("InternalCircularArc");
      RaiseSizePositionChangingEvent();
    }
    ///<summary>Serializes the data part for the element.</summary>
    [Description("Serializes the data part for the element.")]
    protected override void SerializeData(StructuredSerializationArchive archive) {
      base.SerializeData(archive);
      // Writing the version before the arc lets DeserializeData check the format before it reads
      // the object.
      archive.WriteVersion(1, 0, 0, 0);
      archive.WriteObject(circularArc);
    }
    ///<summary>Un-hooks internal geometry events.</summary>
    private void UnhookInternalGeometryEvents() {
      if (circularArc!=null) {
        // Removal works with new delegate instances, because delegates built from the same method
        // and target compare equal.
        circularArc.PropertyChanging-=new System.ComponentModel.PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
        circularArc.PropertyChanged-=new System.ComponentModel.PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
      }
    }
    ///<summary>Updates the circular arc control point to refer to the current internal geometry.</summary>
    protected virtual void UpdateCircularArcControlPoints() {
      if (InternalCircularArc!=null) {
        // Searches from the end because BuildControlPoints appends the arc control point last.
        // Only the first match found is pointed at the new arc.
        for (int index=ControlPoints.Count-1; index>=0; --index) {
          if (ControlPoints[index] is CircularArcControlPoint) {
            ((CircularArcControlPoint)ControlPoints[index]).Geometry=InternalCircularArc;
            break;
          }
        }
      }
    }
    ///<summary>Capabilities supported by this item.</summary>
    public override ElementCapabilities Capabilities {
      get {
        ElementCapabilities enumFlags=base.Capabilities;
        // The XOR runs only when the flag is set, so it clears CanChangeAspectRatio and leaves
        // every other capability unchanged.
        if ((((ElementCapabilities)(enumFlags)) & ElementCapabilities.CanChangeAspectRatio)==ElementCapabilities.CanChangeAspectRatio) {
          unchecked {enumFlags^=(ElementCapabilities.CanChangeAspectRatio);}
        }
        return enumFlags;
      }
    }
    ///<summary>The circular arc control point.</summary>
    [Recordable(false), Hookable(false)]
    [System.ComponentModel.Browsable(false)]
    protected CircularArcControlPoint CircularArcControlPoint {
      get {
        // Returns the last CircularArcControlPoint in the list, or null if there is none.
        for (int index=ControlPoints.Count-1; index>=0; --index) {
          if (ControlPoints[index] is CircularArcControlPoint) {
            return ((CircularArcControlPoint)(ControlPoints[index]));
          }
        }
        return null;
      }
    }
    [Description("Control point of the circular arc. By definition the arc starts at start point, ends at end point and the control point is always on the arc between start and end points.")]
    [System.ComponentModel.Category("Size and location")]
    [Hookable(false), Recordable(false)]
    public IxdaLio.DrariRix.Geometry2D.Point2D ControlPoint {
      get {
        // The stored control point is in the arc's own untransformed coordinates. The getter maps
        // it through the element's transform, and the setter applies the inverse before storing
        // it.
        return (GetTransformedPoint(InternalCircularArc.ControlPoint));
      }
      set {
        InternalCircularArc.ControlPoint=GetInvertedPoint(value);
      }
    }
    [Description("The coordinates of the end point of the circular arc.")]
    [System.ComponentModel.Browsable(true)]
    public override IxdaLio.DrariRix.Geometry2D.Point2D EndPoint {
      get {
        return (base.EndPoint);
      }
      set {
        base.EndPoint=value;
      }
    }
    [System.ComponentModel.Browsable(false)]
    public override string FriendlyTypeName {
      get {
        string result = "CircularArc";
        string baseName=base.FriendlyTypeName;
        // The fixed label is used only when the base name equals the runtime class name. Any other
        // base name is returned unchanged.
        if (baseName != GetType().Name)
          result = baseName;
        return result;
      }
    }
    [Description("Geometry circular arc.")]
    [Recordable(true), Hookable(true)]
    [System.ComponentModel.MergableProperty(false)]
    [RecordingCollapsible(true)]
    [System.ComponentModel.Category("Size and location")]
    protected internal IxdaLio.DrariRix.Geometry2D.CircularArc InternalCircularArc {
      get {
        return circularArc;
      }
      set {
        // Assigning the arc that is already stored does nothing and raises no events. A null value
        // throws only when it differs from the current arc.
        if (circularArc!=value) {
          if (value==null) {
            throw new ArgumentNullException("value");
          }
          RaisePropertyChangingEvent("InternalGeometry");
          RaisePropertyChangingEvent("InternalCircularArc");
          RaiseSizePositionChangingEvent();
          // The old arc is unsubscribed before the field is replaced, so its later edits no longer
          // raise events on this element. The new arc is subscribed after the control point is
          // updated to refer to it.
          UnhookInternalGeometryEvents();
          circularArc=value;
          UpdateCircularArcControlPoints();
          HookInternalGeometryEvents();
          // The saved scaling geometry is cleared whenever the arc is replaced.
          SavedGeometryForScaling=null;
          RaiseSizePositionChangedEvent();
          RaisePropertyChangedEvent("InternalCircularArc");
          RaisePropertyChangedEvent("InternalGeometry");
        }
      }
    }
    [Recordable(false), Hookable(false)]
    [System.ComponentModel.Browsable(false)]
    protected internal override IxdaLio.DrariRix.Geometry2D.IGeometryPrimitive InternalGeometry {
      get {
        return (InternalCircularArc);
      }
      set {
        // A geometry that is not a CircularArc becomes null through the as cast. The
        // InternalCircularArc setter then rejects it with ArgumentNullException, unless the
        // current arc is also null.
        InternalCircularArc=value as IxdaLio.DrariRix.Geometry2D.CircularArc;
      }
    }
    [System.ComponentModel.Browsable(false)]
    public override ElementShapeType ShapeType {
      get {
        // Reported as one-dimensional, consistent with the element being an open figure.
        return ElementShapeType.OneDimensional;
      }
    }
    [System.ComponentModel.Browsable(false)]
    public override IxdaLio.DrariRix.Geometry2D.Size2D Size {
      get {
        return (base.Size);
      }
      set {
        base.Size=value;
      }
    }

    [Description("The coordinates of the start point of the circular arc.")]
    [System.ComponentModel.Browsable(true)]
    public override IxdaLio.DrariRix.Geometry2D.Point2D StartPoint {
      get {
        return (base.StartPoint);
      }
      set {
        base.StartPoint=value;
      }
    }
    /// <summary>
    /// The backing arc. It is null only between disposal or archive construction and later
    /// assignment. Event subscriptions must always follow the current value.
    /// </summary>
    IxdaLio.DrariRix.Geometry2D.CircularArc circularArc;
  }
  ///<summary>Element Clipping Data class.</summary>
  [Description("Element Clipping Data class.")]
  public class ElementClippingData : ICloneable, IxdaLio.Serialization.IReferenceSerialization {
    ///<summary>Constructor.</summary>
    [Description("Constructor.")]
    public ElementClippingData() {
      objectId=Guid.Empty;
      // Each new instance gets a fresh identifier, so Clone, which builds through this
      // constructor, gives the copy an id different from the source's.
      objectId=Guid.NewGuid();
    }
    ///<summary>Constructor.</summary>
    [Description("Constructor.")]
    public ElementClippingData(Element element) {
      objectId=Guid.Empty;
      objectId=Guid.NewGuid();
      // The clipping holds clones of the element and its layers rather than the originals.
      this.element=element.Clone() as Element;
      referencedLayers=new SimpleLayerCollection();
      if (element.LayerCount > 0) {
        foreach (Layer layer in element.Layers) {
          referencedLayers.Add(layer.Clone() as Layer);
        }
      }
      if (element.MasterLayer!=null) {
        // The master layer is cloned only when the source element has one. Otherwise the field
        // stays null, and PasteReferencedObjects skips master layer binding.
        masterLayer=element.MasterLayer.Clone() as Layer;
      }
    }
    ///<summary>Constructor.</summary>
    [Description("Constructor.")]
    public ElementClippingData(StructuredDeserializationArchive archive) {
      // Only the id is reset here. The element, layers and id are filled in by Deserialize.
      objectId=Guid.Empty;
    }
    ///<summary>Implements ICloneable.Clone to allow cloning of this object.</summary>
    [Description("Implements ICloneable.Clone to allow cloning of this object.")]
    public object Clone() {
      ElementClippingData result=new ElementClippingData();
      result.element=element.Clone() as Element;
      if (referencedLayers!=null) {
        result.referencedLayers=referencedLayers.Clone() as SimpleLayerCollection;
      }
      if (masterLayer!=null) {
        result.masterLayer=masterLayer.Clone() as Layer;
      }
      return (result);
    }
    ///<summary>Deserializes the object using the given archive.</summary>
    [Description("Deserializes the object using the given archive.")]
    public void Deserialize(StructuredDeserializationArchive archive) {
      // The newest format is 1.0.0.1. Archives written before it carry an extra block after the
      // element, which must be consumed for the later reads to line up.
      int version=archive.ReadVersion(1, 0, 0, 1);
      objectId=archive.ReadGuid();
      element=archive.ReadObject() as Element;
      if (version < DottedVersion.BuildVersion(1, 0, 0, 1)) {
        // The old block is a flag, then, if the flag is true, a count, one object and count
        // further objects. All of them are read and discarded.
        bool readMissingContainer=archive.ReadBoolean();
        if (readMissingContainer==true) {
          Int32 count=archive.ReadInt32();
          archive.ReadObject();
          for (int index=0; index < count; ++index) {
            archive.ReadObject();
          }
        }
      }
      // The layers are read after the element, matching the write order in Serialize.
      referencedLayers=archive.ReadObject() as SimpleLayerCollection;
      masterLayer=archive.ReadObject() as Layer;
    }
    ///<summary>Pastes the element clipping to the given page.</summary>
    /// <returns>A new element.</returns>
    [Description("Pastes the element clipping to the given page.")]
    public virtual Element Paste(Page page, ref int index) {
      Element newElement=this.Element.Clone() as Element;
      // The element is inserted at the current index. The post-increment advances the caller's
      // index, so a following paste lands right after this one. The element must be on the page
      // before PasteReferencedObjects runs, because that method requires newElement.Page.
      Actions.PageFunctionality.AddElementToPage(page, newElement, index++, false);
      PasteReferencedObjects(newElement);
      newElement.FinalizeForContainer(page);
      return (newElement);
    }
    ///<summary>Pastes the referenced objects for the newly pasted element object.</summary>
    [Description("Pastes the referenced objects for the newly pasted element object.")]
    public virtual void PasteReferencedObjects(Element newElement) {
      if (newElement==null) {
        throw new ArgumentNullException("newElement");
      }
      Page page=newElement.Page;
      if (page==null) {
        throw new ArgumentException("Element must be on a page for this method to execute.", "newElement");
      }
      // Layers are matched by name. The first page layer with an equal name is used, and a missing
      // layer is cloned from the clipping and added to the page.
      foreach (Layer layer in ReferencedLayers) {
        Layer foundLayer=null;
        foreach (Layer pageLayer in page.Layers) {
          if (pageLayer.Name==layer.Name) {
            foundLayer=pageLayer;
            break;
          }
        }
        if (foundLayer==null) {
          foundLayer=layer.Clone() as Layer;
          bool lockState=foundLayer.Locked;
          // The lock is cleared only while the layer is added to the page, then restored, so a
          // locked clipping layer still arrives locked.
          foundLayer.Locked=false;
          page.Layers.Add(foundLayer);
          foundLayer.Locked=lockState;
        }
        bool currentState=foundLayer.Locked;
        // The same temporary unlock lets the element join a layer that is locked, without changing
        // that layer's final lock state.
        foundLayer.Locked=false;
        newElement.Layers.Add(foundLayer);
        foundLayer.Locked=currentState;
      }
      if (masterLayer!=null) {
        Layer foundLayer=null;
        foreach (Layer pageLayer in page.Layers) {
          // Unlike referenced layers, a missing master layer is not created. The name must already
          // exist on the page, for example from the referenced layers added above, or this throws.
          if (pageLayer.Name==MasterLayer.Name) {
            foundLayer=pageLayer;
            break;
          }
        }
        if (foundLayer==null) {
          throw new InvalidOperationException("Master layer not found on page after paste");
        }
        newElement.MasterLayer=foundLayer;
      }
    }
    ///<summary>Pastes the element clipping to the given container.</summary>
    /// <returns>A new element.</returns>
    [Description("Pastes the element clipping to the given page.")]
    public virtual Element PasteToContainer(ElementContainer container, ref int index) {
      Element newElement=this.Element.Clone() as Element;
      // The stored location is in world coordinates and is converted to the container's
      // coordinates before insertion.
      newElement.Location=((IElementContainer)container).WorldToContainer(newElement.Location);
      Actions.ElementFunctionality.AddElementToContainer(container, newElement, index++, false);
      PasteReferencedObjects(newElement);
      newElement.FinalizeForContainer(container);
      return (newElement);
    }
    ///<summary>Pastes the element clipping to the given page.</summary>
    /// <returns>A new element.</returns>
    [Description("Pastes the element clipping to the given page.")]
    public virtual Element PasteWithOffset(Page page, ref int index, IxdaLio.DrariRix.Geometry2D.Point2D offset) {
      Element newElement=this.Element.Clone() as Element;
      // An empty offset skips the move entirely, and the element is pasted at its stored location.
      if (!(offset.IsEmpty)) {
        newElement.BypassMoveCheck=true;
        try {
          // If the full offset is refused, the X-only move is tried first, then the Y-only move.
          // If neither is allowed, the full offset is still passed to Move.
          if (!(newElement.CanMove(offset.X, offset.Y))) {
            if (newElement.CanMove(offset.X, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty)) {
              offset.Y=IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty;
            }
 else if (newElement.CanMove(IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty, offset.Y)) {
              offset.X=IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty;
            }
          }
          // BypassMoveCheck is set during the move and reset in the finally block, even if CanMove
          // or Move throws.
          newElement.Move(offset.X, offset.Y);
        }
        finally {
          newElement.BypassMoveCheck=false;
        }
      }
      Actions.PageFunctionality.AddElementToPage(page, newElement, index++, false);
      PasteReferencedObjects(newElement);
      newElement.FinalizeForContainer(page);
      return (newElement);
    }
    ///<summary>Serializes the object using the given archive.</summary>
    [Description("Serializes the object using the given archive.")]
    public void Serialize(StructuredSerializationArchive archive) {
      // The version written here is the newest one Deserialize accepts. The old container block is
      // never written, so Deserialize reads it only from older archives.
      archive.WriteVersion(1, 0, 0, 1);
      archive.Write(objectId);
      archive.WriteObject(element);
      // The write order is the element, then the referenced layers, then the master layer.
      // Deserialize must read them in the same order.
      archive.WriteObject(referencedLayers);
      archive.WriteObject(masterLayer);
    }
    ///<summary>The deserializing flag for the object.</summary>
    [System.ComponentModel.Browsable(false)]
    [Description("The deserializing flag for the object.")]
    public bool Deserializing {
      get {
        // This flag is only stored and returned here. Nothing in this class reads it.
        return deserializing;
      }
      set {
        deserializing=value;
      }
    }
    ///<summary>The Element for this element data.</summary>
    [Description("The Element for this element data.")]
    [Hookable(false)]
    public Element Element {
      get {
        return element;
      }
    }
    ///<summary>The master Layer for the element.</summary>
    [Hookable(false)]
    [Description("The master Layer for the element.")]
    public Layer MasterLayer {
      get {
        return masterLayer;
      }
    }
    ///<summary>The unique object ID for the object.</summary>
    [System.ComponentModel.Browsable(false)]
    [Description("The unique object ID for the object.")]
    public Guid ObjectId {
      get {
        return objectId;
      }
    }
    ///<summary>The SimpleLayerCollection of referenced layers for the element.</summary>
    [Hookable(false)]
    [System.ComponentModel.MergableProperty(false)]
    [Description("The SimpleLayerCollection of referenced layers for the element.")]
    public SimpleLayerCollection ReferencedLayers {
      get {
        return referencedLayers;
      }
    }
    ///<summary>The deserializing flag for deserialization.</summary>
    [Description("The deserializing flag for deserialization.")]
    private bool deserializing;
    ///<summary>The element for this clipping.</summary>
    [Description("The element for this clipping.")]
    private Element element;
    ///<summary>The master layer.</summary>
    [Description("The master layer.")]
    private Layer masterLayer;
    ///<summary>The unique object ID for this object.</summary>
    [Description("The unique object ID for this object.")]
    private Guid objectId;
    ///<summary>The collection of referenced layers.</summary>
    [Description("The collection of referenced layers.")]
    private SimpleLayerCollection referencedLayers;
  }
}
