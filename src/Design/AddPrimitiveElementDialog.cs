/*
 * Builds the base Windows Forms dialog in which a user types the main values of a new diagram
 * element into a property grid and then gets that element back. CreateDialog picks a concrete
 * subclass by exact element type. The protected constructor calls the subclass's
 * GetPrimaryProperties and shows the returned bag in the grid. On Ok, SetPrimaryProperties turns
 * the edited bag into an Element, which is exposed as InstantiatedElement.
 * GenerateBoundingRectangle gives subclasses a default size and position taken from the
 * collection's parent page view or parent element.
 */
using System;

using System.Drawing;


using System.ComponentModel;
using System.Windows.Forms;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
	internal abstract class AddPrimitiveElementDialog: Form
	{
		#region Protected Types

		/// <summary>
		/// The attribute makes the property grid ask ElementPrimaryPropertiesConverter for the
		/// bag's properties, and that converter applies the sort order.
		/// </summary>
		[ TypeConverter( typeof( ElementPrimaryPropertiesConverter ) ) ]
		protected internal class ElementPrimaryProperties: PropertyBag
		{
			#region Private Fields

			/// <summary>
			/// Holds property names in the order the grid should list them. When it is null, the
			/// grid keeps the order PropertyBagConverter returns.
			/// </summary>
			private string[] sortedProperties = null;

			#endregion

			#region Public Constructors

			public ElementPrimaryProperties(): base( true )
			{
			}

			public ElementPrimaryProperties( string[] sortedProperties ): base( true )
			{
				this.sortedProperties = sortedProperties;
			}

			#endregion

			#region Properties

			#region Protected Properties

			[ Browsable( false ) ]
			protected internal string[] SortedProperties
			{
				get
				{
					return sortedProperties;
				}
			}

			#endregion

			#endregion
		}

		protected internal class ElementPrimaryPropertiesConverter: PropertyBagConverter
		{
			/// <summary>
			/// Takes the bag's properties from PropertyBagConverter and reorders them only when the
			/// value is an ElementPrimaryProperties with a sort list.
			/// PropertyDescriptorCollection.Sort puts the named properties first, in the given
			/// order, and sorts the rest by the collection's default order after them.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
			{
				PropertyDescriptorCollection properties = base.GetProperties( context, value, filter );
				if( value != null && value is ElementPrimaryProperties )
				{
					ElementPrimaryProperties elementPrimaryProperties = ( ElementPrimaryProperties )value;
					if( elementPrimaryProperties.SortedProperties != null )
					{
						properties = properties.Sort( elementPrimaryProperties.SortedProperties );
					}
				}
				return properties;
			}
		}

		#endregion

		#region Private Fields

		private Button buttonCancel;
		private Button buttonOk;
		/// <summary>
		/// Holds the target collection passed to the constructor. GenerateBoundingRectangle reads
		/// its Parent through the Collection property.
		/// </summary>
		private ContainerElementCollection collection;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private GroupBox groupBox1;
		/// <summary>
		/// Stays null until Ok produces an element, so it is still null after Cancel or after a
		/// failed build.
		/// </summary>
		private Element instantiatedElement;
		/// <summary>
		/// Created once in the constructor and edited in place by the grid. The same instance is
		/// passed to SetPrimaryProperties.
		/// </summary>
		private ElementPrimaryProperties primaryProperties;
		private PropertyGrid propertyGrid;

		#endregion

		#region Protected Constructors

		/// <summary>
		/// Builds the element from the edited bag. If it throws, buttonOk_Click reports the message
		/// and leaves the dialog open so the values can be corrected.
		/// </summary>
		protected internal abstract Element SetPrimaryProperties( ElementPrimaryProperties primaryProperties );

		/// <summary>
		/// Runs from the base constructor, before the derived constructor body. Overrides therefore
		/// cannot rely on fields the subclass sets in its own constructor. The keys stored here
		/// must match the ones SetPrimaryProperties reads.
		/// </summary>
		protected internal abstract ElementPrimaryProperties GetPrimaryProperties();

		#endregion

		#region Public Constructors

		private AddPrimitiveElementDialog()
		{
		}

		/// <summary>
		/// Order matters here. InitializeComponent must create propertyGrid before it is used, and
		/// collection must be assigned before GetPrimaryProperties, because overrides call
		/// GenerateBoundingRectangle, which reads Collection.Parent.
		/// </summary>
		protected AddPrimitiveElementDialog( ContainerElementCollection collection )
		{
			if( collection == null )
			{
				throw new ArgumentNullException( "collection" );
			}
			
			InitializeComponent();

			this.collection = collection;

			this.primaryProperties = GetPrimaryProperties();

			propertyGrid.SelectedObject = primaryProperties;
			// Expands nested values such as points so their sub-fields are visible without
			// clicking.
			propertyGrid.ExpandAllGridItems();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// The Ok button has no DialogResult of its own, so the form only closes when an element
		/// was built. On any exception the element is cleared and the dialog stays open.
		/// </summary>
		protected virtual void buttonOk_Click( object sender, EventArgs e )
		{
			try
			{
				instantiatedElement = SetPrimaryProperties( primaryProperties );
			}
			catch( Exception exception )
			{
				// Shows the message box only when the process can interact with a user. Otherwise
				// the failure is silent and only leaves InstantiatedElement null.
				if( Environment.UserInteractive )
				{
					MessageBox.Show( "There was an error while creating new diagramming element:\n\n" + exception.Message, "Add Element Result", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
				this.instantiatedElement = null;
			}

			if( instantiatedElement != null )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Maps the type to a dialog by exact Type equality, so a subclass of a listed type gets no
		/// dialog. Any unlisted or null elementType returns null, so callers must check the result.
		/// A null collection throws before any mapping.
		/// </summary>
		public static AddPrimitiveElementDialog CreateDialog( ContainerElementCollection collection, Type elementType )
		{
			if( collection == null )
			{
				throw new ArgumentNullException( "collection" );
			}

			if( elementType == typeof( ElementArc ) )
			{
				return new AddElementArcDialog( collection );
			}
			else if( elementType == typeof( ElementCircularArc ) )
			{
				return new AddElementCircularArcDialog( collection );
			}
			else if( elementType == typeof( ElementArtisticText ) )
			{
				return new AddElementArtisticTextDialog( collection );
			}
			else if( elementType == typeof( ElementBezierCurve ) )
			{
				return new AddElementBezierCurveDialog( collection );
			}
			else if( elementType == typeof( ElementCardinalCurve ) )
			{
				return new AddElementCardinalCurveDialog( collection );
			}
			else if( elementType == typeof( ElementClosedCardinalCurve ) )
			{
				return new AddElementClosedCardinalCurveDialog( collection );
			}
			else if( elementType == typeof( ElementCurve ) )
			{
				return new AddElementCurveDialog( collection );
			}
			else if( elementType == typeof( ElementEllipse ) )
			{
				return new AddElementEllipseDialog( collection );
			}
			else if( elementType == typeof( ElementLine ) )
			{
				return new AddElementLineDialog( collection );
			}
			else if( elementType == typeof( ElementLines ) )
			{
				return new AddElementLinesDialog( collection );
			}
			else if( elementType == typeof( ElementParagraphText ) )
			{
				return new AddElementParagraphTextDialog( collection );
			}
			else if( elementType == typeof( ElementPie ) )
			{
				return new AddElementPieDialog( collection );
			}
			else if( elementType == typeof( ElementPolygon ) )
			{
				return new AddElementPolygonDialog( collection );
			}
			else if( elementType == typeof( ElementPicture ) )
			{
				return new AddElementPictureDialog( collection );
			}
			else if( elementType == typeof( ElementRectangle ) )
			{
				return new AddElementRectangleDialog( collection );
			}
			else if( elementType == typeof( ConnectorLine ) )
			{
				return new AddConnectorLineDialog( collection );
			}
			else if( elementType == typeof( ConnectorCardinalCurve ) )
			{
				return new AddConnectorCardinalCurveDialog( collection );
			}
			else if( elementType == typeof( RoutingConnector ) )
			{
				return new AddRoutingConnectorDialog( collection );
			}

			return null;
		}

		#endregion

		#region Protected Methods
		
		/// <summary>
		/// Without an IElementContainer parent, returns the default 50×50 mm rectangle at
		/// Point2D.Empty. Under a Page, the size is one eighth of the page's logical size, centred
		/// on the centre of the visible view mapped through PageToWorld. Under an Element, the size
		/// is one quarter of its frame, centred on the frame's centre. Example: a 200×240 page
		/// gives a 25×30 rectangle built around the origin, then offset by the rounded view centre.
		/// </summary>
		protected Rectangle2D GenerateBoundingRectangle()
		{
			Rectangle2D bounds = new Rectangle2D( Point2D.Empty, new Size2D( 50.0D, 50.0D, IxdaLio.DrariRix.Measurement.MeasurementUnitType.Millimeter ) );

			IElementContainer elementContainer = Collection.Parent as IElementContainer;
			if( elementContainer != null )
			{
				// For a container that is neither Page nor Element, the centre stays the default
				// rectangle's own centre, and the offset at the end is applied with that value.
				Point2D center = bounds.Center;
				if( elementContainer is Page )
				{
					Page page = ( Page )( elementContainer as Page );

					bounds = Rectangle2D.FromCenter( Point2D.Empty, new Size2D( page.PageSize.LogicalSize.Width / 8.0D, page.PageSize.LogicalSize.Height / 8.0D ) );
					// Gives the page-based size and the world centre below the page's unit type.
					bounds.SetUnitType( page.PageUnitType );

					center = page.PageView.ViewRectangle.Center;
					center = page.PageToWorld( center );
					center.SetUnitType( page.PageUnitType );
				}
				else if( elementContainer is Element )
				{
					Element element = ( Element )( elementContainer as Element);

					bounds = Rectangle2D.FromCenter( Point2D.Empty, new Size2D( element.FrameRectangle.Width / 4.0D, element.FrameRectangle.Height / 4.0D ) );
					
					center = element.FrameRectangle.Center;
					// Units are set only when the element sits on a page. Otherwise the frame's
					// own units are kept.
					if( element.Page != null )
					{
						bounds.SetUnitType( element.Page.PageUnitType );
						center.SetUnitType( element.Page.PageUnitType );
					}
				}

				// Rounds the centre to one decimal, for example 12.3456 to 12.3. Math.Round
				// without a mode rounds exact midpoints to even.
				center.X = new IxdaLio.DrariRix.Measurement.MeasurementUnit( System.Math.Round( center.X.Value, 1 ), center.X.UnitType );
				center.Y = new IxdaLio.DrariRix.Measurement.MeasurementUnit( System.Math.Round( center.Y.Value, 1 ), center.Y.UnitType );
				bounds.Offset( center );
			}
			
			return bounds;
		}

		#endregion

		#region Public Properties

		public ContainerElementCollection Collection
		{
			get
			{
				return collection;
			}
		}

		/// <summary>
		/// Read after the dialog returns OK; it is null in every other case. Nothing here adds the
		/// element to Collection.
		/// </summary>
		public Element InstantiatedElement
		{
			get
			{
				return instantiatedElement;
			}
		}

		#endregion

		#region Inherited Members

		/// <summary>
		/// The try/finally lets the base Form dispose even if disposing components throws.
		/// </summary>
		protected override void Dispose( bool disposing )
		{				
			try
			{
				if( disposing && components != null )
				{
					components.Dispose();
					components = null;
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Cancel closes a modal dialog through its DialogResult without a handler. Ok relies on
		/// buttonOk_Click. The empty 8-pixel group box sits as a divider between the grid and the
		/// buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.CommandsVisibleIfAvailable = true;
			this.propertyGrid.LargeButtons = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid.Location = new System.Drawing.Point(16, 16);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(296, 296);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.Text = "PropertyGrid";
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// buttonOk
			// 
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(56, 344);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(80, 24);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(192, 344);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 24);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(16, 320);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(296, 8);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// AddPrimitiveElementDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 384);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddPrimitiveElementDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add element";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
