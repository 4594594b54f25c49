/*
 * Holds a reusable template split into two separately stored parts: an info part (bit 1: ID, name,
 * discovery info, type descriptors, timestamp) and a document clipping (bit 2). The dirtyParts and
 * deserializedParts bitmasks track those parts. Serialize writes only dirty parts and Deserialize
 * reads only requested parts not yet loaded; the clipping is loaded later, through the remembered
 * source storage, the first time DocumentClipping is read. Setters and forwarded TemplateInfo
 * events mark the info part dirty and raise change events, which are muted while Deserializing is
 * set. Templates become page elements by pasting the clipping or by building the described type,
 * inside an atomic action.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library
{
	[Description( "Template class." )]
	public sealed class Template : System.ICloneable, IxdaLio.Serialization.IStructuredSerialization, System.IDisposable
	{
		#region Fields

		[Description( "The batch-edit-in-progress flag for the template." )]
		private bool batchEditInProgress = false;

		/// <summary>
		/// Bitmask of parts already present in memory; a clear bit 2 makes the DocumentClipping
		/// getter fetch the clipping from sourceStorage.
		/// </summary>
		[NonSerialized]
		[Description( "The deserialized parts of the template." )]
		private int deserializedParts = 0;

		[Description( "The deserializing flag for deserialization." )]
		private bool deserializing = false;

		/// <summary>
		/// Bitmask of parts Serialize must write; bit 1 is the info part and bit 2 the clipping
		/// part.
		/// </summary>
		[NonSerialized]
		[Description( "The dirty parts of the template." )]
		private int dirtyParts = 0;

		[Description( "The template's document clipping." )]
		private DocumentClipping documentClipping = null;

		[Description( "The custom element type for the template." )]
		private CustomElementTypeDescriptor elementType = null;

		[Description( "The template instance type for the template." )]
		private TemplateInstanceTypeDescriptor instanceType = null;

		[Description( "The unique object ID for this object." )]
		private Guid objectId = Guid.Empty;

		[Description( "The unique name of the template object." )]
		private string objectName = "";

		/// <summary>
		/// Set by the Name setter before PropertyChanging is raised, so handlers can read the
		/// incoming name through PendingName while Name still returns the old one.
		/// </summary>
		[Description( "The unique name of the template." )]
		private string pendingName = "";

		/// <summary>
		/// Captured by Deserialize and used for later part loads and to push the storage's private
		/// assembly locations; stays null for templates built in memory.
		/// </summary>
		[NonSerialized]
		[Description( "The source storage for delay loading." )]
		private SerializationStorage sourceStorage = null;

		[Description( "The template info for discovery." )]
		private TemplateInfo templateInfo = null;

		[Description( "The timestamp for the last change to the library." )]
		private DateTime timeStamp = DateTime.MinValue;

		#endregion

		#region Events

		[Description( "The PropertyChanged event, raised after any object property value has been changed." )]
		public event PropertyChangedEventHandler PropertyChanged;

		[Description( "The PropertyChanging event, raised when any object property value is about to be changed." )]
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion

		#region Constructors

		[Description( "Constructor." )]
		public Template()
		{
			// Both in-memory constructors share this sequence: new info, fresh ID, current
			// timestamp, hooked events, and both parts flagged dirty and present, so the first
			// Serialize writes everything and no part load is attempted.
			this.objectName = string.Empty;
			this.pendingName = string.Empty;
			this.templateInfo = new TemplateInfo();
			this.timeStamp = DateTime.MinValue;

			// Generate a unique ID for this instance
			this.objectId = Guid.Empty;
			this.objectId = Guid.NewGuid();
			this.timeStamp = DateTime.Now;

			this.HookTemplateInfoEvents();

			// Mark all parts as dirty/deserialized
			this.dirtyParts = Parts;
			this.deserializedParts = Parts;
		}

		[Description("Constructor.")]
		public Template(DocumentClipping documentClipping)
		{
			this.objectName = string.Empty;
			this.pendingName = string.Empty;
			this.templateInfo = new TemplateInfo();
			this.timeStamp = DateTime.MinValue;

			// Generate a unique ID for this instance
			this.objectId = Guid.Empty;
			this.objectId = Guid.NewGuid();
			this.timeStamp = DateTime.Now;

			// Stored straight into the field, so no change event is raised and the timestamp is
			// left as set above.
			this.documentClipping = documentClipping;

			this.HookTemplateInfoEvents();

			// Mark all parts as dirty/deserialized
			this.dirtyParts = Parts;
			this.deserializedParts = Parts;
		}

		[Description( "Constructor." )]
		public Template( StructuredDeserializationArchive archive )
		{
			// Intended for templates about to be read: both bitmasks start at zero so Deserialize
			// reads whatever parts it is asked for, and events are not hooked here because the
			// info part replaces this TemplateInfo and hooks the one it reads.
			this.objectName = string.Empty;
			this.pendingName = string.Empty;
			this.templateInfo = new TemplateInfo();
			this.timeStamp = DateTime.MinValue;

			this.objectId = Guid.Empty;

			// Empty the dirty and deserialized parts
			this.dirtyParts = 0;
			this.deserializedParts = 0;
		}

		#endregion

		#region Private Methods

		[Description( "Appends to the simple dependency tree for the given element in the template document clipping." )]
		private StringCollection AppendDependencyTree( Element element, StringCollection assemblies )
		{
			// Adds the simple dependencies of this element, then recurses into each contained
			// element of a container, so a nested group contributes the assemblies of every
			// element at every depth to the same collection.
			assemblies = AssemblyDependencyTree.AppendSimpleDependencyTree( element, assemblies, new AssemblyFilter( AssemblyDependencyTree.TemplateAssemblyFilter ), false );
			if ( element is IElementContainer )
				foreach ( Element containedElement in ( element as IElementContainer).Elements )
					assemblies = AppendDependencyTree( containedElement, assemblies );
			return assemblies;
		}

		#endregion

		#region Public Methods

		[Description( "Builds the custom element for the given template and attaches it to the template." )]
		public static void BuildCustomElementForTemplate( Template template )
		{
			// Construct an instance of the element
			Type type = AssemblyLoader.Load( template.ElementType.AssemblyName ).GetType( template.ElementType.TypeName, true );
			Element element = type.GetConstructor( Type.EmptyTypes ).Invoke( new Object[] { } ) as Element;
			if ( element == null )
				throw new Exception( "Failed to create custom element" );
			element.Name = template.ElementType.ElementName;

			// Set the defaults for template info
			string templateTitle = "New custom template";
			string templateAuthor = "";
			string templateCompany = "";

			// Build a template from the element
			if ( !element.BuildTemplateFromElement() )
				throw new Exception( "Element refused to begin building template" );
			Object[] attributes = type.GetCustomAttributes( typeof( CustomElementTypeAttribute ), true );
			if ( attributes.Length > 0 )
			{
				// Only the first attribute with a non-empty FriendlyName supplies title, author
				// and company; later matches are ignored.
				foreach ( Object attribute in attributes )
				{
					if ( ( attribute is CustomElementTypeAttribute ) && ( ( attribute as CustomElementTypeAttribute ).FriendlyName.Length > 0 ) )
					{
						templateTitle = ( attribute as CustomElementTypeAttribute ).FriendlyName;
						templateAuthor = ( attribute as CustomElementTypeAttribute ).Author;
						templateCompany = ( attribute as CustomElementTypeAttribute ).Company;
						break;
					}
				}
			}

			// Copy the element to the clipping
			ElementClipping elementClipping = new ElementClipping();
			elementClipping.CopyElement( element );

			// Setup the template info
			template.TemplateInfo.Title = templateTitle;
			template.TemplateInfo.Description = element.Description;
			template.TemplateInfo.Author = templateAuthor;
			template.TemplateInfo.Company = templateCompany;

			// Complete building the template from the element
			if ( !element.BuildTemplateFromElementComplete( template ) )
				throw new Exception( "Element refused to complete building template" );
			// Assigned last, through the property setter, which flags both the info and clipping
			// parts dirty and refreshes the timestamp.
			template.DocumentClipping = elementClipping;
		}

		[Description( "Builds a custom element template from the given custom element type." )]
		public static Template BuildCustomElementTemplate( CustomElementType elementType )
		{
			// A new template gets a fresh ID; the descriptor is set through the ElementType
			// property, which makes the template its owner before the element is built from it.
			Template template = new Template();
			template.ElementType = new CustomElementTypeDescriptor( elementType.Owner.AssemblyName, elementType.ElementType, elementType.TypeName );

			BuildCustomElementForTemplate( template );
			return template;
		}

		[Description( "Builds the dependency tree for this template." )]
		public StringCollection BuildDependencyTree( bool fullAnalysis )
		{
			// Two modes: fullAnalysis builds the complete tree from the clipping plus the instance
			// type's assembly, while the other mode walks only the element clipping's elements and
			// the instance assembly's simple dependencies.
			StringCollection assemblies = null;

			try
			{
				// Fast load assemblies that are part of this object
				if ( sourceStorage != null )
					AssemblyLoader.PushLocations( sourceStorage.PrivateAssemblyLocations );

				if ( fullAnalysis )
				{
					// Build the assemblies required by the clipping for the template
					assemblies = AssemblyDependencyTree.BuildDependencyTree( this.DocumentClipping, new AssemblyFilter( AssemblyDependencyTree.TemplateAssemblyFilter ), false );

					// Append the assemblies if there is a typed instance
					if ( this.InstanceType != null )
					{
						// Append the logic for the type descriptor object
						Assembly assembly = null;
						try
						{
							// Any failure to build the instance type is reported as a
							// FileNotFoundException naming the descriptor's assembly, so callers
							// see which assembly could not be resolved.
							assembly = this.InstanceType.BuildType().Assembly;
						}
						catch
						{
							throw new FileNotFoundException( this.InstanceType.AssemblyName );
						}
						if ( assembly != null )
							assemblies = AssemblyDependencyTree.AppendDependencyTree( assembly, assemblies, new AssemblyFilter( AssemblyDependencyTree.TemplateAssemblyFilter ), false );
					}

					return assemblies;
				}

				// Start the array list
				assemblies = new StringCollection();

				// Build the list from the clipping
				if ( ( this.DocumentClipping != null ) && ( this.DocumentClipping.Type == DocumentClippingType.Element ) )
					foreach ( ElementClippingData elementData in ( this.DocumentClipping as ElementClipping ).Elements )
						assemblies = AppendDependencyTree( elementData.Element, assemblies );

				// Append the logic for the type descriptor
				if ( this.InstanceType != null )
				{
					Assembly assembly = this.InstanceType.BuildType().Assembly;
					if ( assembly != null )
						assemblies = AssemblyDependencyTree.AppendSimpleDependencyTree( assembly, assemblies, new AssemblyFilter( AssemblyDependencyTree.TemplateAssemblyFilter ), false );
				}
			}
			finally
			{
				if ( sourceStorage != null )
					AssemblyLoader.PopLocations();
			}

			return assemblies;
		}

		[Description( "Builds the given element from this template adding it to the given page." )]
		public void BuildElementFromTemplate( Page page, Element element )
		{
			// Determine the insert position
			int insertPosition = 0;

			// Build a default name
			string defaultName = this.Name;
			if ( defaultName.Length == 0 )
				defaultName = "Template";
			else if ( Char.IsNumber( defaultName, defaultName.Length - 1 ) )
				defaultName += "_";

			// Start an atomic action
			ActionUtility.RaiseStartAtomicActionEvent( page.Document.DiagramHostInstanceId, "Build Element From Template", "Builds an element from a template" );
			bool success = true;
			try
			{
				// Validate the element name
				element.Name = ObjectNameGenerator.CreateUniqueObjectName( element, page.Elements, defaultName );

				// Add the element to the page
				PageFunctionality.AddElementToPage( page, element, insertPosition++, false );

				// Apply the template to the current element
				try
				{
					element.BuildElementFromTemplate( this );
				}
				catch( Exception exception )
				{
					// Detaching the element removes it from the page again before the failure is
					// rethrown, leaving the page as it was before the call.
					element.Container = null;
					insertPosition--;
					throw exception;
				}

				// Finalize any container operations for the element
				element.FinalizeForContainer( page );
			}
			catch
			{
				success = false;
				throw;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent( page.Document.DiagramHostInstanceId, !success );
			}
		}

		public object Clone()
		{
			// The clone gets a new ID and the current timestamp from the constructor, and all of
			// its parts are flagged dirty; only the name, a cloned template info, a cloned
			// clipping and rebuilt descriptors are copied.
			Template clone = new Template();

			clone.objectName = this.objectName;
			clone.templateInfo = this.templateInfo.Clone() as TemplateInfo;
			// Reading through the property loads the clipping part first if it has not been loaded
			// yet, so the clone never starts with a missing clipping that was only on storage.
			if ( this.DocumentClipping != null )
				clone.documentClipping = this.DocumentClipping.Clone() as DocumentClipping;
			if ( this.instanceType != null )
			{
				// A new descriptor with the same names is built rather than shared, because a
				// descriptor has a single Owner and that must be the clone.
				clone.instanceType = new TemplateInstanceTypeDescriptor( this.instanceType.AssemblyName, this.instanceType.TypeName, this.instanceType.InstanceName );
				clone.InstanceType.Owner = clone;
			}
			if ( this.elementType != null )
			{
				clone.elementType = new CustomElementTypeDescriptor( this.elementType.AssemblyName, this.elementType.TypeName, this.elementType.ElementName );
				clone.ElementType.Owner = clone;
			}

			clone.HookTemplateInfoEvents();
			return clone;
		}

		[Description( "Copies the editor information from this template to the destination template." )]
		public void CopyEditorInfoTo( Template destination )
		{
			// Copies through the destination's property setters, so it raises its own change
			// events and flags its info part dirty; the document clipping is not copied.
			destination.Name = this.Name;
			destination.TemplateInfo = this.templateInfo.Clone() as TemplateInfo;
			if ( this.InstanceType != null )
				destination.InstanceType = new TemplateInstanceTypeDescriptor( this.InstanceType.AssemblyName, this.InstanceType.TypeName, this.InstanceType.InstanceName );
			if ( this.ElementType != null )
				destination.ElementType = new CustomElementTypeDescriptor( this.ElementType.AssemblyName, this.ElementType.TypeName, this.ElementType.ElementName );
		}

		[Description("Deserializes the requested parts.")]
		public void Deserialize(StructuredDeserializationArchive archive, int parts)
		{
			// Reference the source storage
			this.sourceStorage = archive.Context.SerializationStorage;

			DocumentFile documentFile = null;
			bool changedServiceProvider = false;
			ISerializationServiceProvider oldServiceProvider = null;

			try
			{
				// Deserialize the info part
				if ( ( parts & 1 ) == 1 && ( ( this.deserializedParts & 1 ) != 1 ) )
				{
					// Read the version information
					int version = archive.ReadVersion( 1, 0, 0, 1 );

					// Read the object ID
					this.objectId = archive.ReadGuid();

					// Read the name
					this.objectName = archive.ReadString();

					// Read the template info nugget
					this.templateInfo = archive.ReadObject() as TemplateInfo;

					// Import the type descriptor
					this.instanceType = archive.ReadObject() as TemplateInstanceTypeDescriptor;
					if ( this.InstanceType != null )
						this.InstanceType.Owner = this;

					// Import the custom element type
					this.elementType = archive.ReadObject() as CustomElementTypeDescriptor;
					if ( this.ElementType != null )
						this.ElementType.Owner = this;

					// Load the timestamp
					if ( version >= DottedVersion.BuildVersion( 1, 0, 0, 1 ) )
						this.timeStamp = new DateTime( archive.ReadInt64() );
					else
						this.timeStamp = DateTime.MinValue;

					// Hook up events after the template info has been loaded
					this.HookTemplateInfoEvents();

					// Mark this part as deserialized
					this.deserializedParts = this.deserializedParts | 1;
					// Clearing bit 1 marks the info part clean because it now matches storage;
					// with both parts dirty, 3 & -2 leaves 2.
					this.dirtyParts = this.dirtyParts & -2;
				}

				// Deserialize the clipping part
				if ( ( parts & 2 ) == 2 && ( ( this.deserializedParts & 2 ) != 2 ) )
				{
					// Import the document folder into a clipping
					DocumentFolder clippingFolder = archive.Context.ObjectInfoFile.Parent;

					// Change the device info for deserialization
					changedServiceProvider = true;
					oldServiceProvider = archive.Context.SerializationStorage.ServiceProvider;
					// A temporary deserialization provider bound to the clipping folder replaces
					// the storage's provider while the clipping is read; the outer finally
					// disposes it and puts the old one back.
					archive.Context.SerializationStorage.ServiceProvider = new DomDeserializationServiceProvider( archive.Context.SerializationStorage, clippingFolder );

					// Open the file
					documentFile = clippingFolder.OpenFile( "Clipping" );
					StructuredDeserializationArchive clippingArchive = new StructuredDeserializationArchive( documentFile.Stream, archive.Context );
					clippingArchive.ReadVersion( 1, 0, 0, 0 );

					// Attempt to read the document clipping from the file
					try
					{
						clippingArchive.Context.SerializationStorage.ObjectFolder = clippingFolder;
						this.documentClipping = clippingArchive.ReadObject() as DocumentClipping;
					}
					catch
					{
						// If this is a custom template, then the document clipping may not exist
						// so build a clipping for the element.
						this.documentClipping = null;
						// A failed read is rethrown for ordinary templates; a custom element
						// template instead rebuilds its clipping from the element type.
						if ( this.ElementType == null )
							throw;
						// Set before rebuilding so that the DocumentClipping setter, which
						// compares against the getter, does not try to load this part again from
						// storage while it is being rebuilt.
						this.deserializedParts = this.deserializedParts | 2;
						BuildCustomElementForTemplate( this );
					}
					finally
					{
						clippingArchive.Context.SerializationStorage.ObjectFolder = null;
					}

					// Mark this part as deserialized
					this.deserializedParts = this.deserializedParts | 2;
					// 2 & -3 clears bit 2, so after a custom rebuild, which had flagged both parts
					// dirty, only the info part stays dirty.
					this.dirtyParts = this.dirtyParts & -3;
				}
			}
			finally
			{
				// Restore the service provider on the serialization storage object
				if ( changedServiceProvider )
				{
					// Runs only if the clipping branch swapped the provider; the temporary
					// provider is disposed before the saved one is restored.
					archive.Context.SerializationStorage.ServiceProvider.Dispose();
					archive.Context.SerializationStorage.ServiceProvider = oldServiceProvider;
				}

				// Close any open files
				if ( documentFile != null )
					documentFile.Close();
			}
		}

		[Description( "Disposes of the library database cleanly." )]
		public void Dispose()
		{
			// Unhooked before the info is disposed so this template stops receiving its events;
			// after this call TemplateInfo is null.
			this.UnhookTemplateInfoEvents();
			if ( this.templateInfo != null )
			{
				this.templateInfo.Dispose();
				this.templateInfo = null;
			}
			this.documentClipping = null;
			this.instanceType = null;
			this.elementType = null;
		}

		[Description( "Ensures the deserialization of the object is complete." )]
		public void EnsureDeserializationComplete()
		{
			// Loads both parts through the storage; templates created in memory have no source
			// storage and are already complete.
			if ( this.sourceStorage != null )
				this.sourceStorage.LoadObjectParts( this, ( 1 | 2 ) );
		}

		[Description( "Hook the template info property changed event." )]
		private void HookTemplateInfoEvents()
		{
			if ( this.templateInfo != null )
			{
				// Called once for each TemplateInfo instance that is installed, so that property
				// changes inside it are forwarded and mark the info part dirty.
				this.templateInfo.PropertyChanging += new PropertyChangedEventHandler( templateInfo_PropertyChanging );
				this.templateInfo.PropertyChanged += new PropertyChangedEventHandler( templateInfo_PropertyChanged );
			}
		}

		[Description( "Marks the template as dirty for serialization purposes." )]
		public static void MakeDirtyForSerialization( Template template )
		{
			// Flags every part dirty and also present, so the next Serialize writes everything and
			// no later read tries to replace the in-memory parts from storage.
			template.dirtyParts = template.Parts;
			template.deserializedParts = template.Parts;
		}

		[Description( "Pastes the template to the given container." )]
		public ArrayList PasteToContainer( IElementContainer container )
		{
			if ( container == null )
				throw new ArgumentNullException( "container" );
			// Pages go straight to PasteToPage; any other container must be an ElementContainer.
			if ( container is Page )
				return this.PasteToPage( container as Page );
			if ( !( container is ElementContainer ) )
				throw new ArgumentException( "'container' must be an ElementContainer", "container" );

			// Paste the clipping to the page based on screen location
			ActionUtility.RaiseStartAtomicActionEvent( ( container as ElementContainer ).DiagramHostInstanceId, "Paste Template", "Paste template from the clipboard to the container" );
			// Stays false until the elements have been moved into the container, so a failure
			// anywhere cancels this outer atomic action, which also wraps the one raised inside
			// PasteToPage.
			bool success = false;
			try
			{
				// Paste the clipping to the page using the location in the container
				ArrayList elements = PasteToPage( ( container as ElementContainer ).Page, CoordinateConverter.ContainerToWorld( ( container as ElementContainer ), ( container as ElementContainer ).Location ) );

				// Change the container for the pasted elements
				foreach ( Element element in elements )
					element.Container = container;

				// Mark success
				success = true;
				return elements;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent( ( container as ElementContainer ).DiagramHostInstanceId, !success );
			}
		}

		[Description( "Pastes the template to the given page." )]
		public ArrayList PasteToPage( Page page )
		{
			// Calculate the location to paste the fragment information
			Rectangle2D defaultPlacementBounds = new Rectangle2D( Point2D.Empty, page.PageSize.LogicalSize );

			// Paste to the page
			return this.PasteToPage( page, defaultPlacementBounds.Center );
		}

		[Description( "Pastes the template to the given page." )]
		public ArrayList PasteToPage( Page page, Point2D location )
		{
			if ( page == null )
				throw new ArgumentNullException( "page" );
			if ( page.Document == null )
				throw new ArgumentException( "The page must have a document", "page" );

			// Get the default name
			string defaultName = this.Name;
			if ( defaultName.Length == 0 )
				defaultName = "Template";
			else if ( char.IsNumber( defaultName, defaultName.Length - 1 ) )
				defaultName += "_";

			// Paste the clipping
			ActionUtility.RaiseStartAtomicActionEvent( page.DiagramHostInstanceId, "Paste Template", "Paste template from the clipboard to the page" );
			bool success = true;
			try
			{
				// Without an instance type the stored clipping is pasted; it must be an element
				// clipping, and the name rules match BuildElementFromTemplate.
				if ( this.InstanceType == null )
				{
					if ( this.DocumentClipping.Type != DocumentClippingType.Element )
						throw new NotImplementedException( "Unhandled document clipping type in template" );

					// Paste the clipping to the page using the location in the parameter
					int elementInsertPosition = 0;
					return ( this.DocumentClipping as ElementClipping ).PasteToPage( page, defaultName, ref elementInsertPosition, location );
				}

				// Build the type instance
				Element element = null;
				try
				{
					// Fast load assemblies that are part of this object
					if ( sourceStorage != null )
						AssemblyLoader.PushLocations( sourceStorage.PrivateAssemblyLocations );

					element = this.InstanceType.BuildObject() as Element;
				}
				finally
				{
					if ( sourceStorage != null )
						AssemblyLoader.PopLocations();
				}
				if ( element == null )
					throw new Exception( "Failed to build an element from the template instance type" );

				// Determine the insert position
				int insertPosition = 0;

				// Validate the element name
				element.Name = ObjectNameGenerator.CreateUniqueObjectName( element, page.Elements, defaultName );

				// Add the element to the page
				PageFunctionality.AddElementToPage( page, element, insertPosition++, false );

				// Apply the template to the current element
				try
				{
					element.BuildElementFromTemplate( this );
				}
				catch( Exception exception )
				{
					// Detaches the half-built element from the page before rethrowing, so a failed
					// template application leaves nothing behind.
					element.Container = null;
					insertPosition--;
					throw exception;
				}

				// Adjust the element position so that its center is at the indicated position
				Point2D moveLocation = location;
				// The move is the offset that puts the element's center on the location: location
				// (100, 100) with bounds X 20, Y 30, width 40, height 20 gives (100 - 20 - 20, 100
				// - 30 - 10) = (60, 60).
				Rectangle2D bounds = element.Bounds;
				moveLocation.X -= bounds.X;
				moveLocation.Y -= bounds.Y;
				moveLocation.X -= bounds.Width / 2;
				moveLocation.Y -= bounds.Height / 2;
				if ( !moveLocation.IsEmpty )
				{
					// When the element refuses a move on both axes, a horizontal-only move is
					// tried, then a vertical-only one; if all three are refused the element stays
					// where it was built.
					if ( element.CanMove( moveLocation.X, moveLocation.Y ) )
						element.Move( moveLocation.X, moveLocation.Y );
					else 
						if ( element.CanMove( moveLocation.X, MeasurementUnit.Empty ) )
						{
							moveLocation.Y = MeasurementUnit.Empty;
							element.Move( moveLocation.X, moveLocation.Y );
						}
						else if ( element.CanMove( MeasurementUnit.Empty, moveLocation.Y ) )
						{
							moveLocation.X = MeasurementUnit.Empty;
							element.Move( moveLocation.X, moveLocation.Y );
						}
				}

				// Finalize any container operations for the element
				element.FinalizeForContainer( page );

				// The instance-type path always returns a list holding exactly the one built
				// element.
				return new ArrayList(new Element[] { element });
			}
			catch
			{
				success = false;
				throw;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent( page.DiagramHostInstanceId, !success );
			}
		}

		/// <summary>
		/// Must be paired with RestoreAssemblyLoader; both test sourceStorage in the same way, so a
		/// push and its pop stay balanced as long as sourceStorage does not change in between.
		/// </summary>
		internal void PrepareAssemblyLoader()
		{
			// Fast load assemblies that are part of this object
			if ( sourceStorage != null )
				AssemblyLoader.PushLocations( sourceStorage.PrivateAssemblyLocations );
		}

		[Description( "Raise the PropertyChanged event." )]
		private void RaisePropertyChangedEvent( string propertyName )
		{
			// Events are muted while Deserializing is set; no event is raised when there are no
			// subscribers.
			if ( !this.Deserializing )
			if ( this.PropertyChanged != null )
			{
				PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs( propertyName );
				this.PropertyChanged( this, eventArgs );
			}
		}

		[Description( "Raise the PropertyChanging event." )]
		private void RaisePropertyChangingEvent( string propertyName )
		{
			if ( !this.Deserializing )
			if ( this.PropertyChanging != null )
			{
				PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs( propertyName );
				this.PropertyChanging( this, eventArgs );
			}
		}

		[Description( "Refresh the image by firing a special property changed event." )]
		public void RefreshImage()
		{
			// Uses the name "RegenerateImage", which matches no property here, so listeners can
			// react to it as a request rather than a value change.
			this.RaisePropertyChangedEvent( "RegenerateImage" );
		}

		internal void RestoreAssemblyLoader()
		{
			if ( sourceStorage != null )
				AssemblyLoader.PopLocations();
		}

		[Description( "Creates a serialization clone of the template." )]
		public Template SerializationClone()
		{
			// Unlike Clone, this keeps the original object ID and timestamp, and it explicitly
			// flags every part dirty so the copy can be written out in full.
			Template clone = new Template();

			clone.objectId = this.objectId;
			clone.objectName = this.objectName;
			clone.templateInfo = this.templateInfo.Clone() as TemplateInfo;
			clone.timeStamp = this.timeStamp;
			if ( this.DocumentClipping != null )
				clone.documentClipping = this.DocumentClipping.Clone() as DocumentClipping;
			if ( this.instanceType != null )
			{
				clone.instanceType = new TemplateInstanceTypeDescriptor( this.instanceType.AssemblyName, this.instanceType.TypeName, this.instanceType.InstanceName );
				clone.InstanceType.Owner = clone;
			}
			if ( this.elementType != null )
			{
				clone.elementType = new CustomElementTypeDescriptor( this.elementType.AssemblyName, this.elementType.TypeName, this.elementType.ElementName );
				clone.ElementType.Owner = clone;
			}

			clone.HookTemplateInfoEvents();

			// Mark all parts as dirty
			Template.MakeDirtyForSerialization( clone );
			return clone;
		}

		[Description("Serializes the object's dirty parts using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			DocumentFile documentFile = null;
			bool changedServiceProvider = false;
			ISerializationServiceProvider oldServiceProvider = null;

			try
			{
				// Fields are written in exactly the order Deserialize reads them: version, ID,
				// name, template info, instance type, element type, timestamp ticks.
				if ((this.dirtyParts & 1) == 1)
				{
					// Write the version information
					archive.WriteVersion(1, 0, 0, 1);

					// Write the object's unique ID
					archive.Write(this.objectId);

					// Write the object's name
					archive.Write(this.objectName);

					// Write the template info nugget
					archive.WriteObject(this.templateInfo);

					// Export the type descriptor
					archive.WriteObject(this.instanceType);

					// Export the custom element type
					archive.WriteObject(this.elementType);

					// Write the timestamp
					archive.Write(this.timeStamp.Ticks);

					// Mark this part as clean
					this.dirtyParts = this.dirtyParts & -2;
				}

				// Serialize the clipping part
				if ((this.dirtyParts & 2) == 2)
				{
					// Export the document folder into a clipping
					DocumentFolder clippingFolder = archive.Context.ObjectInfoFile.Parent;

					// Remove whatever is in the folder receiving the clipping
					foreach (string name in clippingFolder.GetFiles())
					{
						// The info file is kept and every other file and every subfolder is
						// removed, so nothing from an earlier save is left beside the new
						// clipping.
						if (name != "Info")
							clippingFolder.RemoveFile(name);
					}
					foreach (string name in clippingFolder.GetFolders())
						clippingFolder.RemoveFolder(name);

					// Change the device info for serialization
					changedServiceProvider = true;
					oldServiceProvider = archive.Context.SerializationStorage.ServiceProvider;
					// A serialization provider bound to the clipping folder temporarily replaces
					// the storage's provider; the outer finally disposes it and restores the old
					// one.
					archive.Context.SerializationStorage.ServiceProvider = new DomSerializationServiceProvider(archive.Context.SerializationStorage, clippingFolder);

					// Create the file
					documentFile = clippingFolder.CreateFile("Clipping");
					clippingFolder.Flush();
					StructuredSerializationArchive clippingArchive = new StructuredSerializationArchive(documentFile.Stream, archive.Context);
					clippingArchive.WriteVersion(1, 0, 0, 0);

					// Save the document clipping to the file
					bool forceSerialization = clippingArchive.Context.SerializationStorage.ForceSerialization;
					try
					{
						clippingArchive.Context.SerializationStorage.ObjectFolder = clippingFolder;
						// The reference table for this folder is cleared before writing, so
						// objects are written out again in this clipping's folder.
						clippingArchive.Context.SerializationStorage.ClearReferenceObjectTable(clippingFolder.Path);
						clippingArchive.Context.SerializationStorage.ForceSerialization = true;
						clippingArchive.WriteObject(this.documentClipping);
					}
					finally
					{
						clippingArchive.Context.SerializationStorage.ObjectFolder = null;
						clippingArchive.Context.SerializationStorage.ForceSerialization = forceSerialization;
					}

					// Mark this part as clean
					this.dirtyParts = this.dirtyParts & -3;
				}
			}
			finally
			{
				// Restore the service provider on the serialization storage object
				if (changedServiceProvider)
				{
					archive.Context.SerializationStorage.ServiceProvider.Dispose();
					archive.Context.SerializationStorage.ServiceProvider = oldServiceProvider;
				}

				// Close any open files
				if (documentFile != null)
					documentFile.Close();
			}
		}

		[Description( "Handles the TemplateInfo's PropertyChanged event." )]
		private void templateInfo_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Any change inside the template info dirties the info part, refreshes the timestamp
			// and is passed on under the same property name.
			this.dirtyParts = this.dirtyParts | 1;
			this.timeStamp = DateTime.Now;
			this.RaisePropertyChangedEvent( e.PropertyName );
		}

		[Description( "Handles the TemplateInfo's PropertyChanging event." )]
		private void templateInfo_PropertyChanging( object sender, PropertyChangedEventArgs e )
		{
			this.RaisePropertyChangingEvent( e.PropertyName );
		}

		[Description( "Unhook the template info property changed event." )]
		private void UnhookTemplateInfoEvents()
		{
			if ( this.templateInfo != null )
			{
				// Removing a newly created delegate works because delegates on the same target and
				// method compare equal.
				this.templateInfo.PropertyChanging -= new PropertyChangedEventHandler( templateInfo_PropertyChanging );
				this.templateInfo.PropertyChanged -= new PropertyChangedEventHandler( templateInfo_PropertyChanged );
			}
		}

		#endregion

		#region Public Properties

		[Browsable( false )]
		[Description( "The batch-edit-in-progress flag for the template." )]
		public bool BatchEditInProgress
		{
			get { return batchEditInProgress; }
			set
			{
				// Raises the events under the name "BatchEdit" but does not flag any part dirty or
				// touch the timestamp.
				if ( value != this.BatchEditInProgress )
				{
					this.RaisePropertyChangingEvent( "BatchEdit" );
					batchEditInProgress = value;
					this.RaisePropertyChangedEvent( "BatchEdit" );
				}
			}
		}

		[Browsable( false )]
		[Description( "The deserializing flag for the object." )]
		public bool Deserializing
		{
			get { return deserializing; }
			set
			{
				// Record deserializing flag but do not issue event
				deserializing = value;
			}
		}

		[Browsable( false )]
		[Category( "Data" )]
		[Description( "The document clipping for this template." )]
		public DocumentClipping DocumentClipping
		{
			get 
			{
				// Load from source storage if necessary
				if ( ( deserializedParts & 2 ) != 2 )
					sourceStorage.LoadObjectParts( this, 2 );
				return documentClipping; 
			}
			set
			{
				// Comparing through the getter loads a stored clipping before it is replaced;
				// assigning the same instance does nothing.
				if ( value != this.DocumentClipping )
				{
					RaisePropertyChangingEvent( "DocumentClipping" );
					documentClipping = value;
					dirtyParts = dirtyParts | 3;	// Both document clipping and info part must be saved
					timeStamp = DateTime.Now;
					RaisePropertyChangedEvent( "DocumentClipping" );
				}
			}
		}

		[Browsable( true )]
		[Category( "Data" )]
		[Description( "The custom element type for this template." )]
		public CustomElementTypeDescriptor ElementType
		{
			get { return this.elementType; }
			set
			{
				if ( value != this.ElementType )
				{
					// The old descriptor is released from ownership before the swap and the new
					// one is claimed after PropertyChanged, so a descriptor is owned by at most
					// this one template at a time.
					if ( this.ElementType != null )
						this.ElementType.Owner = null;
					RaisePropertyChangingEvent( "ElementType" );
					this.elementType = value;
					this.dirtyParts = this.dirtyParts | 1;
					this.timeStamp = DateTime.Now;
					this.RaisePropertyChangedEvent( "ElementType" );
					if ( this.ElementType != null )
						this.ElementType.Owner = this;
				}
			}
		}

		[Browsable( true )]
		[Category( "Data" )]
		[Description( "The template instance type for this template." )]
		public TemplateInstanceTypeDescriptor InstanceType
		{
			get { return this.instanceType; }
			set
			{
				if ( value != this.InstanceType )
				{
					// Same ownership handover as ElementType: release the old descriptor, swap,
					// raise events, then claim the new one.
					if ( this.InstanceType != null )
						this.InstanceType.Owner = null;
					RaisePropertyChangingEvent( "InstanceType" );
					this.instanceType = value;
					this.dirtyParts = this.dirtyParts | 1;
					this.timeStamp = DateTime.Now;
					this.RaisePropertyChangedEvent( "InstanceType" );
					if ( this.InstanceType != null )
						this.InstanceType.Owner = this;
				}
			}
		}

		[Browsable( true )]
		[Category( "Data" )]
		[Description( "The name for this template." )]
		public string Name
		{
			get { return this.objectName; }
			set
			{
				// Assigning the current name does nothing; any other value must pass the
				// object-name check, or an ArgumentException is thrown before any state changes.
				if ( value != this.Name )
				{
					if ( !ObjectNameGenerator.IsValidObjectName( value ) )
						throw new ArgumentException( "Object name is invalid", "value" );

					this.pendingName = value;

					// Pass along an event indicating the name has changed if not being deserialized
					RaisePropertyChangingEvent( "Name" );

					// Change the name
					this.objectName = value;

					this.dirtyParts = this.dirtyParts | 1;
					this.timeStamp = DateTime.Now;

					// Pass along an event indicating the name has changed if not being deserialized
					RaisePropertyChangedEvent( "Name" );
				}
			}
		}

		[Browsable( false )]
		[Description( "The unique object ID for the object." )]
		public Guid ObjectId
		{
			get { return this.objectId; }
		}

		[Browsable( false )]
		[Description( "The bitmask of parts for this object." )]
		public int Parts
		{
			// Bit 1 is the info part and bit 2 the clipping part, so all parts form the value 3.
			get { return ( 1 | 2 ); }
		}

		[Browsable( false )]
		[Description( "The bitmap of parts to load for this object when the initial load occurs." )]
		public int PartsToLoad
		{
			// Only the info part is loaded up front; the clipping waits until DocumentClipping is
			// read.
			get { return 1; }
		}

		[Browsable( false )]
		[Description( "The pending name of the template." )]
		public string PendingName
		{
			get { return this.pendingName; }
		}

		[Browsable( true )]
		[Category( "Data" )]
		[Description( "The template discovery information." )]
		public TemplateInfo TemplateInfo
		{
			get { return this.templateInfo; }
			set
			{
				if ( value != this.TemplateInfo )
				{
					// Null is refused, so while the template is not disposed TemplateInfo is never
					// null.
					if ( value == null )
						throw new ArgumentNullException( "value" );

					RaisePropertyChangingEvent( "TemplateInfo" );
					// Events move from the old info to the new one, so the replaced info no longer
					// dirties this template.
					UnhookTemplateInfoEvents();
					this.templateInfo = value;
					this.HookTemplateInfoEvents();
					this.dirtyParts = this.dirtyParts | 1;
					this.timeStamp = DateTime.Now;
					RaisePropertyChangedEvent( "TemplateInfo" );
				}
			}
		}

		[Browsable( false )]
		[Description( "The timestamp for the last change to the library." )]
		public DateTime TimeStamp
		{
			get { return timeStamp; }
			set
			{
				if ( value != this.TimeStamp )
				{
					RaisePropertyChangingEvent( "TimeStamp" );
					this.timeStamp = value;
					// Setting the timestamp dirties the info part but, unlike the other setters,
					// does not overwrite the value with the current time.
					this.dirtyParts = this.dirtyParts | 1;
					this.RaisePropertyChangedEvent( "TimeStamp" );
				}
			}
		}

		[Browsable( true )]
		[Category( "Data" )]
		[Description( "The title in the template info." )]
		[RefreshProperties( RefreshProperties.Repaint )]
		public string Title
		{
			// Passes straight through to TemplateInfo, so a change arrives through the forwarded
			// TemplateInfo events with that object's property name.
			get { return this.TemplateInfo.Title; }
			set { this.TemplateInfo.Title = value; }
		}

		#endregion
	}
}
