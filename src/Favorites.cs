using System;
using System.ComponentModel;
using System.Reflection;
using IxdaLio.ToolboxCore;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Drawing.Image;
using Message = System.Windows.Forms.Message;
#pragma warning disable 1574,1584,1581,1580

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// FavoritesFolderItem class.
    /// </summary>
    [Description( "Favorites Folder Item class." )]
    internal class FavoritesFolderItem : ThumbnailListViewItem
    {
        #region constructors and destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folder">Special folder ID for the folder item.</param>
        [Description( "Constructor." )]
        public FavoritesFolderItem( FavoritesLocation folder )
        {
            this.folder = folder;

            // GetAttribute returns null for a location without the usage attribute, and fdua is
            // used unchecked here. Every location shown must carry the attribute with an image
            // resource name.
            FavoritesLocationUsageAttribute fdua = FavoritesLocationUsageAttribute.GetAttribute( this.folder );
            // Bitmap(Type, string) loads a manifest resource from the assembly of
            // FavoritesFolderItem, with that type's namespace put in front of the name.
            image = new Bitmap( typeof( FavoritesFolderItem ), fdua.ImageResourceName );
        }

        #endregion constructors and destructors

        #region Unmanaged Resources

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [Description( "Clean up any resources being used." )]
        protected override void Dispose( bool disposing )
        {
            // The item owns the bitmap and disposes it with itself. The base is disposed in the
            // finally even if that throws.
            try {
                if (disposing) {
                    if (image != null) {
                        image.Dispose();
                        image = null;
                    }
                }
            }
            finally {
                base.Dispose( disposing );
            }
        }

        #endregion Unmanaged Resources

        #region fields

        /// <summary>
        /// The special folder ID for this favorite.
        /// </summary>
        [Description( "The special folder ID for this favorite." )]
        private FavoritesLocation folder;

        /// <summary>
        /// The image for this favorite.
        /// </summary>
        [Description( "The image for this favorite." )]
        private Image image;

        #endregion fields

        #region properties

        /// <summary>
        /// The special folder ID for this favorite.
        /// </summary>
        [Description( "The special folder ID for this favorite." )]
        public FavoritesLocation Folder
        {
            get { return folder; }
        }

        /// <summary>
        /// The image for this thumbnail view item.
        /// </summary>
        [Description( "The image for this thumbnail view item." )]
        public override Image Image
        {
            get { return image; }
        }

        /// <summary>
        /// The tooltip text for this thumbnail view item.
        /// </summary>
        [Description( "The tooltip text for this thumbnail view item." )]
        public override string ItemTip
        {
            get { return null; }
        }

        /// <summary>
        /// The text for this thumbnail view item.
        /// </summary>
        [Description( "The text for this thumbnail view item." )]
        public override string Text
        {
            get
            {
                // Falls back to the enum member name when the location carries no usage attribute.
                FavoritesLocationUsageAttribute fdua = FavoritesLocationUsageAttribute.GetAttribute( folder );
                if (fdua != null)
                    return fdua.FriendlyName;
                return folder.ToString();
            }
        }

        #endregion properties
    }
}

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// FavoritesListView class.
    /// </summary>
    [Description( "Favorites List View class." )]
    public class FavoritesListView : ThumbnailListView
    {
        #region window procedure functions

        /// <summary>
        /// Handles windows messages as the window proc.
        /// </summary>
        [Description( "Handles windows messages as the window proc." )]
        protected override void WndProc( ref Message message )
        {
            const int WM_SETFOCUS = 0x0007;

            // WM_SETFOCUS is handled here instead of in base.WndProc. Every other message goes to
            // the base.
            if (message.Msg == WM_SETFOCUS) {
                // ImeSetFocus is called through reflection
                System.Reflection.MethodInfo methInfo =
                    this.GetType()
                        .GetMethod( "ImeSetFocus", System.Reflection.BindingFlags.Instance
                                                   | System.Reflection.BindingFlags.NonPublic );
                // The method is looked up on the runtime type, and the call is skipped when it is
                // not found.
                if (methInfo != null)
                    methInfo.Invoke( this, new object[] {} );

                // Some code that was in the base Win32 ListView code and is more useful than what is in the OS
                System.Windows.Forms.IContainerControl c = GetContainerControl();
                // If the container refuses activation, the message is dropped: neither DefWndProc
                // nor OnGotFocus runs.
                if (c != null) {
                    // A ContainerControl is asked through its non-public
                    // ActivateControlInternal(Control, bool) with false. When that method is
                    // absent, the public ActivateControl is used instead.
                    if (c is System.Windows.Forms.ContainerControl) {
                        methInfo =
                            typeof( System.Windows.Forms.ContainerControl ).GetMethod( "ActivateControlInternal",
                                                                                       System.Reflection.
                                                                                           BindingFlags.Instance
                                                                                       | System.Reflection.
                                                                                             BindingFlags.NonPublic,
                                                                                       null,
                                                                                       new[]
                                                                                       {
                                                                                           typeof(
                                                                                               System.Windows.Forms.
                                                                                               Control ),
                                                                                           typeof( bool )
                                                                                       }, null );
                        if (methInfo == null) {
                            if (!c.ActivateControl( this ))
                                return;
                        }
                        else {
                            if (!((bool)methInfo.Invoke( c, new object[] { this, false } )))
                                return;
                        }
                    }
                    else if (!c.ActivateControl( this )) {
                        return;
                    }
                }

                // this needs to be called for WM_SETFOCUS to be processed
                DefWndProc( ref message );

                // base.WndProc is bypassed for this message, so GotFocus is raised here after the
                // default processing.
                OnGotFocus( EventArgs.Empty );
            }
            else {
                base.WndProc( ref message );
            }
        }

        #endregion window procedure functions
    }
}

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// FavoritesLocationConditionBase class.
    /// </summary>
    [Description( "Favorites Location Condition Base class." )]
    internal abstract class FavoritesLocationConditionBase
    {
        #region functions

        #region abstract

        /// <summary>
        /// Gets whether or not the system meets the conditions for this favorites location.
        /// </summary>
        [Description( "Gets whether or not the system meets the conditions for this favorites location." )]
        public abstract bool MeetsConditions( DiagramFilePicker picker );

        #endregion abstract

        #endregion functions
    }
}

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// FavoritesLocationLocatorBase class.
    /// </summary>
    [Description( "FavoritesLocationLocatorBase class." )]
    internal abstract class FavoritesLocationLocatorBase
    {
        #region functions

        #region abstract

        /// <summary>
        /// Gets the location for this favorites location.
        /// </summary>
        [Description( "Gets the location for this favorites location." )]
        public abstract string GetLocation( DiagramFilePicker picker );

        #endregion abstract

        #endregion functions

        #region properties

        /// <summary>
        /// The locator type for this favorites location locator.
        /// </summary>
        [Description( "The locator type for this favorites location locator." )]
        public abstract FavoritesLocationLocatorType LocatorType
        {
            // Each locator reports its own type so the attribute's Locator property can read it
            // back.
            get;
        }

        #endregion properties
    }
}

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// FavoritesLocationUsageAttribute class.
    /// </summary>
    [Description( "Favorites Location Usage Attribute class." )]
    [AttributeUsage( AttributeTargets.Field )]
    internal class FavoritesLocationUsageAttribute : Attribute
    {
        #region constructors and destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description( "Constructor." )]
        public FavoritesLocationUsageAttribute( string friendlyText, string imageResourceName,
                                                DiagramModeUsageFlags validModes,
                                                FavoritesLocationLocatorType locatorType )
        {
            this.friendlyText = friendlyText;
            this.imageResourceName = imageResourceName;
            this.validModes = validModes;

            // The locator type picks the locator object. An unknown value throws here, so such an
            // attribute fails when it is read through GetCustomAttributes.
            switch (locatorType) {
            case FavoritesLocationLocatorType.ApplicationFolder:
                locator = new ApplicationFolderLocator();
                break;
            case FavoritesLocationLocatorType.SpecialFolder:
                locator = new SpecialFolderLocator();
                break;
            case FavoritesLocationLocatorType.LastLocation:
                locator = new LastLocationLocator();
                break;
            default:
                throw new Exception( "Unhandled locator type" );
            }
        }

        #endregion constructors and destructors

        #region fields

        /// <summary>
        /// The optional condition object for this favorites location.
        /// </summary>
        [Description( "The optional condition object for this favorites location." )]
        private FavoritesLocationConditionBase condition;

        /// <summary>
        /// The friendly text for the enum value.
        /// </summary>
        [Description( "The friendly text for the enum value." )]
        private string friendlyText;

        /// <summary>
        /// The image resource name for the enum value.
        /// </summary>
        [Description( "The image resource name for the enum value." )]
        private string imageResourceName;

        /// <summary>
        /// The locator object for this favorites location.
        /// </summary>
        [Description( "The locator object for this favorites location." )]
        private FavoritesLocationLocatorBase locator;

        /// <summary>
        /// The valid modes bitmask for the enum value.
        /// </summary>
        [Description( "The valid modes bitmask for the enum value." )]
        private DiagramModeUsageFlags validModes;

        #endregion fields

        #region methods

        #region public

        /// <summary>
        /// Gets the usage attribute for the given favorites location.
        /// </summary>
        [Description( "Gets the usage attribute for the given favorites location." )]
        public static FavoritesLocationUsageAttribute GetAttribute( FavoritesLocation location )
        {
            // Looks up the enum member by name. Undefined values or flag combinations format as a
            // number or a comma list, such as "99", which matches no member, so null is returned.
            // Each call builds new attribute instances, so changes made to a returned attribute do
            // not carry over to the next call.
            System.Reflection.MemberInfo[] memInfo =
                typeof( FavoritesLocation ).GetMember( location.ToString() );
            if (memInfo != null && memInfo.Length == 1) {
                object[] attrs = memInfo[ 0 ].GetCustomAttributes( typeof( FavoritesLocationUsageAttribute ), false );
                // Exactly one usage attribute is expected; none, or more than one, yields null.
                if (attrs != null && attrs.Length == 1)
                    return attrs[ 0 ] as FavoritesLocationUsageAttribute;
            }
            return null;
        }

        /// <summary>
        /// Gets the location for the favorites location.
        /// </summary>
        [Description( "Gets the location for the favorites location." )]
        public string GetLocation( DiagramFilePicker picker )
        {
            // Delegates to the locator chosen by the constructor or by the Locator property.
            return locator.GetLocation( picker );
        }

        /// <summary>
        /// Gets whether or not the location for the favorites location meets the conditions.
        /// </summary>
        [Description( "Gets whether or not the location for the favorites location meets the conditions." )]
        public bool MeetsConditions( DiagramFilePicker picker )
        {
            // Without a condition every system qualifies. A Condition type that does not derive
            // from FavoritesLocationConditionBase leaves condition null through the as cast, with
            // the same effect.
            return condition == null || condition.MeetsConditions( picker );
        }

        /// <summary>
        /// Checks if the favorites location is valid for the given mode.
        /// </summary>
        [Description( "Checks if the favorites location is valid for the given mode." )]
        public bool ValidForMode( DiagramFilePickerMode mode )
        {
            // Each mode needs its own bit. With validModes set to Diagram only, Diagram gives true
            // and DiagramTemplate gives false. Unknown modes throw.
            switch (mode) {
            case DiagramFilePickerMode.Diagram:
                return (validModes & DiagramModeUsageFlags.Diagram) == DiagramModeUsageFlags.Diagram;
            case DiagramFilePickerMode.DiagramTemplate:
                return (validModes & DiagramModeUsageFlags.DiagramTemplate) == DiagramModeUsageFlags.DiagramTemplate;
            default:
                throw new Exception( "Unhandled file picker mode" );
            }
        }

        #endregion public

        #endregion methods

        #region properties

        #region public

        /// <summary>
        /// The optional condition object for this favorites location.
        /// </summary>
        [Description( "The optional condition object for this favorites location." )]
        public Type Condition
        {
            // Reading requires that a condition has been set. It reports the type of the instance
            // that was built.
            get { return condition.GetType(); }
            set
            {
                // uses reflection to attempt to construct an object from the given type
                ConstructorInfo ci = value.GetConstructor( Type.EmptyTypes );
                // The type needs a public parameterless constructor, and a new instance is built
                // on every assignment.
                if (ci == null)
                    throw new Exception( "There was no default constructor for the condition" );

                condition = ci.Invoke( new object[] {} ) as FavoritesLocationConditionBase;
            }
        }

        /// <summary>
        /// The special folder ID for the special folder locator.
        /// </summary>
        /// <remarks>Throws exception if the locator type is not set right.</remarks>
        [Description( "The special folder ID for the special folder locator." )]
        public Environment.SpecialFolder FolderID
        {
            get
            {
                // Valid only with the special folder locator, which must be chosen before this is
                // read or set.
                if (!(locator is SpecialFolderLocator))
                    throw new Exception( "Current locator is not special folder locator" );

                return ((SpecialFolderLocator)locator).FolderID;
            }
            set
            {
                if (!(locator is SpecialFolderLocator))
                    throw new Exception( "Current locator is not special folder locator" );

                ((SpecialFolderLocator)locator).FolderID = value;
            }
        }

        /// <summary>
        /// The friendly text for the enum value.
        /// </summary>
        [Description( "The friendly text for the enum value." )]
        public string FriendlyName
        {
            get { return friendlyText; }
            set { friendlyText = value; }
        }

        /// <summary>
        /// The image resource name for the enum value.
        /// </summary>
        [Description( "The image resource name for the enum value." )]
        public string ImageResourceName
        {
            get { return imageResourceName; }
            set { imageResourceName = value; }
        }

        /// <summary>
        /// The application folder is the template's folder flag for the application folder locator.
        /// </summary>
        /// <remarks>Throws exception if the locator type is not set right.</remarks>
        [Description( "The application folder is the template's folder flag for the application folder locator." )]
        public bool IsTemplatesFolder
        {
            get
            {
                // Valid only with the application folder locator, which must be chosen before this
                // is read or set.
                if (!(locator is ApplicationFolderLocator))
                    throw new Exception( "Current locator is not application folder locator" );

                return ((ApplicationFolderLocator)locator).TemplatesFolder;
            }
            set
            {
                if (!(locator is ApplicationFolderLocator))
                    throw new Exception( "Current locator is not application folder locator" );

                ((ApplicationFolderLocator)locator).TemplatesFolder = value;
            }
        }

        /// <summary>
        /// The locator object for this favorites location.
        /// </summary>
        [Description( "The locator object for this favorites location." )]
        public FavoritesLocationLocatorType Locator
        {
            get { return locator.LocatorType; }
            set
            {
                // Assigning replaces the locator with a fresh one, so a FolderID or
                // IsTemplatesFolder set earlier is lost. Set Locator before those.
                switch (value) {
                case FavoritesLocationLocatorType.ApplicationFolder:
                    locator = new ApplicationFolderLocator();
                    break;
                case FavoritesLocationLocatorType.SpecialFolder:
                    locator = new SpecialFolderLocator();
                    break;
                case FavoritesLocationLocatorType.LastLocation:
                    locator = new LastLocationLocator();
                    break;
                default:
                    throw new Exception( "Unhandled locator type" );
                }
            }
        }

        /// <summary>
        /// The valid modes bitmask for the enum value.
        /// </summary>
        [Description( "The valid modes bitmask for the enum value." )]
        public DiagramModeUsageFlags ValidModes
        {
            get { return validModes; }
            set { validModes = value; }
        }

        #endregion public

        #endregion properties
    }
}
