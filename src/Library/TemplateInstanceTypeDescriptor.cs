/*
 * Identifies a loadable type by assembly name, type name and instance name, and turns that
 * identity back into a Type or a new object. BuildType loads the assembly while the owning
 * template, if there is one, has prepared the assembly loader, then resolves the type; BuildObject
 * and ToString both go through it. Serialize writes the three names after a version stamp, and
 * Deserialize reads that layout as well as older ones.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using IxdaLio.Registrar;
using IxdaLio.ToolBox;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library
{
	[Description("Template Instance Type Descriptor class.")]
	public class TemplateInstanceTypeDescriptor : IInlineSerialization
	{
		[Description("The name of the assembly.")]
		private string assemblyName;

		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		[Description("The name of the instance.")]
		private string instanceName;

		[Description("The template that owns this type descriptor.")]
		private Template owner;

		[Description("The name of the type.")]
		private string typeName;

		[Description("Constructor.")]
		protected TemplateInstanceTypeDescriptor(StructuredDeserializationArchive archive)
		{
		}

		public TemplateInstanceTypeDescriptor()
		{
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeDescriptor(string assemblyName, string typeName, string instanceName)
		{
			this.assemblyName = assemblyName;
			this.typeName = typeName;
			this.instanceName = instanceName;
		}

		[Description("Builds an object from the descriptor.")]
		public object BuildObject()
		{
			// Needs a public parameterless constructor on the resolved type, and any failure from
			// BuildType propagates.
			return this.BuildType().GetConstructor(Type.EmptyTypes).Invoke(new object[] {});
		}

		[Description("Builds the type from the descriptor.")]
		public Type BuildType()
		{
			if (this.Owner != null)
			{
				// The finally block pairs every Prepare with a Restore, even when Load throws.
				this.Owner.PrepareAssemblyLoader();
			}

			Assembly assemblyPointer = null;
			try
			{
				assemblyPointer = AssemblyLoader.Load(AssemblyName);
			}
			finally
			{
				if (this.Owner != null)
				{
					this.Owner.RestoreAssemblyLoader();
				}
			}

			// The true argument makes a missing type throw TypeLoadException instead of returning
			// null.
			return assemblyPointer.GetType(TypeName, true);
		}

		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			int version = archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)2);

			if (version < IxdaLio.Serialization.DottedVersion.BuildVersion((byte)1, (byte)0, (byte)0, (byte)2))
			{
				assemblyName = TypeMappingHelper.MapAssemblyFromDundasToBravotor(archive.ReadString());
				typeName = TypeMappingHelper.MapTypeFromDundasToBravotor(archive.ReadString());

				if (version < IxdaLio.Serialization.DottedVersion.BuildVersion((byte)1, (byte)0, (byte)0, (byte)1))
				{
					// In the oldest layout the instance name falls back to the type name, so
					// assembly A and type T read back with instance name T.
					instanceName = this.typeName;
				}
				else
				{
					instanceName = archive.ReadString();
				}
			}
			else
			{
				// Assembly and type names pass through the TypeMappingHelper mapping in every
				// layout; the instance name is never mapped.
				assemblyName = TypeMappingHelper.MapAssemblyFromDundasToBravotor(archive.ReadHashedString());
				typeName = TypeMappingHelper.MapTypeFromDundasToBravotor(archive.ReadHashedString());
				instanceName = archive.ReadHashedString();
			}
		}

		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// Always writes the newest layout, so a round trip reads back through the
			// hashed-string branch of Deserialize.
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)2);
			archive.WriteHashedString(assemblyName);
			archive.WriteHashedString(typeName);
			archive.WriteHashedString(instanceName);
		}

		[Description("Converts the object instance to a human-readable string.")]
		public override string ToString()
		{
			try
			{
				return this.BuildType().FullName;
			}
			catch
			{
				// Any failure to resolve the type is caught, so a descriptor whose assembly cannot
				// be loaded shows this marker instead of throwing.
				return "**ERROR**";
			}
		}

		[Description("The assembly name for the type descriptor.")]
		public string AssemblyName
		{
			get
			{
				return assemblyName;
			}
		}

		[Description("The deserializing flag for the object.")]
		[Browsable(false)]
		public bool Deserializing
		{
			get
			{
				return deserializing;
			}
			set
			{
				deserializing = value;
			}
		}

		[Description("The instance name for the type descriptor.")]
		public string InstanceName
		{
			get
			{
				return instanceName;
			}
		}

		[Description("The template that owns this type descriptor.")]
		public Template Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		[Description("The type name for the type descriptor.")]
		public string TypeName
		{
			get
			{
				return typeName;
			}
		}
	}
}
