using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
	/// <summary>
	///     EquallyDistributedLayoutEngine class.
	/// </summary>
	public class EquallyDistributedLayoutEngine : LayoutEngineBase, IDisposable {
		/// <summary>
		///     The dispose flag.
		/// </summary>
		private bool disposed;

		/// <summary>
		///     The maximum number of elements allowed per row.
		/// </summary>
		private MaxLimit elementsPerRow;

		/// <summary>
		///     A collection of elements to layout.
		/// </summary>
		private SimpleElementCollection elementsToLayout;

		/// <summary>
		///     A collection of grid heights.
		/// </summary>
		private ArrayList gridHeights;

		/// <summary>
		///     A collection of grid widths.
		/// </summary>
		private ArrayList gridWidths;

		/// <summary>
		///     The horizontal alignment of the elements.
		/// </summary>
		private StringAlignment horizontalAlignment;

		/// <summary>
		///     The vertical alignment of the elements.
		/// </summary>
		private VerticalAlignment verticalAlignment;

		/// <summary>
		///     Constructor.
		/// </summary>
		protected EquallyDistributedLayoutEngine() {
			elementsPerRow       = MaxLimit.NoLimit;
			gridHeights          = new ArrayList();
			gridWidths           = new ArrayList();
			horizontalAlignment  = StringAlignment.Center;
			verticalAlignment    = VerticalAlignment.Middle;
			this.elementsToLayout = new SimpleElementCollection();
		}

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="container">The container.</param>
		public EquallyDistributedLayoutEngine( IElementContainer container )
			: base( container ) {
			elementsPerRow       = MaxLimit.NoLimit;
			gridHeights          = new ArrayList();
			gridWidths           = new ArrayList();
			horizontalAlignment  = StringAlignment.Center;
			verticalAlignment    = VerticalAlignment.Middle;
			this.elementsToLayout = new SimpleElementCollection();
		}

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="archive">The structured deserialization archive.</param>
		[Description( "Constructor." )]
		protected EquallyDistributedLayoutEngine( StructuredDeserializationArchive archive )
			: base( archive ) {
			elementsPerRow       = MaxLimit.NoLimit;
			gridHeights          = new ArrayList();
			gridWidths           = new ArrayList();
			horizontalAlignment  = StringAlignment.Center;
			verticalAlignment    = VerticalAlignment.Middle;
			this.elementsToLayout = new SimpleElementCollection();
		}

		/// <summary>
		///     Calculates the grid size.
		/// </summary>
		/// <param name="rowWidth">Width of the row.</param>
		private void CalculateGridSize( int rowWidth ) {
			// One height per row of rowWidth elements: each entry is the tallest element in that
			// row plus the vertical spacing, so rows never overlap.
			gridHeights.Clear();
			for ( int i = 0; i < ElementsToLayout.Count; i += rowWidth ) {
				MeasurementUnit max = MeasurementUnit.Empty;
				for ( int j = i; j < i + rowWidth && j < ElementsToLayout.Count; j++ ) {
					if ( max < ElementsToLayout[ j ].Height ) {
						max = ElementsToLayout[ j ].Height;
					}
				}

				gridHeights.Add( max + Container.Spacing.BetweenElements.Height );
			}

			// One width per column: the first row seeds each column, later rows widen it when an
			// element is wider. With 5 elements and rowWidth 3, element 4 updates column 4 % 3 =
			// 1.
			gridWidths.Clear();
			for ( int i = 0; i < ElementsToLayout.Count; i++ ) {
				// Fewer elements than rowWidth leaves gridWidths shorter than rowWidth, but only
				// columns that hold an element are ever read.
				if ( i < rowWidth ) {
					gridWidths.Add( ElementsToLayout[ i ].Width + Container.Spacing.BetweenElements.Width );
				}
				else {
					if ( ( MeasurementUnit )gridWidths[ i % rowWidth ] <
					     ElementsToLayout[ i ].Width + Container.Spacing.BetweenElements.Width ) {
						gridWidths[ i % rowWidth ] =
							ElementsToLayout[ i ].Width + Container.Spacing.BetweenElements.Width;
					}
				}
			}
		}

		/// <summary>
		///     Calculates the initial point.
		/// </summary>
		/// <returns>Initial point.</returns>
		private Point2D CalculateInitialPoint() {
			// Anchors the grid at the first element so the arrangement stays near where that
			// element already was. Needs at least one element and filled grid lists.
			Point2D p = Point2D.Empty;
			switch ( horizontalAlignment ) {
				case StringAlignment.Near: {
					p.X = ElementsToLayout[ 0 ].Bounds.Left;
					break;
				}

				case StringAlignment.Center: {
					// Center uses the element's Location as its midpoint, so half a column back is
					// the left edge of the first cell.
					p.X = ( ElementsToLayout[ 0 ].Location.X - ( MeasurementUnit )gridWidths[ 0 ] / 2 );
					break;
				}

				case StringAlignment.Far: {
					p.X = ( ElementsToLayout[ 0 ].Bounds.Right - ( MeasurementUnit )gridWidths[ 0 ] );
					break;
				}
			}

			switch ( verticalAlignment ) {
				case VerticalAlignment.Top: {
					p.Y = ElementsToLayout[ 0 ].Bounds.Top;
					break;
				}

				case VerticalAlignment.Middle: {
					p.Y = ( ElementsToLayout[ 0 ].Location.Y - ( MeasurementUnit )gridHeights[ 0 ] / 2 );
					break;
				}

				case VerticalAlignment.Bottom: {
					p.Y = ( ElementsToLayout[ 0 ].Bounds.Bottom - ( MeasurementUnit )gridHeights[ 0 ] );
					break;
				}
			}

			return p;
		}

		/// <summary>
		///     Calculates the width of the row.
		/// </summary>
		/// <returns>Width of the row.</returns>
		private int CalculateRowWidth() {
			// An explicit limit wins; otherwise a near-square grid is used, e.g. 10 elements give
			// ceil(sqrt(10)) = 4 per row.
			if ( ElementsPerRow != MaxLimit.NoLimit ) {
				return ElementsPerRow.Value;
			}

			return ( int )Math.Ceiling( Math.Sqrt( ElementsToLayout.Count ) );
		}

		/// <summary>
		///     Copies all data that needs to be copied during cloning.
		/// </summary>
		/// <param name="shallowCopy">The shallow copy used as a target.</param>
		protected override void CloneInternals( ILayoutEngine shallowCopy ) {
			// Only the settings are copied; grid sizes and the element list are rebuilt on every
			// layout.
			base.CloneInternals( shallowCopy );
			if ( shallowCopy is EquallyDistributedLayoutEngine ) {
				( shallowCopy as EquallyDistributedLayoutEngine ).elementsPerRow = elementsPerRow;
				( shallowCopy as EquallyDistributedLayoutEngine ).horizontalAlignment = horizontalAlignment;
				( shallowCopy as EquallyDistributedLayoutEngine ).verticalAlignment = verticalAlignment;
			}
		}

		/// <summary>
		///     Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The SerializationArchive to be used for deserialization</param>
		[Description( "Deserializes the object using the given archive." )]
		public override void Deserialize( StructuredDeserializationArchive archive ) {
			base.Deserialize( archive );

			// The read order here must match the write order in Serialize exactly.
			archive.ReadVersion( 1, 0, 0, 0 );
			elementsPerRow      = DomSerializationHelper.ReadMaxLimit( archive );
			horizontalAlignment = ( StringAlignment )archive.ReadInt32();
			verticalAlignment   = ( VerticalAlignment )archive.ReadInt32();
		}

		/// <summary>
		///     Disposes the object.
		/// </summary>
		public virtual void Dispose() {
			disposed = true;
		}

		/// <summary>
		///     Layouts the elements.
		/// </summary>
		protected override void OnLayoutElements() {
			// A single element has nothing to distribute against, so layout is skipped.
			if ( Container != null && Container.Elements.Count > 1 ) {
				GraphCollection graphs = Graph.FromDiagram( Container, true ).ExtractConnectedGraphs();
				// A diagram that forms one connected graph is left untouched, since grouping it
				// would move everything as one block.
				if ( graphs.Count != 1 ) {
					SimpleElementCollection groups = new SimpleElementCollection();
					bool update = false;
					foreach ( Graph graph in graphs ) {
						// Connected graphs of two or more nodes are grouped, with their connection
						// elements, so each moves as a single cell and keeps its internal shape.
						if ( graph.Count > 1 ) {
							SimpleElementCollection elements = new SimpleElementCollection();
							foreach ( GraphNode node in graph ) {
								elements.Add( node.Element );
							}

							foreach ( GraphNode node in graph ) {
								foreach ( GraphNode target in node.OutgoingConnections ) {
									elements.Add( graph.GetEdge( node, target ).Element );
								}
							}

							// The update cycle is restarted once, before the first grouping, and
							// only when some grouping happens.
							if ( update == false ) {
								update = true;
								Container.EndUpdate( true, false, true );
								Container.BeginUpdate( true, false, false );
							}

							groups.Add( ElementFunctionality.GroupElements( elements ) );
						}
					}

					// Grouping has changed Container.Elements, so the list is rebuilt afterwards.
					// Hidden elements get no cell.
					elementsToLayout.Clear();
					foreach ( Element e in Container.Elements ) {
						if ( e.Visible == true ) {
							elementsToLayout.Add( e );
						}
					}

					if ( elementsToLayout.Count > 0 ) {
					int rowWidth = CalculateRowWidth();
					// Order matters: grid sizes depend on the row width, and the initial point
					// depends on the grid sizes.
					CalculateGridSize( rowWidth );
					Point2D p1 = CalculateInitialPoint();

					MeasurementUnit currentY = p1.Y;
					int i                    = 0;
					// A do-while runs at least one row. This relies on the list not being empty,
					// since CalculateInitialPoint already indexes element 0.
					do {
						int start           = i;
						int end             = i + rowWidth;
						MeasurementUnit currentX = p1.X;
						for ( int j = start; j < end && j < elementsToLayout.Count; j++ ) {
							// Location sets the element's centre, so each alignment adds half the
							// element or cell size to the cell's corner.
							MeasurementUnit offsetX = currentX;
							MeasurementUnit offsetY = currentY;
							switch ( horizontalAlignment ) {
								case StringAlignment.Near: {
									offsetX += elementsToLayout[ j ].Width / 2;
									break;
								}

								case StringAlignment.Center: {
									offsetX += ( MeasurementUnit )gridWidths[ j % rowWidth ] / 2;
									break;
								}

								case StringAlignment.Far: {
									offsetX += ( MeasurementUnit )gridWidths[ j % rowWidth ] -
									           elementsToLayout[ j ].Width / 2;
									break;
								}
							}

							switch ( verticalAlignment ) {
								case VerticalAlignment.Top: {
									offsetY += elementsToLayout[ j ].Height / 2;
									break;
								}

								case VerticalAlignment.Middle: {
									// i / rowWidth is the row index; i is the row's first element,
									// so every element in the row uses the same height.
									offsetY += ( MeasurementUnit )gridHeights[ i / rowWidth ] / 2;
									break;
								}

								case VerticalAlignment.Bottom: {
									offsetY += ( MeasurementUnit )gridHeights[ i / rowWidth ] -
									           elementsToLayout[ j ].Height / 2;
									break;
								}
							}

							elementsToLayout[ j ].Location = new Point2D( offsetX, offsetY );
							// The column width is always advanced, whatever the alignment, so the
							// columns line up across rows.
							currentX += ( MeasurementUnit )gridWidths[ j % rowWidth ];
						}

						currentY += ( MeasurementUnit )gridHeights[ i / rowWidth ];
						i        += rowWidth;
					} while ( i < elementsToLayout.Count  );
					}

					// The groups were only needed while placing, so they are dissolved. Their
					// members keep the offsets they got from the group's move.
					elementsToLayout.Clear();
					foreach ( Group element in groups ) {
						ElementFunctionality.UngroupElement( element );
					}

					if ( update == true ) {
						Container.EndUpdate( true, false, false );
						Container.BeginUpdate( true, false, true );
					}
				}
			}
		}

		/// <summary>
		///     Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The SerializationArchive that is used to retrieve the data from.</param>
		[Description( "Serializes the object using the given archive." )]
		public override void Serialize( StructuredSerializationArchive archive ) {
			base.Serialize( archive );

			// Written in the same order that Deserialize reads it.
			archive.WriteVersion( 1, 0, 0, 0 );
			DomSerializationHelper.WriteMaxLimit( archive, elementsPerRow );
			archive.Write( ( int )horizontalAlignment );
			archive.Write( ( int )verticalAlignment );
		}

		/// <summary>
		///     Description of the engine.
		/// </summary>
		[Browsable( false )]
		public override string Description {
			get { return "Equally Distributed layout engine"; }
		}

		/// <summary>
		///     The maximum number of elements allowed per row.
		/// </summary>
		[Browsable( true )]
		[Description( "The maximum number of elements allowed per row." )]
		[Recordable( true )]
		public MaxLimit ElementsPerRow {
			get { return elementsPerRow; }
			set {
				if ( elementsPerRow != value ) {
					// An infinite limit is allowed; a finite one must be at least 1, or
					// CalculateRowWidth would give a zero or negative step.
					if ( !value.IsInfinite && value.Value <= 0 ) {
						throw new ArgumentException(
							"Elements per row limit cannot be set to zero or negative value.", "value" );
					}

					RaisePropertyChangingEvent( "ElementsPerRow" );
					elementsPerRow = value;
					RaisePropertyChangedEvent( "ElementsPerRow" );
				}
			}
		}

		/// <summary>
		///     Gets the collection of elements to layout.
		/// </summary>
		protected SimpleElementCollection ElementsToLayout {
			get { return elementsToLayout; }
		}

		/// <summary>
		///     The horizontal alignment of the elements in virtual grid.
		/// </summary>
		[Browsable( true )]
		[Description( "The horizontal alignment of the elements in virtual grid." )]
		[Recordable( true )]
        [DefaultValue(StringAlignment.Center)]
		public StringAlignment HorizontalAlignment {
			get { return horizontalAlignment; }
			set {
				if ( horizontalAlignment != value ) {
					RaisePropertyChangingEvent( "HorizontalAlignment" );
					horizontalAlignment = value;
					RaisePropertyChangedEvent( "HorizontalAlignment" );
				}
			}
		}

		/// <summary>
		///     Name of the engine.
		/// </summary>
		[Browsable( false )]
		public override string Name {
			get { return "Equally Distributed"; }
		}

		/// <summary>
		///     Signals whether this engine will validate all connections after layout is done.
		/// </summary>
		[Browsable( false )]
		[Description( "Signals whether this engine will validate all connections after layout is done." )]
		[DefaultValue( true )]
		[Recordable( true )]
		public new bool ValidateConnections {
			// Read-only here, which hides the base setter so this engine always reports the base
			// value.
			get { return base.ValidateConnections; }
		}

		/// <summary>
		///     The vertical alignment of the elements in virtual grid.
		/// </summary>
		[Browsable( true )]
		[Description( "The vertical alignment of the elements in virtual grid." )]
		[Recordable( true )]
        [DefaultValue(VerticalAlignment.Middle)]
		public VerticalAlignment VerticalAlignment {
			get { return verticalAlignment; }
			set {
				if ( verticalAlignment != value ) {
					RaisePropertyChangingEvent( "VerticalAlignment" );
					verticalAlignment = value;
					RaisePropertyChangedEvent( "VerticalAlignment" );
				}
			}
		}
	}
}
