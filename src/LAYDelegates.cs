using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Handles the FinalizeLayout event of graph layout engines.
	/// </summary>
	public delegate void FinalizeGraphLayoutEventHandler(object sender, FinalizeGraphLayoutEventArgs e);

	/// <summary>
	/// Handles the Continue event of tree layout engines.
	/// </summary>
	public delegate void ContinueTreeLayoutEventHandler(object sender, ContinueTreeLayoutEventArgs e);

	/// <summary>
	/// Handles the Continue event of the spring layout engine.
	/// </summary>
	public delegate void ContinueSpringLayoutEventHandler(object sender, ContinueSpringLayoutEventArgs e);

	/// <summary>
	/// Handles the Continue event of the barycenter layout engine.
	/// </summary>
	public delegate void ContinueBarycenterLayoutEventHandler(object sender, ContinueBarycenterLayoutEventArgs e);

	/// <summary>
	/// Handles the InitializeLayout event of the spring layout engine.
	/// </summary>
	public delegate void InitializeSpringLayoutEventHandler(object sender, InitializeSpringLayoutEventArgs e);

	/// <summary>
	/// Handles the InitializeLayout event of layered graph layout engines.
	/// </summary>
	public delegate void InitializeLayeredGraphLayoutEventHandler(object sender, InitializeLayeredGraphLayoutEventArgs e);

	/// <summary>
	/// Handles the InitializeLayout event of the barycenter layout engine.
	/// </summary>
	public delegate void InitializeBarycenterLayoutEventHandler(object sender, InitializeBarycenterLayoutEventArgs e);
}
