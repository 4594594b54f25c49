/*
 * Defines three marker attributes for fields. Each can appear once per field and is not inherited
 * by subclasses. The third one also stores a field name.
 */
using System;

namespace IxdaLio.DrariRix
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
    public class CMXmlFieldAtt : Attribute
    {
        public CMXmlFieldAtt()
        {

        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class CMXmlFieldAttRef : Attribute
    {
        public CMXmlFieldAttRef()
        {

        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class CMXmlFieldCondAtt : Attribute
    {
        string _fieldName;

        public CMXmlFieldCondAtt( string fieldName )
        {
            _fieldName = fieldName;
        }

        /// <summary>
        /// Reads and replaces the same string that was passed to the constructor.
        /// </summary>
        public string BoolToXml
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

    }
}
