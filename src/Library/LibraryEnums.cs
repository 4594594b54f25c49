namespace IxdaLio.DrariRix.Library
{
	using System.ComponentModel;

	/// <summary>
	/// The access mode a library database is opened with.
	/// </summary>
	[Description("Library access enumeration.")]
	public enum LibraryAccess
	{
		/// <summary>The database is worked on through a temporary copy and written back on close.</summary>
		Normal,
		/// <summary>The database file is opened in place for reading only.</summary>
		ReadOnly
	}

	/// <summary>
	/// The kind of object a library object descriptor describes (stored as a byte).
	/// </summary>
	[Description("Library object type enumeration.")]
	public enum LibraryObjectType : byte
	{
		/// <summary>A library.</summary>
		Library = 0,
		/// <summary>A template.</summary>
		Template = 1
	}

	/// <summary>
	/// The operation that brings a library into a database.
	/// </summary>
	[Description("Library merge action enumeration.")]
	public enum LibraryMergeAction
	{
		/// <summary>A paste from the clipboard.</summary>
		Paste,
		/// <summary>A drag and drop.</summary>
		Drop,
		/// <summary>An import from an export file.</summary>
		Import,
		/// <summary>A duplicate within the database.</summary>
		Duplicate
	}

	/// <summary>
	/// The operation that brings a template into a library.
	/// </summary>
	[Description("Template merge action enumeration.")]
	public enum TemplateMergeAction
	{
		/// <summary>A paste from the clipboard.</summary>
		Paste,
		/// <summary>A drag and drop.</summary>
		Drop,
		/// <summary>A duplicate within the database.</summary>
		Duplicate
	}

	/// <summary>
	/// What to do with a library whose id already exists in the database.
	/// </summary>
	[Description("Library merge option enumeration.")]
	public enum LibraryMergeOption
	{
		/// <summary>Replace the existing library.</summary>
		ReplaceExisting,
		/// <summary>Create a new library.</summary>
		CreateNew,
		/// <summary>Use the existing library.</summary>
		UseExisting
	}

	/// <summary>
	/// What to do with a template whose id already exists in the database.
	/// </summary>
	[Description("Template merge option enumeration.")]
	public enum TemplateMergeOption
	{
		/// <summary>Replace the existing template.</summary>
		ReplaceExisting,
		/// <summary>Create a new template.</summary>
		CreateNew,
		/// <summary>Use the existing template.</summary>
		UseExisting
	}

	/// <summary>
	/// What to do with a library whose name already exists in the database.
	/// </summary>
	[Description("Library name merge option enumeration.")]
	public enum LibraryNameMergeOption
	{
		/// <summary>Replace the existing library.</summary>
		ReplaceExisting,
		/// <summary>Create the library under a new name.</summary>
		CreateNewName,
		/// <summary>Use the existing library.</summary>
		UseExisting
	}

	/// <summary>
	/// What to do with a template whose name already exists in the database.
	/// </summary>
	[Description("Template name merge option enumeration.")]
	public enum TemplateNameMergeOption
	{
		/// <summary>Replace the existing template.</summary>
		ReplaceExisting,
		/// <summary>Create the template under a new name.</summary>
		CreateNewName,
		/// <summary>Use the existing template.</summary>
		UseExisting
	}

	/// <summary>
	/// What to do with a template of a merged library whose id already exists.
	/// </summary>
	[Description("Library template merge option enumeration.")]
	public enum LibraryTemplateMergeOption
	{
		/// <summary>Ask the user for each template.</summary>
		AskUser,
		/// <summary>Skip the template.</summary>
		Skip,
		/// <summary>Replace the existing template.</summary>
		ReplaceExisting,
		/// <summary>Create a new template.</summary>
		CreateNew,
		/// <summary>Use the existing template.</summary>
		UseExisting
	}

	/// <summary>
	/// What to do with a template of a merged library whose name already exists.
	/// </summary>
	[Description("Library template name merge option enumeration.")]
	public enum LibraryTemplateNameMergeOption
	{
		/// <summary>Ask the user for each template.</summary>
		AskUser,
		/// <summary>Skip the template.</summary>
		Skip,
		/// <summary>Replace the existing template.</summary>
		ReplaceExisting,
		/// <summary>Create the template under a new name.</summary>
		CreateNewName,
		/// <summary>Use the existing template.</summary>
		UseExisting
	}

	/// <summary>
	/// How the templates of a duplicated library are taken over.
	/// </summary>
	[Description("Library duplicate option enumeration.")]
	public enum LibraryDuplicateOption
	{
		/// <summary>The duplicate refers to the existing templates.</summary>
		ReferenceExisting,
		/// <summary>The templates are duplicated as well.</summary>
		CreateDuplicate
	}

	/// <summary>
	/// How a library package data object came about.
	/// </summary>
	[Description("Library package action enumeration.")]
	public enum LibraryPackageAction
	{
		/// <summary>Not known.</summary>
		Unknown,
		/// <summary>A clipboard copy.</summary>
		Copy,
		/// <summary>A clipboard cut.</summary>
		Cut,
		/// <summary>A drag operation.</summary>
		Drag
	}

	/// <summary>
	/// How a template package data object came about.
	/// </summary>
	[Description("Template package action enumeration.")]
	public enum TemplatePackageAction
	{
		/// <summary>Not known.</summary>
		Unknown,
		/// <summary>A clipboard copy.</summary>
		Copy,
		/// <summary>A clipboard cut.</summary>
		Cut,
		/// <summary>A drag operation.</summary>
		Drag
	}

	/// <summary>
	/// Image indices of the type tree dialogs (the order the images are added in).
	/// </summary>
	[Description("Type assembly manager image index enumeration.")]
	internal enum TypeAssemblyManagerImageIndex
	{
		/// <summary>A company node.</summary>
		Company = 0,
		/// <summary>The "no element type" node.</summary>
		NoElementType = 1,
		/// <summary>The "no instance type" node.</summary>
		NoTemplateInstanceType = 1,
		/// <summary>A custom element type node.</summary>
		ElementType = 2,
		/// <summary>A template instance type node.</summary>
		TemplateInstanceType = 3
	}

	/// <summary>Severity of a library creation exception.</summary>
	[Description("Library creation severity type enumeration.")]
	public enum LibraryCreationSeverityType
	{
		/// <summary>An error.</summary>
		Error
	}

	/// <summary>Severity of a library drop exception.</summary>
	[Description("Library drop severity type enumeration.")]
	public enum LibraryDropSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}

	/// <summary>Severity of a library duplicate exception.</summary>
	[Description("Library duplicate severity type enumeration.")]
	public enum LibraryDuplicateSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}

	/// <summary>Severity of a library export exception.</summary>
	[Description("Library export severity type enumeration.")]
	public enum LibraryExportSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A warning.</summary>
		Warning
	}

	/// <summary>Severity of a library import exception.</summary>
	[Description("Library import severity type enumeration.")]
	public enum LibraryImportSeverityType
	{
		/// <summary>An error.</summary>
		Error
	}

	/// <summary>Severity of a library paste exception.</summary>
	[Description("Library paste severity type enumeration.")]
	public enum LibraryPasteSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}

	/// <summary>Severity of a template drop exception.</summary>
	[Description("Template drop severity type enumeration.")]
	public enum TemplateDropSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}

	/// <summary>Severity of a template duplicate exception.</summary>
	[Description("Template duplicate severity type enumeration.")]
	public enum TemplateDuplicateSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}

	/// <summary>Severity of a template paste exception.</summary>
	[Description("Template paste severity type enumeration.")]
	public enum TemplatePasteSeverityType
	{
		/// <summary>An error.</summary>
		Error,
		/// <summary>A failure.</summary>
		Failure
	}
}
