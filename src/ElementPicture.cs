using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;
using System.Collections;
using IxdaLio.DrariRix.Actions;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Diagram element (2-dimensional shape) representing a picture.
	/// </summary>
	[Description("Picture")]
	public class ElementPicture : PrimitiveElement, ToolBox.Design.IPreviewImageProvider
	{
		//---------------------------------------------------------------------
		//	private members
		//
        private ImageDescriptor image;
        /// <summary>
        /// Cached Picture built from image, render rectangle and opacity; rebuilt lazily by
        /// InternalGeometry whenever needUpdateInternalGeometry is set.
        /// </summary>
        private Picture internalGeometry;
        /// <summary>
        /// Starts true in every constructor so the first read of InternalGeometry builds the cached
        /// Picture.
        /// </summary>
        private bool needUpdateInternalGeometry;
        /// <summary>
        /// Held in the element's internal (untransformed) space; Move and Scale invert their inputs
        /// through the element transform before touching it.
        /// </summary>
        private Rectangle2D renderRect;
		//
		//---------------------------------------------------------------------

		//---------------------------------------------------------------------
		//	construction
		//
        /// <summary>
        /// Constructs an instance of the <see cref="ElementPicture">ElementPicture</see> class.
        /// </summary>
        public ElementPicture()
        {
            this.needUpdateInternalGeometry = true;
            this.image = null;
            this.renderRect = Rectangle2D.Empty;
        }

        /// <summary>
        /// Constructs an instance of the <see cref="ElementPicture">ElementPicture</see> class.
        /// </summary>
        /// <param name="picture">Picture geometry.</param>
        public ElementPicture(Picture picture)
        {
            this.needUpdateInternalGeometry = true;
            if (picture == null)
            {
                throw new ArgumentNullException("picture");
            }

            // The Picture's image is shared rather than copied, so its events are hooked below and
            // it is disposed with this element.
            this.image = picture.Image;
            this.renderRect = picture.BoundingRectangle;
            // Goes through the overridden Opacity setter, which rejects values outside the range 0
            // to 1.
            this.Opacity = picture.Opacity;

            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Constructs an instance of the <see cref="PrimitiveElement">PrimitiveElement</see> class using the supplied <see cref="StructuredDeserializationArchive">StructuredDeserializationArchive</see>.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for deserialization of this object.</param>
        [Description("Constructor.")]
        protected ElementPicture(StructuredDeserializationArchive archive) : base(archive)
        {
            // Fields are filled later by DeserializeData, which also hooks the image events.
            this.needUpdateInternalGeometry = true;
        }

        /// <summary>
        /// Constructs an instance of the <see cref="ElementPicture">ElementPicture</see> class.
        /// </summary>
        /// <param name="image">Image source.</param>
        /// <param name="renderRect">Render rectangle.</param>
        public ElementPicture(ImageDescriptor image, Rectangle2D renderRect)
        {
            this.needUpdateInternalGeometry = true;
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            this.image = image;
            this.renderRect = renderRect;

            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Constructs an instance of the <see cref="ElementPicture">ElementPicture</see> class.
        /// </summary>
        /// <param name="image">Image source.</param>
        /// <param name="renderRect">Render rectangle.</param>
        public ElementPicture(Image image, Rectangle2D renderRect)
        {
            this.needUpdateInternalGeometry = true;
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // The wrapping descriptor is owned by this element and is disposed in ExecuteDispose.
            this.image = new ImageDescriptor(image);
            this.renderRect = renderRect;

            this.HookInternalGeometryEvents();
        }
		//
		//---------------------------------------------------------------------

        //---------------------------------------------------------------------
        //  public methods
        //
        /// <summary>
        /// Determines whether the element can be combined with other elements into a path element.
        /// </summary>
        /// <returns>true if the element is combinable; otherwise, false. The default implementation in <see cref="Element">Element</see> class returns true.</returns>
        public override bool CanBeCombined()
        {
            if (!base.CanBeCombined())
            {
                return false;
            }
            
            // A rotated picture cannot be combined; any non-empty angle blocks combining even when
            // the base class allows it.
            if (!this.Angle.IsEmpty)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether this element can be converted to a closed figure.
        /// </summary>
        /// <returns>true if the element can be converted to a closed figure, false if it cannot.</returns>
        public override bool CanConvertToClosedFigure()
        {
            // Pictures cannot be converted to figures, so the matching Convert methods throw
            // NotSupportedException.
            return false;
        }

        /// <summary>
        /// Determines whether this element can be converted to an open figure.
        /// </summary>
        /// <returns>true if the element can be converted to an open figure, false if it cannot.</returns>
        public override bool CanConvertToOpenFigure()
        {
            return false;
        }

        /// <summary>
        /// Completes preparation of the context menu for the active element.
        /// </summary>
        /// <param name="activeObjects">The list of active objects for which the context menu was requested.</param>
        /// <param name="context">Indicates in which UI context the request for a context menu came.</param>
        /// <param name="menu">The <see cref="ContextMenu" /> object to which additional <see cref="MenuItem" />s can be added.</param>
        /// <param name="interactiveLogicalLocation">Point in logical space through which a drop line passes when a context menu is invoked through dragging.</param>
        /// <remarks>Can be used for example to add the "To closed figure"/"To open figure" commands to the context menu using the functionality provided by this class.</remarks>
        /// <requirements>
        /// <item identifier="SRSContextMenus"/>
        /// </requirements>
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Geometry2D.Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            if (context == ContextMenuContext.Element)
            {
                // Recorded before any insertion so the separator further down is added only when
                // the base class already put items in the menu.
                bool hasMenuItems = menu.MenuItems.Count > 0;
                int newMenuItemIndex = 0;

                // setup the resize picture to fit image dimensions option
                bool setupResetSize = this.CanScaleXY() && this.FeatureEnabled("Size");

                // check if all the elements in the context menu support setting size; if not, disable the option
                if (this.ContextMenuObjects.Count > 1)
                {
                    // With several objects, one non-picture cancels the item entirely. Otherwise
                    // one scalable picture is enough to turn it back on, even if this element
                    // cannot scale.
                    foreach (object o in this.ContextMenuObjects)
                    {
                        if (!(o is ElementPicture))
                        {
                            setupResetSize = false;
                            break;
                        }
                        else if (!setupResetSize && (o as ElementPicture).CanScaleXY())
                        {
                            setupResetSize = true;
                        }
                    }
                }

                if (setupResetSize)
                {
                    System.Windows.Forms.MenuItem item = new System.Windows.Forms.MenuItem("Re&set size", new EventHandler(OnContextMenuResetSizeClicked));
                    // Inserted at the top of the menu. The separator then goes at
                    // newMenuItemIndex, between the new item and the base items.
                    menu.MenuItems.Add(newMenuItemIndex, item);
                    newMenuItemIndex++;
                }

                // add the separator only if needed
                if (hasMenuItems && newMenuItemIndex > 0)
                {
                    menu.MenuItems.Add(newMenuItemIndex, new System.Windows.Forms.MenuItem("-"));
                }
            }
        }

        /// <summary>
        /// Converts this instance to a closed figure.
        /// </summary>
        /// <returns>Closed figure within the current instance.</returns>
        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException("Conversion to closed figure is not supported - element already represents closed figure.");
        }

        /// <summary>
        /// Converts this instance to an open figure.
        /// </summary>
        /// <returns>Open figure within the current instance.</returns>
        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported");
        }

        /// <summary>
        /// Deserializes the data part for the element.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for deserialization of the data part of this object.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSSerialization"/>
        /// </requirements>
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            base.DeserializeData(archive);
            // Readers must accept every format up to 1.0.0.4. Each branch below matches the layout
            // that older writers produced.
            int storedVersion = archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)4);

            if (storedVersion < DottedVersion.BuildVersion(1, 0, 0, 2))
            {
                this.image = new ImageDescriptor(archive.ReadImage());
            }
            else
            {
                // "as" gives null when the stored object is not an ImageDescriptor. Hooking then
                // skips it and the image stays null.
                this.image = archive.ReadObject() as ImageDescriptor;
            }

            if (storedVersion < DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                this.renderRect = (Rectangle2D)archive.ReadObject();
            }
            else
            {
                this.renderRect = DomSerializationHelper.ReadRectangle2D(archive);
            }

            if (storedVersion == DottedVersion.BuildVersion(1, 0, 0, 3))
            {
                this.Opacity = archive.ReadSingle();
            }

            // Set after all fields are read, so the next InternalGeometry read builds a Picture
            // from the loaded data.
            this.NeedUpdateInternalGeometry = true;
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Performs element's output using the provided <see cref="IRenderEngine">IRenderEngine</see>.
        /// </summary>
        /// <param name="engine">Render engine interface for use in element's drawing.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSRendering2D"/>
        /// </requirements>
        protected internal override void DrawShape(IRenderEngine engine)
        {
            IRenderGraphics graphics = engine.Graphics;
            float oldOpacity = graphics.Opacity;
            // Opacity is already built into the Picture geometry. Graphics opacity is forced to 1
            // so it is not applied twice, and it is restored in finally even if the fill throws.
            graphics.Opacity = 1.0f;
            try
            {
                Rendering.FillGeometryPrimitive(engine, this.InternalGeometry as Picture);
            }
            finally
            {
                graphics.Opacity = oldOpacity;
            }
        }

        /// <summary>
        /// Called from <see cref="Element.DisposeComponent">DisposeComponent</see> method.
        /// </summary>
        protected override void ExecuteDispose()
        {
            // Must run before image is nulled; otherwise the handlers stay attached to the
            // descriptor that is about to be disposed.
            this.UnhookInternalGeometryEvents();
            if (this.image != null)
            {
                this.image.Dispose();
                this.image = null;
            }
            if (this.internalGeometry != null)
            {
                this.internalGeometry.Dispose();
                this.internalGeometry = null;
            }
            base.ExecuteDispose();
        }

        /// <summary>
        /// Hooks the IGeometryPrimitive events.
        /// </summary>
        private void HookInternalGeometryEvents()
        {
            if (this.image != null)
            {
                // Changes inside the descriptor invalidate the cached Picture through the
                // handlers. Always pair with UnhookInternalGeometryEvents before replacing or
                // dropping image.
                this.image.PropertyChanging += this.OnInternalGeometryPropertyChanging;
                this.image.PropertyChanged += this.OnInternalGeometryPropertyChanged;
            }
        }

        /// <summary>
        /// Moves the instance by a given offset.
        /// </summary>
        /// <param name="offsetX">Offset along x-axis.</param>
        /// <param name="offsetY">Offset along y-axis.</param>
        /// <returns>true if the move was successful, false if it failed.</returns>
        /// <requirements>
        /// <links type="Implements" to="SRSObjectManipulation"/>
        /// </requirements>
        public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // A zero offset returns true without raising any change events.
            if (offsetX.Value != 0.0 || offsetY.Value != 0.0)
            {
                if (!this.CanMove(offsetX, offsetY))
                {
                    return false;
                }

                // The offset is given in container space and is mapped into the element's internal
                // space before it is applied to renderRect.
                Point2D offset = this.GetInvertedVector(new Point2D(offsetX, offsetY));

                Rectangle2D renderRect = this.InternalRenderRectangle;
                renderRect.Offset(offset);

                // While this flag is set, NeedUpdateInternalGeometry skips the render-area events
                // and cache clearing. That keeps cached geometry across a pure translation. The
                // finally clears it even when the setter throws.
                this.KeepCachedGeometryOnMove = true;

                try
                {
                    this.InternalRenderRectangle = renderRect;
                }
                finally
                {
                    this.KeepCachedGeometryOnMove = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Reset size' item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        [Description("Handles the MenuItem Click event for the context menu 'Reset size' item.")]
        private void OnContextMenuResetSizeClicked(object sender, EventArgs e)
        {
            bool containerUpdateStarted = false;
            IElementContainer elements = this.Container;

            // A multi-object reset is wrapped in a single atomic action so it undoes as one step.
            // A single element relies on the action that ResetSize raises itself.
            if (this.ContextMenuObjects.Count > 1)
            {
                ActionUtility.RaiseStartAtomicActionEvent(this.DiagramHostInstanceId, "Reset size", "Reset size of a set of picture elements to match the size of the respective image");

                // Container updates are batched only for large selections: more than 30 objects,
                // or more than 10 objects that are also over half the container. For example, 12
                // selected out of 20 batches, while 12 out of 30 does not.
                containerUpdateStarted = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > elements.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (containerUpdateStarted)
                {
                    elements.BeginUpdate(true, false, true);
                }
            }

            // The cast relies on CompleteContextMenu offering this item only when every context
            // object is an ElementPicture.
            foreach (ElementPicture element in this.ContextMenuObjects)
            {
                if (element.CanScaleXY())
                {
                    element.ResetSize();
                }
            }

            if (this.ContextMenuObjects.Count > 1)
            {
                if (containerUpdateStarted)
                {
                    elements.EndUpdate(true, false, true);
                }

                ActionUtility.RaiseEndAtomicActionEvent(this.DiagramHostInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the internal geometry primitive property changed event hooked to <see cref="image"/>.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSLogging"/>
        /// </requirements>
        protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.NeedUpdateInternalGeometry = true;
            this.RaisePropertyChangedEvent("Image");
            this.RaisePropertyChangedEvent("InternalGeometry");
        }

        /// <summary>
        /// Handles the internal geometry primitive property changing event hooked to <see cref="image"/>.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSLogging"/>
        /// </requirements>
        protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChangingEvent("InternalGeometry");
            this.RaisePropertyChangingEvent("Image");
        }

        /// <summary>
        /// Resets the size of the element.
        /// </summary>
        public void ResetSize()
        {
            // With no image, nothing is done and no action is raised.
            if (this.Image != null)
            {
                ActionUtility.RaiseStartAtomicActionEvent(this.DiagramHostInstanceId, "Reset size", "Reset the size of the element to match the size of the image");
                bool commitAction = true;
                try
                {
                    MeasurementUnitType unitType = this.Width.UnitType;
                    // Pixel dimensions of the image are converted into the unit each axis
                    // currently uses, then mapped from page to container coordinates before Size
                    // is set.
                    MeasurementUnit w = UnitPixel.FromPixel(this.Image.Image.Size.Width, unitType);
                    unitType = this.Height.UnitType;
                    MeasurementUnit h = UnitPixel.FromPixel(this.Image.Image.Size.Height, unitType);
                    
                    Size2D size = (Size2D)CoordinateConverter.PageToContainer(this, new Size2D(w, h));

                    this.Size = size;
                }
                catch
                {
                    // On failure the action is ended with the cancel flag set and the exception is
                    // rethrown. The finally always closes the action that was started.
                    commitAction = false;
                    throw;
                }
                finally
                {
                    ActionUtility.RaiseEndAtomicActionEvent(this.DiagramHostInstanceId, !commitAction);
                }
            }
        }

        /// <summary>
        /// Scales the instance equal to the scale factor and the point given.
        /// </summary>
        /// <param name="scaleX">Scale along x-axis.</param>
        /// <param name="scaleY">Scale along y-axis.</param>
        /// <param name="point">Point used for scaling.</param>
        /// <returns>true if the scaling was successful, false if it failed.</returns>
        /// <requirements>
        /// <links type="Implements" to="SRSObjectManipulation"/>
        /// </requirements>
        public override bool Scale(float scaleX, float scaleY, Point2D point)
        {
            // A scale of 1 on both axes returns true without checks or events.
            if (scaleX != 1.0f || scaleY != 1.0f)
            {
                if (!this.CanScale(scaleX, scaleY, point))
                {
                    return false;
                }

                // The scale origin is mapped into internal space so that it matches renderRect's
                // coordinates.
                point = this.GetInvertedPoint(point);
                Rectangle2D rect = this.InternalRenderRectangle;
                rect.Scale(scaleX, scaleY, point);

                this.InternalRenderRectangle = rect;
            }

            return true;
        }

        /// <summary>
        /// Serializes the data part for the element.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for serialization of the data part of this object.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSSerialization"/>
        /// </requirements>
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);

            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)4);
            archive.WriteObject(this.image);
            DomSerializationHelper.WriteRectangle2D(archive, this.renderRect);
        }

        /// <summary>
        /// Unhooks the IGeometryPrimitive events.
        /// </summary>
        private void UnhookInternalGeometryEvents()
        {
            if (this.image != null)
            {
                this.image.PropertyChanging -= this.OnInternalGeometryPropertyChanging;
                this.image.PropertyChanged -= this.OnInternalGeometryPropertyChanged;
            }
        }
        //
        //---------------------------------------------------------------------

        //---------------------------------------------------------------------
        //  public and protected properties and member variables
        //
        /// <summary>
        /// Image source.
        /// </summary>
        [Description("Image source.")]
        [Category("Appearance")]
        [Hookable(false)]
        [Recordable(true)]
        [MergableProperty(false)]
        [InvalidateOnChanging(true)]
        [InvalidateOnChanged(true)]
        public ImageDescriptor Image
        {
            get
            {
                return this.image;
            }
            set
            {
                if (!object.ReferenceEquals(this.image, value))
                {
                    // Notifications go out in the order changing events, then state change, then
                    // changed events, with InternalGeometry raised first on changing and last on
                    // changed.
                    this.RaisePropertyChangingEvent("InternalGeometry");
                    this.RaisePropertyChangingEvent("Image");
                    this.UnhookInternalGeometryEvents();

                    if (this.image != null)
                    {	// make sure the previous one is disposed
						// The old descriptor is handed to DisposableObjects rather than disposed
						// here. That owner is the root when there is no proxy owner and this
						// element otherwise, and it may still be needed for undo or rendering.
						DisposableObjects.AddDisposableObject(this.ProxyOwner == null ? this.Root : this, this.image, false);
                    }

                    this.image = value;
                    this.NeedUpdateInternalGeometry = true;
                    this.HookInternalGeometryEvents();
                    this.RaisePropertyChangedEvent("Image");
                    this.RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// See <see cref="IElementGeometry">IElementGeometry</see> for more info.
        /// </summary>
        [Recordable(false)]
        [Browsable(false)]
        [Hookable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                // The cached Picture is rebuilt when it is missing or flagged as stale. The flag
                // is cleared first so that the setter's notifications run before the rebuild.
                if (this.internalGeometry == null || this.NeedUpdateInternalGeometry)
                {
                    this.NeedUpdateInternalGeometry = false;

                    if (this.internalGeometry != null)
                    {   // make sure the previous one is disposed
						// Deferred disposal: the old Picture may still be referenced by callers
						// holding the previous geometry.
						DisposableObjects.AddDisposableObject(this.ProxyOwner == null ? this.Root : this, this.internalGeometry, false);
                    }

                    this.internalGeometry = new Picture(this.Image, this.InternalRenderRectangle, this.Opacity);
                }
                return this.internalGeometry;
            }
            set
            {
                // Expects a Picture; any other type leaves pictureObj null and the next line
                // throws NullReferenceException.
                Picture pictureObj = value as Picture; 
                this.Image = pictureObj.Image;
                this.InternalRenderRectangle = pictureObj.BoundingRectangle;
                this.Opacity = pictureObj.Opacity;
            }
        }

        /// <summary>
        /// Image's render rectangle.
        /// </summary>
        [Recordable(true)]
        [MergableProperty(false)]
        [Browsable(false)]
        [Hookable(false)]
        [Description("Image's render rectangle.")]
        [Category("Size and location")]
        [RecordingCollapsible(true)]
        protected internal Rectangle2D InternalRenderRectangle
        {
            get
            {
                return this.renderRect;
            }
            set
            {
                // Equal rectangles raise no events and keep the cached geometry.
                if (this.renderRect != value)
                {
                    this.RaisePropertyChangingEvent("InternalGeometry");
                    this.RaisePropertyChangingEvent("InternalRenderRectangle");
                    this.RaiseSizePositionChangingEvent();

                    this.renderRect = value;
                    this.NeedUpdateInternalGeometry = true;

                    this.RaiseSizePositionChangedEvent();
                    this.RaisePropertyChangedEvent("InternalRenderRectangle");
                    this.RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the internal geometry should be updated the next time it is requested.
        /// </summary>
        [Recordable(false)]
        protected bool NeedUpdateInternalGeometry
        {
            get
            {
                return this.needUpdateInternalGeometry;
            }
            set
            {
                if (this.needUpdateInternalGeometry != value)
                {
                    // A false-to-true change clears the cached bounds, geometry and render area
                    // and raises the render-area events around it, unless a move has asked to keep
                    // the cache.
                    if (value && !this.KeepCachedGeometryOnMove)
                    {
                        this.RaiseRenderAreaChangingEvent();
                        this.Cache.Remove("Bounds", false);
                        this.Cache.Remove("ElementGeometry", true);

                        this.Cache.Remove("RenderArea", true);
                    }
                    this.needUpdateInternalGeometry = value;
                    if (value && !this.KeepCachedGeometryOnMove)
                    {
                        this.RaiseRenderAreaChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Preview image for the Design utilities.
        /// </summary>
        [Description("The preview image from this provider.")]
        [Hookable(false)]
        [Browsable(false)]
        [Recordable(false)]
        Image IxdaLio.ToolBox.Design.IPreviewImageProvider.PreviewImage
        {
            get
            {
                // Assumes image is set; this throws when the element has no image.
                return this.image.Image;
            }
        }

        /// <summary>
        /// Gets or sets the image opacity.
		/// </summary>
		/// <value>A float in the <c>[0, 1]</c> range.</value>
        [Description("Image opacity.")]
        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                // An unchanged value skips the range check and all events.
                if (value != this.Opacity)
                {
                    if (value < 0.0f || value > 1.0f)
                    {
                        throw new ArgumentException("Opacity value must be defined in 0.0 to 1.0 range where 0.0 designates full transparency and 1.0 designates full opacity.", "value");
                    }

                    this.RaisePropertyChangingEvent("InternalGeometry");
                    // The value is stored in the base class, and the Picture geometry takes it at
                    // rebuild time. DrawShape relies on this.
                    base.Opacity = value;
                    this.NeedUpdateInternalGeometry = true;
                    this.Invalidate();
                    this.RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Gets the shape type of the element.
        /// </summary>
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.TwoDimensional;
            }
        }

        /// <summary>
        /// Sets the size of the element.
        /// </summary>
        public override Size2D Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                // Negative sizes are rejected before any event is raised.
                if (value.Width < MeasurementUnit.Empty || value.Height < MeasurementUnit.Empty)
                {
                    throw new ArgumentException("Element width and height must be non-negative.", "value");
                }

                this.RaisePropertyChangingEvent("Size");
                bool propertyChanged = true;

                if (this.Size != value)
                {
                    // The ratio of the new size to the current size. An empty new width gives 0,
                    // or 1 if the current width is also empty. A current empty width with a
                    // non-empty new one gives 0. For example, going from 50 to 100 gives 2.
                    float scaleX = (value.Width.IsEmpty ? (this.Width.IsEmpty ? 1.0f : 0.0f) : (this.Width.IsEmpty ? 0.0f : (float)new Scale(value.Width, this.Width).Value));
                    float scaleY = (value.Height.IsEmpty ? (this.Height.IsEmpty ? 1.0f : 0.0f) : (this.Height.IsEmpty ? 0.0f : (float)new Scale(value.Height, this.Height).Value));

                    Point2D point = this.GetTransformedPoint(this.InternalRenderRectangle.Center);
                    bool scaled = false;

                    // Falls back to scaling one axis when both together are refused. The axis that
                    // cannot change keeps its current size.
                    if (this.CanScale(scaleX, scaleY, point))
                    {
                        scaled = true;
                    }
                    else if (this.CanScale(scaleX, 1, point))
                    {
                        value.Height = this.Size.Height;
                        scaleY = 1;
                        scaled = true;
                    }
                    else if (this.CanScale(1, scaleY, point))
                    {
                        value.Width = this.Size.Width;
                        scaleX = 1;
                        scaled = true;
                    }

                    if (scaled)
                    {
                        // An empty rectangle is placed at the origin. Otherwise the new size is
                        // centred on the old centre.
                        if (this.InternalRenderRectangle.IsEmpty)
                        {
                            this.InternalRenderRectangle = new Rectangle2D(Point2D.Empty, value);
                        }
                        else
                        {
                            this.InternalRenderRectangle = Rectangle2D.FromCenter(this.InternalRenderRectangle.Center, value);
                        }
                    }
                    else
                    {
                        propertyChanged = false;
                    }

                    // A refused resize still raises the Changed event to balance the Changing
                    // event raised above, but unit types are left as they were.
                    if (!propertyChanged)
                    {
                        this.RaisePropertyChangedEvent("Size");
                    }
                }

                if (propertyChanged)
                {
                    // Empty dimensions carry no meaningful unit, so the stored unit types are
                    // updated only for non-empty ones.
                    if (!value.Width.IsEmpty)
                    {
                        this.WidthUnitType = (int)value.Width.UnitType;
                    }
                    if (!value.Height.IsEmpty)
                    {
                        this.HeightUnitType = (int)value.Height.UnitType;
                    }
                    this.RaisePropertyChangedEvent("Size");
                }
            }
        }

        /// <summary>
        /// Gets or sets the element's measurement unit type.
        /// </summary>
        public override MeasurementUnitType UnitType
        {
            get
            {
                // The unit is read back from renderRect, so base and rectangle must be kept in
                // step by the setter.
                return this.renderRect.GetUnitType();
            }
            set
            {
                this.RaisePropertyChangingEvent("UnitType");
                base.UnitType = value;
                this.renderRect.SetUnitType(value);
                this.RaisePropertyChangedEvent("UnitType");
            }
        }
        /// <summary>
        /// Gets a user-friendly name for the class of element. This is generally used for command and UI generation purposes.
        /// </summary>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string typeName = "Picture";
                string baseTypeName = base.FriendlyTypeName;
                if (baseTypeName != this.GetType().Name)
                {
                    // Someone else set a real typename - use it.
                    typeName = baseTypeName;
                }

                return typeName;
            }
        }
        //
        //---------------------------------------------------------------------
    }
}
