namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using IxdaLio.Serialization;

	/// <summary>
	/// A table of custom properties (<see cref="PropertySpec"/>) kept by a document, for a custom
	/// property grid.
	/// </summary>
	public class PropertyTable : IInlineSerialization
	{
		/// <summary>
		/// Constructor. The table starts empty.
		/// </summary>
		public PropertyTable()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		private PropertyTable(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		/// Gets the property specifications of the table.
		/// </summary>
		public List<PropertySpec> Properties
		{
			get { return properties; }
		}

		#region IInlineSerialization members

		/// <summary>
		/// Serializes the object using the given archive
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.Write(properties.Count);
			foreach (PropertySpec spec in properties)
				DomSerializationHelper.WritePropertySpec(archive, spec);
		}

		/// <summary>
		/// Deserializes the object using the given archive
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			int count = archive.ReadInt32();
			properties.Clear();
			for (int i = 0; i < count; i++)
				properties.Add(DomSerializationHelper.ReadPropertySpec(archive));
		}

		/// <summary>
		/// The deserializing flag for the object
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		#endregion

		private readonly List<PropertySpec> properties = new List<PropertySpec>();

		private bool deserializing;
	}
}
