using System;
using System.ComponentModel;
using IxdaLio;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>
	/// Summary description for SearchForExtendedPropertyValue.
	/// </summary>
	public class SearchForExtendedPropertyValue : SearchForPropertyValue
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected SearchForExtendedPropertyValue(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// Leaves Name, Type and Value unset; the Name and Type setters reject null, so set them
		/// through the properties.
		/// </summary>
		public SearchForExtendedPropertyValue() : base()
		{
		}

		public SearchForExtendedPropertyValue(string name, Type type, object objValue) : base(name, type, objValue)
		{
		}

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>cloned object</returns>
		public override object Clone()
		{
			return new SearchForExtendedPropertyValue( Name, Type, Value );
		}

		/// <summary>
		/// Match
		/// </summary>
		public override bool Match(BaseObject obj)
		{
		    //Make sure the obj is not null. Otherwise throw
		    if( obj == null )
		    {
		        throw new System.ArgumentNullException("obj");
		    }
		    //Make sure the obj has the specified proerty
    			
		    if( !obj.ExtendedProperties.HasPropertyValue( Name ) )
		    {
		        //If not return false.
		        return false;
		    }
		    //Get the value of the property from the obj
		    object objValueObj = obj.ExtendedProperties[ Name ];
		    //Check to see if the Value refers to the same object or is Equal to it
		    object objValue = this.Value;
		    // Null matches only null. Otherwise the stored object's own Equals decides, so a boxed
		    // int 1 does not equal a boxed long 1.
		    return (objValueObj==null&&objValue==null) || ( objValueObj != null && objValue != null && objValueObj.Equals( objValue ) );
		}
	}
}
