namespace IxdaLio.DrariRix
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  using IxdaLio.DrariRix.Design;

  /// <summary>
  /// Locator for special folders.
  /// </summary>
  [Description("Special Folder Locator class.")]
  internal class SpecialFolderLocator: FavoritesLocationLocatorBase
  {
    /// <summary>
    /// The special folder ID.
    /// </summary>
    [Description("The special folder ID.")]
    private Environment.SpecialFolder folderID;

    /// <summary>
    /// Gets the location for this favorites location.
    /// </summary>
    /// <param name="picker">The diagram file picker.</param>
    /// <returns>The location.</returns>
    [Description("Gets the location for this favorites location.")]
    public override string GetLocation(DiagramFilePicker picker)
    {
      // The folder ID given is never checked. For a folder that does not exist on this machine,
      // GetFolderPath gives an empty string.
      return Environment.GetFolderPath(folderID);
    }

    /// <summary>
    /// The special folder ID.
    /// </summary>
    [Description("The special folder ID.")]
    public Environment.SpecialFolder FolderID
    {
      set
      {
        folderID = value;
      }
      get
      {
        return folderID;
      }
    }

    /// <summary>
    /// The locator type for this favorites location locator.
    /// </summary>
    [Description("The locator type for this favorites location locator.")]
    public override FavoritesLocationLocatorType LocatorType
    {
      get
      {
        return FavoritesLocationLocatorType.SpecialFolder;
      }
    }
  }
}
