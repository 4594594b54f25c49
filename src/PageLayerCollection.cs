using System;
using System.ComponentModel;

using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
  /// <summary>
  /// The container object for layers.
  /// </summary>
  [PropertyGridFriendlyTypeName("(Collection)")]
  public sealed class PageLayerCollection : BaseObjectCollection, ITraversableHierarchicalObject
  {
    #region Private Fields

    /// <summary>
    /// The owning page; it can be null when the default constructor is used and the Owner has not
    /// yet been set.
    /// </summary>
    private Page page;

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Default constructor.
    /// </summary>
    public PageLayerCollection()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="page"></param>
    public PageLayerCollection(Page page)
    {
      // The name is generated against the given page before the page is stored, so it is unique
      // among that page's children.
      this.Name = ObjectNameGenerator.CreateUniqueObjectName(this, page);
      this.page = page;
    }

    /// <summary>
    /// De-serializing constructor.
    /// </summary>
    /// <param name="archive"></param>
    [Description("Constructor.")]
    private PageLayerCollection(StructuredDeserializationArchive archive)
        : base(archive)
    {
    }

    /// <summary>
    /// Adds an item to IList object.
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public int Add(Layer layer)
    {
      // Goes through List, which runs OnValidate and the OnInsert hooks, so the layer is attached
      // to Owner.
      return List.Add(layer);
    }

    /// <summary>
    /// Determines whether a value is in IList object.
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public bool Contains(Layer layer)
    {
      return List.Contains(layer);
    }

    /// <summary>
    /// Copies IList object array.
    /// </summary>
    /// <param name="array"></param>
    /// <param name="index"></param>
    public void CopyTo(Layer[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// Deserializes the object info part for the collection.
    /// </summary>
    /// <param name="archive"></param>
    [Description("Deserializes the object info part for the collection.")]
    protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
    {
      base.DeserializeObjectInfo(archive);
      // Must match the version written by SerializeObjectInfo.
      archive.ReadVersion(1, 0, 0, 0);
      // Read order must stay exactly the same as in SerializeObjectInfo: page, then count, then
      // each layer.
      this.page = archive.ReadObject() as Page;
      int count = archive.ReadInt32();
      // Clears existing items first so the loaded layers replace them instead of being added after
      // them.
      Clear();
      for (int i = 0; i < count; i++)
        List.Insert(this.Count, archive.ReadObject() as Layer);
    }

    /// <summary>
    /// Disposes the source in the derived classes.
    /// </summary>
    protected override void ExecuteDispose()
    {
      if (InnerList != null)
      {
        // Works on a copy because Clear detaches the layers and changes the list before they are
        // disposed.
        Layer[] copiedArray = new Layer[Count];
        CopyTo(copiedArray, 0);
        Clear();
        foreach (Layer obj in copiedArray)
          obj.Dispose();
      }
      // The page reference is dropped only after the layers have been detached from it.
      this.page = null;
      base.ExecuteDispose();
    }

    /// <summary>
    /// Gets the type of an object given a child index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override Type GetSupportedChildType(int index)
    {
      if (index != 0)
        throw new ArgumentOutOfRangeException("index",
            index, "Only one child type is supported - Layer. " +
            "'index' must be 0");
      return typeof(Layer);
    }

    /// <summary>
    /// Determines the index of a specific item in IList object.
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public int IndexOf(Layer layer)
    {
      return List.IndexOf(layer);
    }

    /// <summary>
    /// Inserts an item to IList object at the specified index.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="layer"></param>
    public void Insert(int index, Layer layer)
    {
      List.Insert(index, layer);
    }

    /// <summary>
    /// Moves a layer to a new index.
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="newIndex"></param>
    public void Move(Layer layer, int newIndex)
    {
      base.Move(layer, newIndex);
    }

    /// <summary>
    /// Moves a layer back within the collection.
    /// </summary>
    /// <param name="layer"></param>
    public void MoveBack(Layer layer)
    {
      base.MoveBack(layer);
    }

    /// <summary>
    /// Moves a layer forward within the collection.
    /// </summary>
    /// <param name="layer"></param>
    public void MoveForward(Layer layer)
    {
      base.MoveForward(layer);
    }

    /// <summary>
    /// Moves a layer at the bottom within the collection.
    /// </summary>
    /// <param name="layer"></param>
    public void MoveToBottom(Layer layer)
    {
      base.MoveToBottom(layer);
    }

    /// <summary>
    /// Moves a layer at the top within the collection.
    /// </summary>
    /// <param name="layer"></param>
    public void MoveToTop(Layer layer)
    {
      base.MoveToTop(layer);
    }

    /// <summary>
    /// Implements additional insert functionality after the object was
    /// inserted in the collection.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    protected override void OnInsert(int index, BaseObject item)
    {
      // The layer is attached to the page only after the base hook has run, and only when an owner
      // exists.
      base.OnInsert(index, item);
      if (this.Owner != null)
        (item as Layer).AddToPage(this.Owner);
    }

    /// <summary>
    /// Implements additional insert complete functionality after the
    /// object was inserted in the collection and all inserted items
    /// has been validated.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    protected override void OnInsertComplete(int index, BaseObject item)
    {
      // The completion notice goes to the layer before the base completion, which is the reverse
      // of the order used in OnInsert.
      if (this.Owner != null)
        (item as Layer).AddToPageComplete(this.Owner);
      base.OnInsertComplete(index, item);
    }

    /// <summary>
    /// Implements additional remove functionality after the object was
    /// removed from the collection.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    protected override void OnRemove(int index, BaseObject item)
    {
      // The layer is detached from the page after the base removal has run, mirroring OnInsert.
      base.OnRemove(index, item);
      if (this.Owner != null)
        (item as Layer).RemoveFromPage(this.Owner);
    }

    /// <summary>
    /// Implements additional remove complete functionality after the
    /// object was removed from the collection and all inserted items
    /// has been validated.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    protected override void OnRemoveComplete(int index, BaseObject item)
    {
      if (this.Owner != null)
        (item as Layer).RemoveFromPageComplete(this.Owner);
      base.OnRemoveComplete(index, item);
    }

    /// <summary>
    /// Implements additional set functionality after the object was changed in the collection.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="oldItem"></param>
    /// <param name="newItem"></param>
    protected override void OnSet(int index, BaseObject oldItem, BaseObject newItem)
    {
      base.OnSet(index, oldItem, newItem);
      if (this.Owner != null)
      {
        (oldItem as Layer).RemoveFromPage(this.Owner);
        (newItem as Layer).AddToPage(this.Owner);
      }
    }

    /// <summary>
    /// Implements additional set complete functionality after the object
    /// has been changed in the collection and all inserted items has
    /// been validated.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="oldItem"></param>
    /// <param name="newItem"></param>
    protected override void OnSetComplete(int index, BaseObject oldItem, BaseObject newItem)
    {
      if (this.Owner != null)
      {
        (oldItem as Layer).RemoveFromPageComplete(this.Owner);
        (newItem as Layer).AddToPageComplete(this.Owner);
      }
      base.OnSetComplete(index, oldItem, newItem);
    }

    /// <summary>
    /// Implements additional validation if some of the inserted items
    /// is in correct type.
    /// </summary>
    /// <param name="obj"></param>
    protected override void OnValidate(BaseObject obj)
    {
      base.OnValidate(obj);
      // A null item passes this check, so it rests on the base validation; any other non-Layer
      // item is rejected.
      if (obj != null && !(obj is Layer))
        throw new ArgumentException("Object added to the PageLayerCollection must be derived from Layer type", "obj");
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from IList.
    /// </summary>
    /// <param name="layer"></param>
    public void Remove(Layer layer)
    {
      // Removing a layer that is not in the collection does nothing instead of going through
      // List.Remove.
      if (Contains(layer))
        List.Remove(layer);
    }

    /// <summary>
    /// Renders the content of the container.
    /// </summary>
    /// <param name="engine"></param>
    public override void Render(IRenderEngine engine)
    {
      // The lock keeps the layer list from changing while it is being drawn.
      lock (this.SyncObject)
      {
        engine.OnStartRendering(this);
        // Drawn from the last index to the first, so the layer at index 0 is drawn last and
        // appears on top.
        for (int index = this.Count - 1; index >= 0; index--)
        {
          Layer layer = this[index];
          // Visibility is tracked per render device; layers hidden for this engine's device are
          // skipped.
          if (!layer.RenderVisibility[engine.DeviceName])
            continue;
          layer.Render(engine);
        }
        engine.OnFinishRendering(this);
      }
    }

    /// <summary>
    /// Serializes the object info part for the collection.
    /// </summary>
    /// <param name="archive"></param>
    [Description("Serializes the object info part for the collection.")]
    protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
    {
      base.SerializeObjectInfo(archive);
      archive.WriteVersion(1, 0, 0, 0);
      // The owning page is written before the layers, and DeserializeObjectInfo reads them back in
      // the same order.
      archive.WriteObject(this.page);
      archive.Write(Count);
      foreach (Layer layer in this)
        archive.WriteObject(layer);
    }

    /// <summary>
    /// Visits the children objects for this object.
    /// </summary>
    /// <param name="visitor"></param>
    public override void VisitChildObjects(BaseVisitor visitor)
    {
      // Visits children in list order, which is the opposite of the order Render uses.
      for (int index = 0; index < this.Count; index++)
      {
        Layer layer = this[index];
        visitor.VisitGraph(layer);
      }
    }

    #endregion Public Methods

    #region Public Properties

    /// <summary>
    /// Gets the type name used in the property grid.
    /// </summary>
    [Browsable(false)]
    [DefaultValue("Layers")]
    public override string FriendlyTypeName
    {
      get { return "Layers"; }
    }

    /// <summary>
    /// Provides an indexer operator.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public new Layer this[int index]
    {
      get { return List[index] as Layer; }
      // Assigning through List runs the OnSet hooks, which detach the old layer and attach the new
      // one.
      set { List[index] = value; }
    }

    /// <summary>
    /// Provides an indexer operator for retrieving values by name.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public new Layer this[string name]
    {
      get { return base[name] as Layer; }
    }

    /// <summary>
    /// Gets or sets the page that owns the layers.
    /// </summary>
    [Browsable(false)]
    [Hookable(false)]
    [Recordable(false)]
    public Page Owner
    {
      get { return page; }
      set
      {
        // Setting the same page again raises no events.
        if (page != value)
        {
          RaisePropertyChangingEvent("Owner");
          RaiseHierarchyChangingEvent();
          if (value != null && !value.IsUniqueChildObjectName(this, this.Name))
            this.Name = ObjectNameGenerator.CreateUniqueObjectName(this, value);
          page = value;
          // Every layer's Page is updated inside the changing and changed events, so listeners
          // only see the final state.
          foreach (Layer element in this)
            element.Page = page;
          RaiseHierarchyChangedEvent();
          RaisePropertyChangedEvent("Owner");
        }
      }
    }

    /// <summary>
    /// Gets the parent object relative to this object.
    /// </summary>
    [Browsable(false)]
    [Hookable(false)]
    public override BaseObject Parent
    {
      get { return this.Owner; }
    }

    #endregion Public Properties
  }
}
