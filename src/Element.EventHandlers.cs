/*
 * Holds the event-handling half of the abstract Element class: virtual hooks that run when an
 * element joins or leaves a diagram or container, when its behavior, style, pin point or point
 * collections change, and when mouse, key, drag, render, layout, selection or connection events
 * occur. The event raisers look up a delegate in the Events store under a string key and call it
 * only when CanRaiseEvents allows; many other hooks are empty and do something only when a
 * subclass overrides them. The change handlers share state with the rest of the class: a Cache of
 * computed geometry keyed by strings, flags that mark which parts need serialization, and the
 * usingTemporaryStyle and ownsStyle flags. Paired Changing and Changed calls bracket each update,
 * so listeners see a render-area or property change both before and after the cache entries are
 * dropped. Template relinking and container removal switch off the document's action recording and
 * switch it back on in a finally block.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using IxdaLio.DrariRix.Clipboard;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Library;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.Serialization;
	using IxdaLio.Utility;

	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject
	{
		#region methods

		/// <summary>
		/// Runs when the element is added to a document: it settles the style, fills in unit types
		/// that are still unset, aligns the transform queue's units, joins the page's active
		/// layers, and then lets the base class finish.
		/// </summary>
		protected override void OnAddToDiagram(Document document)
		{
			// A temporary style is replaced by the one BuildStyle returns, and the element owns it
			// only if one was built. Otherwise the style is resolved against the document, except
			// on a template editor page.
			if (usingTemporaryStyle)
			{
				Style style = this.BuildStyle();
				this.Style = style;
				usingTemporaryStyle = false;
				ownsStyle = style != null;
			}
			else if (!(this.Page is TemplateEditorPage))
			{
				ResolveElementStyle(document);
			}

			// A value of -1 marks a unit type that has not been recorded yet. An empty measurement
			// takes the page's unit type, and a non-empty one keeps its own. For example, an empty
			// Width picks up the page's unit, while a Height already given in some unit keeps that
			// unit.
			if (LocationXUnitType == -1)
			{
				LocationXUnitType = (int) ((Location.X.IsEmpty ? this.Page.PageUnitType : Location.X.UnitType));
			}
			if (LocationYUnitType == -1)
			{
				LocationYUnitType = (int) ((Location.Y.IsEmpty ? this.Page.PageUnitType : Location.Y.UnitType));
			}
			if (WidthUnitType == -1)
			{
				WidthUnitType = (int) ((Width.IsEmpty ? this.Page.PageUnitType : Width.UnitType));
			}
			if (HeightUnitType == -1)
			{
				HeightUnitType = (int) ((Height.IsEmpty ? this.Page.PageUnitType : Height.UnitType));
			}

			// Keeps the translation unit of queued transforms the same as the element's UnitType,
			// so that later translations are read in the same units as the element.
			if (transformQueue != null && transformQueue.CurrentTranslationMeasurementUnitType != UnitType)
			{
				transformQueue.CurrentTranslationMeasurementUnitType = UnitType;
			}

			// Layer membership is not added during an undo or redo. Connectors and elements nested
			// inside another container are never added here. Every active layer that is unlocked,
			// does not yet hold the element and has the AddElement feature enabled receives it, so
			// an element can join several layers at once.
			if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
			{
				if (!IsConnector && this.Container == this.Page)
				{
					foreach (Layer layer in this.Page.ActiveLayers)
					{
						if (!layer.Locked && !layer.Elements.Contains(this))
						{
							if (this.FeatureEnabled("Diagram", "Layer", "AddElement"))
							{
								layer.Elements.Add(this);
							}
						}
					}
				}
			}

			// The base call comes last, after the style, units and layers have been set.
			base.OnAddToDiagram(document);
		}

		/// <summary>
		/// Reacts to a change in the element's Behavior object: marks it for serialization, drops
		/// the cached geometry for the affected visibility state, handles protection and dynamic
		/// guides, and finally reports Behavior as changed.
		/// </summary>
		protected virtual void OnBehaviorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The serialization flag is not set while the element is being disposed.
			if (!(this.Disposing))
			{
				behaviorNeedsSerialization = true;
			}

			// A visibility flag changes what is shown now only when it matches the current state:
			// ShowInSelectedState while selected, or ShowInNormalState while not selected. For
			// example, if the element is selected and ShowInNormalState changes, selectedState is
			// false and stateChanged is false, so the Normal cache entries are still cleared but
			// no render-area events are raised.
			if (e.PropertyName == "ShowInSelectedState" || e.PropertyName == "ShowInNormalState")
			{
				bool selectedState = (e.PropertyName == "ShowInSelectedState");
				bool stateChanged = ((this.Selected && selectedState) || (!(this.Selected) && !(selectedState)));

				if (stateChanged)
				{
					RaiseRenderAreaChangingEvent();
				}

				// Matching keys are gathered first and removed in a second loop, so the Cache is
				// not changed while it is being enumerated.
				StringCollection keys = new StringCollection();
				foreach (DictionaryEntry entry in this.Cache)
				{
					string key = (string) entry.Key;

					// For the RenderArea, ElementPointsBounds and HasVisibleElementPoints key
					// families, only entries ending in the suffix of the state that changed,
					// Selected or Normal, are dropped. Entries for the other state stay cached.
					if (key.StartsWith("RenderArea"))
					{
						if ((selectedState && key.EndsWith("Selected")) || (!selectedState && key.EndsWith("Normal")))
						{
							keys.Add(key);
						}
						continue;
					}

					if (key.StartsWith("ElementPointsBounds"))
					{
						if ((selectedState && key.EndsWith("Selected")) || (!selectedState && key.EndsWith("Normal")))
						{
							keys.Add(key);
						}
						continue;
					}

					if (key.StartsWith("HasVisibleElementPoints"))
					{
						if ((selectedState && key.EndsWith("Selected")) || (!selectedState && key.EndsWith("Normal")))
						{
							keys.Add(key);
						}
						continue;
					}
				}

				foreach (string key in keys)
				{
					this.Cache.Remove(key, false);
				}

				// The frame-rectangle entry does not start with any of the scanned prefixes, so it
				// is removed by its exact name for the matching state.
				if (selectedState)
				{
					this.Cache.Remove("FrameRectangleBounds_RenderArea_Selected", false);
				}
				else
				{
					this.Cache.Remove("FrameRectangleBounds_RenderArea_Normal", false);
				}

				if (stateChanged)
				{
					RaiseRenderAreaChangedEvent();
				}

				// Repaints even when the current state is unaffected.
				Invalidate();
			}
			else if (e.PropertyName == "Protection")
			{
				Invalidate();
			}
			else if (e.PropertyName == "DynamicGuides" && this.Container is Page)
			{
				if (this.Behavior.DynamicGuides)
				{
					this.Page.AddDynamicGuides(this);
				}
				else
				{
					this.Page.RemoveDynamicGuides(this);
				}
			}

			// Turning on selection protection while the element is selected deselects it. This
			// check runs after the branches above, alongside the Protection repaint.
			if (this.Selected && e.PropertyName == "Protection" && ((this.Behavior.Protection & Protection.FromSelection) == Protection.FromSelection))
			{
				this.Selected = false;
			}

			// Raised last for every behavior property, whatever the branch taken.
			RaisePropertyChangedEvent("Behavior");
		}

		/// <summary>
		/// The Behavior changing notice goes out first. Visibility and protection changes also
		/// repaint the current appearance before the new values apply.
		/// </summary>
		protected virtual void OnBehaviorPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Behavior");

			if (e.PropertyName == "ShowInSelectedState" || e.PropertyName == "ShowInNormalState" || e.PropertyName == "Protection")
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Each event raiser below follows this pattern: it reads the delegate stored under the
		/// event's name in Events, which is null when nobody has subscribed, and calls it only when
		/// CanRaiseEvents allows raising events.
		/// </summary>
		protected virtual void OnBroadcasted(BroadcastedEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				BroadcastedEventHandler eventHandler = (BroadcastedEventHandler) (this.Events["Broadcasted"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		/// <summary>
		/// Builds this element from a template whose clipping must hold exactly one element. If the
		/// count is anything other than one, or the types do not match, it throws
		/// InvalidOperationException.
		/// </summary>
		protected virtual void OnBuildElementFromTemplate(Template template)
		{
			ElementClipping clipping = (template.DocumentClipping as ElementClipping);

			if (clipping.Elements.Count != 1)
			{
				throw new InvalidOperationException("Template document clipping has more than one element. Template instance type cannot be assigned to this template. Remove the template instance type from this template or assign an appropriate template instance type");
			}

			ElementClippingData clippingEntry = clipping.Elements[0];

			// IsSubclassOf is strict, so an element of exactly the same type as the clipping's
			// element fails this check; this element's type must derive from that type.
			if (!(this.GetType().IsSubclassOf(clippingEntry.Element.GetType())))
			{
				throw new InvalidOperationException("Template document clipping has an element not derived from the type assigned");
			}

			// Copying the clipping's data can overwrite Name, so the copied name is made unique
			// among the parent's children when it clashes with a sibling.
			CopyInternalData(clippingEntry.Element, this);

			string originalName = this.Name;

			if (this.Parent != null)
			{
				if (!this.Parent.IsUniqueChildObjectName(this, originalName))
				{
					this.Name = ObjectNameGenerator.CreateUniqueObjectName(this, this.Parent, originalName);
				}
			}

			// Objects the clipping refers to are pasted after the data copy and renaming.
			clippingEntry.PasteReferencedObjects(this);

			// The tooltip is filled only when it is empty, taking the first available of the
			// template description, the template title and the template name.
			if (this.Tooltip.Length == 0)
			{
				if (template.TemplateInfo.Description != null && template.TemplateInfo.Description.Length > 0)
				{
					this.Tooltip = template.TemplateInfo.Description;
				}
				else if (template.TemplateInfo.Title != null && template.TemplateInfo.Title.Length > 0)
				{
					this.Tooltip = template.TemplateInfo.Title;
				}
				else
				{
					this.Tooltip = template.Name;
				}
			}
		}

		protected virtual void OnBuildElementFromTemplateComplete(Template template)
		{
		}

		/// <summary>
		/// Makes sure coordinates are initialized before the element is turned into a template. It
		/// always returns true here.
		/// </summary>
		protected virtual bool OnBuildTemplateFromElement()
		{
			if (NeedInitializeCoordinates())
			{
				InitializeCoordinates();
			}
			return true;
		}

		protected virtual bool OnBuildTemplateFromElementComplete(Template template)
		{
			return true;
		}

		/// <summary>
		/// Makes the same two checks as OnBuildElementFromTemplate but reports failure through
		/// message and a false result instead of throwing. On success message is null.
		/// </summary>
		protected virtual bool OnCheckCanAssignToTemplate(Template template, out string message)
		{
			message = null;

			ElementClipping clipping = (template.DocumentClipping as ElementClipping);

			if (clipping.Elements.Count != 1)
			{
				message = "Template document clipping has more than one element";
				return false;
			}

			ElementClippingData clippingEntry = clipping.Elements[0];

			if (!(this.GetType().IsSubclassOf(clippingEntry.Element.GetType())))
			{
				message = "Template document clipping has an element not derived from the type assigned";
				return false;
			}

			return true;
		}

		protected virtual void OnClick(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["Click"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnConnected(ConnectivityEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				ConnectivityEventHandler eventHandler = (ConnectivityEventHandler) (this.Events["Connected"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnConnectedToPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
		{
		}

		protected virtual void OnConnecting(ConnectivityEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				ConnectivityEventHandler eventHandler = (ConnectivityEventHandler) (this.Events["Connecting"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnConnectingToPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
		{
		}

		/// <summary>
		/// While deserializing, the point-change notice and the serialization flag are skipped, but
		/// the ConnectionPoints property change is still raised.
		/// </summary>
		protected virtual void OnConnectionPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(ConnectionPoint), e);
				connectionPointsNeedSerialization = true;
			}

			RaisePropertyChangedEvent("ConnectionPoints");
		}

		/// <summary>
		/// The changing side raises the property notice before ElementPointsChanging, and the
		/// changed side calls ElementPointsChanged before the property notice, so the point notices
		/// sit inside the property pair.
		/// </summary>
		protected virtual void OnConnectionPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("ConnectionPoints");

			if (!(this.Deserializing))
			{
				ElementPointsChanging(this, typeof(ConnectionPoint), e);
			}
		}

		/// <summary>
		/// A property change on a connection point only marks the collection for serialization; no
		/// element-points change is reported.
		/// </summary>
		protected virtual void OnConnectionPointsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(this.Deserializing))
			{
				connectionPointsNeedSerialization = true;
			}

			RaisePropertyChangedEvent("ConnectionPoints");
		}

		protected virtual void OnConnectionPointsPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("ConnectionPoints");
		}

		/// <summary>
		/// Container, layout-engine, routing-engine, size and transform-queue notifications are
		/// empty here.
		/// </summary>
		protected virtual void OnContainerChainChanged()
		{
		}

		protected virtual void OnContainerLayoutDirectionChanged(IElementContainer container)
		{
		}

		protected virtual void OnContainerLayoutDirectionChanging(IElementContainer container)
		{
		}

		protected virtual void OnContainerLayoutEngineChanged(IElementContainer container)
		{
		}

		protected virtual void OnContainerLayoutEngineChanging(IElementContainer container)
		{
		}

		protected virtual void OnContainerLayoutEnginePropertyChanged(IElementContainer container, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnContainerLayoutEnginePropertyChanging(IElementContainer container, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnContainerRoutingEngineChanged(IElementContainer container)
		{
		}

		protected virtual void OnContainerRoutingEngineChanging(IElementContainer container)
		{
		}

		protected virtual void OnContainerRoutingEnginePropertyChanged(IElementContainer container, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnContainerRoutingEnginePropertyChanging(IElementContainer container, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnContainerSizePositionChanged(IElementContainer container)
		{
		}

		protected virtual void OnContainerSizePositionChanging(IElementContainer container)
		{
		}

		protected virtual void OnContainerTransformQueueChanged(IElementContainer container)
		{
		}

		protected virtual void OnContainerTransformQueueChanging(IElementContainer container)
		{
		}

		/// <summary>
		/// Unlike the connection point handlers, control point changes set no serialization flag.
		/// </summary>
		protected virtual void OnControlPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(ControlPoint), e);
			}

			RaisePropertyChangedEvent("ControlPoints");
		}

		protected virtual void OnControlPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("ControlPoints");

			if (!(this.Deserializing))
			{
				ElementPointsChanging(this, typeof(ControlPoint), e);
			}
		}

		/// <summary>
		/// When the element is linked to its source template, checks whether that template in the
		/// library database has been renamed or updated, and rebuilds the element from it if so.
		/// </summary>
		protected override void OnDiagramHostChanged()
		{
			base.OnDiagramHostChanged();

			if (this.LinkToSourceTemplate)
			{
				if (this.Application != null)
				{
					if (this.Application.LibraryDatabase != null)
					{
						bool templateObjectsChanged = false;
						Template template = null;

						// The lookup by id comes first. If that finds nothing, or finds a template
						// whose name differs from SourceTemplateName, the lookup is repeated by
						// name, and any match by name counts as a change.
						if (this.SourceTemplateId != Guid.Empty)
						{
							if (this.Application.LibraryDatabase.TemplateObjects.IndexOf(this.SourceTemplateId) >= 0)
							{
								template = this.Application.LibraryDatabase.GetTemplate(this.SourceTemplateId);
							}
						}

						if (template == null || template.Name != this.SourceTemplateName)
						{
							if (this.Application.LibraryDatabase.TemplateObjects.IndexOf(this.SourceTemplateName) >= 0)
							{
								template = this.Application.LibraryDatabase.GetTemplate(this.SourceTemplateName);
								templateObjectsChanged = true;
							}
						}

						// A template found by id under the same name triggers a rebuild only when
						// its TimeStamp is later than the one stored on the element. For example,
						// a stored stamp equal to the template's leaves the element alone. If the
						// by-name lookup fails, the template found by id is kept and only the time
						// stamps decide.
						if (template != null && !templateObjectsChanged)
						{
							if (template.TimeStamp > this.SourceTemplateTimeStamp)
							{
								templateObjectsChanged = true;
							}
						}

						if (template != null)
						{
							if (templateObjectsChanged)
							{
								Document document = this.Document;
								// Action recording is switched off for the rebuild, so the rebuild
								// creates no recorded actions. The finally block restores
								// recording even if the rebuild throws.
								bool recordingActions = false;

								if (document != null)
								{
									if (document.RecordingActions)
									{
										recordingActions = true;
										document.RecordingActions = false;
									}
								}

								try
								{
									// The current transforms are cloned, and the queue is cleared
									// so the template content is built without them. Afterwards
									// location and size are restored and the cloned operations are
									// queued again in their original order. The clone is disposed
									// by the using block once it has been copied back.
									TransformOperationQueue queue = (TransformOperationQueue) this.TransformQueue.Clone();

									using (queue)
									{
										Size2D size = this.Size;
										Point2D currentLocation = this.Location;

										this.TransformQueue.Clear();

										this.BuildElementFromTemplate(template);

										this.Location = currentLocation;
										this.Size = size;

										foreach (ITransformOperation transformOperation in queue)
										{
											this.TransformQueue.Enqueue(transformOperation);
										}
									}

									// The document reached through Page is marked dirty.
									this.Page.Document.IsDirty = true;
								}
								finally
								{
									if (recordingActions)
									{
										document.RecordingActions = true;
									}
								}
							}
						}
					}
				}
			}
		}

		protected virtual void OnDisconnected(ConnectivityEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				ConnectivityEventHandler eventHandler = (ConnectivityEventHandler) (this.Events["Disconnected"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDisconnectedFromPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
		{
		}

		protected virtual void OnDisconnecting(ConnectivityEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				ConnectivityEventHandler eventHandler = (ConnectivityEventHandler) (this.Events["Disconnecting"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDisconnectingFromPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
		{
		}

		protected virtual void OnDoubleClick(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["DoubleClick"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDragDrop(DiagramDragEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramDragEventHandler eventHandler = (DiagramDragEventHandler) (this.Events["DragDrop"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDragEnter(DiagramDragEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramDragEventHandler eventHandler = (DiagramDragEventHandler) (this.Events["DragEnter"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDragLeave(DiagramDragEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramDragEventHandler eventHandler = (DiagramDragEventHandler) (this.Events["DragLeave"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDragOver(DiagramDragEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramDragEventHandler eventHandler = (DiagramDragEventHandler) (this.Events["DragOver"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDrawComplete(RenderEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				RenderEventHandler eventHandler = (RenderEventHandler) (this.Events["DrawComplete"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnDrawing(RenderEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				RenderEventHandler eventHandler = (RenderEventHandler) (this.Events["Drawing"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnElementPointMouseEvent(ElementPoint elementPoint, MouseEventType eventType, DiagramMouseEventArgs e)
		{
		}

		protected virtual void OnElementPointsChanged(Type type, EventArgs e)
		{
		}

		protected virtual void OnElementPointsChanging(Type type, EventArgs e)
		{
		}

		/// <summary>
		/// Coordinates are initialized only when the container is not being deserialized. The
		/// result is always true.
		/// </summary>
		protected virtual bool OnFinalizeForContainer(IElementContainer container)
		{
			if (!(container.Object.Deserializing))
			{
				if (NeedInitializeCoordinates())
				{
					InitializeCoordinates();
				}
			}

			return true;
		}

		protected virtual void OnFinishLayout(LayoutEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				LayoutEventHandler eventHandler = (LayoutEventHandler) (this.Events["FinishLayout"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				KeyEventHandler eventHandler = (KeyEventHandler) (this.Events["KeyDown"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				KeyPressEventHandler eventHandler = (KeyPressEventHandler) (this.Events["KeyPress"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnKeyUp(KeyEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				KeyEventHandler eventHandler = (KeyEventHandler) (this.Events["KeyUp"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		/// <summary>
		/// The element is repainted before the Layers property change is reported.
		/// </summary>
		protected virtual void OnLayersCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			Invalidate();

			RaisePropertyChangedEvent("Layers");
		}

		protected virtual void OnLayersCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Layers");
		}

		protected virtual void OnLayerVisibilityChanged(Layer layer)
		{
		}

		protected virtual void OnLayerVisibilityChanging(Layer layer)
		{
		}

		protected virtual void OnMouseDown(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseDown"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseEnter(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseEnter"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseHover(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseHover"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseLeave(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseLeave"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseMove(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseMove"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseUp(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseUp"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnMouseWheel(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				DiagramMouseEventHandler eventHandler = (DiagramMouseEventHandler) (this.Events["MouseWheel"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnPageCoordinateSystemChanged()
		{
		}

		protected virtual void OnPageScaleChanged()
		{
		}

		/// <summary>
		/// A change to the page's shadow offset matters only when the element draws a shadow. The
		/// cached RenderArea is then dropped between the changing and changed notices.
		/// </summary>
		protected virtual void OnPageShadowOffsetChanged()
		{
			if (!(this.Page.Deserializing))
			{
				if (NeedRenderShadow)
				{
					this.RaiseRenderAreaChangingEvent();

					Cache.Remove("RenderArea", true);

					this.RaiseRenderAreaChangedEvent();
				}
			}
		}

		protected virtual void OnPageZoomLevelChanged()
		{
		}

		/// <summary>
		/// Changes to Offset or PositionType move the element, so they are also reported as size
		/// and position changes. Other pin point properties only report the PinPoint change.
		/// </summary>
		protected virtual void OnPinPointPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(ElementPinPoint), e);
				pinPointNeedsSerialization = true;

				if (e.PropertyName == "Offset" || e.PropertyName == "PositionType")
				{
					RaiseSizePositionChangedEvent();
				}
			}

			RaisePropertyChangedEvent("PinPoint");
		}

		/// <summary>
		/// The size and position changing notice is raised before ElementPointsChanging, mirroring
		/// the order used in the changed handler.
		/// </summary>
		protected virtual void OnPinPointPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("PinPoint");

			if (!(this.Deserializing))
			{
				if (e.PropertyName == "Offset" || e.PropertyName == "PositionType")
				{
					RaiseSizePositionChangingEvent();
				}

				ElementPointsChanging(this, typeof(ElementPinPoint), e);
			}
		}

		protected virtual void OnPluggedIntoConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
		}

		protected virtual void OnPluggingIntoConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
		}

		protected virtual void OnPlugPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(PlugPoint), e);
				plugPointsNeedSerialization = true;
			}

			RaisePropertyChangedEvent("PlugPoints");
		}

		protected virtual void OnPlugPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("PlugPoints");

			if (!(this.Deserializing))
			{
				ElementPointsChanging(this, typeof(PlugPoint), e);
			}
		}

		/// <summary>
		/// Page data is cleared on removal unless the container is deserializing, the element
		/// preserves page data across container changes, or an undo or redo is in progress.
		/// </summary>
		protected virtual void OnRemoveFromContainer(IElementContainer container)
		{
			if (!(container.Object.Deserializing))
			{
				if (!(this.PreservePageDataOnContainerChange))
				{
					if (this.Application == null || (this.Application.CurrentInteractiveOperation != InteractiveOperation.Undo && this.Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
					{
						this.ClearPageData();
					}
				}
			}
		}

		/// <summary>
		/// Records where the element was before leaving a container: the container itself, the
		/// element's world location, and the transforms and total angle of every Element container
		/// above it.
		/// </summary>
		protected virtual void OnRemoveFromContainerComplete(IElementContainer container)
		{
			if (!(container.Object.Deserializing))
			{
				Document document = null;

				// The document is found only for a Page or an ElementContainer, and for any other
				// container recording stays as it is.
				if (container is Page)
				{
					document = (container as Page).Document;
				}
				else if (container is ElementContainer)
				{
					document = (container as ElementContainer).Document;
				}

				bool recordingActions = false;

				if (document != null)
				{
					if (document.RecordingActions)
					{
						recordingActions = true;
						document.RecordingActions = false;
					}
				}

				try
				{
					prevContainer = container;
					prevContainerTransforms = null;
					prevContainerAngle = Angle.Degree0;
					// The default is the local Location. When a container is given, it is replaced
					// by that location mapped to world coordinates.
					prevLocationInContainer = this.Location;

					if (container != null)
					{
						prevLocationInContainer = container.ContainerToWorld(this.Location);

						// This local variable hides the prevContainer field. The loop climbs the
						// chain through the local, while the field keeps the direct container.
						Element prevContainer = (container as Element);

						while (prevContainer != null)
						{
							if (!(prevContainer.IsTransformQueueEmpty))
							{
								if (prevContainerTransforms == null)
								{
									prevContainerTransforms = new TransformOperationQueue();
								}

								// Each operation is cloned, and the queue collects them from the
								// innermost container outward.
								foreach (ITransformOperation transformOperation in prevContainer.TransformQueue)
								{
									prevContainerTransforms.Enqueue(transformOperation.Clone() as ITransformOperation);
								}
							}

							// Angles add up along the chain, so a container rotated 30 degrees
							// inside an element rotated 45 degrees gives a prevContainerAngle of
							// 75 degrees.
							prevContainerAngle += prevContainer.Angle;

							prevContainer = (prevContainer.Container as Element);
						}
					}
				}
				finally
				{
					if (recordingActions)
					{
						document.RecordingActions = true;
					}
				}
			}
		}

		protected override void OnRemoveFromDiagram()
		{
			// Clears the selected field directly, without going through the Selected property
			// setter.
			selected = false;

			base.OnRemoveFromDiagram();
		}

		protected virtual void OnRenderAreaChanged(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["RenderAreaChanged"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnRenderAreaChanging(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["RenderAreaChanging"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnResizeHandlesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(ResizeHandle), e);
			}

			RaisePropertyChangedEvent("ResizeHandles");
		}

		protected virtual void OnResizeHandlesCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("ResizeHandles");

			if (!(this.Deserializing))
			{
				ElementPointsChanging(this, typeof(ResizeHandle), e);
			}
		}

		protected virtual void OnRotationPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!(this.Deserializing))
			{
				ElementPointsChanged(this, typeof(RotationPoint), e);
			}

			RaisePropertyChangedEvent("RotationPoints");
		}

		protected virtual void OnRotationPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("RotationPoints");

			if (!(this.Deserializing))
			{
				ElementPointsChanging(this, typeof(RotationPoint), e);
			}
		}

		protected virtual void OnSelectedStateChanged(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["SelectedStateChanged"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnSelectedStateChanging(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["SelectedStateChanging"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnSizePositionChanged(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["SizePositionChanged"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnSizePositionChanging(EventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				EventHandler eventHandler = (EventHandler) (this.Events["SizePositionChanging"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		protected virtual void OnStartLayout(LayoutEventArgs e)
		{
			if (this.CanRaiseEvents())
			{
				LayoutEventHandler eventHandler = (LayoutEventHandler) (this.Events["StartLayout"]);

				if (eventHandler != null)
				{
					eventHandler(this, e);
				}
			}
		}

		/// <summary>
		/// Decides which cached geometry a style change invalidates. stateChanged ensures
		/// RenderAreaChanging is raised at most once and that the cached RenderArea is dropped, and
		/// RenderAreaChanged is raised after the temporary-style check.
		/// </summary>
		protected virtual void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			bool stateChanged = false;

			if (!(this.Deserializing))
			{
				BaseStyleProperty styleProperty = e.Source;

				if (styleProperty is IBasicTypeStyleProperty)
				{
					if (styleProperty.Name == "ShadowColor")
					{
						this.Cache.Remove("NeedRenderShadow", false);
					}

					// Outline properties other than colour, dash style and compound style can
					// change the drawn extent, so the hit-test area and render area are rebuilt. A
					// Weight change also drops the cached outline weight.
					if (styleProperty.Parent is OutlineProperties)
					{
						if (!(styleProperty is StyleColor) && !(styleProperty is StyleOutlineColor) && !(styleProperty is StyleLineDashStyle) && !(styleProperty is StyleLineCompoundStyle))
						{
							if (!(stateChanged))
							{
								RaiseRenderAreaChangingEvent();
								stateChanged = true;
							}
							Cache.Remove("HitTestArea", true);
						}

						if (styleProperty.Name == "Weight")
						{
							Cache.Remove("OutlineWeight", false);
						}
					}
					else if (styleProperty.Parent is TextProperties)
					{
						// Text style changes count only when the element has text, and colour
						// changes are ignored. Bounds are dropped when the shape is
						// two-dimensional, when Margins changed, or when margins are set.
						if (this.Text.Length > 0 && !(styleProperty is StyleColor) && !(styleProperty is StyleTextColor))
						{
							// This check reads the style field, not the Style property.
							if (this.ShapeType == ElementShapeType.TwoDimensional || styleProperty.Name == "Margins" || !(style.TextProperties.Margins.IsEmpty))
							{
								if (!(stateChanged))
								{
									RaiseRenderAreaChangingEvent();
									stateChanged = true;
								}
								Cache.Remove("Bounds", false);
							}
							Cache.Remove("ElementGeometry_WithText", true);
							Cache.Remove("HitTestArea", true);
						}
					}

					if (stateChanged)
					{
						Cache.Remove("RenderArea", true);
					}
				}
			}

			// A temporary style that has local values and no shared style becomes a style the
			// element owns. This step runs even while the element is being deserialized.
			if (this.usingTemporaryStyle)
			{
				if (this.Style.SharedStyle == null && this.Style.HasLocalValue)
				{
					this.usingTemporaryStyle = false;
					this.ownsStyle = true;
				}
			}

			if (stateChanged)
			{
				RaiseRenderAreaChangedEvent();
			}

			// A change inside the element's own style tree is reported as a Style property change.
			// A change whose source lies elsewhere only repaints the element.
			if (BaseStyleProperty.IsDescendantStyleProperty(this.Style, e.Source))
			{
				RaisePropertyChangedEvent("Style");
			}
			else
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Mirrors OnStyleChanged: a Style changing notice for the element's own style tree, and a
		/// repaint otherwise.
		/// </summary>
		protected virtual void OnStyleChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (BaseStyleProperty.IsDescendantStyleProperty(this.Style, e.Source))
			{
				RaisePropertyChangingEvent("Style");
			}
			else
			{
				Invalidate();
			}
		}

		#endregion
	}
}
