using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using IxdaLio.DrariRix.Generator;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Data Source member TypeConverter for Diagram Generator.
	/// </summary>
	public abstract class DiagramGeneratorDataSourceMemberConverter : StringConverter
	{
        /// <summary>
        /// Name of the instance property that holds the data source; it is read by reflection, so
        /// it must match the property name exactly.
        /// </summary>
        private string dataSourcePropertyName;

        /// <summary>
        /// The private parameterless constructor forces derived converters to supply a property
        /// name.
        /// </summary>
        private DiagramGeneratorDataSourceMemberConverter()
        {
        }

        /// <summary>
		/// Protected constructor
		/// </summary>
		/// <param name="dataSourcePropertyName">Name of the property on the instance object that provides the object used as a data source.</param>
		protected DiagramGeneratorDataSourceMemberConverter(string dataSourcePropertyName)
        {
            this.dataSourcePropertyName = dataSourcePropertyName;
        }

		/// <summary>
		/// Returns a collection of standard values returned from System.ComponentModel.TypeConverter.GetStandardValues().
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a System.ComponentModel.ITypeDescriptorContext.Instance property for the objects for which you need to find standard values.</param>
		/// <returns>A System.ComponentModel.TypeConverter.StandardValuesCollection that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList list = new ArrayList();

			// Outside a diagram generator, or without a context, the list comes back empty instead
			// of throwing.
			if (context != null && context.Instance != null && context.Instance is IDiagramGenerator)
            {
                PropertyInfo pi = context.Instance.GetType().GetProperty(dataSourcePropertyName);

                if (pi != null)
                {
                    object obj = pi.GetValue(context.Instance, new object[]{});
                    
                    // A string data source is taken as a component name and looked up among the
                    // design container's components.
                    if (obj is string && context.Container != null)
                    {
                        obj = context.Container.Components[(string) obj];
                    }

                    if (obj != null)
                    {
                        foreach (DataColumn column in DiagramGeneratorBase.GetDataSourceMembers(obj))
                        {
                            list.Add(column.ColumnName);                            
                        }
                    }
                    else
                    {
                        // If the data source property yields nothing, a property with the same
                        // name plus "ID" is tried as a component name instead.
                        pi = context.Instance.GetType().GetProperty(dataSourcePropertyName + "ID");
                        
                        if (pi != null)
                        {
                            object id = pi.GetValue(context.Instance, new object[]{});
                    
                            if (id is string && context.Container != null)
                            {
                                obj = context.Container.Components[(string) id];
                            }

                            if (obj != null)
                            {
                                foreach (DataColumn column in DiagramGeneratorBase.GetDataSourceMembers(obj))
                                {
                                    list.Add(column.ColumnName);                            
                                }
                            }
                        }
                    }
                }
			}

			return new StandardValuesCollection(list);
		}

		/// <summary>
		/// Returns whether the collection of standard values returned from System.ComponentModel.TypeConverter.GetStandardValues() is an exclusive list.
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a System.ComponentModel.ITypeDescriptorContext.Instance property for the objects for which you need to find standard values.</param>
		/// <returns>true if the System.ComponentModel.TypeConverter.StandardValuesCollection is an exclusive list of possible values, false if other values are possible. The default implementation for System.ComponentModel.TypeConverter.GetStandardValuesExclusive() returns false. Any classes that derive from TypeConverter and wish to specify that their list of standard values is an exclusive list should override this method and have it return true.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive: the grid accepts only the listed column names, so an empty list leaves
			// nothing to choose.
			return true;
		}

		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that provides a formatting context.</param>
		/// <returns>true if System.ComponentModel.TypeConverter.GetStandardValues() should be called to find a common set of values the object supports; otherwise, false. The default implementation for System.ComponentModel.TypeConverter.GetStandardValuesSupported() will return false. If you want to implement a standard values picker for your object, you need only override your type converter's System.ComponentModel.TypeConverter.GetStandardValues() and System.ComponentModel.TypeConverter.GetStandardValuesSupported() method and have it return true.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
