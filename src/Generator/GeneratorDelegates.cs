using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Handles events concerning tree nodes.
	/// </summary>
	public delegate void TreeNodeEventHandler(object sender, TreeNodeEventArgs e);

	/// <summary>
	/// Handles events concerning tree edges.
	/// </summary>
	public delegate void TreeEdgeEventHandler(object sender, TreeEdgeEventArgs e);

	/// <summary>
	/// Handles the Continue event of the tree generator.
	/// </summary>
	public delegate void TreeGeneratorContinueEventHandler(object sender, TreeGeneratorContinueEventArgs e);

	/// <summary>
	/// Handles the BeforeLayout and AfterLayout events of diagram generators.
	/// </summary>
	public delegate void GeneratorLayoutEventHandler(object sender, GeneratorLayoutEventArgs e);
}
