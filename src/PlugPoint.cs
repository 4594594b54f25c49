using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.ToolBox;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using Geometry2D = IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a point on an element's geometry that may be used to plug into another element's connection point.
	/// </summary>
	/// <remarks>
	/// Plug points are semantically different from element points as they are responsible for taking
	/// element geometry into account when they are dragged, so they change the element's geometry as they are moved.
	/// Plug-points used as element points do not modify the element geometry	when they are dragged.
	/// </remarks>
	[TypeConverter(typeof(Design.PlugPointConverter))]
	public class PlugPoint : ElementPoint, ICloneable
	{
		#region Fields

		/// <summary>
		///		Connection point to which this plug point is connected.
		/// </summary>
		private ConnectionPoint connectedTo;

		/// <summary>
		///		Fill color used when the plug point is glued to a connection point.
		/// </summary>
		private Color fillColorGlued;

		/// <summary>
		///		Proxy element used to display the interactive move effect.
		/// </summary>
		private Element proxyElementForInteractiveMove;

		/// <summary>
		///		Type of plug point.
		/// </summary>
		private PlugPointType type;

		#endregion

		#region Constructors

		/// <summary>
		///		Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected PlugPoint(StructuredDeserializationArchive archive) : base(archive)
		{
			// Glued plug points default to a red fill; this is the value Deserialize compares
			// against when reading older archives, so both places must use the same default.
			fillColorGlued = Color.Red;
		}

		/// <summary>
		///		Constructor.
		/// </summary>
		public PlugPoint()
		{
			fillColorGlued = Color.Red;
		}

		/// <summary>
		///		Constructor.
		/// </summary>
		/// <param name="type">Type of plug point.</param>
		/// <param name="position">Position at which the plug-point is located on the element.</param>
		public PlugPoint(PlugPointType type, ElementPointPositionType position) : base(position)
		{
			fillColorGlued = Color.Red;
			this.type = type;
			FillColor = Color.Beige;
			ShapeType = ElementPointShapeType.CrossedSquare;
			rarelyModifiedPropertiesNeedSerialization = false;
		}

		/// <summary>
		///		Constructor for an element point used as a custom point.
		/// </summary>
		/// <param name="type">Type of plug point.</param>
		/// <param name="position">Position at which the element point is located on the geometry.</param>
		/// <param name="offset">Location of the point relative to the element position at which the control point is located.</param>
		public PlugPoint(PlugPointType type, ElementPointPositionType position, Geometry2D.Point2DExtended offset) : base(position, offset)
		{
			fillColorGlued = Color.Red;
			this.type = type;
			FillColor = Color.Beige;
			ShapeType = ElementPointShapeType.CrossedSquare;
			rarelyModifiedPropertiesNeedSerialization = false;
		}

		#endregion

		#region Methods

		/// <summary>
		///		Updates element geometry based on offset.
		/// </summary>
		/// <param name="element">Element to update according to the given offset.</param>
		/// <param name="offset">Tool's offset.</param>
		/// <returns>Remainder offset if geometry was affected by the given offset.</returns>
		protected virtual Size2D ApplyOffset(Element element, Size2D offset)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			switch(Type)
			{
			case PlugPointType.Start:
			{
				Point2D newStartPoint = element.StartPoint;
				newStartPoint.Offset(offset);
				element.StartPoint = newStartPoint;
				// The setter may clamp or reject the requested point. Subtracting the point
				// actually stored leaves the part of the offset that was not applied. For example,
				// an offset of (10,0) where only 6 units were accepted returns (4,0).
				offset -= (Size2D) (newStartPoint - element.StartPoint);
				return offset;
			}
										
			case PlugPointType.End:
			{
				Point2D newEndPoint = element.EndPoint;
				newEndPoint.Offset(offset);
				element.EndPoint = newEndPoint;
				offset -= (Size2D) (newEndPoint - element.EndPoint);
				return offset;
			}
										
			default:
			{
				throw new NotImplementedException(string.Format("Support for PlugPointType.{0} not implemented", Type));
			}
			}
		}

		/// <summary>
		///		Checks if a connection point type is compatible with a specific plug point type.
		/// </summary>
		/// <param name="plugPointType">Plug point type.</param>
		/// <param name="connectionPointType">The connection point's type that needs to be tested.</param>
		/// <returns>True if the connection with the given connection point is compatible with the plug point.</returns>
		public static bool CheckConnectionPointTypeCompatibility(PlugPointType plugPointType, ConnectionPointType connectionPointType)
		{
			// The rule is that a start point never plugs into an Input and an end point never
			// plugs into an Output. Every other pairing is accepted, including any connection
			// point type added later.
			switch(plugPointType)
			{
			case PlugPointType.Start:
			{
				if (connectionPointType == ConnectionPointType.Input)
				{
					return false;
				}
				break;
			}
			case PlugPointType.End:
			{
				if (connectionPointType == ConnectionPointType.Output)
				{
					return false;
				}
				break;
			}
			default:
			{
				throw new NotImplementedException(string.Format("Support for PlugPointType.{0} not implemented", plugPointType));
			}
			}

			return true;
		}

		/// <summary>
		///		Returns a copy of the object from which it is called.
		/// </summary>
		/// <returns>A copy of the object.</returns>
		public override object Clone()
		{
			// The connection and the owner are not copied, so the clone starts unglued and
			// unowned. The collection's InitializeItem assigns the owner when the clone is added.
			PlugPoint p = new PlugPoint(Type, PositionType, Offset);

			p.FillColor = FillColorNormal;
			p.OutlineColor = OutlineColor;
			p.ShapeSize = ShapeSize;
			p.ShapeType = ShapeType;
			p.FillColorGlued = FillColorGlued;
			p.Locked = Locked;
			p.rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization;
			
			return p;
		}

		/// <summary>
		///		Creates a proxy object.
		/// </summary>
		/// <param name="owner">Plug-point's owner.</param>
		/// <param name="type">Type of plug point.</param>
		/// <param name="position">Position at which the plug-point is located on the element.</param>
		/// <returns>A proxy object.</returns>
		public static PlugPoint CreateProxy(Element owner, PlugPointType type, ElementPointPositionType position)
		{
			PlugPoint p = new PlugPoint(type, position);
			p.SetOwner(owner);
			return p;
		}

		/// <summary>
		///		Creates a proxy object.
		/// </summary>
		/// <param name="owner">Plug-point's owner.</param>
		/// <param name="type">Type of plug point.</param>
		/// <param name="position">Position at which the plug-point is located on the element.</param>
		/// <param name="offset">Location of the point relative to the element position at which the control point is located.</param>
		/// <returns>A proxy object.</returns>
		public static PlugPoint CreateProxy(Element owner, PlugPointType type, ElementPointPositionType position, Geometry2D.Point2DExtended offset)
		{
			PlugPoint p = new PlugPoint(type, position, offset);
			p.SetOwner(owner);
			return p;
		}

		/// <summary>
		///		Creates a proxy object that is used to display the move effect.
		/// </summary>
		/// <returns>A object that represents element's approximation on screen.</returns>
		protected virtual Element CreateProxyForInteractiveMove()
		{
			if (Owner == null)
			{
				return null;
			}

			// Building the proxy can mark the document dirty as a side effect. The flag is
			// captured here so it can be restored at the end, because a drag preview alone must
			// not count as an edit.
			bool docDirtyState = Owner.Page != null && Owner.Page.Document != null
				? Owner.Page.Document.IsDirty
				: false;

			Element proxy = null;

			//Get a clone of the object.
			if (Owner is PrimitiveElement ||
				Owner is Custom1DElement ||
				Owner is Custom2DElement)
			{
				// These element kinds are cheap to clone, so the preview shows the exact shape.
				proxy = Owner.Clone() as Element;
			}
			else if (Owner is ElementContainer && Owner.Behavior.ResizeChildren != ResizeChildren.None ||
					Owner.GetGeometry(false).Length > 7)
			{
				proxy = Owner.FrameRectangle.ToElement();
			}
			else
			{
				Shape ownerShape = Actions.ElementFunctionality.ConvertToShape(Owner, false);

				foreach (ShapePrimitive p in ownerShape.Primitives)
				{
					// Converted primitives take the owner's style so the dashed, translucent proxy
					// style set in StartInteractiveMove applies to the whole shape.
					p.UsesOwnerStyle = true;
				}
				
				proxy = ownerShape;
			}
			proxy.ProxyOwner = Owner;
			proxy.Behavior.ShowInNormalState |= ShowElementAttributes.PlugPoints;

			// The flag is only cleared when it was false before this method ran; a document that
			// was already dirty stays dirty.
			if (!docDirtyState && Owner.Page != null && Owner.Page.Document != null && Owner.Page.Document.IsDirty)
			{
				Owner.Page.Document.IsDirty = false;
			}

			return proxy;
		}

		/// <summary>
		///		Deserializes the object using the specified archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")] 
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			int versionNumber = archive.ReadVersion(1, 0, 0, 2);
			type = (PlugPointType) archive.ReadInt32();
			connectedTo = archive.ReadObject () as ConnectionPoint;

			if (versionNumber >= DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				if (versionNumber >= DottedVersion.BuildVersion(1, 0, 0, 2))
				{
					//If at version 1.0.0.2, FillColorGlued and FillColor are serialized together.
					if (rarelyModifiedPropertiesNeedSerialization)
					{
						fillColorGlued = archive.ReadColor ();
					}
				}
				else
				{
					//If at version 1.0.0.1, FillColorGlued is always serialized.
					fillColorGlued = archive.ReadColor ();
				}
			}

			if (versionNumber < DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				// Older archives carry no flag of their own, so it is inferred from whether any
				// value differs from the defaults.
				if (!rarelyModifiedPropertiesNeedSerialization)
				{
					//NOTE: if FillColor is not beige, or ShapeType is not CrossedSquare, the ToolBox's behavior is not correct. However,
					//this should not happen at such an early age, so we don't serialize such values for compatibility reasons.
					rarelyModifiedPropertiesNeedSerialization = (OutlineColor != Color.Beige ||
						ShapeType != ElementPointShapeType.CrossedSquare ||
						FillColorGlued != Color.Red);
				}
			}
			else
			{
				if (!rarelyModifiedPropertiesNeedSerialization)
				{
					FillColor = Color.Beige;
					ShapeType = ElementPointShapeType.CrossedSquare;
					rarelyModifiedPropertiesNeedSerialization = false;
				}
			}

			// Hooks are set up after connectedTo and the owner have been read, so the plug point
			// follows its connection point after a load.
			HookConnectionPointEvents();
			HookOwnerEvents();
		}

		/// <summary>
		///		Disposes extra resources.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
					// Events are unhooked before connectedTo is cleared. The unhook calls read
					// connectedTo, and nulling it first would leave handlers attached to the
					// connection point and its owner chain.
					UnhookOwnerEvents();
					UnhookConnectionPointEvents();
					connectedTo = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		///		Draws the interactive move effect using the specified drawing engine.
		/// </summary>
		/// <param name="engine">Engine that was used to render the object on screen.</param>
		/// <param name="offset">The offset at which the tool is to be drawn. If set to Size2D.Empty, the tool is drawn at it's current location.</param>
		public override void DrawTool(IRenderEngine engine, Size2D offset)
		{
			if (Owner != null)
			{
				bool noOffset = offset.IsEmpty;

				if (!noOffset)
				{
					// The proxy is moved by the drag offset only for the draw. Afterwards it is
					// snapped back so that its end matches this point's Location, which stops
					// offsets from adding up across repaints.
					ApplyOffset(proxyElementForInteractiveMove, offset);
				}
				proxyElementForInteractiveMove.Render(engine);
				if (!noOffset)
				{
					//Update the proxy element to reflect the new locations of plug-points and control-points.
					Size2D remainderOffset = (Size2D) (Location - (Type == PlugPointType.Start ?
														 proxyElementForInteractiveMove.StartPoint : 
														 proxyElementForInteractiveMove.EndPoint));
					ApplyOffset(proxyElementForInteractiveMove, remainderOffset);
				}
			}
		}

		/// <summary>
		///		Ends the interactive move process. 
		/// </summary>
		/// <remarks>This may involve ungrabbing resources, after which the tool cannot be moved.</remarks>
		public override void EndInteractiveMove()
		{
			if (proxyElementForInteractiveMove != null)
			{
				proxyElementForInteractiveMove.Style.Dispose();
				proxyElementForInteractiveMove.Dispose();
				proxyElementForInteractiveMove = null;
			}
			base.EndInteractiveMove ();
		}

		/// <summary>
		///		Gets a rectangle that contains all render areas for this object.
		/// </summary>
		/// <remarks>
		///		Optionally, you can specify an offset for the tool.
		/// </remarks>
		/// <param name="boundingRect">The input bounding rectangle which is returned if the function does alter it in any way. It usually has the same value as the result of a call to GetRenderArea.</param>
		/// <param name="offset">The offset at which the tool is to be drawn. If set to Size2D.Empty, the tool is drawn at it's current location.</param>
		/// <returns>Rectangle that contains all render areas for this object.</returns>
		public override Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
		{
			boundingRect = base.GetToolBoundingRectangle (boundingRect, offset); 
			
			if (Owner != null && proxyElementForInteractiveMove != null)
			{
				bool noOffset = offset.IsEmpty;

				if (!noOffset)
				{
					ApplyOffset(proxyElementForInteractiveMove, offset);
				}
				// The render area is taken while the proxy is at the offset position, before the
				// proxy is restored.
				IGeometryPrimitive geom = (IGeometryPrimitive)
					proxyElementForInteractiveMove.GetRenderArea(typeof(ElementPoint));

				geom = CoordinateConverter.ContainerToPage(proxyElementForInteractiveMove, geom);
				
				if (!noOffset)
				{
					//Update the proxy element to reflect the new locations of plug-points and control-points.
					Size2D remainderOffset = (Size2D) (Location - (Type == PlugPointType.Start ?
						proxyElementForInteractiveMove.StartPoint : 
						proxyElementForInteractiveMove.EndPoint));
					ApplyOffset(proxyElementForInteractiveMove, remainderOffset);
				}

				boundingRect.Union(geom.Bounds);
			}
			return boundingRect;
		}

		/// <summary>
		///		Hooks the events of the connection point to which this plug point is connected.
		/// </summary>
		protected void HookConnectionPointEvents()
		{
			if (connectedTo != null)
			{
				connectedTo.PropertyChanging += new PropertyChangedEventHandler(OnConnectionPointPropertyChanging);
				connectedTo.PropertyChanged += new PropertyChangedEventHandler(OnConnectionPointPropertyChanged);
				HookConnectionPointOwnerEvents();
			}
		}

		/// <summary>
		///		Hooks the events of the connection point's owner objects.
		/// </summary>
		protected virtual void HookConnectionPointOwnerEvents()
		{
			if (connectedTo != null && connectedTo.Owner != null)
			{
				HookConnectionPointOwnerEvents(connectedTo.Owner);
			}
		}

		/// <summary>
		///		Hooks the events of the connection point's owner objects.
		/// </summary>
		/// <param name="startFrom">Starting point for hooking the events.</param>
		protected void HookConnectionPointOwnerEvents(Element startFrom)
		{
			// Handlers are attached to every ancestor container, because moving any of them
			// changes the connection point's world position.
			for (Element elem = startFrom; elem != null; elem = elem.Container as Element)
			{
				elem.PropertyChanging += new PropertyChangedEventHandler(OnConnectionPointOwnerPropertyChanging);
				elem.PropertyChanged += new PropertyChangedEventHandler(OnConnectionPointOwnerPropertyChanged);
			}				
		}

		/// <summary>
		///		Hooks the events of the owner.
		/// </summary>
		protected virtual void HookOwnerEvents()
		{
			if (Owner != null)
			{
				Owner.PropertyChanged += new PropertyChangedEventHandler(OnOwnerPropertyChanged);
			}
		}

		/// <summary>
		///		Moves this element point by the specified size.
		/// </summary>
		public override void Move(Geometry2D.Size2D offset)
		{
			if (!offset.IsEmpty)
			{
				if (PositionType == ElementPointPositionType.Custom && Owner != null &&
					Owner.GetElementPointCallbackSupported(this))
				{
					// Custom points whose owner supports the callback let the owner decide how
					// geometry changes. Otherwise the owner's start point or end point is moved
					// directly.
					Owner.MoveElementPointCallback(this, offset);
				}
				else if (Owner != null)
				{
					ApplyOffset(Owner, offset);
				}
				else
				{
					base.Move(offset);
				}
			}
		}

		/// <summary>
		///		Occurs when a owner of connection point's parent object changes a property.
		/// </summary>
		protected virtual void OnConnectionPointOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Element elem = sender as Element;
			// Location updates are suppressed during deserialization, container moves that
			// preserve page data, and bulk updates on the container.
			bool updatePlugPointLocation = !elem.Deserializing && !elem.PreservePageDataOnContainerChange;

			if (elem.Container != null && elem.Container is Element)
			{
				updatePlugPointLocation &= !(elem.Container as Element).Deserializing &&
					!elem.Container.BulkUpdate;

				//Make sure we hook props for any new parent above this elem.
				if (e.PropertyName == "Container")
				{
					HookConnectionPointOwnerEvents(elem.Container as Element);
				}
			}
			
			//When these elements are inside containers, changing the parent container or the position of parent containers/elements
			//would lead to inconsistencies in drag and drop operations, so we constantly remain in sync.
			if (updatePlugPointLocation && Owner.Application != null)
			{
				// Only undo and redo resync here; normal moves are expected to update connected
				// points through other paths.
				if (Owner.Application.CurrentInteractiveOperation == InteractiveOperation.Undo ||
					Owner.Application.CurrentInteractiveOperation == InteractiveOperation.Redo)
				{
					UpdateConnectedPlugPointLocation ();
				}
			}
		}

		/// <summary>
		///		Occurs when a owner of connection point's parent object changes a property.
		/// </summary>
		protected virtual void OnConnectionPointOwnerPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Container")
			{
				Element elem = sender as Element;

				if (elem.Container != null && elem.Container is Element)
				{
					// The current ancestors are unhooked before the container changes, while the
					// old chain can still be reached; the new chain is hooked in the Changed
					// handler.
					UnhookConnectionPointOwnerEvents(elem.Container as Element);
				}
			}
		}

		/// <summary>
		///		Occurs when a certain connection point property is changed.
		/// </summary>
		protected virtual void OnConnectionPointPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Type")
			{
				if (!CheckConnectionPointTypeCompatibility(Type, connectedTo.Type))
				{
					ConnectedTo = null;
				}
			}
			else if (e.PropertyName == "Owner")
			{
				HookConnectionPointOwnerEvents();
				UpdateConnectedPlugPointLocation();
			}
			else if (e.PropertyName == "Offset")
			{
				UpdateConnectedPlugPointLocation();
			}
			else if (e.PropertyName == "PositionType")
			{
				UpdateConnectedPlugPointLocation();
			}
		}

		/// <summary>
		///		Occurs before a certain connection point property is changed.
		/// </summary>
		protected virtual void OnConnectionPointPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Owner")
			{
				// The owner chain is unhooked while the old owner is still reachable; the "Owner"
				// changed handler hooks the new one.
				UnhookConnectionPointOwnerEvents();
			}
		}

		/// <summary>
		///		Occurs when a property in owner is changed.
		/// </summary>
		protected virtual void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		///		Serializes the object using the specified archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")] 
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);
			archive.WriteVersion(1, 0, 0, 2);
			archive.Write((int) type);
			archive.WriteObject (connectedTo);

			if (rarelyModifiedPropertiesNeedSerialization)
			{
				archive.Write (fillColorGlued);
			}
		}

		/// <summary>
		///		Sets this object's owner. 
		/// </summary>
		internal protected override void SetOwner(Element owner)
		{
			// Handlers are moved from the old owner to the new one, so a reassigned point never
			// receives events from both.
			UnhookOwnerEvents();
			base.SetOwner (owner);		
			HookOwnerEvents();
		}

		/// <summary>
		///		Starts the interactive move process. Initializes the tool in active state.
		/// </summary>
		public override void StartInteractiveMove()
		{
			base.StartInteractiveMove ();
			if (Owner != null)
			{
				proxyElementForInteractiveMove = CreateProxyForInteractiveMove();

				//Make a clone of the style and use it to draw the proxy element.
				Style style = new Style("ProxyElementForMove", Owner.Style);
				style.OutlineProperties.DashStyle = LineDashStyle.Dash;
				Color newFrameColor = Element.FrameNormalColor;
				style.OutlineProperties.Color = newFrameColor;
				newFrameColor = style.FillProperties.Color;
				style.FillProperties.Color = Color.FromArgb(128, newFrameColor.R, newFrameColor.G, newFrameColor.B);
				newFrameColor = style.FillProperties.EndColor;
				style.FillProperties.EndColor = Color.FromArgb(128, newFrameColor.R, newFrameColor.G, newFrameColor.B);
				newFrameColor = style.TextProperties.Color;
				style.TextProperties.Color = Color.FromArgb(128, newFrameColor.R, newFrameColor.G, newFrameColor.B);
				proxyElementForInteractiveMove.Style = style;
			}
		}

		/// <summary>
		///		Unhooks the events of the connection point to which this plug point is connected.
		/// </summary>
		protected void UnhookConnectionPointEvents()
		{
			if (connectedTo != null)
			{
				connectedTo.PropertyChanging -= new PropertyChangedEventHandler(OnConnectionPointPropertyChanging);
				connectedTo.PropertyChanged -= new PropertyChangedEventHandler(OnConnectionPointPropertyChanged);

				UnhookConnectionPointOwnerEvents();
			}
		}

		/// <summary>
		///		Unhooks the events of the connection point's owner object.
		/// </summary>
		protected virtual void UnhookConnectionPointOwnerEvents()
		{
			if (connectedTo != null && connectedTo.Owner != null)
			{
				UnhookConnectionPointOwnerEvents(connectedTo.Owner);
			}
		}

		/// <summary>
		///		Unhooks the events of the connection point's owner object.
		/// </summary>
		/// <param name="startFrom">Starting point for unhooking the events.</param>
		protected void UnhookConnectionPointOwnerEvents(Element startFrom)
		{
			for (Element elem = startFrom; elem != null; elem = elem.Container as Element)
			{
				elem.PropertyChanging -= new PropertyChangedEventHandler(OnConnectionPointOwnerPropertyChanging);
				elem.PropertyChanged -= new PropertyChangedEventHandler(OnConnectionPointOwnerPropertyChanged);
			}				
		}

		/// <summary>
		///		Unhooks the events of the owner.
		/// </summary>
		protected virtual void UnhookOwnerEvents()
		{
			if (Owner != null)
			{
				Owner.PropertyChanged -= new PropertyChangedEventHandler(OnOwnerPropertyChanged);
			}
		}

		/// <summary>
		///		Updates the location of the connected element.
		/// </summary>
		internal protected virtual void UpdateConnectedPlugPointLocation()
		{
			if (Owner != null && !Owner.Deserializing && ConnectedTo != null && ConnectedTo.Owner != null)
			{
				Document doc = Owner.Document;
				bool wasRecordingActions = false;

				// Action recording is switched off while the plug point follows its connection
				// point, so the follow-up move is not recorded as a separate undoable action. The
				// finally block restores recording even when an exception is thrown.
				if (doc != null && doc.RecordingActions)
				{
					wasRecordingActions = true;
					doc.RecordingActions = false;
				}
			
				try
				{
					Point2D connPointLocation = ConnectedTo.Location;

					// The connection point's location is in its owner's container coordinates.
					// When the containers differ, the location is converted through world
					// coordinates into this owner's container.
					if (Owner.Container != ConnectedTo.Owner.Container)
					{
						connPointLocation = CoordinateConverter.ContainerToWorld(ConnectedTo.Owner, connPointLocation);
						connPointLocation = CoordinateConverter.WorldToContainer(Owner, connPointLocation);
					}

					switch(Type)
					{
					case PlugPointType.Start:
					{
						Owner.StartPoint = connPointLocation;
						break;
					}
					case PlugPointType.End:
					{
						Owner.EndPoint = connPointLocation;
						break;
					}
					default:
					{
						throw new NotImplementedException(string.Format("Support for PlugPointType.{0} not implemented", Type));
					}
					}
				}
				finally
				{
					if (wasRecordingActions)
					{
						doc.RecordingActions = true;
					}
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		///		Gets the cursor that is displayed when the tool is clicked.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor ClickedCursor
		{
			get
			{
				return ElementPointCursorHelper.Move;
			}
		}

		/// <summary>
		///		Gets or sets the connection point to which this plug point is connected.
		/// </summary>
		[Browsable(false), Recordable(true), Hookable(false)]
		public ConnectionPoint ConnectedTo
		{
			get
			{
				return connectedTo;
			}
			set
			{
				if (connectedTo != value)
				{
					// Owners are notified in a fixed order: the "-ing" callbacks run before the
					// change and the "-ed" callbacks run after the events and the location update.
					if (Owner != null && connectedTo != null && connectedTo.Owner != null)
					{
						connectedTo.Owner.DisconnectingFromPlugPoint(connectedTo, this);
						Owner.UnpluggingFromConnectionPoint(this, connectedTo);

					}
					if (Owner != null && value != null && value.Owner != null)
					{
						value.Owner.ConnectingToPlugPoint(value, this);
						Owner.PluggingIntoConnectionPoint(this, value);
					}

					RaisePropertyChangingEvent("ConnectedTo");
					UnhookConnectionPointEvents();

					ConnectionPoint oldConnection = connectedTo;
					connectedTo = value;

					// The connection point's Connections list is kept in step with ConnectedTo, so
					// each plug point appears at most once and only in the list of its current
					// connection point.
					if (oldConnection != null &&
						oldConnection.ConnectionsCount > 0 &&
						oldConnection.Connections.Contains(this)
						)
					{
						oldConnection.Connections.Remove(this);
					}
					if (connectedTo != null && !connectedTo.Connections.Contains(this))
					{
						connectedTo.Connections.Add(this);
					}

					if (connectedTo != null)
					{
						UpdateConnectedPlugPointLocation();
					}
				
					HookConnectionPointEvents();
					RaisePropertyChangedEvent("ConnectedTo");

					if (Owner != null && oldConnection != null && oldConnection.Owner != null)
					{
						Owner.UnpluggedFromConnectionPoint(this, oldConnection);
						oldConnection.Owner.DisconnectedFromPlugPoint(oldConnection, this);
					}

					if (Owner != null && connectedTo != null && connectedTo.Owner != null)
					{
						connectedTo.Owner.ConnectedToPlugPoint(connectedTo, this);
						Owner.PluggedIntoConnectionPoint(this, connectedTo);
					}
				}
			}
		}

		/// <summary>
		///		Gets an object with custom content that may be displayed to the end user in the user interface.
		/// </summary>
		[Browsable(false)]
		public override string Description
		{
			get
			{
				return string.Format("PlugPoint - {0}", Type);
			}
		}

		/// <summary>
		///		Gets the cursor that is displayed when the tool is moved around.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor DraggedCursor
		{
			get
			{
				return ElementPointCursorHelper.Move;
			}
		}

		/// <summary>
		///		Gets a value indicating whether the tool is enabled. Used only if the specified owner is not null.
		/// </summary>
		/// <remarks>Plug-points are said to be enabled only if the owner allows connections on them.</remarks>
		[Browsable(false)]
		public override bool Enabled
		{
			get
			{
				ElementCapabilities cap = Type == PlugPointType.Start ? 
					ElementCapabilities.ConnectableAtStart : ElementCapabilities.ConnectableAtEnd;
				Protection prot = Type == PlugPointType.Start ? Protection.StartPoint : Protection.EndPoint;

				// Enabled reads Owner without a null check, so it relies on the documented rule
				// that it is only used when an owner is set.
				if (!Owner.CheckCapabilities(cap, false))
					return false;

				if (Owner.Behavior.CheckProtection(prot, true))
					return false;

				return true;
			}
		}

		/// <summary>
		///		Gets or sets the color used when rendering the tool. 
		/// </summary>
		/// <remarks>
		///		If {@link #ConnectedTo} is not null, FillColorGlued is the one that is returned, otherwise FillColorNormal is returned.
		/// </remarks>
		[Browsable(false), Recordable(false)]
		public override Color FillColor
		{
			get
			{
				// While the point is glued, FillColor reports the glued color. The setter still
				// writes the normal color, so a value set while glued only shows after the point
				// is unplugged.
				if (connectedTo != null)
				{
					return FillColorGlued;
				}
				return FillColorNormal;
			}
			set
			{
				base.FillColor = value;
			}
		}

		/// <summary>
		///		Gets or sets the color used when rendering the visual representation of the plug point which is glued to another element point.
		/// </summary>
		/// <remarks>
		///		This property is greyed out at design time and does not allow modifications. FillColorGlued is used as the FillColor of
		///		this tool. To change the color of the tool, use FillColor property.
		/// </remarks>
		[Category("Appearance"),
		Description("Fill color used when rendering the visual representation of the plug point which is glued to another element point."),
		Recordable(true)]
		public virtual Color FillColorGlued
		{
			get
			{
				return fillColorGlued;
			}
			set
			{
				if (fillColorGlued != value)
				{
					RaisePropertyChangingEvent("FillColorGlued");
					fillColorGlued = value;
					// Any change to the glued color switches on serialization of the rarely
					// modified properties, so the value survives a save.
					rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("FillColorGlued");
				}
			}
		}

		/// <summary>
		///		Gets or sets the color used when rendering the visual representation of the plug point which is not glued to any other element point.
		/// </summary>
		/// <remarks>
		///		This property is greyed out at design time and does not allow modifications.
		/// </remarks>
		[Recordable(true), Category("Appearance"),
		Description("Fill color used when rendering the visual representation of the plug point which is not glued to any other element point.")]
		public virtual Color FillColorNormal
		{
			get
			{
				return base.FillColor;
			}
			set
			{
				if (base.FillColor != value)
				{
					RaisePropertyChangingEvent("FillColorNormal");
					base.FillColor = value;
					RaisePropertyChangedEvent("FillColorNormal");
				}
			}
		}

		/// <summary>
		///		Gets the cursor that is displayed when the tool is hovered.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor HoveredCursor
		{
			get
			{
				return ElementPointCursorHelper.MoveHover;
			}
		}

		/// <summary>
		///		Gets or sets the owner of the element point.
		/// </summary>
		/// <remarks>This object's owner must be located in the same document as the plug point.</remarks>
		[Recordable(false), Hookable(false), Browsable(false)]
		public override Element Owner
		{
			get
			{
				return base.Owner;
			}
			set
			{
				if (base.Owner != value)
				{
					Element oldOwner = Owner;
					base.Owner = value;

					// The owner's PlugPoints list is kept in step with Owner; the Contains check
					// stops duplicates when the collection itself assigns the owner.
					if (oldOwner != null)
					{
						oldOwner.PlugPoints.Remove(this);
					}
					if (Owner != null && !Owner.PlugPoints.Contains(this))
					{
						Owner.PlugPoints.Add(this);
					}
				}
			}
		}

		/// <summary>
		///		Gets the proxy element used for interactive move (when the ToolBoundingRectangle is being calculated or needs display update).
		/// </summary>
		[Hookable(false)]
		protected Element ProxyElementForInteractiveMove
		{
			get
			{
				return proxyElementForInteractiveMove;
			}
		}

		/// <summary>
		///		Gets or sets the type of plug point.
		/// </summary>
		[Recordable(true), Category("Behavior"), Description("The type of plug point.")]
		public PlugPointType Type
		{
			get
			{
				return type;
			}
			set
			{
				if (type != value)
				{
					if (Locked)
					{
						throw new Exception("Cannot modify type - plug point is in locked state.");
					}

					RaisePropertyChangingEvent("Type");
					type = value;
					// Changing the type can make the current connection invalid. In that case the
					// point unplugs itself between the Changing and Changed events.
					if (connectedTo != null)
					{
						if (!CheckConnectionPointTypeCompatibility(type, connectedTo.Type))
						{
							//Automatically disconnect from connected connection point because the types are not compatible.
							ConnectedTo = null;
						}
					}
					RaisePropertyChangedEvent("Type");
				}
			}
		}

		/// <summary>
		///		Gets a value indicating whether the object is visible and/or should be rendered.
		/// </summary>
		/// <remarks>
		///		Plug points are said to be visible only when they have an owner.
		/// </remarks>
		[Browsable(false)]
		public override bool Visible
		{
			get
			{
				if (Owner == null)
				{
					return false;
				}
				return true;
			}
		}
		#endregion
	}
}
