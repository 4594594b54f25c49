// A small working replacement of the maker's IxdaLio.Registrar library, written from its callers.
namespace IxdaLio.Registrar
{
	using System;
	using System.Xml;

	/// <summary>
	/// A component kept in the per-folder registry of a <see cref="RegistrationManager"/>.
	/// The component is stored as one XML element named after <see cref="Name"/>.
	/// </summary>
	public interface IRegistryComponent
	{
		/// <summary>The unique name of the component within its registry.</summary>
		string Name { get; }

		/// <summary>The folder whose registry holds the component.</summary>
		string RegistryFolder { get; set; }

		/// <summary>The manager that owns the component.</summary>
		RegistrationManager Owner { get; set; }

		/// <summary>Loads the component's state from its registry node.</summary>
		void LoadFromNode(XmlNode node);

		/// <summary>Writes the component's state into its registry node.</summary>
		void SaveToNode(XmlNode node);

		/// <summary>Raised when the component's state changed and the registry must be saved.</summary>
		event EventHandler DirtyNotification;
	}
}
