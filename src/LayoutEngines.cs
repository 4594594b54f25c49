using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents registry of layout engine types.
	/// Used to create layout engines by their names.
	/// </summary>
	public class LayoutEngines
	{
		private static Hashtable Engines;
		static LayoutEngines()
		{
			// Names are compared ignoring case, as for the routing engines.
			Engines = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			Register("Barycenter", typeof(BarycenterLayoutEngine));
			Register("Equally Distributed", typeof(EquallyDistributedLayoutEngine));
			Register("Flowchart", typeof(FlowChartLayoutEngine));
			Register("Hierarchical", typeof(HierarchicalLayoutEngine));
			Register("Radial", typeof(RadialLayoutEngine));
			Register("Spring", typeof(SpringLayoutEngine));
			Register("Swimlane", typeof(SwimlaneLayoutEngine));
			Register("Tree", typeof(TreeLayoutEngine));
		}
		private LayoutEngines()
		{
		}
		/// <summary>
		/// Creates an instance of the registered layout engine with the given name.
		/// </summary>
		/// <param name="name">Name of the layout engine to create an instance of. Names are not case sensitive.</param>
		/// <param name="container">Container to associate with the new layout engine's instance.</param>
		/// <returns>A new instance of the registered layout engine, or null if it's impossible to create an instance.</returns>
		public static ILayoutEngine CreateEngineInstance(string name, IElementContainer container)
		{
			if (!Engines.Contains(name))
			{
				return null;
			}

			Type type = Engines[name] as Type;
			System.Reflection.ConstructorInfo ctr = type.GetConstructor(new Type[] { typeof(IElementContainer) });
			if (ctr == null)
			{
				return null;
			}
			return ctr.Invoke(new Object[] { container }) as ILayoutEngine;
		}
		/// <summary>
		/// Gets names of all registered layout engines, sorted.
		/// </summary>
		public static string[] GetRegisteredNames()
		{
			string[] names = null;
			lock (Engines)
			{
				names = new string[Engines.Count];
				Engines.Keys.CopyTo(names, 0);
			}
			Array.Sort(names);
			return names;
		}
		/// <summary>
		/// Registers the layout engine; a registration of the same name is replaced.
		/// </summary>
		/// <param name="name">Name of the layout engine to register. Names are not case sensitive.</param>
		/// <param name="type">Type of the layout engine to register. This type must implement ILayoutEngine.</param>
		public static void Register(string name, Type type)
		{
			if (name == null)
			{
				throw new System.ArgumentNullException("name");
			}
			if (name.Length == 0)
			{
				throw new System.ArgumentException("Layout engine's name cannot be an empty string", "name");
			}
			if (type == null)
			{
				throw new System.ArgumentNullException("type");
			}

			lock (Engines)
			{
				Engines[name] = type;
			}
		}
	}
}
