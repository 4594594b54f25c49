/*
 * Defines a routing connector: a routed line element that connects elements and degrades to a
 * plain straight line whenever its container has no routing engine. The geometry, routing-point
 * and control-point overrides all test the same condition (a container exists but has no
 * RoutingEngine) and then either build a single start-to-end line or defer to the routed base
 * behaviour. When the container's routing engine changes, the connector reroutes or marks its
 * geometry stale, then rebuilds its control points. Text drawing positions the label at the start,
 * midpoint or end of the routed path and rotates the requested alignment to suit the segment's
 * direction. The context menu offers conversion to cardinal curve or line connectors, batching
 * multi-selection conversions into one atomic action.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// An abstract base class that represents connector elements. A connector 
	/// element is an element that can be inserted at any time and connected 
	/// functionally via link sides (see the ConnectorSettings and LinkSide classes) in any way 
	/// to or between element(s). Connectors need to derive from this class, 
	/// implement their own geometry primitive and link side initialization 
	/// routines and need to invoke LinkSideManager.DoParse(...) for all their link 
	/// sides when necessary.
	/// </summary>
	[Description("Routing connector")]
	public class RoutingConnector : ElementRoutingLine, IConnector, ICloneable
	{
		#region Construction and destruction

		/// <summary>
		/// Constructor.
		/// </summary>
		public RoutingConnector() 
			: base()
		{
		}

		/// <summary>
		/// Serialization constructor.
		/// </summary>
		[Description("Constructor.")]
		protected RoutingConnector(StructuredDeserializationArchive archive)
			: base (archive)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="startPoint">The start point of the RoutingConnector.</param>
		/// <param name="endPoint">The end point of the RoutingConnector.</param>
		public RoutingConnector(Point2D startPoint, Point2D endPoint)
			: base(startPoint, endPoint)
		{
		}

		#endregion Construction and destruction

		#region Overrides

		/// <summary>
		/// Completes the context menu that can appear upon a MouseRightButtonUp event.
		/// </summary>
		/// <param name="activeObjects">An IList interface that contains references to the elements affected by the call.</param>
		/// <param name="context">Specifies the context of the context menu.</param>
		/// <param name="interactiveLogicalLocation">The interactive logical location of the context menu.</param>
		/// <param name="menu">The menu to be completed.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			// The base class fills the menu first, so its items end up below the conversion items
			// inserted here at the top.
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			// Only the Element context gets conversion items; other contexts keep the base menu
			// unchanged.
			switch (context)
			{
				case ContextMenuContext.Element:
					// Insertion index for the next item; the new items go to positions 0, 1, ...
					// ahead of any existing ones.
					int i = 0;
					// Recorded before anything is added, so a separator is only needed when the
					// base menu already has items.
					bool bSeparator = menu.MenuItems.Count > 0;

					bool bRconvertAllowed = CanBeConverted();

					// For a multi-selection, conversion is offered only if every selected object
					// is a RoutingConnector and at least one of them (or this connector) can be
					// converted; any other element type disables it and ends the scan.
					if (ContextMenuObjects.Count > 1)
					{
						foreach (object o in ContextMenuObjects)
						{
							if (!(o is RoutingConnector))
							{
								bRconvertAllowed = false;
								break;
							}
							else
							{
								if (!bRconvertAllowed && (o as RoutingConnector).CanBeConverted())
								{
									bRconvertAllowed = true;
									bool b = (o as RoutingConnector).StartPoint != (o as RoutingConnector).EndPoint;
								}
							}
						}
					}

					// Both conversion items are added together, so i is either 0 or 2 afterwards.
					if (bRconvertAllowed)
					{
						menu.MenuItems.Add(i, new MenuItem("To cardinal curve connector", new EventHandler(OnContextMenuToCardinalCurveConnectorClicked))); i++;
						menu.MenuItems.Add(i, new MenuItem("To line connector", new EventHandler(OnContextMenuToLineConnectorClicked))); i++;
					}

					// The separator lands at index i, between the new conversion items and the
					// base items below them; with no new items or an empty base menu it is
					// skipped.
					if (bSeparator && i > 0)
					{
						menu.MenuItems.Add(i, new MenuItem("-")); i++;
					}
					break;
			}
		}

		/// <summary>
		/// Draws the text of the routing element for the specified engine.
		/// </summary>
		/// <param name="engine">The render engine.</param>
		protected internal override void DrawText(IRenderEngine engine)
		{
			// Without a routing engine the connector is a straight line, so the base text layout
			// applies; a null Container takes the routed path below.
			if (Container != null && Container.RoutingEngine == null)
				base.DrawText(engine);
			else
			{ 
				IRenderGraphics graphics = engine.Graphics;
				// Text is not drawn in the shadow pass, and empty text needs no layout.
				if (graphics.RenderShadow || Text.Length == 0)
					return;

				// rect starts as the frame and is reshaped around the anchor point below;
				// FrameRectangle itself is not modified.
				Rectangle2D rect = FrameRectangle;
				// Minimum box sizes scale with the font size; for a 10 pt font minHeight is 1000
				// pt and minWidth 30 pt, each raised to the frame's own height or width if that is
				// larger.
				MeasurementUnit minHeight = 100.0 * new MeasurementUnit(graphics.TextProperties.Font.SizeInPoints, MeasurementUnitType.Point);
				minHeight = minHeight > FrameRectangle.Height ? minHeight : FrameRectangle.Height;
				MeasurementUnit minWidth = 3.0 * new MeasurementUnit(graphics.TextProperties.Font.SizeInPoints, MeasurementUnitType.Point);
				minWidth = minWidth > FrameRectangle.Width ? minWidth : FrameRectangle.Width;
				// A zero-width frame (a vertical connector) also uses the frame height as its
				// width floor.
				if (FrameRectangle.Width.IsEmpty)
					minWidth = minWidth > FrameRectangle.Height ? minWidth : FrameRectangle.Height;

				StringAlignment horizontalAlignment = graphics.TextProperties.HorizontalAlignment;
				VerticalAlignment verticalAlignment = graphics.TextProperties.VerticalAlignment;
				// position is the text anchor on the path and line the segment it lies on; each
				// alignment case below sets both.
				Point2D position = Point2D.Empty;
				Line line = null;
				
				switch (horizontalAlignment)
				{
					case StringAlignment.Near:
						// Near alignment anchors the text at the start plug point and uses the
						// first segment.
						position = GetInvertedPoint(GetPlugPoint(PlugPointType.Start).Location);
						line = GetBridgeLine(0);
						break;
					case StringAlignment.Center:
						MeasurementUnit cumLength = MeasurementUnit.Empty;
						// A path with n routing points has n + 1 segments, indexed 0 to n by
						// GetBridgeLine.
						int borders = RoutingPoints.Count + 1;
						for (int i = 0; i < borders; i++)
						{
							Line l = GetBridgeLine(i);
							cumLength = cumLength + l.Length;
						}
						// The first loop sums the total path length; the second walks the segments
						// again to find the one that contains the halfway distance.
						MeasurementUnit half = cumLength / 2.0;

						cumLength = MeasurementUnit.Empty;
						for (int i = 0; i < borders; i++)
						{
							Line l = GetBridgeLine(i);
							cumLength = cumLength + l.Length;
							if (cumLength >= half)
							{
								// rest is how far the midpoint lies back from the segment's end;
								// e.g. segments of 40 and 60 give half 50, the second segment
								// reaches 100, rest is 50, and the anchor is 50 units back from
								// its end point.
								MeasurementUnit rest = cumLength - half;
								Angle angle = l.Angle;
								position = new Point2D(l.EndPoint.X - (Math.Cos(angle.Radian) * rest), l.EndPoint.Y - (Math.Sin(angle.Radian) * rest));
								line = l;
								break;
							}
						}
						break;
					case StringAlignment.Far:
						// Far alignment anchors the text at the end plug point and uses the last
						// segment, whose index equals RoutingPoints.Count.
						position = GetInvertedPoint(GetPlugPoint(PlugPointType.End).Location);
						line = GetBridgeLine(RoutingPoints.Count);
						break;
				}
				// Casting to int truncates, so cos and sin are -1 or 1 only when the value is
				// exactly -1 or 1 and 0 otherwise; any segment that is not exactly vertical
				// therefore counts as horizontal.
				int cos = (int)Math.Cos(line.Angle.Radian);
				int sin = (int)Math.Sin(line.Angle.Radian);
				bool horizontal = sin == 0;

				//  Set the size of the RectangleProperty so that, if one of the LineProperty 
				//  values is set, the formatting looks proper. 
				switch (horizontalAlignment)
				{
					case StringAlignment.Near:
						switch (verticalAlignment)
						{
							// Top on a horizontal segment puts the box above the line, with its
							// bottom edge on the anchor and text aligned to the bottom so it sits
							// against the line.
							case VerticalAlignment.Top:
								if (horizontal)
								{
									rect.Bottom = position.Y;
									if (rect.Height < minHeight)
									{
										rect.Top = rect.Bottom - minHeight;
										rect.Height = minHeight;
									}
									verticalAlignment = VerticalAlignment.Bottom;
								}
								else
								{
									// On a vertical segment Top becomes "beside the line": the box
									// ends at the anchor's x and text is right-aligned toward the
									// line.
									rect.Right = position.X;
									if (rect.Width < minWidth)
									{
										rect.Left = rect.Right - minWidth;
										rect.Width = minWidth;
									}
									horizontalAlignment = StringAlignment.Far;
									if (sin == -1)
										verticalAlignment = VerticalAlignment.Bottom;
								}
								break;
							case VerticalAlignment.Middle:
								if (horizontal)
								{
									// Middle grows the box symmetrically around the anchor by
									// doubling the larger distance to an edge; e.g. top 0, bottom
									// 10, anchor y 7 gives height 14 from top 0, while anchor y 2
									// gives height 16 from top -6.
									if ((position.Y - rect.Top) >= (rect.Bottom - position.Y))
										rect.Height = 2 * (position.Y - rect.Top);
									else
									{
										rect.Height = 2 * (rect.Bottom - position.Y);
										rect.Top = position.Y - rect.Height / 2;
									}
									// If still too small, the box is re-centred on the anchor at
									// the minimum size.
									if (rect.Height < minHeight)
									{
										rect.Top = position.Y - minHeight / 2;
										rect.Height = minHeight;
									}
								}
								else
								{
									if ((position.X - rect.Left) >= (rect.Right - position.X))
										rect.Width = 2 * (position.X - rect.Left);
									else
									{
										rect.Width = 2 * (rect.Right - position.X);
										rect.Left = position.X - rect.Width / 2;
									}
									if (rect.Width < minWidth)
									{
										rect.Left = position.X - minWidth / 2;
										rect.Width = minWidth;
									}

									horizontalAlignment = StringAlignment.Center;
									// Vertical alignment on a vertical segment depends on whether
									// the segment runs with sin 1 or -1.
									verticalAlignment = ((sin == 1) ? VerticalAlignment.Top : VerticalAlignment.Bottom);
								}
								break;
							case VerticalAlignment.Bottom:
								if (horizontal)
								{
									// Bottom on a horizontal segment puts the box below the line,
									// starting at the anchor, with text aligned to its top.
									rect.Top = position.Y;
									if (rect.Height < minHeight)
										rect.Height = minHeight;
									verticalAlignment = VerticalAlignment.Top;
								}
								else
								{
									rect.Left = position.X;
									if (rect.Width < minWidth)
										rect.Width = minWidth;
									horizontalAlignment = StringAlignment.Near;
									if (sin == 1)
										verticalAlignment = VerticalAlignment.Top;
								}
								break;
						}

						// After the vertical placement, a horizontal Near label extends along the
						// line away from the start point: leftward (right-aligned) when the
						// segment runs toward negative x, rightward otherwise.
						if (horizontal)
						{
							if (cos == -1)
							{
								horizontalAlignment = StringAlignment.Far;
								rect.Right = position.X;
								if (rect.Width < minWidth)
								{
									rect.Left = rect.Right - minWidth;
									rect.Width = minWidth;
								}
							}
							else
							{
								rect.Left = position.X;
								if (rect.Width < minWidth)
									rect.Width = minWidth;
							}
						}
						break;
					// Center alignment anchors at the path midpoint, so the box is also centred
					// horizontally (or vertically, on a vertical segment) around that point.
					case StringAlignment.Center:
						switch (verticalAlignment)
						{
							case VerticalAlignment.Top:
								if (horizontal)
								{
									rect.Bottom = position.Y;
									if (rect.Height < minHeight)
									{
										rect.Top = rect.Bottom - minHeight;
										rect.Height = minHeight;
									}
									verticalAlignment = VerticalAlignment.Bottom;
									if ((position.X - rect.Left) >= (rect.Right - position.X))
										rect.Width = 2 * (position.X - rect.Left);
									else
									{
										rect.Width = 2 * (rect.Right - position.X);
										rect.Left = position.X - rect.Width / 2;
									}
									if (rect.Width < minWidth)
									{
										rect.Left = position.X - minWidth / 2;
										rect.Width = minWidth;
									}
									horizontalAlignment = StringAlignment.Center;
								}
								else
								{
									rect.Right = position.X;
									if (rect.Width < minWidth)
									{
										rect.Left = rect.Right - minWidth;
										rect.Width = minWidth;
									}
									horizontalAlignment = StringAlignment.Far;
									if ((position.Y - rect.Top) >= (rect.Bottom - position.Y))
										rect.Height = 2 * (position.Y - rect.Top);
									else
									{
										rect.Height = 2 * (rect.Bottom - position.Y);
										rect.Top = position.Y - rect.Height / 2;
									}
									if (rect.Height < minHeight)
									{
										rect.Top = position.Y - minHeight / 2;
										rect.Height = minHeight;
									}
									// On a vertical segment the Top label sits to the left of the
									// line, vertically centred on the anchor.
									verticalAlignment = VerticalAlignment.Middle;
								}
								break;
							// Middle centres the box on the anchor in both directions regardless
							// of the segment's direction.
							case VerticalAlignment.Middle:
								if ((position.Y - rect.Top) >= (rect.Bottom - position.Y))
									rect.Height = 2 * (position.Y - rect.Top);
								else
								{
									rect.Height = 2 * (rect.Bottom - position.Y);
									rect.Top = position.Y - rect.Height / 2;
								}
								if (rect.Height < minHeight)
								{
									rect.Top = position.Y - minHeight / 2;
									rect.Height = minHeight;
								}
								if ((position.X - rect.Left) >= (rect.Right - position.X))
									rect.Width = 2 * (position.X - rect.Left);
								else
								{
									rect.Width = 2 * (rect.Right - position.X);
									rect.Left = position.X - rect.Width / 2;
								}
								if (rect.Width < minWidth)
								{
									rect.Left = position.X - minWidth / 2;
									rect.Width = minWidth;
								}
								horizontalAlignment = StringAlignment.Center;
								break;
							case VerticalAlignment.Bottom:
								if (horizontal)
								{
									rect.Top = position.Y;
									if (rect.Height < minHeight)
										rect.Height = minHeight;
									verticalAlignment = VerticalAlignment.Top;
									if ((position.X - rect.Left) >= (rect.Right - position.X))
										rect.Width = 2 * (position.X - rect.Left);
									else
									{
										rect.Width = 2 * (rect.Right - position.X);
										rect.Left = position.X - rect.Width / 2;
									}
									if (rect.Width < minWidth)
									{
										rect.Left = position.X - minWidth / 2;
										rect.Width = minWidth;
									}
									horizontalAlignment = StringAlignment.Center;
								}
								else
								{
									rect.Left = position.X;
									if (rect.Width < minWidth)
										rect.Width = minWidth;
									horizontalAlignment = StringAlignment.Near;
									if ((position.Y - rect.Top) >= (rect.Bottom - position.Y))
										rect.Height = 2 * (position.Y - rect.Top);
									else
									{
										rect.Height = 2 * (rect.Bottom - position.Y);
										rect.Top = position.Y - rect.Height / 2;
									}
									if (rect.Height < minHeight)
									{
										rect.Top = position.Y - minHeight / 2;
										rect.Height = minHeight;
									}
									// On a vertical segment the Bottom label sits to the right of
									// the line, vertically centred on the anchor.
									verticalAlignment = VerticalAlignment.Middle;
								}
								break;
						}
						break;
					// Far mirrors Near: the box is laid out around the end point, with sin
					// comparisons reversed because the text lies behind the end rather than after
					// the start.
					case StringAlignment.Far:
						switch (verticalAlignment)
						{
							case VerticalAlignment.Top:
								if (horizontal)
								{
									rect.Bottom = position.Y;
									if (rect.Height < minHeight)
									{
										rect.Top = rect.Bottom - minHeight;
										rect.Height = minHeight;
									}
									verticalAlignment = VerticalAlignment.Bottom;
								}
								else
								{
									rect.Right = position.X;
									if (rect.Width < minWidth)
									{
										rect.Left = rect.Right - minWidth;
										rect.Width = minWidth;
									}
									horizontalAlignment = StringAlignment.Far;
									if (sin == 1)
										verticalAlignment = VerticalAlignment.Bottom;
								}
								break;
							case VerticalAlignment.Middle:
								if (horizontal)
								{
									if ((position.Y - rect.Top) >= (rect.Bottom - position.Y))
										rect.Height = 2 * (position.Y - rect.Top);
									else
									{
										rect.Height = 2 * (rect.Bottom - position.Y);
										rect.Top = position.Y - rect.Height / 2;
									}
									if (rect.Height < minHeight)
									{
										rect.Top = position.Y - minHeight / 2;
										rect.Height = minHeight;
									}
								}
								else
								{
									if ((position.X - rect.Left) >= (rect.Right - position.X))
										rect.Width = 2 * (position.X - rect.Left);
									else
									{
										rect.Width = 2 * (rect.Right - position.X);
										rect.Left = position.X - rect.Width / 2;
									}
									if (rect.Width < minWidth)
									{
										rect.Left = position.X - minWidth / 2;
										rect.Width = minWidth;
									}

									horizontalAlignment = StringAlignment.Center;
									verticalAlignment = ((sin == -1) ? VerticalAlignment.Top : VerticalAlignment.Bottom);
								}
								break;
							case VerticalAlignment.Bottom:
								if (horizontal)
								{
									rect.Top = position.Y;
									if (rect.Height < minHeight)
										rect.Height = minHeight;
									verticalAlignment = VerticalAlignment.Top;
								}
								else
								{
									rect.Left = position.X;
									if (rect.Width < minWidth)
										rect.Width = minWidth;
									horizontalAlignment = StringAlignment.Near;
									if (sin == -1)
										verticalAlignment = VerticalAlignment.Top;
								}
								break;
						}

						// A horizontal Far label extends back along the line from the end point:
						// rightward when the segment runs toward negative x, leftward otherwise.
						if (horizontal)
						{
							if (cos == -1)
							{
								horizontalAlignment = StringAlignment.Near;
								rect.Left = position.X;
								if (rect.Width < minWidth)
									rect.Width = minWidth;
							}
							else
							{
								rect.Right = position.X;
								if (rect.Width < minWidth)
								{
									rect.Left = rect.Right - minWidth;
									rect.Width = minWidth;
								}
							}
						}
						break;
					
				}

				// The adjusted alignments are written into the graphics' text properties so that
				// DrawString below uses them.
				graphics.TextProperties.HorizontalAlignment = horizontalAlignment;
				graphics.TextProperties.VerticalAlignment = verticalAlignment;

				Size2D frameSize = rect.Size;
				MeasurementUnit mu_boundarWidth = rect.Width;

				// The average glyph width is the measured width of the 52-letter string divided by
				// 52; e.g. a measured width of 520 gives 10 per character.
				string all_characters_with_descender = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
				MeasurementUnit singleCharacterWidth = Rendering.MeasureString(engine, all_characters_with_descender).Width / (double)all_characters_with_descender.Length;

				// The wrap width is at least one average character, so a very narrow box still
				// wraps text rather than measuring against a near-zero width.
				if (mu_boundarWidth < singleCharacterWidth)
					mu_boundarWidth = singleCharacterWidth;

				// Measuring with a width limit yields the wrapped text size, which can be taller
				// than one line.
				Size2D textSize = Rendering.MeasureString(engine, Text, mu_boundarWidth);

				//  The child needs more size in order to render the text.
				if (frameSize.Height < textSize.Height)
					frameSize.Height = textSize.Height;
				if (frameSize.Width < textSize.Width)
					frameSize.Width = textSize.Width;

				// Re-centring on the old centre keeps the label positioned around the same point
				// after any growth.
				rect = Rectangle2D.FromCenter(rect.Center, frameSize);
				frameSize = textSize;

				Rendering.DrawString(engine, Text, rect);
			}
		}

		/// <summary>
		/// Checks whether routing engines are present in this element's container.
		/// </summary>
		protected override Geometry2D.IGeometryPrimitive GenerateInternalGeometry()
		{
			// With no routing engine in a present container the geometry is just the start-to-end
			// line; otherwise the routed base geometry is used.
			if (Container != null && Container.RoutingEngine == null)
				return new Line(StartPoint, EndPoint);
			else
				return base.GenerateInternalGeometry();
		}

		/// <summary>
		/// Checks whether routing engines are present in this element's container.
		/// </summary>
		protected override Point2DCollection GenerateRoutingPoints()
		{
			// Without a routing engine there are no intermediate routing points, which keeps
			// DrawText's segment count at one.
			if (Container != null && Container.RoutingEngine == null)
				return new Point2DCollection();
			else
				return base.GenerateRoutingPoints();
		}

		/// <summary>
		/// Overridden. Reroutes if appropriate and raises the appropriate events.
		/// </summary>
		protected override void OnContainerRoutingEngineChanged(IElementContainer container)
		{
			// The event can come from another container, so the connector only reacts when the
			// changed container is its own.
			base.OnContainerRoutingEngineChanged(container);

			if (ReferenceEquals(container, Container))
			{
				// The reroute is bracketed by changing/changed events so listeners see one size
				// and position change.
				RaiseSizePositionChangingEvent();
				// With an engine present the connector always reroutes; without one it reroutes
				// only when RerouteAutomatically is set, and otherwise flags its geometry for a
				// later rebuild.
				if (RerouteAutomatically || (Container != null && Container.RoutingEngine != null))
					Reroute(false);
				else
					NeedToUpdateInternalGeometry = true;
				RaiseSizePositionChangedEvent();

				// Control points are cleared and rebuilt after rerouting;
				// UpdateRoutingControlPoints leaves none when the container has no routing engine.
				RemoveAllRoutingControlPoints();
				UpdateRoutingControlPoints();
			}
		}

		#region ContextMenu - conversion to cardinal curve connector:

		/// <summary>
		/// The IConnector view of this connector is the element itself.
		/// </summary>
		[Hookable(false)]
		Element IConnector.Element { get { return this; } }

		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve connector' item.")]
		private void OnContextMenuToCardinalCurveConnectorClicked(object sender, System.EventArgs e)
		{
			// id stays empty for a single conversion, where no atomic action is opened.
			Guid id = Guid.Empty;
			bool bForceFastMode = false;

			IElementContainer container = Container;
			Page page = Page;

			// Several conversions are grouped into one atomic action so they appear as a single
			// step to action listeners.
			if (ContextMenuObjects.Count > 1)
			{
				id = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(id, "Convert to cardinal curve connectors",
					"Convert a set of routing connectors to cardinal curve connectors");

				// Fast mode is used for more than 30 connectors, or for more than 10 that are also
				// over half the container's elements; e.g. 12 of 20 elements qualifies, 12 of 30
				// does not.
				bForceFastMode = ContextMenuObjects.Count > 30 ||
					(ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
				if (bForceFastMode)
				{
					// Container updates and selection-change events are held back during the batch
					// and released in reverse order afterwards.
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// The loop casts each item to RoutingConnector; the menu item is only offered when all
			// selected objects are RoutingConnectors.
			foreach (RoutingConnector i in ContextMenuObjects)
			{
				// Connectors whose start and end points coincide are skipped, as are those that
				// cannot be converted.
				if (i.CanBeConverted() && i.StartPoint != i.EndPoint)
					ConnectorFunctionality.ConvertToCardinalCurveConnector(i, true);
			}
			
			if (ContextMenuObjects.Count > 1)
			{
				// Selection events are released before the container update ends, reversing the
				// order in which they were suspended.
				if (bForceFastMode)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}
				// The atomic action is closed only when one was opened above, i.e. for more than
				// one selected object.
				ActionUtility.RaiseEndAtomicActionEvent(id, false);
			}
		}

		#endregion ContextMenu - conversion to cardinal curve connector

		#region ContextMenu - conversion to line connector:

		[Description("Handles the MenuItem Click event for the context menu 'To line connector' item.")]
		private void OnContextMenuToLineConnectorClicked(object sender, System.EventArgs e)
		{
			Guid id = Guid.Empty;
			bool bForceFastMode = false;

			IElementContainer container = Container;
			Page page = Page;

			// Same batching as the cardinal-curve conversion: one atomic action for several
			// connectors and fast mode for large selections.
			if (ContextMenuObjects.Count > 1)
			{
				id = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(id, "Convert to line connectors",
					"Convert a set of routing connectors to line connectors");

				bForceFastMode = ContextMenuObjects.Count > 30 ||
					(ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
				if (bForceFastMode)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			foreach (RoutingConnector i in ContextMenuObjects)
			{
				// Unlike the cardinal-curve conversion, a zero-length connector is still converted
				// here as long as it can be converted.
				if (i.CanBeConverted())
					ConnectorFunctionality.ConvertToLineConnector(i, true);
			}
			
			if (ContextMenuObjects.Count > 1)
			{
				if (bForceFastMode)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(id, false);
			}
		}

		#endregion ContextMenu - conversion to line connector:

		/// <summary>
		/// Checks whether routing engines are present in this element's container.
		/// </summary>
		protected override void UpdateRoutingControlPoints()
		{
			// Without a routing engine the straight line has no routing control points, so any
			// existing ones are removed.
			if (Container != null && Container.RoutingEngine == null)
				RemoveAllRoutingControlPoints();
			else
				base.UpdateRoutingControlPoints();
		}


		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				// The base name is replaced by "RoutingConnector" only when it is exactly
				// "RoutingLine"; any other base-supplied name is returned unchanged.
				string s = "RoutingConnector";
				string ss = base.FriendlyTypeName;
				if (ss != "RoutingLine")
					s = ss;
				return s;
			}
		}

		#endregion Overrides
	}
}
