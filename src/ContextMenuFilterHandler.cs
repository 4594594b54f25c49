namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Handles the ContextMenuFilter events raised before a document, page, layer or element context menu is shown.
	/// </summary>
	/// <param name="sender">The object whose context menu is being built.</param>
	/// <param name="e">The menu and what it was built for.</param>
	public delegate void ContextMenuFilterHandler(object sender, ContextMenuFilterArgs e);
}
