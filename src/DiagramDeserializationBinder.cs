using System;
using System.Reflection;
using System.Runtime.Serialization;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Allows a reference databases model to be read from a Type reference.
    /// </summary>
    public class DiagramDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Returns a Type object loaded from the field type signature.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type name alone is tried first; only when that fails are the assemblies captured
            // at creation searched.
            Type t = Type.GetType(typeName);
            if (t == null)
                t = SerializationServices.BindToType(assemblyName, typeName, this.LoadedAssemblies);

            return t;
        }
        
        /// <summary>
        /// Gets the assemblies to consider for loading binary information from.
        /// </summary>
        protected virtual Assembly[] LoadedAssemblies
        {
            get { return assemblies; }
        }
        /// <summary>
        /// The list is taken when the binder is created, so assemblies loaded later are not
        /// searched.
        /// </summary>
        private Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
    }
}
