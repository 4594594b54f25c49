using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.ComponentModel;
using System.Text;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Clipboard;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a compound element which, in turn, contains one or more ShapePrimitive objects.
	/// </summary>
	[Description("Shape")]
	public class Shape : Element, ITraversableHierarchicalObject
	{
		/// <summary>
		/// Initializes a new instance of the Shape class.
		/// </summary>
		public Shape()
		{
			// -1 marks the hit-area flag as not yet computed.
			useFrameAsHitTestArea = -1;
			shapeRect = Rectangle2D.Empty;
			primitives = new ShapePrimitiveCollection(this);
			HookPrimitivesEvents();
		}

		/// <remarks>
		/// This constructor is explicitly defined to have explicit call in the derived serialization constructor.
		/// </remarks>
		[Description("Constructor.")]
		protected Shape(StructuredDeserializationArchive archive) : base(archive) { useFrameAsHitTestArea = -1; }
		#region ** Methods **
		#region ** public
		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape that a new primitive has been added.
		/// </summary>
		/// <param name="primitive">Added shape primitive.</param>
		internal void AddShapePrimitive(ShapePrimitive primitive)
		{
			// Any change to the set of primitives makes the scaling snapshot stale, except during
			// loading where the snapshot is read from the archive.
			if (!Deserializing) SavedGeometryForScaling = null;
			primitive.Owner = this;
			OnAddShapePrimitive(primitive);
		}


		/// <summary>
		/// Returns the area that constitutes visible parts of the element.
		/// </summary>
		/// <param name="unitType">The unit type of the returned GraphicsPath object.</param>
		/// <param name="penWidth">The pen width of a current render engine.</param>
		/// <param name="flatten">True if a result shoud be flattened, false otherwise.</param>
		/// <returns>Element hit area.</returns>
		protected override GraphicsPath CalculateHitTestArea(IxdaLio.DrariRix.Measurement.MeasurementUnitType unitType, IMeasurementUnit penWidth, bool flatten)
		{
			if (UseFrameAsHitTestArea)
			{
				// A temporary rectangle with this shape's data yields the frame area. It is cloned
				// because the temporary is disposed before return.
				using (ElementRectangle er = new ElementRectangle(FrameRectangle))
				{
					er.ProxyOwner = this;
					CopyInternalData(this, er);
					return er.GetHitTestArea(unitType, penWidth, flatten).Clone() as GraphicsPath;
				}
			}
			else return base.CalculateHitTestArea(unitType, penWidth, flatten);
		}


		/// <summary>
		/// Determines whether the current Shape element can be combined with another element using Combine method.
		/// </summary>
		/// <returns>True if the element can be combined, false otherwise.</returns>
		public override bool CanBeCombined()
		{
			if (!base.CanBeCombined()) return false;
			// Only a rotated shape is checked: a rotated shape that contains a picture refuses to
			// combine.
			if (!Angle.IsEmpty)
			{
				foreach (ShapePrimitive primitive in Primitives)
				{
					if (primitive.Geometry is Picture) return false;
				}
			}
			return true;
		}


		public virtual bool CanDecompose()
		{
			if (this.Locked) return false;
			if (!this.CanRemove()) return false;
			// A shape holding a single path primitive is not decomposable.
			if (this.Primitives.Count == 1 && this.Primitives[0].Geometry is IxdaLio.DrariRix.Geometry2D.Path) return false;
			return true;
		}

		/// <summary>
		/// A collection of contained primitives is checked whether their geometric bound is within the shape rectangle
		/// </summary>
        protected bool CheckPrimitivesBounds()
		{
			bool anyHas = false;
			// The rectangle is in shape-local space, starting at 0,0. The result is true only if
			// some primitive's bounds equal it exactly and none extends outside. An empty
			// collection gives false.
			Rectangle2D theRect = new Rectangle2D(Point2D.Empty,ShapeRectangle.Size);
			foreach (ShapePrimitive primitive in Primitives)
			{
				Rectangle2D rect = primitive.Geometry.Bounds;
				if (theRect == rect) anyHas = true;
				else if (!theRect.Contains(rect)) return false;
			}
			return anyHas;
		}


		/// <summary>
		/// Performs the task of copying the internal data of this element to a given shallow copy. May be called from within the Clone method.
		/// </summary>
		/// <param name="shallowCopy">The object copied by the MemberwiseClone method.</param>
		/// <param name="resetNontransferableData">It should be set to true if a clone operation is initiated by the user, and false for internal clone operations.</param>
		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
		{
			base.CloneInternals (shallowCopy, resetNontransferableData);
			if (shallowCopy is Shape)
			{
				Shape shape = (Shape)shallowCopy;
				// Unlocked while the primitive collection is swapped, then restored from this
				// shape's field at the end.
				shape.Locked = false;

				if (Primitives != null)
				{
					shape.RaisePropertyChangingEvent("Primitives");
					shape.UnhookPrimitivesEvents();
					// The replaced collection is handed to deferred disposal rather than disposed
					// now, because the shallow copy still shares it with this shape.
					if (shape.primitives != null)
						DisposableObjects.AddDisposableObject
							(shape.ProxyOwner == null ? shape.Root : shape, shape.primitives, false);
					shape.primitives = (ShapePrimitiveCollection)this.Primitives.Clone();
					shape.primitives.Owner = shape;
					// Names are copied by index so the name lookup used for the scaling table
					// finds the matching clone primitive.
					for (int i = 0; i < Primitives.Count; i ++)
					{
						ShapePrimitive sp = Primitives[i];
						shape.Primitives[i].Name = sp.Name;
					}
					shape.HookPrimitivesEvents();
					shape.RaisePropertyChangedEvent("Primitives");
				}
				shape.ShapeRectangle = this.ShapeRectangle;

				// Saved geometry is keyed by object identity. Each entry is remapped to the
				// clone's primitive of the same name, which works only because names were copied
				// just above.
				if (savedGeometryForScaling != null)
				{
					Hashtable hash = new System.Collections.Hashtable();
					hash[shape] = (Rectangle2D)savedGeometryForScaling[this];
					foreach (ShapePrimitive pr in Primitives)
					{
						ShapePrimitive newPr = shape.Primitives[pr.Name];
						hash[newPr] = (IGeometryPrimitive)savedGeometryForScaling[pr];
					}
					shape.SavedGeometryForScaling = hash;
				}
				// An unresolved -1 is copied raw, so the clone computes the flag from its own
				// primitives. Going through the property would force an evaluation here.
				if (useFrameAsHitTestArea == -1) shape.useFrameAsHitTestArea = -1;
				else shape.UseFrameAsHitTestArea = UseFrameAsHitTestArea;
				shape.Locked = locked;
			}
		}


		public void Combine(SimpleElementCollection elements, bool deleteElements)
		{
			Combine(elements, deleteElements, true);
		}


		/// <summary>
		/// Combines the given collection of elements into this one inserting their geometry into own primitives collection and copying/transforming their style into own primitive style.
		/// </summary>
		/// <param name="elements">The collection of elements to move into this shape object.</param>
		/// <param name="deleteElements">A value indicating whether combined elements should be removed from the document.</param>
		/// <param name="optimizeStylesInPrimitives">A value indicating whether to consider already optimized styles in the shape primitives.</param>
		public void Combine(SimpleElementCollection elements, bool deleteElements, bool optimizeStylesInPrimitives)
		{
			if (elements == null) throw new ArgumentNullException("elements");
			if (elements.Count == 0) throw new ArgumentException ("There must be at least one element in the collection to proceed with Combine operation", "elements");

			Page firstElementPage = elements[0].Page;
			IElementContainer rootContainer = elements[0].Container;
			bool sameContainers = true;
			foreach (Element el in elements)
			{
				if (el.Container != rootContainer)
				{
					sameContainers = false;
					break;
				}
			}
			if (sameContainers && deleteElements)
				rootContainer.Elements.DelayCollectionChangedEvent(true, true);

			try
			{
				// The union is taken over all elements before any primitive is created. CombineElement
				// offsets every geometry by ShapeRectangle.Location, so the final origin must already
				// be set.
				Rectangle2D boundingBox = this.ShapeRectangle;
				for (int i = 0 ; i < elements.Count ; i++)
				{
					Element element = elements[i];
					// These checks run for every element before anything is moved, so a refusal throws
					// while the shape is still unchanged.
					if (deleteElements && !element.CanBeCombined()) throw new Exception("Tried to include an element in the combine which is protected from being combined");
					if (deleteElements && !element.CanRemove()) throw new Exception("Tried to include an element in the combine which is protected from being removed");

					IGeometryPrimitive geometry = (IGeometryPrimitive)element.Bounds;
					// Element bounds are container-relative. An element from another container goes
					// through world coordinates to land in this shape's container space.
					if (element.Container != this.Container)
					{
						geometry = CoordinateConverter.ContainerToWorld(element, geometry);
						geometry = CoordinateConverter.WorldToContainer(this, geometry);
					}
					boundingBox.Union(geometry.Bounds);
				}
				// change the bounding box size
				ShapeRectangle = boundingBox;

				// we need to sort elements by zorder to have correct render order
				elements = PageFunctionality.SortElementsByZOrder(firstElementPage, elements);
				// Records whether the shape already had primitives. If it did, its existing style is
				// kept and reused; otherwise a style is elected from the new primitives.
				bool store = this.Primitives.Count > 0;
			
				// While this flag is set, primitive change handlers skip cache invalidation and
				// events. Clearing it in finally performs one invalidation and flushes the delayed
				// events even if a combine throws.
				CombiningElements = true;
				try
				{
					for (int i = 0; i < elements.Count; i ++)
					{
						Element element = elements[i];

						CombineElement(element, "");
						// Detaching removes the element from its container. The container's
						// collection-changed event is delayed above only when all elements share one
						// container.
						if (deleteElements) element.Container = null;
					}
				}
				finally
				{
					CombiningElements = false;
				}

				if (optimizeStylesInPrimitives)
				{
					if (store)
					{
						// we will try to reuse the existing owner style
						Style style = Style;
						foreach (ShapePrimitive primitive in Primitives)
						{
							// A primitive whose style equals the owner style by value is switched to
							// share it, so later owner-style edits reach it.
							if (!primitive.UsesOwnerStyle && style.CompareValue(primitive.Style))
								primitive.UsesOwnerStyle = true;
						}
					}
					else
					{
						// we try to find what style is used most (probably we could do more sophisticated algorithm that actually chooses
						// the style from primitives but it looks it looks it would be too much)
						Hashtable styles = new Hashtable();
						Style mostOccuring = null;
						bool mostFound = false;
						foreach (ShapePrimitive primitive in Primitives)
						{
							Style currentStyle = primitive.Style;
							if (mostFound)
							{
								if (currentStyle.CompareValue(mostOccuring))
									(styles[mostOccuring] as ArrayList).Add(primitive);
							}
							else
							{
								bool newStyle = true;
								foreach (DictionaryEntry entry in styles)
								{
									Style savedStyle = entry.Key as Style;
									ArrayList primitives = entry.Value as ArrayList;
									if (currentStyle.CompareValue(savedStyle))
									{
										primitives.Add(primitive);
										// mostOccuring is set here only when a single style list has
										// grown to cover every primitive. In all other cases the
										// fallback count below picks it.
										if (primitives.Count >= Primitives.Count) mostOccuring = savedStyle;
										newStyle = false;
										break;
									}
								}
								if (newStyle)
								{
									ArrayList newlist = new ArrayList();
									newlist.Add(primitive);
									styles[currentStyle] = newlist;
								}
							}
						}

						// The fallback picks the style with the largest list. With ties, whichever the
						// hashtable enumerates first wins, so the choice is not ordered.
						if (mostOccuring == null) // it may be null if no primitive matches any other in the hashtable keys
						{
							// ok, let's find out the style which is used most
							int mostOccured = 0;
							foreach (DictionaryEntry entry in styles)
							{
								ArrayList primitives = entry.Value as ArrayList;
								if (primitives.Count > mostOccured)
								{
									mostOccured = primitives.Count;
									mostOccuring = entry.Key as Style;
								}
							}
						}
						// This throws if there are no primitives, because mostOccuring stays null. A
						// combine with at least one element normally yields at least one primitive.
						this.Style = mostOccuring.Clone() as Style;
						this.ownsStyle = true;
						foreach (ShapePrimitive primitive in styles[mostOccuring] as ArrayList)
	                        primitive.UsesOwnerStyle = true;
					}
				}
				// Trim shifts primitives so their union starts at 0,0 and shrinks ShapeRectangle to
				// fit.
				Trim(true);
			}
			finally
			{
				// Flushes the event delayed at the top only under the same condition that delayed it.
				if (sameContainers && deleteElements) rootContainer.Elements.DelayCollectionChangedEvent(false, true);
			}
		}


		/// <summary>
		/// Combines the given single element into the shape (converting object coordinates if necessary).
		/// </summary>
		/// <param name="element">The element whose geometry to add to the shape.</param>
		/// <param name="prefix">Prefix of the used element name.</param>
		private void CombineElement(Element element, string prefix)
		{
			if (element == null) throw new ArgumentNullException("element");
			if (element is Shape)
			{
				Shape shape = element as Shape;
				CombineShape(shape, prefix);
			}
			else if (element is ElementContainer)
			{
				ElementContainer container = element as ElementContainer;
				CombineElementContainer(container, prefix);
			}
			else
			{
				IGeometryPrimitive[] geometryList = element.GetGeometry(true);

				// The index counts from 1 and is appended only when an element yields several
				// geometries.
				int index = 1;
				foreach (IGeometryPrimitive basicGeometry in geometryList)
				{
					IGeometryPrimitive geom = (IGeometryPrimitive)basicGeometry.Clone();
					bool isSrcText = geom is TextBlock;
					IGeometryPrimitive srcTransformedGeom = element.GetTransformedGeometryPrimitive(geom);
					// Each step of the transform chain may return a new object. An intermediate is
					// disposed only if it was actually replaced, so a returned original is never
					// disposed.
					if ((geom is IDisposable) && (geom != srcTransformedGeom)) (geom as IDisposable).Dispose();

					IGeometryPrimitive dstTransformedGeom = srcTransformedGeom;
					if (element.Container != Container)
					{
						dstTransformedGeom = CoordinateConverter.ContainerToWorld(element, srcTransformedGeom);
						if ((srcTransformedGeom is IDisposable) && (srcTransformedGeom != dstTransformedGeom)) (srcTransformedGeom as IDisposable).Dispose();
						IGeometryPrimitive temp = dstTransformedGeom;
						dstTransformedGeom = CoordinateConverter.WorldToContainer(this, temp);
						if ((temp is IDisposable) && (temp != dstTransformedGeom)) (temp as IDisposable).Dispose();
					}
					// Primitive geometry is stored relative to the shape rectangle's top-left
					// corner.
					dstTransformedGeom.Offset(-ShapeRectangle.Location);
					bool isDstText = dstTransformedGeom is TextBlock;

					Style style = element.Style.CreateShare();
					if (basicGeometry is ParagraphText)
					{
						ParagraphText paragraphText = basicGeometry as ParagraphText;
						style.TextProperties.Font = paragraphText.Font;
						style.TextProperties.HorizontalAlignment = paragraphText.Format.Alignment;
						// Near maps to Top, Far maps to Bottom, and any other alignment maps to
						// Middle.
						style.TextProperties.VerticalAlignment = paragraphText.Format.LineAlignment == StringAlignment.Near ? VerticalAlignment.Top : paragraphText.Format.LineAlignment == StringAlignment.Far ? VerticalAlignment.Bottom : VerticalAlignment.Middle;
						style.TextProperties.Trimming = paragraphText.Format.Trimming;
						style.TextProperties.Wrap = (paragraphText.Format.FormatFlags & StringFormatFlags.NoWrap) == 0;
						style.TextProperties.Margins = Margins2DExtended.Empty;
					}
					// Text that stopped being a text block after transformation is drawn as
					// outline and fill. Both take the text colour so it keeps its look.
					if (isSrcText && !isDstText)
					{
						// let's reset some line properties
						Color textColor = style.TextProperties.Color;
						style.OutlineProperties.Color = textColor;
						style.OutlineProperties.DashStyle = LineDashStyle.Solid;
						style.OutlineProperties.JoinStyle = LineJoinStyle.Square;
						style.OutlineProperties.CompoundStyle = LineCompoundStyle.OneLine;

						style.FillProperties.Color = textColor;
						style.FillProperties.Type = FillType.Solid;
					}

					bool visible = element.Visible;
					float opacity = element.Opacity;
					// Visibility and opacity are folded through every ancestor element, because
					// the primitive no longer inherits them. For example, 0.5 for the element
					// under a 0.8 group gives 0.4.
					for (IElementContainer cnr = element.Container; cnr != null && cnr.Object is Element; cnr = (cnr.Object as Element).Container)
					{
						if (visible && !(cnr.Object as Element).Visible) visible = false;
						opacity *= (cnr.Object as Element).Opacity;
					}
					ShapePrimitive primitive = new ShapePrimitive(this, dstTransformedGeom, style, visible);
					primitive.Opacity = opacity;
					StringBuilder primitiveName = new StringBuilder(element.Name);
					primitiveName.Insert(0, prefix);
					// Example for element "Box": a box with a paragraph text yields "Box" and
					// "Box_Text". Three plain geometries yield "Box_1", "Box_2" and "Box_3".
					if (geometryList.Length > 1)
					{
						if (geometryList.Length == 2 && (geometryList[0] is ParagraphText || geometryList[1] is ParagraphText))
						{
							if (basicGeometry is ParagraphText)
								primitiveName.Append("_Text");
						}
						else
						{
							primitiveName.Append("_");
							primitiveName.Append(index.ToString());
						}
					}
					string primName = primitiveName.ToString();
					// On a name clash the primitive is added without a name, letting the
					// collection choose one, instead of failing.
					if (this.Primitives.Contains(primName))
						Primitives.Add(primitive);
					else
						Primitives.Add(primitive, primName);
					index ++;
				}
			}
		}


		/// <summary>
		/// Converts the given element container into the shape while unifying its content (e.g. sub-elements if any) with this shape.
		/// </summary>
		/// <param name="elementContainer">Container to convert into the shape.</param>
		/// <param name="prefix">Prefix to append to object names.</param>
		protected void CombineElementContainer(ElementContainer elementContainer, string prefix)
		{
			if (elementContainer == null) throw new ArgumentNullException("elementContainer");

			// Container text is turned into a temporary paragraph element and combined first,
			// before the child elements.
			if (elementContainer.Text.Length > 0)
			{
				using (ElementParagraphText textElement = new ElementParagraphText(elementContainer.Text, elementContainer.FrameRectangle))
				{
					textElement.ProxyOwner = elementContainer;
					textElement.Style = elementContainer.Style;
					textElement.Name = textElement.Name + "_Text";
					CombineElement(textElement, prefix);
				}
			}

			// Children are prefixed with the container name plus "_", so nested names build a path
			// such as "Outer_Inner_Box".
			prefix = prefix + elementContainer.Name + "_";
			foreach (Element el in elementContainer.Elements)
			{
				CombineElement(el, prefix);
			}
		}


		/// <summary>
		/// Converts the given shape to this one while unifying its primitives with this shape.
		/// </summary>
		/// <param name="shape">Shape to convert into the this one.</param>
		/// <param name="prefix">Prefix to append to primitive names.</param>
		protected void CombineShape(Shape shape, string prefix)
		{
			if (shape == null) throw new ArgumentNullException("shape");

			if (shape.Text.Length > 0)
			{
				using (ElementParagraphText textElement = new ElementParagraphText(shape.Text, shape.ShapeRectangle))
				{
					textElement.ProxyOwner = shape;
					textElement.Style = shape.Style;
					textElement.Name = textElement.Name + "_Text";
					CombineElement(textElement, prefix);
				}
			}

			foreach (ShapePrimitive primitive in shape.Primitives)
			{
				IGeometryPrimitive geom = (IGeometryPrimitive)primitive.Geometry.Clone();
				bool isSrcText = geom is TextBlock;
				// Primitives of the source shape are local to its rectangle, so they are moved to
				// container space before transforming.
				geom.Offset(shape.ShapeRectangle.Location);
				
				IGeometryPrimitive srcTransformedGeom = shape.GetTransformedGeometryPrimitive(geom);
				if ((geom is IDisposable) && (geom != srcTransformedGeom)) (geom as IDisposable).Dispose();
				IGeometryPrimitive dstTransformedGeom = srcTransformedGeom;
				if (shape.Container != this.Container)
				{
					dstTransformedGeom = CoordinateConverter.ContainerToWorld(shape, srcTransformedGeom);
					if ((srcTransformedGeom is IDisposable) && (srcTransformedGeom != dstTransformedGeom)) (srcTransformedGeom as IDisposable).Dispose();
					IGeometryPrimitive temp = dstTransformedGeom;
					dstTransformedGeom = CoordinateConverter.WorldToContainer(this, temp);
					if ((temp is IDisposable) && (temp != dstTransformedGeom)) (temp as IDisposable).Dispose();
				}
				dstTransformedGeom.Offset(-ShapeRectangle.Location);
				bool isDstText = dstTransformedGeom is TextBlock;

				// A primitive without its own style takes a share of the source shape's style.
				Style style = primitive.Style != null ? primitive.Style.CreateShare() : shape.Style.CreateShare();
				if (isSrcText && !isDstText)
				{
					// let's reset some line properties
					Color textColor = style.TextProperties.Color;
					style.OutlineProperties.Color = textColor;
					style.OutlineProperties.DashStyle = LineDashStyle.Solid;
					style.OutlineProperties.JoinStyle = LineJoinStyle.Square;
					style.OutlineProperties.CompoundStyle = LineCompoundStyle.OneLine;

					style.FillProperties.Color = textColor;
					style.FillProperties.Type = FillType.Solid;
				}

				bool visible = primitive.Visible && shape.Visible;
				float opacity = primitive.Opacity * shape.Opacity;
				for (IElementContainer cnr = shape.Container; cnr != null && cnr.Object is Element; cnr = (cnr.Object as Element).Container)
				{
					if (visible && !(cnr.Object as Element).Visible) visible = false;
					opacity *= (cnr.Object as Element).Opacity;
				}
				ShapePrimitive newPrimitive = new ShapePrimitive(this, dstTransformedGeom, style, visible);
				newPrimitive.Opacity = opacity;
				StringBuilder primitiveName = new StringBuilder(shape.Name);
				primitiveName.Insert(0, prefix);
				// The primitive name is appended only when the source shape has several
				// primitives. A single primitive takes the shape's name alone.
				if (shape.Primitives.Count > 1)
				{
					primitiveName.Append("_");
					primitiveName.Append(primitive.Name);
				}
				string primName = primitiveName.ToString();
				if (this.Primitives.Contains(primName))
					Primitives.Add(newPrimitive);
				else
					Primitives.Add(newPrimitive, primName);
			}
		}


		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			bool itemsExist = menu.MenuItems.Count > 0;
			MenuItem item = null;
			int index = 0;

			// For a single selection, the plain Shape type never offers the conversion; only
			// subclasses do.
			bool convertToShape = CanBeConverted() && !GetType().Equals(typeof(Shape));
			if (ContextMenuObjects.Count > 1)
			{
	            // With several objects, any non-Shape hides the item. Otherwise it appears if at
	            // least one object is a convertible subclass.
	            foreach (object shape in ContextMenuObjects)
				{
                    if (!(shape is Shape))
                    {
                        convertToShape = false;
                        break;
                    }
                    if (!convertToShape && (shape as Shape).CanBeConverted() && !shape.GetType().Equals(typeof(Shape))) convertToShape = true;
				}
			}
			if (convertToShape)
			{
				item = new MenuItem("To &shape", new EventHandler(OnContextMenuToShapeClicked));
				menu.MenuItems.Add(index, item);
				index ++;
			}

			// The separator is added only when conversion items were inserted above existing
			// items.
			if (itemsExist && index > 0) menu.MenuItems.Add(index, new MenuItem("-"));
		}


		public SimpleElementCollection Decompose()
		{
			return Decompose(false);
		}
		public SimpleElementCollection Decompose(IElementContainer container)
		{
			return Decompose(container, false);
		}

		/// <summary>
		/// Takes the contents of the shape and inserts it into the current element container as Element objects then delete the shape.
		/// </summary>
		/// <param name="deleteShape">Specifies whether the shape object should be removed (true) or not (false - dont forget to call its Dispose if set so).</param>
		public SimpleElementCollection Decompose(bool deleteShape)
		{
			return Decompose(this.Container, deleteShape);
		}


		/// <summary>
		/// Takes the contents of the shape and inserts it into the specified container as Element objects then delete the shape.
		/// </summary>
		/// <param name="container">The container for the new elements.</param>
		/// <param name="deleteShape">Specifies whether the shape object should be removed (true) or not (false - dont forget to call its Dispose if set so).</param>
		public SimpleElementCollection Decompose(IElementContainer container, bool deleteShape)
		{
			if (!CanDecompose()) throw new Exception("Tried to decompose a shape object which is protected from decomposition");
			if (container == null) throw new ArgumentNullException("container");

			// Collection events are delayed during insertion. Every branch below releases them, in
			// an order that depends on whether the shape also leaves this container.
			container.Elements.DelayCollectionChangedEvent(true, true);

			SimpleElementCollection result = new SimpleElementCollection();
			for (int i = 0 ; i < Primitives.Count ; i ++)
			{
				// Each primitive is cloned, moved back from shape-local space and transformed, so
				// the new elements keep their on-page look.
				IGeometryPrimitive geom = (IGeometryPrimitive)Primitives[i].Geometry.Clone();
				geom.Offset(ShapeRectangle.Location);
				IGeometryPrimitive t1Geometry = GetTransformedGeometryPrimitive(geom);
				if (geom is IDisposable && geom != t1Geometry) (geom as IDisposable).Dispose();
				IGeometryPrimitive t2Geometry = t1Geometry;
				if (container != Container)
				{
					t2Geometry = CoordinateConverter.ContainerToWorld(this, t1Geometry);
					if (t1Geometry is IDisposable && t1Geometry != t2Geometry) (t1Geometry as IDisposable).Dispose();
				}

				Element copy = t2Geometry.ToElement();
				ShapePrimitive sp = Primitives[i];
				if (sp.Style != null) copy.Style = sp.Style.Clone() as Style;
				else copy.Style = this.Style.CreateShare();
				// The new element owns its style: a clone of the primitive's own style, or a share
				// of the shape style.
				copy.ownsStyle = true;
				copy.Name = sp.Name;
				try
				{
					copy.Visible = sp.Visible;
				}
				catch
				{
					// A failed visibility assignment is tolerated when the copy has layers. It is
					// rethrown only when the copy has no layers.
					if (copy.LayerCount == 0) throw;
				}
				copy.Opacity = sp.Opacity;
				// Elements are inserted at the primitive index, keeping the primitives' relative
				// order.
				ElementFunctionality.AddElementToContainer(container, copy, i);

				result.Add(copy);
			}

			if (deleteShape)
			{
				// we need to do this in specific order because Container setter manages
				// adding the element to the container
				if (this.Container == container)
				{
					this.Container = null;
					container.Elements.DelayCollectionChangedEvent(false, true);
				}
				else
				{
					container.Elements.DelayCollectionChangedEvent(false, true);
					this.Container = null;
				}
			}
			else container.Elements.DelayCollectionChangedEvent(false, true);
			return result;
		}


		#endregion
		#region ** protected

		/// <summary>Deserializes the data part for the element.</summary>
		/// <param name="archive">Archive to read from.</param>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			// version 1.0.0.1 - added SavedGeometryForScaling serialization
			// version 1.0.0.2 - added UseFrameAsHitTestArea serialization
			int version = archive.ReadVersion(1, 0, 0, 2);

			// The collection is read before the scaling table because the table entries are keyed
			// by Primitives[i].
			primitives = archive.ReadObject() as ShapePrimitiveCollection;

			if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				savedGeometryForScaling = null;
			}
			else
			{
				int hashCount = archive.ReadInt32();
				if (hashCount > 0)
				{
					savedGeometryForScaling = new Hashtable();
					// The saved table holds one entry for the shape itself plus one per primitive,
					// so hashCount - 1 primitives are read. Index -1 stands for the shape's
					// rectangle. For example, hashCount 3 reads the rectangle, then primitives 0
					// and 1. This must mirror the loop in SerializeData exactly.
					for (int i = -1; i < hashCount-1; i++)
					{
						if (i == -1)
							savedGeometryForScaling[this] = DomSerializationHelper.ReadRectangle2D(archive);
						else
						{
							ShapePrimitive pr = Primitives[i];
							savedGeometryForScaling[pr] = (IGeometryPrimitive)archive.ReadObject();
						}
					}
				}
				else savedGeometryForScaling = null;
            }

			if (version >= DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				useFrameAsHitTestArea = archive.ReadBoolean() ? 1 : 0;
			}

			// Events are hooked only after the collection is replaced, so handlers attach to the
			// deserialized instance, not to a discarded one.
			UpdateContainedTextPrimitives();
			HookPrimitivesEvents();
		}


		/// <summary>Deserializes the object info part for the element.</summary>
		/// <param name="archive">Archive to read from.</param>
		[Description("Deserializes the object info part for the element.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
		{
			base.DeserializeObjectInfo(archive);

			// version 1.0.0.1 - added locked flag
			int version = archive.ReadVersion(1, 0, 0, 1);
			shapeRect = DomSerializationHelper.ReadRectangle2D(archive);

			if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
				locked = false;
			else
				locked = archive.ReadBoolean();
		}


		/// <summary>
		/// Draws the element using the given graphics device, in the unit coordinates of the container.
		/// </summary>
		/// <param name="engine">The render engine to use to draw.</param>
		protected internal override void DrawShape(IRenderEngine engine)
		{
			int primitiveCount = Primitives.Count;
			if (primitiveCount == 0) return;

			IRenderGraphics g = engine.Graphics;
			Point2D invertedPosition = GetTransformedVector(ShapeRectangle.Location);
			for (ElementContainer container = this.Container as ElementContainer; container != null; container = container.Container as ElementContainer)
				invertedPosition = container.GetTransformedVector(invertedPosition);
			if (this.Page != null && this.Page.PageSize.Scale.Value != 1) invertedPosition = this.Page.PageSize.Scale.OriginalToScaled(invertedPosition);
			PointF wrc = invertedPosition.ToPointF(g.UnitType);
			
			PointF origin = g.Origin;
			// The origin is moved by the shape's transformed, container-adjusted and page-scaled
			// position. Local primitive coordinates then draw in place without translating each
			// geometry. It is restored after the loop.
			g.Origin = new PointF(g.Origin.X - wrc.X, g.Origin.Y - wrc.Y);

			// render in reverse order, first primitive in collection means bottom z order
			for (int i = primitiveCount - 1; i >= 0; i--)
			{
				ShapePrimitive primitive = Primitives[i];

				// draw primitive on the canvas
				if (primitive.Visible)
				{
					IGeometryPrimitive geom = primitive.Geometry;
					IRenderGraphicsState prev = null;
					// Opacity is saved separately because only primitives with their own style go
					// through SaveState and RestoreState.
					float backOpacity = g.Opacity;
					if (primitive.Style != null)
					{
						prev = g.SaveState();
						g.SetStyle(primitive.Style);
					}
					if (primitive.Opacity != 1) g.Opacity *= primitive.Opacity;

					// we need to check whether we have text block primitive as this one needs to be treated as a special case and drawn by the render engine since,
					// it may need to reposition content inside for wrapping engine
					if (!(geom is TextBlock))
					{
						// Only area geometry or closed lines are filled. Open lines are only
						// stroked.
						if (geom is IGeometry2DPrimitive || (geom is IGeometry1DPrimitive && (geom as IGeometry1DPrimitive).Closed))
						{
							Rendering.FillGeometryPrimitive(engine, geom);
						}
					}
					Rendering.DrawGeometryPrimitive(engine, geom);

					if (prev != null)
					{
						g.RestoreState(prev);
						if (prev is IDisposable) (prev as IDisposable).Dispose();
					}
					else g.Opacity = backOpacity;
				}
			}

			g.Origin = origin;
		}

		protected override void ExecuteDispose()
		{
			UnhookPrimitivesEvents();
			// The collection is unhooked before disposal so disposing it raises nothing into this
			// shape.
			if (primitives != null)
			{
				primitives.Dispose();
				primitives = null;
			}
			if (savedGeometryForScaling != null)
			{
				// Snapshot geometries are owned here and disposed directly, unlike the setter,
				// which defers disposal.
				foreach (IGeometryPrimitive p in savedGeometryForScaling.Values)
					if (p is IDisposable) (p as IDisposable).Dispose();
				savedGeometryForScaling = null;
			}
            base.ExecuteDispose();
		}

		/// <summary>
		/// Gets the geometric constituents of the element, in the unit coordinates of the document's Section.
		/// </summary>
		/// <param name="includeElementText">True to include the text in the list of returned geometric primitives, false to omit the text from the list.</param>
		/// <returns>A clone of the geometry of the element.</returns>
		protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
		{
			// The cache keeps separate entries with and without text. Arrays are cloned on the way
			// out so callers cannot reorder the cached one.
			string cacheString = "ElementGeometry" + (includeElementText ? "_WithText" : "");
			if (this.Cache.Contains(cacheString))
				return (this.Cache[cacheString] as IGeometryPrimitive[]).Clone() as IGeometryPrimitive[];

			IGeometryPrimitive[] results = base.GetGeometry(false);
			// Without text the base result is returned uncached.
			if (!includeElementText || this.Text.Length == 0)
				return results;

			for (int i = 0; i < results.Length; i ++)
			{
				IGeometryPrimitive primitive = results[i];
				results[i] = primitive.Clone() as IGeometryPrimitive;
			}

			ArrayList geometry = new ArrayList(results);

			using (ElementParagraphText text = new ElementParagraphText(this.Text, this.shapeRect))
			{
				text.ProxyOwner = this;
				text.Style = this.Style;

				IGeometryPrimitive[] txResults = text.GetGeometry(true);

				for (int i = 0; i < txResults.Length; i ++)
				{
					IGeometryPrimitive primitive = txResults[i];
					if (primitive is IDisposable)
						txResults[i] = primitive.Clone() as IGeometryPrimitive;
				}

				// Text geometry is placed before the primitive geometry.
				geometry.InsertRange(0, txResults);
			}
			
			IGeometryPrimitive[] finalResults = new IGeometryPrimitive[geometry.Count];
			if (geometry.Count > 0) geometry.CopyTo(finalResults, 0);
			this.Cache.Add(cacheString, finalResults, false);
			return finalResults.Clone() as IGeometryPrimitive[];
		}


		/// <summary>
		/// Gets the logical area that encloses the specified element in unit coordinates (can be other than element bounding box).
		/// </summary>
		/// <param name="elementPointType">Get area as if element was considered at the given element point location.</param>
		/// <param name="selected">True to request a selected area.</param>
		/// <returns>Rectangle of unit coordinates that defines area to be rendered.</returns>
		public override Rectangle2D GetRenderArea(Type elementPointType, bool selected)
		{
			// The render area is computed once and cached. It is the frame's area, widened for
			// primitives whose own outline join, rounding or heavier weight can reach past it, or
			// whose text has margins.
			string cacheString = "RenderArea_None";
			if (!this.Cache.Contains(cacheString))
			{
				Rectangle2D maxbounds = Rectangle2D.Empty;
				using (ElementRectangle rectangle = new ElementRectangle(this.ShapeRectangle)) // element rectangle may be overriden (e.g. for ellipse)
				{
					rectangle.ProxyOwner = this;
					rectangle.Style = this.Style;
					maxbounds = rectangle.GetRenderArea();
				}

				foreach (ShapePrimitive primitive in Primitives)
				{
					if (!primitive.UsesOwnerStyle)
					{
						Style style = primitive.Style;
						if (primitive.Style.OutlineProperties.JoinStyle != this.Style.OutlineProperties.JoinStyle
							|| primitive.Style.OutlineProperties.Rounding != this.Style.OutlineProperties.Rounding
						    || primitive.Style.OutlineProperties.Weight.Weight > this.Style.OutlineProperties.Weight.Weight)
						{
							Rectangle2D geometry = primitive.Geometry.Bounds;
							geometry.Offset(this.ShapeRectangle.Location);
							using (ElementRectangle rectangle = new ElementRectangle(geometry))
							{
								rectangle.ProxyOwner = this;
								rectangle.Style = style;
								maxbounds.Union(rectangle.GetRenderArea());
							}
							continue;
						}
						if (primitive.Geometry is TextBlock && !primitive.Style.TextProperties.Margins.IsEmpty)
						{
							using (ElementParagraphText rectangle = new ElementParagraphText(primitive.Geometry.Clone() as ParagraphText))
							{
								rectangle.ProxyOwner = this;
								rectangle.Style = style;
								maxbounds.Union(rectangle.GetRenderArea());
							}
						}
					}
				}
				this.Cache.Add("RenderArea_None", maxbounds, true);
				// Only a null point type returns the computed value directly. Otherwise the base
				// builds its result using the cache.
				if (elementPointType == null) return maxbounds;
			}
			return base.GetRenderArea(elementPointType, selected);
		}


		protected internal override bool HasOpenShapeGeometry()
		{
			foreach (ShapePrimitive primitive in Primitives)
				if (primitive.Visible && primitive.Geometry is IGeometry1DPrimitive && !(primitive.Geometry as IGeometry1DPrimitive).Closed) return true;
			return false;
		}


		/// <summary>
		/// Determines whether the specified point specified later is inside the shape object.
		/// </summary>
		/// <param name="point">A point to examine (relative to the object owning container).</param>
		/// <returns>-1 if not found of the index of primitive within the point.</returns>
		public int HitTestContainedPrimitive(Point2D point)
		{
            return HitTestContainedPrimitive(point, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty);
		}


		/// <summary>
		/// Determines whether the specified point specified later is inside the shape object.
		/// </summary>
		/// <param name="point">A point to examine (relative to the object owning container).</param>
		/// <param name="padWidth">Used tolerance.</param>
		/// <returns>-1 if not found of the index of primitive within the point.</returns>
		public virtual int HitTestContainedPrimitive(Point2D point, IMeasurementUnit padWidth)
		{
			// The point is made relative to the shape position in page coordinates, matching the
			// primitives' local geometry.
			Point2D shapePosition =  GetTransformedVector(ShapeRectangle.Location);
			shapePosition = (Point2D)CoordinateConverter.ContainerToPage(this, (Size2D)shapePosition);
			point -= shapePosition;

			// Returns the lowest index among visible primitives that are hit. Invisible primitives
			// are never hit.
			for (int i = 0; i < Primitives.Count; i ++)
			{
				if (Primitives[i].Visible)
				{
					IGeometryPrimitive origGeometry = Primitives[i].Geometry;
					IGeometryPrimitive geometry = GetTransformedGeometryPrimitive(origGeometry);
					bool hitFound = HitTestGeometryPrimitive(geometry, point, padWidth);
					// Transformed geometry is disposed only when it is a new object, never the
					// primitive's own geometry.
					if (geometry is IDisposable && geometry != origGeometry) (geometry as IDisposable).Dispose();
					if (hitFound)
						return i;
				}
			}

			return -1;
		}


		/// <summary>
		/// Hooks the collection changing events on shape primitives.
		/// </summary>
		protected void HookPrimitivesEvents()
		{
			if (primitives != null)
			{
				primitives.CollectionChanging += new CollectionChangeEventHandler(OnPrimitivesCollectionChanging);
				primitives.CollectionChanged += new CollectionChangeEventHandler(OnPrimitivesCollectionChanged);
			}
		}


		/// <summary>
		/// Moves the element by the specified offset.
		/// </summary>
		/// <param name="offsetX">The unit-based measurement by which to move this element horizontally.</param>
		/// <param name="offsetY">The unit-based measurement by which to move this element vertically.</param>
		/// <returns>True if the element was successfully moved by the specified offset, false if not.</returns>
		public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
		{
			// A zero offset succeeds without calling CanMove.
			if (offsetX.Value != 0 || offsetY.Value != 0)
			{
				if (!CanMove(offsetX, offsetY)) return false;
				// The offset is converted into the shape's local, untransformed space because
				// ShapeRectangle is stored there.
				Point2D offset = GetInvertedVector(new Point2D(offsetX, offsetY));
				Rectangle2D rc = ShapeRectangle;
				rc.Offset(offset);
				// Moving does not change shape-local geometry, so cached geometry is kept across
				// this rectangle change. It is reset in finally.
				KeepCachedGeometryOnMove = true;
				try
				{
					this.ShapeRectangle = rc;
				}
				finally
				{
					KeepCachedGeometryOnMove = false;
				}
			}
			return true;
		}


		protected override bool NeedInitializeCoordinates()
		{
			return false;
		}


		/// <summary>
		/// Offsets ShapePrimitive objects in the Primitives collection by the specified amount.
		/// </summary>
		/// <param name="offsetValue">A Point2D value that defines the distance to offset the shape's contents by.</param>
		public void OffsetContents(Point2D offsetValue)
		{
			if (!offsetValue.IsEmpty)
			{
				Primitives.DelayCollectionChangedEvent(true, true);
				try
				{
					int count = Primitives.Count;
					for (int i = 0; i < count; i ++)
					{
						ShapePrimitive primitive = Primitives[i];
						// Offsetting a boxed value-type geometry would change only a copy. It is
						// cloned, offset and assigned back so the primitive sees the change.
						if (primitive.Geometry.GetType().IsValueType)
						{
							IGeometryPrimitive geom = (IGeometryPrimitive)primitive.Geometry.Clone();
							geom.Offset(offsetValue);
							primitive.Geometry = geom;
						}
						else primitive.Geometry.Offset(offsetValue);
					}
				}
				finally
				{
					Primitives.DelayCollectionChangedEvent(false, true);
				}
			}
		}


		/// <summary>Handles notification that a new primitive is added to the shape.</summary>
		/// <param name="primitive">Added primitive.</param>
		protected virtual void OnAddShapePrimitive(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements)
			{
				// The first primitive added to an empty shape sets the rectangle from its bounds
				// and is moved to 0,0. Later additions leave the rectangle unchanged.
				if (ShapeRectangle.IsEmpty)
				{
                    Rectangle2D rc = primitive.Geometry.Bounds;
					this.ShapeRectangle = rc;
					OffsetContents(-rc.Location);
				}
			}
		}


		protected override void OnAddToDiagram(Document document)
		{
			base.OnAddToDiagram(document);
			needUpdateTextPrimitives = true;
		}


		/// <summary>
		/// Performs the task of building the element using the given template.
		/// </summary>
		/// <param name="template">The Template object to get information.</param>
		protected override void OnBuildElementFromTemplate(Template template)
		{
			if (this.Page == null) throw new InvalidOperationException("Element must be inserted on page before building from template");

			ElementClipping clipping = template.DocumentClipping as ElementClipping;
			// A template holding a single element whose type this class derives from is built by
			// the base. Anything else is pasted and combined into this shape.
			if (clipping.Elements.Count == 1 && GetType().IsSubclassOf(clipping.Elements[0].Element.GetType()))
			{
				base.OnBuildElementFromTemplate(template);
				return;
			}

			// The lock is lifted so the primitives can be cleared and replaced, then restored.
			bool oldLock = Locked;
			Locked = false;

			this.Primitives.Clear();
			this.ShapeRectangle = Rectangle2D.Empty;
			int count = this.Page.Elements.Count;
			ArrayList elementsList = clipping.PasteToPage(this.Page, ref count);
			SimpleElementCollection elements = new SimpleElementCollection(elementsList);
			if (elements.Count == 1) elements[0].ClearTransforms();
			this.Combine(elements, true);
			if (elements.Count == 1)
			{
				// Copying the template element's data would overwrite the name, so it is kept.
				string name = Name;
                Element.CopyInternalData(clipping.Elements[0].Element, this);
				Name = name;
				// style caching tmp values has not been properly set yet
				// so we need to update text properties excplicitely
				if (elements[0] is ElementArtisticText || elements[0] is ElementParagraphText)
					Text = string.Empty;
			}

			Locked = oldLock;

			if (Tooltip.Length == 0)
			{
				if (template.TemplateInfo.Description != null && template.TemplateInfo.Description.Length > 0)
					Tooltip = template.TemplateInfo.Description;
				else if (template.TemplateInfo.Title != null && template.TemplateInfo.Title.Length > 0)
					Tooltip = template.TemplateInfo.Title;
				else Tooltip = template.Name;
			}

			// Pasted elements were detached by the combine. They are queued for deferred disposal,
			// not disposed here.
			foreach (Element element in elementsList)
			{
				DisposableObjects.AddDisposableObject(this.ProxyOwner == null ? Root : this, element, false);
			}
		}


		protected override bool OnCheckCanAssignToTemplate(Template template, out string message)
		{
			message = null;
			ElementClipping clipping = template.DocumentClipping as ElementClipping;
			// Assignment is always allowed, except a single-element subclass template, which
			// defers to the base check.
			return clipping.Elements.Count != 1 || !GetType().IsSubclassOf(clipping.Elements[0].Element.GetType()) || base.OnCheckCanAssignToTemplate (template, out message);
		}


		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To shape' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To shape' item.")]
		private void OnContextMenuToShapeClicked(object sender, EventArgs e)
		{
            Guid diagramId = Guid.Empty;
            bool bReopenLayout = false;
            IElementContainer section = this.Container;
			Page page = this.Page;
            if (ContextMenuObjects.Count > 1)
	        {
                diagramId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(diagramId, "Convert to shape elements", "Convert custom elements to shape elements");
				// Layout updates are suspended for big batches: over 30 objects, or over 10 that
				// are more than half the container. For example, 12 of 20 elements qualifies, but
				// 12 of 40 does not.
				bReopenLayout = ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > section.Elements.Count / 2 && ContextMenuObjects.Count > 10);
				if (bReopenLayout)
				{
					section.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
	        }

	        // Each conversion runs inside one atomic action when several objects are selected, so
	        // it undoes as a single step.
	        foreach (Shape shape in ContextMenuObjects)
			{
				if (shape.CanBeConverted() && !shape.GetType().Equals(typeof(Shape)))
					ElementFunctionality.ConvertToShape(shape, true);
			}

	        if (ContextMenuObjects.Count > 1)
	        {
				if (bReopenLayout)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					section.EndUpdate(true, false, true);
				}
                ActionUtility.RaiseEndAtomicActionEvent(diagramId, false);
	        }
		}


		protected override void OnMouseLeave(DiagramMouseEventArgs e)
		{
			SetMouseOverPrimitive(null);
			base.OnMouseLeave (e);
		}


		protected override void OnMouseMove(DiagramMouseEventArgs e)
		{
			base.OnMouseMove (e);
			// The hovered primitive drives the tooltip. Leaving the shape clears it.
			int primOverIndex = HitTestContainedPrimitive(e.DiagramPoint);
			if (primOverIndex != -1)
				SetMouseOverPrimitive(Primitives[primOverIndex]);
			else SetMouseOverPrimitive(null);
		}


		protected override void OnPageScaleChanged()
		{
			// During loading DeserializeData syncs text itself, so no deferred update is queued.
			if (!Deserializing) needUpdateTextPrimitives = true;
			base.OnPageScaleChanged ();
		}


		/// <summary>
		/// Generates the CollectionChanged event for the Primitives collection.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A CollectionChangeEventArgs that contains the event data.</param>
		protected virtual void OnPrimitivesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!Deserializing && !CombiningElements)
			{
				// Only adds, removes and a whole-collection refresh invalidate caches. A refresh
				// naming one item does not.
				if (e.Action == CollectionChangeAction.Add || e.Action == CollectionChangeAction.Remove || e.Action == CollectionChangeAction.Refresh && e.Element == null)
				{
					Cache.Remove("Bounds", false);
					Cache.Remove("ElementGeometry", true);
					Cache.Remove("RenderArea", true);
					Cache.Remove("HitTestArea", true);
					RaiseRenderAreaChangedEvent();
				}
			}
			// The property change is raised even while loading or combining, unlike the cache
			// work.
			RaisePropertyChangedEvent("Primitives");
		}


		/// <summary>
		/// Generates the CollectionChanging event for the Primitives collection.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A CollectionChangeEventArgs that contains the event data.</param>
		protected virtual void OnPrimitivesCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Primitives");

			if (!Deserializing && !CombiningElements)
			{
				if (e.Action == CollectionChangeAction.Add || e.Action == CollectionChangeAction.Remove || e.Action == CollectionChangeAction.Refresh && e.Element == null)
					RaiseRenderAreaChangingEvent();
			}
		}


		/// <summary>Handles notification that a new primitive will be removed of the shape.</summary>
		/// <param name="primitive">Removed primitive.</param>
		protected virtual void OnRemoveShapePrimitive(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveGeometryChanged(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveGeometryChanging(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveStyleChanged(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveStyleChanging(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveVisibilityChanged(ShapePrimitive primitive)
		{
		}


		protected virtual void OnShapePrimitiveVisibilityChanging(ShapePrimitive primitive)
		{
		}


		/// <summary>
		/// Handles notification that this element style property has been changed.
		/// </summary>
		/// <param name="sender">The sender of this notification.</param>
		/// <param name="e">The value changed event argument.</param>
		protected override void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (!Deserializing)
			{
				BaseStyleProperty property = e.Source;
				if (property is IBasicTypeStyleProperty && (property as IBasicTypeStyleProperty).IsLocal && BaseStyleProperty.IsDescendantStyleProperty(this.Style, property))
				{
					object newValue = (property as IBasicTypeStyleProperty).Current;
					ArrayList parentNames = new ArrayList();
					// build the list of parent names
					for (BaseStyleProperty parent = property; parent.Parent != null; parent = parent.Parent)
						parentNames.Add(parent.Name);

					// go through visual shape primitives and update all property of the same name in primitive styles
					// the names of each parent are appended
					foreach (ShapePrimitive primitive in this.Primitives)
					{
						// if the primitive does not have an own style do nothing as it obviously
						// belogs to another element which style controlling this style has been changed
						if (primitive.Style != null)
						{
							BaseStyleProperty newProperty = primitive.Style;
							for (int i = parentNames.Count - 1; i >= 0; i--)
							{
								string pname = parentNames[i] as string;
								PropertyInfo pinfo = newProperty.GetType().GetProperty(pname);
								// A primitive style missing a property on the path throws rather
								// than skipping.
								if (pinfo == null) throw new Exception("Failed to find style property " + pname);
								if (i > 0) newProperty = pinfo.GetValue(newProperty, null) as BaseStyleProperty;
								else pinfo.SetValue(newProperty, newValue, null);
							}
						}
					}
				}
				// Text-related changes re-sync text primitives. A colour-only change is skipped
				// because it does not affect layout.
				if (e.Source.Parent is TextProperties)
					if (!(e.Source is IBasicTypeStyleProperty) || !((e.Source as IBasicTypeStyleProperty).Current is Color))
						UpdateContainedTextPrimitives();
			}
			base.OnStyleChanged (sender, e);
			// Paired with OnStyleChanging. While set, shared-style primitives skip their own
			// change notifications.
			changingStyle = false;
		}


		protected override void OnStyleChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			changingStyle = true;
			base.OnStyleChanging (sender, e);
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape that a primitive has been removed.
		/// </summary>
		/// <param name="primitive">Removed shape primitive.</param>
		internal void RemoveShapePrimitive(ShapePrimitive primitive)
		{
			if (!Deserializing) SavedGeometryForScaling = null;
			OnRemoveShapePrimitive(primitive);
			// The owner is cleared only if it still points here, so a primitive already moved to
			// another shape keeps its new owner.
			if (primitive.Owner == this) primitive.Owner = null; // a help hack - since the hooked event puts the primitive on that page back to its collection...
		}


		/// <summary>
		/// Scales the element by the specified horizontal and vertical factors relative to a specified location of reference.
		/// </summary>
		/// <param name="scaleX">The factor by which to scale this shape horizontally.</param>
		/// <param name="scaleY">The factor by which to scale this shape vertically.</param>
		/// <param name="point">The point through which this line will be scaled. (relative to the container)</param>
		/// <returns>True if the shape was successfully scaled by the specified factors, false if not.</returns>
		public override bool Scale(float scaleX, float scaleY, Point2D point)
		{
			// An empty shape or a scale of 1 on both axes reports success without any work or
			// check.
			if (Primitives.Count == 0) return true;
			if (scaleX == 1 && scaleY == 1) return true;
			if (!CanScale(scaleX, scaleY, point)) return false;

			// A snapshot of the rectangle and every primitive geometry is taken only once, and
			// only while the size is non-empty. It lets the Size setter rebuild the shape after it
			// has been scaled down to nothing.
			if (SavedGeometryForScaling == null
				&& !Width.IsEmpty && !Height.IsEmpty)
			{
				Hashtable newHash = new System.Collections.Hashtable();
				newHash[this] = this.ShapeRectangle;
				foreach (ShapePrimitive pr in this.Primitives)
					newHash[pr] = pr.Geometry.Clone() as IGeometryPrimitive;
				SavedGeometryForScaling = newHash;
			}

			// The rectangle lives in local coordinates, so the container-relative reference point
			// is converted first.
			point = GetInvertedPoint(point); // we are working in scaling the shape rectangle itself which is in local coordinates
			Rectangle2D r = ShapeRectangle;
			r.Scale(scaleX, scaleY, point);
			this.ShapeRectangle = r;
			// Collection notifications are batched so that scaling n primitives raises one change
			// instead of n.
			Primitives.DelayCollectionChangedEvent(true, true);
			try
			{
				int count = Primitives.Count;
				for (int i = 0; i < count; i ++)
					Primitives[i].Scale(scaleX, scaleY);
			}
			finally
			{
				Primitives.DelayCollectionChangedEvent(false, true);
			}
			return true;
		}


		/// <summary>Serializes the data part for the element.</summary>
		/// <param name="archive">Archive to write to.</param>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			// version 1.0.0.1 - added SavedGeometryForScaling serialization
			// version 1.0.0.2 - added UseFrameAsHitTestArea serialization
			archive.WriteVersion(1, 0, 0, 2);

			archive.WriteObject(Primitives);

			int hashCount = SavedGeometryForScaling == null ? 0 : SavedGeometryForScaling.Count;
			archive.Write(hashCount);
			// Same layout as DeserializeData: index -1 writes the shape rectangle keyed by this,
			// and indices 0..hashCount-2 write the primitives in collection order. The reader maps
			// entries back by position, so the order must not change.
			for (int i = -1; i < hashCount-1; i++)
			{
				if (i == -1)
					DomSerializationHelper.WriteRectangle2D(archive, (Rectangle2D)SavedGeometryForScaling[this]);
				else
				{
					ShapePrimitive pr = Primitives[i];
					archive.WriteObject((IGeometryPrimitive)SavedGeometryForScaling[pr]);
				}
			}

			archive.Write(UseFrameAsHitTestArea);
		}


		/// <summary>Serializes the object info part for the element.</summary>
		/// <param name="archive">Archive to write to.</param>
		[Description("Serializes the object info part for the element.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			base.SerializeObjectInfo(archive);

			// version 1.0.0.1 - added locked flag
			archive.WriteVersion(1, 0, 0, 1);

			DomSerializationHelper.WriteRectangle2D(archive, shapeRect);
			archive.Write(locked);
		}


		protected virtual void SetMouseOverPrimitive(ShapePrimitive primitive)
		{
			if (mouseOverPrimitive != primitive)
			{
				mouseOverPrimitive = primitive;
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a geometry change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveGeometryChanged(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements)
			{
				Cache.Remove("Bounds", false);
				Cache.Remove("ElementGeometry", true);
				Cache.Remove("RenderArea", true);
				Cache.Remove("HitTestArea", true);
				OnShapePrimitiveGeometryChanged(primitive);
				RaiseRenderAreaChangedEvent();
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a geometry change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveGeometryChanging(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements)
			{
				RaiseRenderAreaChangingEvent();
				OnShapePrimitiveGeometryChanging(primitive);
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a style change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveStyleChanged(ShapePrimitive primitive)
		{
			// A primitive that shares the owner style is ignored during an owner style change,
			// since the shape raises that change itself.
			if (!Deserializing && !CombiningElements && (!primitive.UsesOwnerStyle || !changingStyle))
			{
				Cache.Remove("Bounds", false);
				Cache.Remove("ElementGeometry", true);
				Cache.Remove("RenderArea", true);
				Cache.Remove("HitTestArea", true);
				OnShapePrimitiveStyleChanged(primitive);
				RaiseRenderAreaChangedEvent();
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a style change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveStyleChanging(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements && (!primitive.UsesOwnerStyle || !changingStyle))
			{
				RaiseRenderAreaChangingEvent();
				OnShapePrimitiveStyleChanging(primitive);
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a visibility change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveVisibilityChanged(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements)
			{
				Cache.Remove("Bounds", false);
				Cache.Remove("ElementGeometry", true);
				// With the frame used as hit area, visibility does not change the hit area, so
				// that cache is kept.
				if (!UseFrameAsHitTestArea) Cache.Remove("HitTestArea", true);
				OnShapePrimitiveVisibilityChanged(primitive);
				RaiseRenderAreaChangedEvent();
			}
		}


		/// <summary>
		/// Internal method used by ShapePrimitive class to notify the owning shape about a visibility change of a primitive.
		/// </summary>
		/// <param name="primitive">Affected shape primitive.</param>
		internal void ShapePrimitiveVisibilityChanging(ShapePrimitive primitive)
		{
			if (!Deserializing && !CombiningElements)
			{
				RaiseRenderAreaChangingEvent();
				OnShapePrimitiveVisibilityChanging(primitive);
			}
		}
        
        public void Trim(bool includeInvisiblePrimitives)
		{
			Rectangle2D trnsRect = Rectangle2D.Empty;
			foreach (ShapePrimitive primitive in Primitives)
			{
				// Passing false lets invisible primitives lie outside the resulting rectangle.
				if (includeInvisiblePrimitives || primitive.Visible)
				{
					Rectangle2D rect = primitive.Geometry.Bounds;
					trnsRect.Union(rect);
				}
			}

			// For example, primitives spanning 5,3 to 25,13 inside a rectangle at 100,50 are
			// shifted by -5,-3. The rectangle becomes 105,53 with size 20x10, so nothing moves on
			// the page.
			Point2D offset = new Point2D(trnsRect.Left, trnsRect.Top);
			OffsetContents(-offset);
			ShapeRectangle = new Rectangle2D(shapeRect.Location + offset, trnsRect.Size);
		}


		/// <summary>
		/// Unhooks the collection changing events on shape primitives.
		/// </summary>
		protected void UnhookPrimitivesEvents()
		{
			if (primitives != null)
			{
				primitives.CollectionChanging -= new CollectionChangeEventHandler(OnPrimitivesCollectionChanging);
				primitives.CollectionChanged -= new CollectionChangeEventHandler(OnPrimitivesCollectionChanged);
			}
		}


		/// <summary>
		/// Updates any text primitive with respect to the page scaling, text alignment and wrapping properties.
		/// </summary>
		protected void UpdateContainedTextPrimitives()
		{
			foreach (ShapePrimitive primitive in primitives)
			{
				if (primitive.Geometry is ParagraphText)
				{
					ParagraphText currentPrimalGeometry = (primitive.Geometry as ParagraphText);
					TextProperties props = primitive.Style != null ? primitive.Style.TextProperties : this.Style.TextProperties;
					currentPrimalGeometry.Font = props.Font;
					// Paragraph text follows the page scale, or no scale when the shape is not on
					// a page.
					currentPrimalGeometry.FontScale = this.Page != null ? this.Page.PageSize.Scale : IxdaLio.DrariRix.Scale.NoScale;
					currentPrimalGeometry.Format = props.GetStringFormat();
				}
				else if (primitive.Geometry is ArtisticText)
				{
					ArtisticText primalGeometry = (primitive.Geometry as ArtisticText);
					TextProperties props = primitive.Style != null ? primitive.Style.TextProperties : this.Style.TextProperties;
					primalGeometry.Font = props.Font;
				}
			}
		}
		#endregion
		#endregion

		#region Properties
		#region ** public

		/// <summary>
		/// This element supports all built-in capabilities.
		/// </summary>
		[ReadOnly(true)]
		[Category("Behavior")]
		[Recordable(false)]
		[Description("The read-only set of flags that define built-in capabilities of this element.")]
		public override ElementCapabilities Capabilities
		{
			get { return ElementCapabilities.CanDoAll; }
		}


		/// <summary>
		/// Internal property. When set to true the underlying mechanism of shape handling collection changing events is changed so that
		/// all events are deffered until this property is set to false. Also ShapeChanged event will be raised only once, at the end of notification.
		/// </summary>
		[Browsable(false), Recordable(true)]
		private bool CombiningElements
		{
			get { return combiningElements; }
			set
			{
				if (combiningElements != value)
				{
					// On leaving combine mode, caches and the scaling snapshot are cleared and
					// delayed collection events are flushed. On entering, the delay starts after
					// the property events.
					if (!value)
					{
						Cache.Remove("Bounds", false);
						Cache.Remove("ElementGeometry", true);
						Cache.Remove("RenderArea", true);
						Cache.Remove("HitTestArea", true);
						SavedGeometryForScaling = null;
						Primitives.DelayCollectionChangedEvent(false, true);
					}
					RaisePropertyChangingEvent("CombiningElements");
					combiningElements = value;
					RaisePropertyChangedEvent("CombiningElements");
					if (value) Primitives.DelayCollectionChangedEvent(true, true);
				}
			}
		}
		/// <summary>
		/// The frame is the shape rectangle in local, untransformed coordinates.
		/// </summary>
		[Recordable(false), Browsable(false)]
		protected internal override Rectangle2D FrameRectangle
		{
			get { return ShapeRectangle; }
		}


		/// <summary>Gets a value that specifies whether the shape is in a locked state. When a shape is locked then all contained primitives are prevented from being removed and new primitives are not allowed to be added. Also locked shape is prevented from being decomposed.</summary>
		[Recordable(true)]
		[Description("Flag that specifies whether the shape is in a locked state. When a shape is locked then all contained primitives are prevented from being removed and new primitives are not allowed to be added. Also locked shape is prevented from being decomposed.")]
		[Category("Behavior")]
		public virtual bool Locked
		{
			get { return locked; }
			set
			{
				if (locked != value)
				{
					RaisePropertyChangingEvent("Locked");
					locked = value;
					RaisePropertyChangedEvent("Locked");
				}
			}
		}


		[Browsable(false)]
		protected ShapePrimitive MouseOverPrimitive
		{
			get { return mouseOverPrimitive; }
		}


		/// <summary>
		/// Gets a collection of ShapePrimitive objects contained within this element.
		/// </summary>
		[Description("The collection of shape primitives contained within this element.")]
		[Category("Data")]
		[MergableProperty(false)]
		[InvalidateOnChanging(true)]
		[InvalidateOnChanged(true)]
		[Hookable(true)]
		public ShapePrimitiveCollection Primitives
		{
			get
			{
				// Text primitives are re-synced lazily on the first read after the shape joins a
				// diagram or the page scale changes. The check avoids this while disposing.
				if (needUpdateTextPrimitives && !Disposed && !Disposing)
				{
					needUpdateTextPrimitives = false;
					UpdateContainedTextPrimitives();
				}
				return primitives;
			}
		}


		/// <summary>
		/// Internal property. Gets or sets the geometry hashtable to be used for scaling or
		/// null if we need to recalculate and save the geometry.
		/// </summary>
		[Hookable(false)]
		[Recordable(true)]
		protected System.Collections.Hashtable SavedGeometryForScaling
		{
			get { return savedGeometryForScaling; }
			set
			{
				if (savedGeometryForScaling != value)
				{
					RaisePropertyChangingEvent("SavedGeometryForScaling");
					if (savedGeometryForScaling != null)
					{
						// Old snapshot geometries are passed to deferred disposal rather than
						// disposed at once, because undo recording or a clone may still hold the
						// same table.
						foreach (IGeometryPrimitive p in savedGeometryForScaling.Values)
							if (p is IDisposable) DisposableObjects.AddDisposableObject(this.ProxyOwner == null ? this.Root : this, p as IDisposable, false);
					}
					savedGeometryForScaling = value;
					RaisePropertyChangedEvent("SavedGeometryForScaling");
				}
			}
		}
		[Recordable(true), RecordingCollapsible(true)]
		protected virtual Rectangle2D ShapeRectangle
		{
			get { return shapeRect; }
			set
			{
				if (this.shapeRect != value)
				{
					RaisePropertyChangingEvent("ShapeRectangle");
					RaiseSizePositionChangingEvent();
					shapeRect = value;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("ShapeRectangle");
				}
			}
		}


		/// <summary>
		/// Gets the shape type of this element object.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			// this element has a two-dimensional shape
			get { return ElementShapeType.TwoDimensional; }
		}


		/// <summary>Gets or sets the position and size of the element in logical page coordinates.</summary>
		public override Size2D Size
		{
			get { return base.Size; }
			set
			{
				bool someEmpty = false;
				if (this.Size != value)
				{
					if (this.SavedGeometryForScaling != null && (Width.IsEmpty || Height.IsEmpty))
					{
						Rectangle2D srcRect = (Rectangle2D)this.SavedGeometryForScaling[this];
						// When width or height has collapsed to empty, scaling has lost the
						// primitive geometry. The snapshot taken before the first scale is
						// restored around the current centre before the new size is applied.
						ShapeRectangle = Rectangle2D.FromCenter(ShapeRectangle.Center, srcRect.Size);

						foreach (ShapePrimitive pr in this.Primitives)
						{
							IGeometryPrimitive itr = pr.Geometry;
							// A value-type geometry returned by the getter is a copy. It must be
							// reassigned, whereas a reference geometry is overwritten in place
							// with CopyFrom.
							if (itr.GetType().IsValueType)
							{
								pr.Geometry = (IGeometryPrimitive)SavedGeometryForScaling[pr];
							}
							else
							{
								itr.CopyFrom((IGeometryPrimitive)SavedGeometryForScaling[pr]);
							}
						}
					}
					// The snapshot is dropped only when the new size has both dimensions
					// non-empty. Sizing to an empty dimension keeps it, so a later resize can
					// still restore the geometry.
					someEmpty = !value.Width.IsEmpty && !value.Height.IsEmpty;
				}
				base.Size = value;
				if (someEmpty) SavedGeometryForScaling = null;
			}
		}


		/// <summary>
		/// Gets or sets the tooltip data associated with this element. Note that tooltip is calculated by taking the most specific tooltip available taking the ones of associated primitives and other sub-objects.
		/// </summary>
		[Recordable(true)]
		public override string Tooltip
		{
			get
			{
				string tooltip = string.Empty;
				// The hovered primitive's tooltip overrides the shape's own tooltip when it is
				// non-empty.
				if (MouseOverPrimitive != null)
					tooltip = MouseOverPrimitive.Tooltip;
				if (tooltip.Length == 0)
					tooltip = base.Tooltip;
				return tooltip;
			}
			set
			{
				base.Tooltip = value;
			}
		}


		/// <summary>
		/// Gets or sets the unit of measurement of the element.
		/// </summary>
		public override IxdaLio.DrariRix.Measurement.MeasurementUnitType UnitType
		{
			get { return base.UnitType; }
			set
			{
				RaisePropertyChangingEvent("UnitType");

				base.UnitType = value;
				shapeRect.SetUnitType(value);
				// Batched with the flag false, unlike the other batches in this class, so the
				// deferred change is raised differently here.
				Primitives.DelayCollectionChangedEvent(true, false);
				foreach (ShapePrimitive primitive in Primitives)
				{
					// Same value-type rule as OffsetContents: the changed copy must be stored back
					// into the primitive.
					if (primitive.Geometry.GetType().IsValueType)
					{
						IGeometryPrimitive geo = primitive.Geometry;
						geo.SetUnitType(value);
						primitive.Geometry = geo;
					}
					else primitive.Geometry.SetUnitType(value);
				}
				Primitives.DelayCollectionChangedEvent(false, false);
				RaisePropertyChangedEvent("UnitType");
			}
		}


		[Browsable(false), Hookable(false), Recordable(false)]
		public bool UseFrameAsHitTestArea
		{
			get
			{
				if (useFrameAsHitTestArea == -1)
				{
					// The flag is tri-state: -1 means "not yet known" and is resolved lazily on
					// first read from the primitive bounds. The result is then cached as 1 or 0
					// until the setter or a clone changes it.
					useFrameAsHitTestArea = CheckPrimitivesBounds() ? 1 : 0;
				}
				return useFrameAsHitTestArea == 1;
			}
			set
			{
				if (useFrameAsHitTestArea != (value ? 1 : 0))
				{
					RaisePropertyChangingEvent("UseFrameAsHitTestArea");
					this.Cache.Remove("HitTestArea", true);
					useFrameAsHitTestArea = value ? 1 : 0;
					RaisePropertyChangedEvent("UseFrameAsHitTestArea");
				}
			}
		}
		#endregion
		#endregion

		#region ** fields

		private bool changingStyle;
		/// <summary>
		/// Flag used by CombiningElements property.
		/// </summary>
		private bool combiningElements;

		/// <summary>
		/// Stores the value for Locked property.
		/// </summary>
		private bool locked;

		/// <summary>
		/// The primitive over which the mouse is positioned.
		/// </summary>
		private ShapePrimitive mouseOverPrimitive;

		private bool needUpdateTextPrimitives;

		private ShapePrimitiveCollection primitives;

		private Hashtable savedGeometryForScaling;
		private Rectangle2D shapeRect;

		private int useFrameAsHitTestArea;
        #endregion


    }
}
