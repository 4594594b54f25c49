using System;
using System.Collections;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Holds no behavior; its fields are private and never read here.
    /// </summary>
    public class CustomPropBagItem
    {
        public CustomPropBagItem()
        {
        }

        private string domModelObjName;
        private string propertyName;
        private object pbjectRefernce;
        private Document currDocument;


    }

    /// <summary>
    /// Defines a bag of arbitrary shape element properties.  Elements may store properties within this
    /// bag for runtime dynamic type reflection.
    /// </summary>
    public class CustomPropertyBag : PropertyBag, ICloneable
    {
        /// <summary>
        /// A hash of the old property indexes to the new property indexes.
        /// </summary>
        private static Hashtable propertyHashMapping;

        /// <summary>
        /// The map is created once per type and starts empty, so lookups fall through to the base
        /// mapping.
        /// </summary>
        static CustomPropertyBag()
        {
            // A map of the old hashcodes (int element 0) to the new overridden types (int element 1)
            propertyHashMapping = new Hashtable();
            
            lock (propertyHashMapping)
            {
            }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomPropertyBag() : base(true) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected CustomPropertyBag(Serialization.StructuredDeserializationArchive archive) : base(archive) { }

        /// <summary>
        /// Attempts to map a hash code from an old value to a new value for fixed size property bags.
        /// </summary>
        protected override int MapFixedSizeHashCode(int hashCode)
        {
            // Access is locked because the map is static and shared by all bags.
            lock (propertyHashMapping)
            {
                if (propertyHashMapping.ContainsKey(hashCode))
                    return (int)propertyHashMapping[hashCode];
            }
            
            // Codes not in the map are left to the base class.
            return base.MapFixedSizeHashCode(hashCode);
        }
    }
}
