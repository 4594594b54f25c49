/*
 * Carries descriptive metadata for a class marked as a template instance type: a friendly name, an
 * author, a company and two flags, all fixed at construction and exposed through read-only
 * properties. Each constructor first sets the three strings to empty and the instance flag to true
 * or to the given value, then overwrites whichever strings it was passed. The editor dialog reads
 * a type's single attribute of this kind, inherited ones included, and groups types in its tree by
 * Company.
 */
using System;
using System.ComponentModel;
using IxdaLio.Registrar;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Only classes may carry it. AllowMultiple and Inherited are left at their defaults, so a
	/// class can carry at most one, and derived classes inherit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	[Description("Marks derived element classes as being template instance types.")]
	public class TemplateInstanceTypeAttribute : Attribute
	{
		[Description("The author for the instance type.")]
		private string author;

		[Description("The company for the instance type.")]
		private string company;

		[Description("The friendly name for the instance type.")]
		private string friendlyName;

		/// <summary>
		/// True unless a constructor that takes a leading bool is passed false.
		/// </summary>
		[Description("The 'is element type' flag.")]
		private bool isInstanceType;

		/// <summary>
		/// Set only by the two constructors that end in a bool; every other constructor leaves it
		/// at the default false.
		/// </summary>
		[Description("The 'is element type' flag.")]
		private bool linkToTemplate;

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute()
		{
			// The defaults are empty strings rather than null, so Author, Company and FriendlyName
			// return an empty string when no value is given.
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = true;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(bool isInstanceType)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = isInstanceType;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(string friendlyName)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = true;

			// The argument replaces the empty default as given, so passing null makes FriendlyName
			// null.
			this.friendlyName = friendlyName;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(bool isInstanceType, string friendlyName)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = isInstanceType;

			this.friendlyName = friendlyName;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(string friendlyName, string author)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = true;

			this.friendlyName = friendlyName;
			this.author = author;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(bool isInstanceType, string friendlyName, string author)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = isInstanceType;

			this.friendlyName = friendlyName;
			this.author = author;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(string friendlyName, string author, string company)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = true;

			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(bool isInstanceType, string friendlyName, string author, string company)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = isInstanceType;

			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(string friendlyName, string author, string company, bool linkToTemplate)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = true;

			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
			this.linkToTemplate = linkToTemplate;
		}

		/// <summary>
		/// This is the full form. For example, (false, "Gauge", "", "", true) gives a class that is
		/// not an instance type, named Gauge, with an empty author and company and LinkToTemplate
		/// true.
		/// </summary>
		[Description("Constructor.")]
		public TemplateInstanceTypeAttribute(bool isInstanceType, string friendlyName, string author, string company, bool linkToTemplate)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isInstanceType = isInstanceType;

			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
			this.linkToTemplate = linkToTemplate;
		}

		[Description("The author for the instance type.")]
		public string Author
		{
			get
			{
				return this.author;
			}
		}

		[Description("The company for the instance type.")]
		public string Company
		{
			get
			{
				return this.company;
			}
		}

		[Description("The friendly name for the instance type.")]
		public string FriendlyName
		{
			get
			{
				return this.friendlyName;
			}
		}

		[Description("The 'is element type' flag for this attribute.")]
		public bool IsInstanceType
		{
			get
			{
				return this.isInstanceType;
			}
		}

		[Description("The 'link to template' flag for this attribute.")]
		public bool LinkToTemplate
		{
			get
			{
				return this.linkToTemplate;
			}
		}
	}
}
