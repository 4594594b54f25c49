using System;
using IxdaLio.DrariRix.Geometry2D ;
using IxdaLio.DrariRix.Measurement ;
using IxdaLio.DrariRix.Clipboard ;
using IxdaLio.Serialization ;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Page used for editing the contents of a template.
	/// </summary>
	public class TemplateEditorPage : Page
	{
		/// <summary>
		/// Contains the template that is currently being edited.
		/// </summary>
		[Description("The currently loaded template.")]
		private Template template ;


		/// <summary>
		/// Constructor used when loading a document.
		/// </summary>
		public TemplateEditorPage()
		{
		}

		/// <summary>
		/// Builds a cutout page based on a specified template.
		/// </summary>
		/// <param name="template">The template to build the page from.</param>
		/// <param name="includeMargin">Whether a wide margin is left around the elements.</param>
		public void BuildFromTemplate(Template template, bool includeMargin)
		{
			// Only element clippings with at least one element can be laid out; every other case
			// throws before the page is changed.
			if(template.DocumentClipping.Type != DocumentClippingType.Element)
			{
				throw new Exception("No support for non-element templates");
			}

			// Only support single element templates at the moment...
			ElementClipping cb = template.DocumentClipping as ElementClipping ;
			if(cb == null)
			{
				throw new Exception("Could not get the template's element clipping");
			}
            
			if(cb.Elements.Count == 0)
			{
				throw new Exception("Malformed template clipping, no elements?");
			}
        
		   
			Size2D elementSize ;
			// Get the natural rendering area of the element(s)
			Rectangle2D rcNatural = Rectangle2D.Empty;
        
			// Compute the natural size of the element (source element)
			// will cache the render area of the element...
			foreach(ElementClippingData cbe in cb.Elements)
			{
				if(cbe.Element == null)
				{
					throw new Exception("Invalid element clipping data, no element present");
				}
				// The cache is cleared so GetRenderArea measures again instead of giving a stale
				// area.
				cbe.Element.Cache.Clear() ;
				rcNatural.Union(cbe.Element.GetRenderArea());
			}
        
			// With no measurable area the page falls back to a 2 x 2 inch square; a single missing
			// dimension takes the other one's value.
			if(rcNatural.IsEmpty)
			{ // couldn't compute size - just automagically set a default?
				rcNatural = new Rectangle2D(Point2D.Empty, new Size2D(2.0, 2.0, MeasurementUnitType.Inch));
			}
			else if(rcNatural.Width.IsEmpty)
			{ // couldn't compute a size - copy the value for the other dimension?
				rcNatural.Width = rcNatural.Height;
			}
			else if(rcNatural.Height.IsEmpty)
			{ // couldn't compute a size - copy the value for the other dimension?
				rcNatural.Height = rcNatural.Width;
			}
          
			if(includeMargin)
			{//Make the page 2 times the size
				// With margin the page is twice the element size, for example a 4 x 2 inch element
				// gives an 8 x 4 inch page.
				elementSize = new Size2D(rcNatural.Width*2, rcNatural.Height*2);
			}
			else
			{//Make the page 1.25 times the size of the element
				// Without margin the page is 1.25 times the size, for example 4 x 2 inches gives 5
				// x 2.5 inches.
				elementSize = new Size2D(rcNatural.Width*(double)5/4, rcNatural.Height*(double)5/4);
			}
			// Set the cutout page size
			this.PageSize = new PageSize(new PageDisplaySize(elementSize), elementSize);
			Point2D offset = rcNatural.Location ;
			if(includeMargin)
			{//Leave a 1/4 margin on each side
				// Moving back by half the size gives a quarter of the page as margin on each side
				// of a twice-size page.
				offset.Offset(new Point2D(-rcNatural.Width/2, -rcNatural.Height/2));
			}
			else
			{//Leave a 1/16 margin on each side
				// Moving back by an eighth gives a tenth of the 1.25 times page on each side; for
				// 4 inches that is 0.5 of 5.
				offset.Offset(new Point2D(-rcNatural.Width/8, -rcNatural.Height/8));
			}
			// The offset is negated after it is computed and is not used after this point.
			offset.X = -offset.X ;
			offset.Y = -offset.Y ;
			int serialNumber = 0 ;
			Rectangle2D rect = new Rectangle2D(Point2D.Empty, elementSize) ;
			// Elements are pasted around the page centre, so they sit in the middle whatever the
			// margin.
			cb.PasteToPage(this, ref serialNumber, rect.Center) ;
			
			// Create a copy of the template that we are working with
			this.template = (Template)template.SerializationClone();

			((TemplateEditorDocument)this.Document).PageSerializationComplete() ;
			// The document is marked clean first, then the post-deserialization pass runs over the
			// whole document graph.
			new PostDeserializationVisitor().VisitGraph(Document) ;
		}

		/// <summary>
		/// Copies the contents of the page into a specified template.
		/// </summary>
		/// <param name="template">The template that receives the page contents.</param>
		public void SaveToTemplate(Template template)
		{
			if(template.DocumentClipping.Type != DocumentClippingType.Element)
			{
				throw new Exception("No support for non-element templates");
			}
			// Only support single element templates at the moment...
			ElementClipping cbTemplate = template.DocumentClipping as ElementClipping;
			if(cbTemplate == null)
			{
				throw new Exception("Could not get the template's element clipping");
			}
			if(cbTemplate.Elements.Count == 0)
			{
				throw new Exception("Malformed template clipping, no elements?");
			}
			// An empty page cannot be saved, so a template is never left without elements.
			if(this.Elements.Count == 0)
			{
				throw new Exception("There are no elements left in the template");
			}

			// Create a temporary clone of the content to do this work on
			// (we don't want to mess up the user's content)
			Page serializationPage = (Page)this.Clone() ;
			// Create a new ElementClipping to employ to save the page
			// content to the template
			ElementClippingData data = cbTemplate.Elements[0];
			SimpleElementCollection elements = new SimpleElementCollection();

			foreach(Element element in serializationPage.Elements)
			{
				elements.Add(element);
			}

			// Copy rules are checked before the template is changed, so a failure leaves the
			// template as it was.
			if(!ElementClipping.CanCopyElements(elements))
			{
				throw new Exception("Cannot copy the elements");
			}

			ElementClipping cbPage = new ElementClipping() ;
			cbPage.CopyElements(elements) ;

			// The edit-info copy and the clipping swap run inside one batch edit, so the template
			// sees them as a single change.
			template.BatchEditInProgress = true;
			this.Template.CopyEditorInfoTo(template) ;
			template.DocumentClipping = cbPage;
			template.BatchEditInProgress = false;

			// Document is no longer dirty
			((TemplateEditorDocument)this.Document).PageSerializationComplete() ;
		}

		/// <summary>
		/// Called when the instance is being disposed of.
		/// </summary>
		/// <remarks>Overridable</remarks>
		protected override void ExecuteDispose()
		{
			// The page owns the clone made in BuildFromTemplate and disposes it here before the
			// base cleanup runs.
			if(template != null)
			{
				template.Dispose() ;
				template = null ;
			}

			base.ExecuteDispose();
		}

		/// <summary>
		/// Use this function to determine if a specified page feature is enabled.
		/// </summary>
		public override bool FeatureEnabled(string featureName)
		{
			return base.FeatureEnabled("Diagram", FunctionalSubUnitName, featureName) ;
		}

		/// <summary>
		/// Gets the currently loaded template.
		/// </summary>
		[Description("The currently loaded template.")]
		public Template Template
		{
			get{return template ;}
		}
	}

}
