using System;
using System.Reflection ;
using System.ComponentModel ;
using System.Drawing.Design ;
using System.Xml ;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// An instancing type is a named instance of an element type.
	/// </summary>
	public class TemplateInstanceType
	{
		/// <summary>
		/// Contains the name of the type.
		/// </summary>
		[Description("The type name for the instance type.")]
		private string typeName = "unknown" ;

		/// <summary>
		/// Contains the instance type.
		/// </summary>
		[Description("The instance type name.")]
		private string instanceType = "" ;

		/// <summary>
		/// Contains the friendly name.
		/// </summary>
		[Description("The friendly name for the instance type.")]
		private string friendlyName = "unknown" ;

		/// <summary>
		/// Contains the element type assembly that owns this template
		/// instance type.
		/// </summary>
		[Description("The element type assembly that owns this template instance type.")]
		private ElementTypeAssembly owner ;

		/// <summary>
		/// Gets the type name for this type instance.
		/// </summary>
		[Description("The type name for this type instance.")]
		public string TypeName
		{
			get{return typeName ;}
		}

		/// <summary>
		/// Gets the friendly name for this type instance.
		/// </summary>
		[Description("The friendly name for this type instance.")]
		public string FriendlyName
		{
			get{return friendlyName ;}
		}

		/// <summary>
		/// Gets the fully qualified type name for this type instance.
		/// </summary>
		[Description("The fully qualified type name for this type instance.")]
		public string InstanceType
		{
			get{return instanceType ;}
		}

		/// <summary>
		/// Gets or sets the ElementTypeAssembly that owns this instance type.
		/// </summary>
		[Description("The ElementTypeAssembly that owns this instance type.")]
		public ElementTypeAssembly Owner
		{
			get
			{
				return owner ;
			}
			set
			{
				owner = value ;
			}
		}

		/// <summary>
		/// Gets the friendly name for the type from the custom attributes.
		/// </summary>
		[Description("Gets the friendly name for the type from the custom attributes.")]
		private static string GetTypeFriendlyName(Type type)
		{
			// get the instance type attributes, there is only one of them
			// so get the first one
			object[] attrs = type.GetCustomAttributes (
				typeof(TemplateInstanceTypeAttribute), false) ;

			// if there are no attributes specified the friendly name is the type name
			if(attrs.Length == 0)
			{
				// With no attribute the full type name becomes the friendly name.
				return type.FullName ;
			}

			// Only the first TemplateInstanceTypeAttribute is read; inherited ones are not
			// searched.
			return (attrs[0] as TemplateInstanceTypeAttribute).FriendlyName ;
		}

		/// <summary>
		/// Gets the 'IsInstanceType' flag from the custom attributes.
		/// </summary>
		[Description("Gets the 'IsInstanceType' flag from the custom attributes.")]
		private static bool IsTemplateInstanceType(Type type)
		{
			// Get the instance type attributes, there is only one of them
			// so get the first one.
			object[] attrs = type.GetCustomAttributes (
				typeof(TemplateInstanceTypeAttribute), false) ;

			if(attrs.Length == 0)
			{
				// A type with no attribute is never treated as an instance type.
				return false ;
			}

			return (attrs[0] as TemplateInstanceTypeAttribute).IsInstanceType ;
		}

		/// <summary>
		/// Loads an instance type from an XML node.
		/// </summary>
		/// <param name="node">The node in an elements descriptor that defines an instance type.</param>
		[Description("Loads an instance type from an XML node.")]
		public void LoadFromNode(XmlNode node)
		{
			// All three attributes are required; a missing one makes the indexer return null and
			// the read throws.
			typeName = node.Attributes["Name"].Value ;
			friendlyName = node.Attributes["FriendlyName"].Value ;
			instanceType = node.Attributes["Type"].Value ;
		}

		/// <summary>
		/// Loads the type information from the template instance type.
		/// </summary>
		/// <param name="type">The template instance type to draw the information from.</param>
		[Description("Loads the type information from the template instance type.")]
		public void LoadFromType(Type type)
		{
			if(!IsTemplateInstanceType(type))
			{
				// Types without a TemplateInstanceTypeAttribute that sets IsInstanceType are
				// rejected before any field changes.
				throw new Exception("This type is not a template instance type") ;
			}

			// TypeName takes the short name while InstanceType takes the full name.
			typeName = type.Name ;
			friendlyName = GetTypeFriendlyName(type) ;
			instanceType = type.FullName ;
		}

		/// <summary>
		/// Saves an instance type to an XML node.
		/// </summary>
		/// <param name="node">The node that, when saved, will describe the type.</param>
		[Description("Saves an instance type to an XML node.")]
		public void SaveToNode(XmlNode node)
		{
			// RemoveAll clears child nodes as well as attributes, so the node ends up holding
			// exactly the three attributes LoadFromNode reads.
			XmlAttribute attr ;

			// clear all the current attributes
			node.RemoveAll() ;

			// The attribute names must match the ones LoadFromNode reads, or saved types cannot be
			// loaded again.
			attr = node.OwnerDocument.CreateAttribute ("Name") ;
			attr.Value = typeName ;
			node.Attributes.Append (attr) ;

			attr = node.OwnerDocument.CreateAttribute ("FriendlyName") ;
			attr.Value = friendlyName ;
			node.Attributes.Append (attr) ;

			attr = node.OwnerDocument.CreateAttribute ("Type") ;
			attr.Value = instanceType ;
			node.Attributes.Append (attr) ;
		}
	}

}
