// A small working replacement of the maker's IxdaLio.Registrar library, written from its callers.
namespace IxdaLio.Registrar
{
	using System;
	using System.Collections;

	/// <summary>
	/// The registry components of one folder, looked up by name.
	/// </summary>
	public sealed class RegistryComponentCollection : IEnumerable
	{
		private readonly Hashtable components = new Hashtable(StringComparer.Ordinal);
		private readonly ArrayList order = new ArrayList();

		internal RegistryComponentCollection()
		{
		}

		/// <summary>Gets the component with the given name, or null when there is none.</summary>
		public IRegistryComponent this[string name]
		{
			get { return name == null ? null : components[name] as IRegistryComponent; }
		}

		/// <summary>The number of components.</summary>
		public int Count
		{
			get { return order.Count; }
		}

		/// <summary>Whether a component with the given name is present.</summary>
		public bool Contains(string name)
		{
			return name != null && components.ContainsKey(name);
		}

		internal void Set(IRegistryComponent component)
		{
			if (components.ContainsKey(component.Name))
				order.Remove(components[component.Name]);
			components[component.Name] = component;
			order.Add(component);
		}

		internal bool Remove(string name)
		{
			IRegistryComponent component = this[name];
			if (component == null)
				return false;
			components.Remove(name);
			order.Remove(component);
			return true;
		}

		/// <summary>Enumerates the components in the order they were added.</summary>
		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)order.Clone()).GetEnumerator();
		}
	}
}
