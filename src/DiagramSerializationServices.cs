/*
 * Turns object graphs into a stream and back, using the binary formatter or the SOAP formatter
 * depending on the format argument. Both directions build the same persistence StreamingContext,
 * which carries the format and the delay-load flag so that objects being processed can read them.
 * Both directions also use simple assembly naming for stored type names. Deserialize additionally
 * installs a DiagramDeserializationBinder, which the formatter consults to resolve the stored type
 * names into types.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;
using System.Security;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	public sealed class DiagramSerializationServices
	{
		public DiagramSerializationServices()
		{
		}

		public static object Deserialize(Stream stream,
			SerializationFormat format, bool employDelayLoad)
		{
			// Enforce parameters.
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// Create the diagram serialization binder.
			DiagramDeserializationBinder binder =
				new DiagramDeserializationBinder();

			// The context stores the serialization/deserialization format as well
			// as the delay load flag.
			StreamingContext context = new StreamingContext(
				StreamingContextStates.Persistence, new SerializationContext(
				format, employDelayLoad));

			// Get the deserializer.
			IFormatter deserializer  = null;
			// Binary produces the compact form and Xml produces SOAP; any other enum value throws
			// a SerializationException before the stream is read.
			switch (format)
			{
			case SerializationFormat.Binary:
				// A null surrogate selector means no serialization surrogates are used. The
				// context hands the format and delay-load flag to ISerializable constructors and
				// serialization callbacks.
				deserializer = new BinaryFormatter(null, context);
				((BinaryFormatter)deserializer).AssemblyFormat = 
					FormatterAssemblyStyle.Simple;
				break;

			case SerializationFormat.Xml:
				deserializer = new SoapFormatter(null, context);
				((SoapFormatter)deserializer).AssemblyFormat = 
					FormatterAssemblyStyle.Simple;
				break;

			default:
				throw new SerializationException("Unknown serialization format: " +
					format.ToString());
			}

			// The binder must be set before Deserialize runs so that every type lookup goes
			// through it.
			deserializer.Binder = binder;

			// Execute the deserialization.
			return deserializer.Deserialize(stream);
		}

		/// <summary>
		/// No binder is set here, so type names are written as the formatter finds them. The reader
		/// must pass the same format, because SOAP output can't be read by the binary formatter and
		/// the reverse.
		/// </summary>
		public static void Serialize(object target, Stream stream,
			SerializationFormat format, bool employDelayLoad)
		{
			// Enforce parameters.
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// The context stores the serialization/deserialization format as well
			// as the delay load flag.
			StreamingContext context = new StreamingContext(
				StreamingContextStates.Persistence, new SerializationContext(
				format, employDelayLoad));

			// Get the serializer.
			IFormatter serializer = null;
			switch (format)
			{
			case SerializationFormat.Binary:
				serializer = new BinaryFormatter(null, context);
				((BinaryFormatter)serializer).AssemblyFormat = 
					FormatterAssemblyStyle.Simple;
				break;

			case SerializationFormat.Xml:
				serializer = new SoapFormatter(null, context);
				((SoapFormatter)serializer).AssemblyFormat = 
					FormatterAssemblyStyle.Simple;
				break;
				
			default:
				throw new SerializationException("Unknown serialization format: " +
					format.ToString());
			}

			// Execute the serialization.
			serializer.Serialize(stream, target);
		}
	}
}
