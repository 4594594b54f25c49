using System;
using System.Reflection;
using System.ComponentModel;
using IxdaLio;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>
	/// Summary description for SearchForPropertyValue.
	/// </summary>
	public class SearchForPropertyValue : SearchExpression, ICloneable
	{
		public SearchForPropertyValue() : base()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected SearchForPropertyValue(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// Assignment goes through the setters, so a null or empty name, or a null type, throws
		/// here.
		/// </summary>
		public SearchForPropertyValue(string name, Type type, object objValue)
		{
			Name=name;
			Type=type;
			Value=objValue;
		}

		/// <summary>
		/// Checks whether or not the specified type is valid for this search.
		/// </summary>
		/// <param name="type">Type to test against this search</param>
		/// <returns>true or false</returns>
		public override bool CanApplyToType(Type type)
		{
			return true;
		}

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>cloned object</returns>
		public override object Clone()
		{
			// The Value reference is shared with the clone, not copied.
			return new SearchForPropertyValue( Name, Type, Value );
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> containing the serialization stream from which the object will be deserialized.</param>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			// Fields are read in the order Serialize writes them: name, type, value. They are
			// assigned directly, so the setters' null and empty checks are not applied to archived
			// data.
			int version = archive.ReadVersion(1, 0, 0, 0);
			name = archive.ReadString();
			type = archive.ReadType();
			propertyValue = archive.ReadObject();
		}

		/// <summary>
		/// Match
		/// </summary>
		/// <param name="obj">Object to test serach for.</param>
		/// <returns>true or false</returns>
		public override bool Match(BaseObject obj)
		{
		    //Make sure the obj is not null. Otherwise throw
		    if( obj == null )
		    {
		        throw new System.ArgumentNullException("obj");
		    }
		    //Make sure the obj has the specified proerty
		    System.Reflection.PropertyInfo pi;
			// Only public instance properties are looked up, by exact name; a missing or
			// write-only property counts as no match, not an error.
			pi = obj.GetType().GetProperty( Name, BindingFlags.Instance|BindingFlags.Public );	
		    if( pi == null || !pi.CanRead )		
		    {
		        //If not return false.
		        return false;
		    }
		    //Get the value of the property from the obj
		    object objValueObj = pi.GetValue( obj, null );
		    //Check to see if the Value refers to the same object or is Equal to it
		    object objValue = this.Value;
		    // Equality is the runtime value's Equals, so both sides must hold the same boxed type;
		    // Type plays no part in this comparison.
		    return (objValueObj==null&&objValue==null) || ( objValueObj != null && objValue != null && objValueObj.Equals( objValue ) );
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredSerializationArchive"/> containing the serialization stream to which the object will be serialized.</param>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(name);
			archive.Write(type);
			// The value is written as an object, so ReadObject can restore its runtime type.
			archive.WriteObject(propertyValue, true);
		}

		private string name;

		/// <summary>
		/// Name of the property to match.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				// An empty string is rejected like null and raises the same ArgumentNullException.
				if( value == null || value.Length == 0 )
				{
					throw new ArgumentNullException("value");
				}
				name = value;
			}
		}

		private Type type;

		/// <summary>
		/// Type of the property value.
		/// </summary>
		public virtual Type Type
		{
			get
			{
				return type;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException("value");
				}
				type = value;
			}
		}

		private object propertyValue;

		/// <summary>
		/// PropertyValue
		/// </summary>
		public virtual object Value
		{
			get
			{
				return propertyValue;
			}
			set
			{
				propertyValue = value;
			}
		}
	}
}
