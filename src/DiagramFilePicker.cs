namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Windows.Forms;
	using IxdaLio.ToolboxCore;

	/// <summary>
	/// The kinds of file a <see cref="DiagramFilePicker"/> picks.
	/// </summary>
	[Description("Diagram File Picker Mode enumeration.")]
	public enum DiagramFilePickerMode
	{
		/// <summary>Diagram files.</summary>
		Diagram,
		/// <summary>Diagram template files.</summary>
		DiagramTemplate
	}

	/// <summary>
	/// How a favorites location finds its folder.
	/// </summary>
	[Description("Favorites Location Locator Type enumeration.")]
	public enum FavoritesLocationLocatorType
	{
		/// <summary>The application folder (or its templates folder).</summary>
		ApplicationFolder,
		/// <summary>A special folder of the system.</summary>
		SpecialFolder,
		/// <summary>The last folder the picker showed.</summary>
		LastLocation
	}

	/// <summary>
	/// The favorite folders a <see cref="DiagramFilePicker"/> offers.
	/// </summary>
	[Description("Favorites Location enumeration.")]
	public enum FavoritesLocation
	{
		/// <summary>The folder last shown.</summary>
		[FavoritesLocationUsage("Last Location", "Favorites.Images.LastLocation.png",
			DiagramModeUsageFlags.Diagram | DiagramModeUsageFlags.DiagramTemplate, FavoritesLocationLocatorType.LastLocation,
			Condition = typeof(LastLocationCondition))]
		LastLocation,
		/// <summary>The templates folder of the application.</summary>
		[FavoritesLocationUsage("Templates", "Favorites.Images.Templates.png",
			DiagramModeUsageFlags.DiagramTemplate, FavoritesLocationLocatorType.ApplicationFolder,
			IsTemplatesFolder = true)]
		Templates,
		/// <summary>The user's documents folder.</summary>
		[FavoritesLocationUsage("My Documents", "Favorites.Images.MyDocuments.png",
			DiagramModeUsageFlags.Diagram | DiagramModeUsageFlags.DiagramTemplate, FavoritesLocationLocatorType.SpecialFolder,
			FolderID = Environment.SpecialFolder.Personal)]
		MyDocuments,
		/// <summary>The desktop.</summary>
		[FavoritesLocationUsage("Desktop", "Favorites.Images.Desktop.png",
			DiagramModeUsageFlags.Diagram | DiagramModeUsageFlags.DiagramTemplate, FavoritesLocationLocatorType.SpecialFolder,
			FolderID = Environment.SpecialFolder.DesktopDirectory)]
		Desktop,
		/// <summary>The application folder.</summary>
		[FavoritesLocationUsage("Application Folder", "Favorites.Images.ApplicationFolder.png",
			DiagramModeUsageFlags.Diagram, FavoritesLocationLocatorType.ApplicationFolder)]
		ApplicationFolder
	}

	/// <summary>
	/// Locator for the application folder or its templates folder.
	/// </summary>
	[Description("Application Folder Locator class.")]
	internal class ApplicationFolderLocator : FavoritesLocationLocatorBase
	{
		/// <summary>
		/// The name of the templates folder below the application folder.
		/// </summary>
		public const string TemplatesFolderName = "Templates";

		[Description("Whether the location is the templates folder of the application folder.")]
		private bool templatesFolder;

		/// <summary>
		/// Gets the application folder, or its templates folder.
		/// </summary>
		[Description("Gets the location for this favorites location.")]
		public override string GetLocation(DiagramFilePicker picker)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			return templatesFolder ? Path.Combine(folder, TemplatesFolderName) : folder;
		}

		/// <summary>
		/// Whether the location is the templates folder of the application folder.
		/// </summary>
		[Description("Whether the location is the templates folder of the application folder.")]
		public bool TemplatesFolder
		{
			get { return templatesFolder; }
			set { templatesFolder = value; }
		}

		/// <summary>
		/// The locator type for this favorites location locator.
		/// </summary>
		[Description("The locator type for this favorites location locator.")]
		public override FavoritesLocationLocatorType LocatorType
		{
			get { return FavoritesLocationLocatorType.ApplicationFolder; }
		}
	}

	/// <summary>
	/// A control that picks a diagram (or diagram template) file: favorite folders on the left,
	/// the files of the chosen folder as thumbnails on the right.
	/// </summary>
	[Description("Diagram File Picker class.")]
	public class DiagramFilePicker : UserControl
	{
		private readonly FavoritesListView favoritesView;
		private readonly ThumbnailListView filesView;
		private readonly Splitter splitter;
		private DiagramFilePickerMode mode = DiagramFilePickerMode.Diagram;
		private string fileFilter = "*.*";
		private string currentLocation;
		private string lastLocation;

		/// <summary>Raised when the selected file changes.</summary>
		public event EventHandler SelectedFileChanged;

		/// <summary>Raised when a file is activated (double-click or Enter).</summary>
		public event EventHandler FileActivated;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DiagramFilePicker()
		{
			this.favoritesView = new FavoritesListView();
			this.favoritesView.ViewType = ThumbnailViewType.List;
			this.favoritesView.Dock = DockStyle.Left;
			this.favoritesView.Width = 160;
			this.favoritesView.SelectedItemChanged += new EventHandler(OnFavoriteSelected);

			this.splitter = new Splitter();
			this.splitter.Dock = DockStyle.Left;

			this.filesView = new ThumbnailListView();
			this.filesView.Dock = DockStyle.Fill;
			this.filesView.ViewType = ThumbnailViewType.Thumbnail;
			this.filesView.ItemComparer = new DiagramFileItemComparer();
			this.filesView.SelectedItemChanged += new EventHandler(OnFileSelected);
			this.filesView.ItemActivate += new EventHandler(OnFileActivated);

			this.Controls.Add(this.filesView);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.favoritesView);
			this.Size = new System.Drawing.Size(560, 360);

			RefreshFavorites();
		}

		/// <summary>
		/// The kind of file picked; it chooses which favorites are offered and the item images.
		/// </summary>
		[Description("The kind of file picked.")]
		[DefaultValue(DiagramFilePickerMode.Diagram)]
		public DiagramFilePickerMode Mode
		{
			get { return mode; }
			set
			{
				if (mode != value)
				{
					mode = value;
					RefreshFavorites();
					RefreshFiles();
				}
			}
		}

		/// <summary>
		/// The file name pattern of the files listed (for example "*.xml").
		/// </summary>
		[Description("The file name pattern of the files listed.")]
		[DefaultValue("*.*")]
		public string FileFilter
		{
			get { return fileFilter; }
			set
			{
				fileFilter = string.IsNullOrEmpty(value) ? "*.*" : value;
				RefreshFiles();
			}
		}

		/// <summary>
		/// The folder shown before the current one, or null when there is none.
		/// </summary>
		[Description("The folder shown before the current one.")]
		[Browsable(false)]
		public string LastLocation
		{
			get { return lastLocation; }
			set
			{
				lastLocation = value;
				RefreshFavorites();
			}
		}

		/// <summary>
		/// The folder whose files are listed.
		/// </summary>
		[Description("The folder whose files are listed.")]
		[Browsable(false)]
		public string CurrentLocation
		{
			get { return currentLocation; }
			set
			{
				if (string.Equals(currentLocation, value, StringComparison.OrdinalIgnoreCase))
					return;
				if (currentLocation != null)
					lastLocation = currentLocation;
				currentLocation = value;
				RefreshFiles();
				RefreshFavorites();
			}
		}

		/// <summary>
		/// The file name of the selected file, or null.
		/// </summary>
		[Description("The file name of the selected file.")]
		[Browsable(false)]
		public string SelectedFilename
		{
			get
			{
				DiagramFileItemBase item = filesView.SelectedItem as DiagramFileItemBase;
				return item == null ? null : item.Filename;
			}
		}

		/// <summary>
		/// Rebuilds the favorites list: every location valid for the mode whose conditions are met.
		/// </summary>
		private void RefreshFavorites()
		{
			FavoritesLocation selected = FavoritesLocation.LastLocation;
			bool hadSelection = false;
			if (favoritesView.SelectedItem is FavoritesFolderItem)
			{
				selected = ((FavoritesFolderItem)favoritesView.SelectedItem).Folder;
				hadSelection = true;
			}

			favoritesView.SelectedItemChanged -= new EventHandler(OnFavoriteSelected);
			try
			{
				while (favoritesView.Items.Count > 0)
					favoritesView.Items[0].Dispose();
				foreach (FavoritesLocation location in Enum.GetValues(typeof(FavoritesLocation)))
				{
					FavoritesLocationUsageAttribute usage = FavoritesLocationUsageAttribute.GetAttribute(location);
					if (usage == null || !usage.ValidForMode(mode) || !usage.MeetsConditions(this))
						continue;
					FavoritesFolderItem item = new FavoritesFolderItem(location);
					favoritesView.Items.Add(item);
					if (hadSelection && location == selected)
						favoritesView.SelectedItem = item;
				}
			}
			finally
			{
				favoritesView.SelectedItemChanged += new EventHandler(OnFavoriteSelected);
			}
		}

		/// <summary>
		/// Rebuilds the file list from the current location.
		/// </summary>
		private void RefreshFiles()
		{
			while (filesView.Items.Count > 0)
				filesView.Items[0].Dispose();
			if (string.IsNullOrEmpty(currentLocation) || !Directory.Exists(currentLocation))
				return;

			string[] files;
			try
			{
				files = Directory.GetFiles(currentLocation, fileFilter);
			}
			catch (IOException)
			{
				return;
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}
			foreach (string file in files)
			{
				DiagramFileItemBase item;
				try
				{
					if (mode == DiagramFilePickerMode.DiagramTemplate)
						item = new DiagramTemplateFileItem(file);
					else
						item = new DiagramFileItem(file);
				}
				catch (Exception)
				{
					// A file that cannot be read as a diagram is not listed.
					continue;
				}
				filesView.Items.Add(item);
			}
			filesView.Sort();
		}

		private void OnFavoriteSelected(object sender, EventArgs e)
		{
			FavoritesFolderItem item = favoritesView.SelectedItem as FavoritesFolderItem;
			if (item == null)
				return;
			FavoritesLocationUsageAttribute usage = FavoritesLocationUsageAttribute.GetAttribute(item.Folder);
			if (usage != null)
			{
				string location = usage.GetLocation(this);
				if (!string.IsNullOrEmpty(location))
					CurrentLocation = location;
			}
		}

		private void OnFileSelected(object sender, EventArgs e)
		{
			if (SelectedFileChanged != null)
				SelectedFileChanged(this, EventArgs.Empty);
		}

		private void OnFileActivated(object sender, EventArgs e)
		{
			if (FileActivated != null)
				FileActivated(this, EventArgs.Empty);
		}
	}
}
