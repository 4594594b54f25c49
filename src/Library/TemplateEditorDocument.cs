using System.ComponentModel ;
using IxdaLio.Serialization ;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Document used for editing a template.
	/// </summary>
	public class TemplateEditorDocument : Document
	{
		/// <summary>
		/// Contains the editing template.
		/// </summary>
		private Template template ;

		/// <summary>
		/// Constructor used when opening a template.
		/// </summary>
		/// <param name="template">The template to edit.</param>
		public TemplateEditorDocument(Template template)
		{
			// The template is held as given, with no copy made here; the parameterless constructor
			// leaves it null.
			this.template = template ;
		}

		/// <summary>
		/// Constructor used when creating a new template.
		/// </summary>
		public TemplateEditorDocument()
		{
		}

		/// <summary>
		/// Gets the Template object for the document.
		/// </summary>
		[Description("The Template object for the document.")]
		public Template Template
		{
			get{return template ;}
		}

		/// <summary>
		/// Use this function to determine if a specified document feature is enabled.
		/// </summary>
		public override bool FeatureEnabled(string featureName)
		{
			// Features are looked up under the "Diagram" unit, the same as TemplateEditorPage.
			return base.FeatureEnabled("Diagram", FunctionalSubUnitName, featureName) ;
		}

		/// <summary>
		/// Gets called when page serialization is completed.
		/// </summary>
		[Description("Called when page serialization is completed.")]
		public void PageSerializationComplete()
		{
			// Called after page content is built from or saved to a template, so the freshly
			// loaded or saved state counts as unchanged.
			IsDirty = false ;
		}
	}

}
