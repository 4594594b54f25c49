using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.Utility;


namespace IxdaLio.DrariRix
{
	[Serializable]
	[PropertyGridFriendlyTypeName("Diagram document")]
	public class Document : BaseObject, ITraversableHierarchicalObject, ICloneable, IStructuredSerialization, ISerializable
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public Document()
		{
			// Dirty tracking stays off for the whole constructor, so the setup changes below never
			// mark a new document as modified. It is turned back on as the last step.
			allowDirty = false;

			documentInfo = new DocumentInfo();
			styles = new StyleBag();
			background = new Background(true);
			raiseEvents = true;

			// These subscriptions are removed again in ExecuteDispose. Each added handler needs a
			// matching removal there, or the static ActionUtility keeps the document alive.
			ActionUtility.StopRecordingAction += new ChangeRecordingEventHandler(this.OnStopRecordingAction);
			ActionUtility.RestartRecordingAction += new ChangeRecordingEventHandler(this.OnRestartRecordingAction);
			
			// FriendlyTypeName is fed through the name generator so the document starts with a
			// valid object name.
			Name = ObjectNameGenerator.EnsureValidObjectName(FriendlyTypeName);

			// The page collection is owned by this document and reports its changes back through
			// OnCollectionChanging and OnCollectionChanged.
			pages = new DocumentPageCollection(this); 

			// Styles need to be initialized before InitializePresentationProperties().
			styles["Normal"] = CloneDefaultNormalStyle();
			// "Connector" is based on "Normal", so "Normal" has to be in the bag first. The same
			// pair is rebuilt in DeserializeObjectInfo for archives older than 1.0.0.4.
			styles["Connector"] = new Style("Connector", styles["Normal"]);
			styles["Connector"].OutlineProperties.EndCap = LineCap.ArrowFilled;

			// The document owns both default styles here. ExecuteDispose disposes them only while
			// the owns flags are still true.
			defaultStyle = new Style("DefaultStyle",styles["Normal"]);
			ownsDefaultStyle = true;
			defaultConnectorStyle = new Style("DefaultConnectorStyle", styles["Connector"]);
			ownsDefaultConnectorStyle = true;

			// This runs before HookBackgroundEvents. The default fill therefore does not set
			// backgroundNeedsSerialization, and an untouched background is left out of saved
			// files. On load it is recreated by calling InitializePresentationProperties again.
			InitializePresentationProperties();

			// Hooks are attached only after every field has its initial value. Handlers therefore
			// never see a half-built document.
			HookDocumentInfoEvents();
			HookStylesEvents();
			HookDefaultStyleEvents();
			HookBackgroundEvents();

			allowDirty = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected Document(StructuredDeserializationArchive archive) : base(archive)
		{
			documentInfo = new DocumentInfo();
			styles = new StyleBag();
			background = new Background(true);
			allowDirty = true;
			raiseEvents = true;
		}

		/// <summary>
		/// Runtime serialization constructor. It expects the "blob" value written by
		/// ISerializable.GetObjectData, which holds a complete saved document in the structured
		/// file format. It starts like the archive constructor, with no parts loaded, so that the
		/// structured load below fills this instance.
		/// </summary>
		protected Document(SerializationInfo info, StreamingContext context) : base((StructuredDeserializationArchive)null)
		{
			documentInfo = new DocumentInfo();
			styles = new StyleBag();
			background = new Background(true);
			allowDirty = true;
			raiseEvents = true;

			// The blob is read through the same validation and structured load as
			// LoadDocument(Stream), but into this instance instead of a new one.
			using (MemoryStream st = new MemoryStream(info.GetValue("blob", typeof(byte[])) as byte[]))
			{
				DocumentStream docStream = null;
				FileStream fs = null;
				string tempFile = null;
				try
				{
					Stream serializeStream = null;
					// A non-seekable source is first copied into a temp file, which is then
					// rewound and read from there.
					if (st.CanSeek == false)
					{
						// Duplicate the file to a temp name
						int read;
						string tempPath = System.IO.Path.GetTempPath();
						// The temp name is the first DiagramTemp.N in the temp folder that does
						// not exist yet, starting at N = 0. For example, if DiagramTemp.0 and
						// DiagramTemp.1 exist, DiagramTemp.2 is used.
						for (int index = 0; index < Int32.MaxValue; index++)
						{
							tempFile = System.IO.Path.Combine(tempPath, String.Format("DiagramTemp.{0}", index));
							if (File.Exists(tempFile) == false)
								break;
						}

						fs = new FileStream(tempFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
						byte[] buffer = new byte[4096];
						// Read returns 0 only at the end of the source. The last pass writes zero
						// bytes, which has no effect.
						do
						{
							int byteCount = buffer.Length;
							read = st.Read(buffer, 0, byteCount);
							fs.Write(buffer, 0, read);
						}
						while (read != 0);

						fs.Seek(0, SeekOrigin.Begin);
						docStream = new DocumentStream();
						docStream.OpenDocumentForReading(fs);

						serializeStream = fs;
					}
					else
					{
						docStream = new DocumentStream();
						docStream.OpenDocumentForReading(st);

						serializeStream = st;
					}

					// The checks run in a fixed order: raw file, file type, then data schema. Only
					// a structured "Diagramming.Document" gets past them. Files with the old .NET
					// serialization schema are rejected with their own message.
					if (docStream.IsRawFile == true)
						throw new Exception("Invalid file format for diagram");
					if (docStream.Header.FileType != "Diagramming.Document")
						throw new Exception("Failed to load file, file is not a document");
					if (docStream.Header.DataSchema == DocumentDataSchema.DotNetSerialization)
						throw new Exception("Deserialization of .NET serialized diagrams is no longer supported");
					if (docStream.Header.DataSchema != DocumentDataSchema.Structured)
						throw new Exception("Failed to load file, unsupported document data schema");

					// Structured data
					LoadStructuredData(this, docStream, serializeStream);

					// The post-deserialization pass runs over the whole graph. Broken elements it
					// finds are reported through the static BrokenElementsDeserialized event, and
					// loading still completes.
					PostDeserializationVisitor visitorPost = new PostDeserializationVisitor();
					visitorPost.VisitGraph(this);
					if (visitorPost.BrokenElements.Count > 0)
						RaiseBrokenElementsDeserialized(this, visitorPost.BrokenElements);

					// Loading and the visitor can raise property changes. The freshly loaded
					// document is marked clean afterwards.
					IsDirty = false;
				}
				finally
				{
					if (docStream != null)
						docStream.CloseDocument();

					// The temp copy is closed before it is deleted, and both happen even when
					// loading throws.
					if (fs != null)
					{
						fs.Close();
						File.Delete(tempFile);
					}
				}
			}
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Clones a style instance that can be applied as a normal style in the document.
		/// </summary>
		public static Style CloneDefaultNormalStyle()
		{
			// Each document gets its own clone. Edits to a document's "Normal" style therefore
			// never reach the shared static DefaultNormalStyle.
			return (Style)DefaultNormalStyle.Clone();
		}

		/// <summary>
		/// Initializes the default normal style.
		/// </summary>
		private static void InitializeDefaultNormalStyle()
		{
			// The shared static style is locked while it is filled, because every document clones
			// from it.
			lock(DefaultNormalStyle)
			{
				OutlineProperties outline = DefaultNormalStyle.OutlineProperties;
				outline.Color = Color.Black;
				outline.CompoundStyle = LineCompoundStyle.OneLine;
				outline.DashStyle = LineDashStyle.Solid;
				outline.JoinStyle = LineJoinStyle.Square;
				outline.EnableAntialiasing = true;
				outline.EndCap = LineCap.Flat;
				outline.StartCap = LineCap.Flat;
				outline.Rounding = MeasurementUnitExtended.Empty;
				outline.Weight = LineWeight.Normal;

				FillProperties fill = DefaultNormalStyle.FillProperties;
				fill.Color = Color.White;
				fill.EnableGammaCorrection = true;
				fill.EndColor = Color.Gray;
				fill.GradientType = GradientType.LeftRight;
				fill.HatchType = HatchType.Horizontal;
				fill.Image = null;
				fill.ImageWrapMode = ImageWrapMode.Scaled;
				fill.Type = FillType.Solid;
			
				TextProperties text = DefaultNormalStyle.TextProperties;
				text.Wrap = true;
				text.EnableAntialiasing = true;
				text.BackgroundColor = Color.Empty;
				text.Font = new Font( FontFamily.GenericSansSerif ,10);
				text.HorizontalAlignment = StringAlignment.Center;
				text.VerticalAlignment = VerticalAlignment.Middle;
				text.Trimming = StringTrimming.Character;
				text.Margins = Margins2DExtended.Empty;
				text.Color = Color.Black;
			}
		}

		/// <summary>
		/// Opens the storage inside the stream and reads the "DocumentInfo" root file. That file
		/// starts with a type string and is followed by the serialized document. With a null
		/// document a new one is created; otherwise the given instance is filled. Returns the
		/// loaded document.
		/// </summary>
		[Description("Loads the document from structured serialized data.")]
		private static Document LoadStructuredData(Document document, DocumentStream documentStream, Stream stream)
		{
			if (documentStream.Header.SchemaVersion != DottedVersion.BuildVersion(1,0,0,0))
				throw new Exception("Failed to load file, unsupported document data schema version");

			SerializationStorage  serializationStorage  = null;
			DocumentStorage       documentStorage       = null;
			DocumentFile          documentFile          = null;

			try
			{
				documentStorage = new DocumentStorage();
				documentStorage.OpenStorage(stream);

				serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				documentFile = serializationStorage.RootFolder.OpenFile("DocumentInfo");
				// SaveDocument writes this string with a BinaryWriter before the object. It must
				// be read back the same way, or the object data that follows is read at the wrong
				// offset.
				string fileType = new BinaryReader(documentFile.Stream).ReadString();
				if (fileType != "Diagramming.Document")
					throw new Exception("Failed to load file, invalid stored file type");

				document = serializationStorage.LoadObject(document, documentFile.Stream) as Document;
				serializationStorage.RaiseDocumentLoaded(document);
			}
			finally
			{
				// Resources are closed in roughly the reverse order of opening, whether loading
				// succeeded or threw.
				if (documentFile != null)          documentFile.Close();
				if (serializationStorage != null && serializationStorage.ServiceProvider != null)  ((IDisposable)serializationStorage.ServiceProvider).Dispose();
				if (serializationStorage != null && serializationStorage.RootFolder      != null)  serializationStorage.RootFolder.Close();
				if (documentStorage != null)       documentStorage.Close();
			}

			return document;
		}

		/// <summary>
		/// Load a document from the specified stream.
		/// </summary>
		[Description("Load a document from the specified stream.")]
		public static Document LoadDocument(Stream stream)
		{
			bool scriptsRecompiled;
			return Document.LoadDocument(stream, out scriptsRecompiled);
		}

		/// <summary>
		/// Load a document from a file with the given filename.
		/// </summary>
		[Description("Load a document from a file with the given filename.")]
		public static Document LoadDocument(string filename)
		{
			bool scriptsRecompiled;
			return Document.LoadDocument(filename, out scriptsRecompiled);
		}

		/// <summary>
		/// Load a document from the specified stream.
		/// </summary>
		[Description("Load a document from the specified stream.")]
		public static Document LoadDocument(Stream stream, out bool scriptsRecompiled)
		{
			Document document = null;

			DocumentStream documentStream = null;
			FileStream fs = null;
			string tempFile = null;
			try
			{
				Stream serializeStream = null;
				if (stream.CanSeek == false){
					// Duplicate the file to a temp name
					int read;
					string tempPath = System.IO.Path.GetTempPath();
					for (int index = 0; index < Int32.MaxValue; index++)
					{
						tempFile = System.IO.Path.Combine(tempPath, String.Format("DiagramTemp.{0}", index));
						if (File.Exists(tempFile) == false)
							break;
					}

					fs = new FileStream(tempFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
					byte[] buffer = new byte[4096];
					do
					{
						int byteCount = buffer.Length;
						read = stream.Read(buffer, 0, byteCount);
						fs.Write(buffer, 0, read);
					}
					while (read != 0);

					fs.Seek(0, SeekOrigin.Begin);
					documentStream = new DocumentStream();
					documentStream.OpenDocumentForReading(fs);
					
					serializeStream = fs;
				} else {
					documentStream = new DocumentStream();
					documentStream.OpenDocumentForReading(stream);

					serializeStream = stream;
				}

				if (documentStream.IsRawFile == true)
					throw new Exception("Invalid file format for diagram");
				if (documentStream.Header.FileType != "Diagramming.Document")
					throw new Exception("Failed to load file, file is not a document");
				if (documentStream.Header.DataSchema == DocumentDataSchema.DotNetSerialization)
					throw new Exception("Deserialization of .NET serialized diagrams is no longer supported");
				if (documentStream.Header.DataSchema != DocumentDataSchema.Structured)
					throw new Exception("Failed to load file, unsupported document data schema");

				// Structured data
				document = LoadStructuredData(null, documentStream, serializeStream);

				PostDeserializationVisitor visitorPost = new PostDeserializationVisitor();
				visitorPost.VisitGraph(document);
				// scriptsRecompiled is reported as false whenever the graph holds no scripts,
				// whatever the visitor flag says.
				scriptsRecompiled = visitorPost.ScriptsRecompiled;
				if (visitorPost.ScriptCount == 0)
					scriptsRecompiled = false;
				if (visitorPost.BrokenElements.Count > 0)
					RaiseBrokenElementsDeserialized(document, visitorPost.BrokenElements);

				document.IsDirty = false;
			}
			finally
			{
				if (documentStream != null)
					documentStream.CloseDocument();

				if (fs != null){
					fs.Close();
					File.Delete(tempFile);
				}
			}

			return document;
		}

		/// <summary>
		/// Load a document from a file with the given filename.
		/// </summary>
		[Description("Load a document from a file with the given filename.")]
		public static Document LoadDocument(string filename, out bool scriptsRecompiled)
		{
			Document document = null;

			FileStream fs = null;
			try
			{
				// The file is opened read-only and is closed on both success and failure.
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
				document = Document.LoadDocument(fs, out scriptsRecompiled);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			return document;
		}

		/// <summary>
		/// Load a document from the specified stream.
		/// </summary>
		[Description("Load a document from the specified stream.")]
		public static StringDictionary LoadDocumentProperties(Stream stream)
		{
			StringDictionary properties = null;

			DocumentStream documentStream = null;
			FileStream fs = null;
			string tempFile = null;
			try
			{
				if (stream.CanSeek == false){
					// Duplicate the file to a temp name
					int read;
					string tempPath = System.IO.Path.GetTempPath();
					for (int index = 0; index < Int32.MaxValue; index++)
					{
						tempFile = System.IO.Path.Combine(tempPath, String.Format("DiagramTemp.{0}", index));
						if (File.Exists(tempFile) == false)
							break;
					}

					fs = new FileStream(tempFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
					byte[] buffer = new byte[4096];
					do
					{
						int byteCount = buffer.Length;
						read = stream.Read(buffer, 0, byteCount);
						fs.Write(buffer, 0, read);
					}
					while (read != 0);

					fs.Seek(0, SeekOrigin.Begin);
					documentStream = new DocumentStream();
					documentStream.OpenDocumentForReading(fs);
				} else {
					documentStream = new DocumentStream();
					documentStream.OpenDocumentForReading(stream);
				}

				if (documentStream.IsRawFile == true)
					throw new Exception("Invalid file format for diagram");
				if (documentStream.Header.FileType != "Diagramming.Document")
					throw new Exception("Failed to load file, file is not a document");

				// The dictionary is created only after both header checks pass. An invalid file
				// therefore yields null, not an empty dictionary.
				properties = new StringDictionary();
				foreach (string keyName in documentStream.Header.GlobalProperties.Keys)
					properties.Add(keyName, documentStream.Header.GlobalProperties[keyName]);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (documentStream != null)
					documentStream.CloseDocument();

				if (fs != null){
					fs.Close();
					File.Delete(tempFile);
				}
			}

			return properties;
		}

		/// <summary>
		/// Load a document's properties from a file with the given filename.
		/// </summary>
		[Description("Load a document's properties from a file with the given filename.")]
		public static StringDictionary LoadDocumentProperties(string filename)
		{
			StringDictionary properties = null;

			FileStream fs = null;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
				properties = Document.LoadDocumentProperties(fs);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			return properties;
		}

		/// <summary>
		/// Copies the internal state of documentFrom into documentTo, without resetting
		/// non-transferable data. Both arguments are required.
		/// </summary>
		protected internal static void CopyInternalData(Document documentFrom, Document documentTo)
		{
			if (documentFrom == null)
				throw new ArgumentNullException("documentFrom");
			if (documentTo == null)
				throw new ArgumentNullException("documentTo");

			documentFrom.CloneInternals(documentTo, false);
		}


		#endregion

		#region Instance methods

		/// <summary>
		/// Fills the copy. The local named source is the target copy, and this is the original.
		/// </summary>
		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
		{
			base.CloneInternals(shallowCopy, resetNontransferableData);

			if (shallowCopy is Document)
			{
				Document source = shallowCopy as Document;

				// Background, document info and styles are cloned, so the copy owns independent
				// instances. The needs-serialization flags travel with them.
				if (this.background != null)
					source.Background = this.background.Clone() as Background;
				else
					source.Background = null;
				source.backgroundNeedsSerialization = this.backgroundNeedsSerialization;

				if (this.documentInfo != null)
					source.DocumentInfo = this.documentInfo.Clone() as DocumentInfo;
				else
					source.DocumentInfo = null;
				source.documentInfoNeedsSerialization = this.documentInfoNeedsSerialization;

				if (this.styles != null)
					source.Styles = this.styles.Clone() as StyleBag;
				else
					source.Styles = null;

				// The default styles are shared by reference, not cloned. Both documents drop
				// ownership, so neither one disposes a style the other still uses.
				source.DefaultStyle = this.defaultStyle;
				source.ownsDefaultStyle = false;
				this.ownsDefaultStyle = false;
				
				source.DefaultConnectorStyle = this.defaultConnectorStyle;
				source.ownsDefaultConnectorStyle = false;
				this.ownsDefaultConnectorStyle = false;

				if (this.pages != null)
				{
					source.RaisePropertyChangingEvent("Pages");
					if (source.pages != null)
						DisposableObjects.AddDisposableObject(source, source.pages, false);
					source.pages = this.pages.Clone() as DocumentPageCollection;
					source.pages.Owner = source;
					source.RaisePropertyChangedEvent("Pages");
				}

				// The active page is matched by index in the cloned collection. For example, if
				// the original's page 2 is active, the copy's page 2 becomes active.
				if (this.ActivePage != null)
					source.ActivePageIndex = this.ActivePageIndex;
			}
		}

		/// <summary>
		/// Clones the page and adds it to the document's page collection.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The document page that was created when adding a clone of the specified page to the collection.</returns>
		public virtual Page ClonePageToDocument(Page page)
		{
			Page clonedPage = page.Clone() as Page;
			Pages.Add(clonedPage);
			return clonedPage;
		}

		/// <summary>
		/// Completes an object-specific context menu for a given context.
		/// </summary>
		/// <param name="activeObjects">A collection of selected objects.</param>
		/// <param name="context">The context of the context menu.</param>
		/// <param name="interactiveLogicalLocation">
		///		<p>The location in logical coordinates for whcih the context menu was invoked. This is typically the
		///		location where the user right clicked on the diagram.</p> 
		///		<p>This parameter may be omitted.</p> 
		/// </param>
		/// <param name="menu">The menu to populate with object-specific commands.</param>
		[Description("Completes an object-specific context menu for a given context.")]
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu (activeObjects, context, interactiveLogicalLocation, menu);

			RaiseContextMenuFilter(this, activeObjects, context, interactiveLogicalLocation, menu);
		}

		[Description("Deserializes the object info part for the document.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
		{
			base.DeserializeObjectInfo(archive);

			// The current archive version is 1.0.0.6. Each gate below reads a field only if the
			// archive version that wrote it had that field. The read order must match
			// SerializeObjectInfo exactly.
			int serializationVerion = archive.ReadVersion(1,0,0,6);

			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,3))
			{
				// Force serialization of old documents to work.
				this.documentInfoNeedsSerialization = true;
			}
			else
				this.documentInfoNeedsSerialization = archive.ReadBoolean();
			if (this.documentInfoNeedsSerialization)
				this.documentInfo = archive.ReadObject() as DocumentInfo;
			StyleBagManager.Unregister(this.styles);
			this.styles = archive.ReadObject() as StyleBag;
			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,4))
			{
				this.styles["Connector"] = new Style("Connector", this.styles["Normal"]);
				this.styles["Connector"].OutlineProperties.EndCap = LineCap.ArrowFilled;
			}
			this.defaultStyle = archive.ReadObject() as Style;
			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,1))
			{
				// Force serialization of old documents to work.
				this.ownsDefaultStyle = true;
			}
			else
				this.ownsDefaultStyle = archive.ReadBoolean();
			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,4)) // Default style names were changed in version 1.0.0.4.
			{
				// Create a separate DefaultConnectorStyle
				this.defaultConnectorStyle = new Style("DefaultConnectorStyle");
				this.defaultStyle.CopyValue(this.defaultConnectorStyle);
				this.defaultConnectorStyle.BaseStyle = this.styles["Connector"];
				this.ownsDefaultConnectorStyle = true;
			}
			else
			{
				this.defaultConnectorStyle = archive.ReadObject() as Style;
				this.ownsDefaultConnectorStyle = archive.ReadBoolean();
			}
			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,3))
			{
				// Force serialization of old documents to work.
				backgroundNeedsSerialization = true;
			}
			else
				backgroundNeedsSerialization = archive.ReadBoolean();
			// An unsaved background means the default one was in use, so the default fill is
			// reapplied to the background created in the constructor.
			if (backgroundNeedsSerialization)
				this.background = archive.ReadObject() as Background;
			else
				InitializePresentationProperties();
			this.pages = archive.ReadObject() as DocumentPageCollection;
			this.activePage = archive.ReadObject() as Page;
			if (serializationVerion >= DottedVersion.BuildVersion(1,0,0,5))
			{
				archive.ReadBoolean();
			}
			if (serializationVerion < DottedVersion.BuildVersion(1,0,0,2))
			{
				allowDirty = true;
			}
			else
				allowDirty = archive.ReadBoolean();

			//version 1.0.0.6 read PropertyTable
			if (serializationVerion >= DottedVersion.BuildVersion(1,0,0,6))
			{
				propBaggage = archive.ReadObject() as PropertyTable;
				
				foreach(PropertySpec transientProp in propBaggage.Properties)
				{
					transientProp.Owner = this;
				}

			}

			// The handlers are hooked only after every field is read, because the reads replace
			// the objects those handlers attach to.
			HookDocumentInfoEvents();
			HookStylesEvents();
			HookDefaultStyleEvents();
			HookBackgroundEvents();
			ActionUtility.StopRecordingAction += new ChangeRecordingEventHandler(this.OnStopRecordingAction);
			ActionUtility.RestartRecordingAction += new ChangeRecordingEventHandler(this.OnRestartRecordingAction);
		}

		/// <summary>
		/// Draws the document background.
		/// </summary>
		/// <param name="engine">The rendering engine.</param>
		public virtual void DrawBackground(IRenderEngine engine)
		{
			lock(SyncObject)
			{
				RaiseDrawingBackgroundEvent(engine);
				if (this.Background != null)
				{
					IRenderGraphics graphics = engine.Graphics;
					if (this.Background.RenderVisibility[engine.DeviceName])
					{
						// With no active page the whole render area is filled. Otherwise the fill
						// covers the union of the page view and its pad area.
						Rectangle2D renderRect = new Rectangle2D(graphics.RenderArea, graphics.UnitType);
						if (ActivePage != null)
							renderRect = Rectangle2D.Union(ActivePage.PageView.ViewRectangle, ActivePage.PageView.PadAreaRectangle, graphics.UnitType);
						this.Background.Render(engine, renderRect);
					}
				}
				RaiseDrawBackgroundCompleteEvent(engine);
			}
		}

		/// <summary>
		/// Draws the document contents.
		/// </summary>
		/// <param name="engine">The rendering engine.</param>
		public virtual void DrawContents(IRenderEngine engine)
		{
			// Only the active page is rendered. Other pages are never drawn.
			lock(SyncObject)
			{
				if (activePage != null)
					activePage.Render(engine);
			}
		}

		/// <summary>
		/// Releases any managed and unmanaged resources. Called by Dispose().
		/// </summary>
		protected override void ExecuteDispose()
		{
			// Handlers are removed while their fields are still set, because each unhook checks
			// for null.
			UnhookDocumentInfoEvents();
			UnhookStylesEvents();
			UnhookDefaultStyleEvents();
			UnhookBackgroundEvents();
			ActionUtility.StopRecordingAction -= new ChangeRecordingEventHandler(this.OnStopRecordingAction);
			ActionUtility.RestartRecordingAction -= new ChangeRecordingEventHandler(this.OnRestartRecordingAction);

			// Disposing any document clears the static geometry generator pool that all elements
			// share.
			lock(Element.ElementGeometryGeneratorPool)
				Element.ElementGeometryGeneratorPool.Clear();

			if (documentInfo != null)
			{
				documentInfo.Dispose();
				documentInfo = null;
			}
			if (styles != null)
			{
				styles.Clear();
				StyleBagManager.Unregister(styles);
				styles = null;
			}
			if (defaultStyle != null)
			{
				// A default style is disposed only if this document still owns it. Styles shared
				// through CloneInternals or assigned from outside are left alone.
				if (ownsDefaultStyle)
					defaultStyle.Dispose();
				defaultStyle = null;
			}

			if (defaultConnectorStyle != null)
			{
				if (ownsDefaultConnectorStyle)
					defaultConnectorStyle.Dispose();
				defaultConnectorStyle = null;
			}

			if (background != null)
			{
				background.Dispose();
				background = null;
			}
			if (pages != null)
			{
				pages.Dispose();
				pages = null;
			}
			activePage = null;

			base.ExecuteDispose();
		}

		/// <summary>
		/// Gets the child at the specified index.
		/// </summary>
		public override BaseObject GetChild(int index, Type type)
		{
			// The document has exactly one child, the page collection, at index 0. Its type must
			// be DocumentPageCollection or a subclass.
			if (type == null)
				throw new ArgumentNullException("type");
			if ((!type.Equals(typeof(DocumentPageCollection))) && (!type.IsSubclassOf(typeof(DocumentPageCollection))))
				throw new ArgumentOutOfRangeException("type", type, "Only one child type is supported - DocumentPageCollection. 'type' does not match it");
			if (index != 0)
				throw new ArgumentOutOfRangeException("index", index, "Only one child object - DocumentPageCollection. 'index' must be 0");

			return this.Pages;
		}

		/// <summary>
		/// Gets the count of children of the specified type.
		/// </summary>
		public override int GetChildCount(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if ((!type.Equals(typeof(DocumentPageCollection))) && (!type.IsSubclassOf(typeof(DocumentPageCollection))))
				throw new ArgumentOutOfRangeException("type", type, "Only one child type is supported - DocumentPageCollection. 'type' does not match it");

			return 1;
		}

		/// <summary>
		/// Gets the supported child type for at the specified index.
		/// </summary>
		public override Type GetSupportedChildType(int index)
		{
			if (index != 0)
				throw new ArgumentOutOfRangeException("index", index, "Only one child type is supported - DocumentPageCollection. 'index' must be 0");

			return typeof(DocumentPageCollection);
		}

		/// <summary>
		/// Gets the number of supported child types.
		/// </summary>
		public override int GetSupportedChildTypeCount()
		{
			return 1;
		}

		/// <summary>
		/// Gets an object contained within this document by its unique GUID.
		/// </summary>
		/// <param name="objGuid">The object's GUID.</param>
		public object GetObjectByGuid(Guid objGuid)
		{
			// The document itself, each page and each page's Elements are checked in that order.
			// The first match is returned, and null if nothing has that id.
			if (objGuid == this.ObjectId)
				return this;

			foreach (Page page in this.Pages)
			{
				if (objGuid == page.ObjectId)
					return page;

				foreach (Element item in page.Elements)
					if (objGuid == item.ObjectId)
						return item;
			}

			return null;
		}

		/// <summary>
		/// Every hook has a matching unhook. Setters always unhook the old object before assigning
		/// and hook the new one afterwards.
		/// </summary>
		private void HookBackgroundEvents()
		{
			if (background != null)
			{
				background.PropertyChanging += new PropertyChangedEventHandler(OnBackgroundPropertyChanging);
				background.PropertyChanged += new PropertyChangedEventHandler(OnBackgroundPropertyChanged);
			}
		}

		private void HookDefaultStyleEvents()
		{
			if (defaultStyle != null)
			{
				defaultStyle.ValueChanging += new StylePropertyValueChangedEventHandler(OnDefaultStyleChanging);
				defaultStyle.ValueChanged += new StylePropertyValueChangedEventHandler(OnDefaultStyleChanged);
			}
		}

		private void HookDocumentInfoEvents()
		{
			if (documentInfo != null)
			{
				documentInfo.PropertyChanging += new PropertyChangedEventHandler(OnDocumentInfoPropertyChanging);
				documentInfo.PropertyChanged += new PropertyChangedEventHandler(OnDocumentInfoPropertyChanged);
			}
		}

		private void HookStylesEvents()
		{
			if (styles != null)
			{
				styles.CollectionChanging += new CollectionChangeEventHandler(OnStylesCollectionChanging);
				styles.CollectionChanged += new CollectionChangeEventHandler(OnStylesCollectionChanged);
			}
		}

		/// <summary>
		/// Initializes the presentation properties of the document.
		/// </summary>
		protected virtual void InitializePresentationProperties()
		{
			background.Fill.Type = FillType.Solid;
			background.Fill.Color = Color.LightGray;
		}

		/// <summary>
		/// Called if background presentation properties change.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnBackgroundPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes applied during deserialization do not set the flag. Only later edits force
			// the background to be written.
			if (!this.Deserializing)
				backgroundNeedsSerialization = true;
			RaisePropertyChangedEvent("Background");
		}

		/// <summary>
		/// Called if background presentation properties are about to be changed.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnBackgroundPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Background");
		}

		/// <summary>
		/// Called by a child base object after its collection has changed.
		/// </summary>
		/// <param name="sender">The child base object.</param>
		/// <param name="e">The event.</param>
		protected override void OnCollectionChanged(BaseObject sender, CollectionChangeEventArgs e)
		{
			base.OnCollectionChanged (sender, e);

			if (ReferenceEquals(sender, Pages))
			{
				// A Refresh that names a specific element does not count as a change of Pages.
				// Every other action does.
				if ((e.Action != CollectionChangeAction.Refresh) || (e.Element == null))
					RaisePropertyChangedEvent("Pages");
			}
		}

		/// <summary>
		/// Called by a child base object before its collection is changed.
		/// </summary>
		/// <param name="sender">The child base object.</param>
		/// <param name="e">The event.</param>
		protected override void OnCollectionChanging(BaseObject sender, CollectionChangeEventArgs e)
		{
			if (ReferenceEquals(sender, Pages))
			{
				if ((e.Action != CollectionChangeAction.Refresh) || (e.Element == null))
					RaisePropertyChangingEvent("Pages");
			}
			
			base.OnCollectionChanging (sender, e);
		}

		/// <summary>
		/// Called if default style changes.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDefaultStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// A local change to a basic-type property of the default style is copied to the same
			// property of the connector default style. Property names are collected from the
			// changed leaf up to the root, then applied top-down. For example, leaf C under B
			// under A gives the list [C, B, A], which is walked A, then B, and C is set.
			BaseStyleProperty sourceProperty = e.Source;
			if ((sourceProperty is IBasicTypeStyleProperty) && ((IBasicTypeStyleProperty)sourceProperty).IsLocal && BaseStyleProperty.IsDescendantStyleProperty(this.defaultStyle, sourceProperty))
			{
				object currentValue = (sourceProperty as IBasicTypeStyleProperty).Current;
				ArrayList propertyNames = new ArrayList();
				for (BaseStyleProperty bsp = sourceProperty; bsp.Parent != null; bsp = bsp.Parent)
					propertyNames.Add(bsp.Name);
				BaseStyleProperty currentProperty = defaultConnectorStyle;
				for (int i = propertyNames.Count - 1; i >= 0; i--)
				{
					string pname = (string)propertyNames[i];
					PropertyInfo pinfo = currentProperty.GetType().GetProperty(pname);
					// This throws if the connector style lacks a property of that name.
					if (pinfo == null)
						throw new Exception("Failed to find style property " + pname);
					if (i > 0)
						currentProperty = (BaseStyleProperty)pinfo.GetValue(currentProperty, null);
					else  // We now have the terminal property
						pinfo.SetValue(currentProperty, currentValue, null);
				}
			}
			RaisePropertyChangedEvent("DefaultStyle");
		}

		/// <summary>
		/// Called if default style change is about to happen.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDefaultStyleChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			RaisePropertyChangingEvent("DefaultStyle");
		}

		/// <summary>
		/// Called if document information changes.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDocumentInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.Deserializing)
				documentInfoNeedsSerialization = true;
			RaisePropertyChangedEvent("DocumentInfo");
		}

		/// <summary>
		/// Called if document information about to be changed.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDocumentInfoPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("DocumentInfo");
		}

		/// <summary>
		/// Raises a DrawBackgroundCompleteEvent when the background has been rendered, or canceled.
		/// </summary>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDrawBackgroundComplete(RenderEventArgs e)
		{
			if (CanRaiseEvents())
			{
				RenderEventHandler handler = Events["DrawBackgroundComplete"] as RenderEventHandler;
				if (handler != null)
					handler(this, e);
			}
		}

		/// <summary>
		/// Raises a DrawingBackground event when the background is about to be drawn.
		/// </summary>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnDrawingBackground(RenderEventArgs e)
		{
			if (CanRaiseEvents())
			{
				RenderEventHandler handler = Events["DrawingBackground"] as RenderEventHandler;
				if (handler != null)
					handler(this, e);
			}
		}

		/// <summary>
		/// Called by this document after it was deserialized from a file or stream.
		/// </summary>
		/// <param name="visitor">The post-deserialization visitor that triggered the call.</param>
		protected internal override void OnPostDeserialization(PostDeserializationVisitor visitor)
		{
			base.OnPostDeserialization(visitor);
		}

		/// <summary>
		/// Called by a descendant hierarchical object after the property has been changed.
		/// </summary>
		/// <param name="source">The descendant object that fired the event (the original source).</param>
		/// <param name="e">The event.</param>
		protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e)
		{
			// The document is marked dirty once, by the first change that qualifies. Changes
			// during deserialization, changes with dirty tracking off, and properties that do not
			// mark the document dirty are ignored.
			if ((!this.Deserializing) && this.AllowDirty && (!this.IsDirty) && source.PropertyMarksDocumentDirty(e.PropertyName))
			{					
				
				this.IsDirty = true;
			}

			base.OnPropertyChanged (source, e);
		}

		/// <summary>
		/// Handles the ActionUtility RestartRecordingAction event.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		[Description("Handles the ActionUtility RestartRecordingAction event.")]
		private void OnRestartRecordingAction(object sender, ChangeRecordingEventArgs e)
		{
			// Only events for this document's host instance count. Stops and restarts nest: two
			// stops need two restarts before RecordingActions is true again.
			if (e.InstanceId == DiagramHostInstanceId)
				stopRecordingEventCount--;
		}

		/// <summary>
		/// Handles the ActionUtility StopRecordingAction event.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		[Description("Handles the ActionUtility StopRecordingAction event.")]
		private void OnStopRecordingAction(object sender, ChangeRecordingEventArgs e)
		{
			if (e.InstanceId == DiagramHostInstanceId)
				stopRecordingEventCount++;
		}

		/// <summary>
		/// Called if styles collection has changed.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnStylesCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangedEvent("Styles");
		}

		/// <summary>
		/// Called if styles collection is about to be changed.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event that occurred.</param>
		protected virtual void OnStylesCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Styles");
		}

		[Description("Raises the BrokenElementsDeserialized event.")]
		private static void RaiseBrokenElementsDeserialized(Document document, SimpleElementCollection brokenElements)
		{
			// Both static events are shared by all documents. The document involved is passed as
			// the sender.
			if (Document.BrokenElementsDeserialized != null)
				Document.BrokenElementsDeserialized(document, new BrokenElementsDeserializedArgs(brokenElements));
		}

		[Description("Raises the ContextMenuFilter event for all document context menus.")]
		private static void RaiseContextMenuFilter(Document menuOwner, IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			if (Document.ContextMenuFilter != null)
				Document.ContextMenuFilter(menuOwner, new ContextMenuFilterArgs(menuOwner.DiagramHostInstanceId, activeObjects, context, interactiveLogicalLocation, menu));
		}

		/// <summary>
		/// Raises the DrawBackgroundComplete event.
		/// </summary>
		protected void RaiseDrawBackgroundCompleteEvent(IRenderEngine engine)
		{
			RenderEventArgs eventArgs = new RenderEventArgs(engine);
			this.OnDrawBackgroundComplete(eventArgs);
		}

		/// <summary>
		/// Raises the DrawingBackground event.
		/// </summary>
		protected void RaiseDrawingBackgroundEvent(IRenderEngine engine)
		{
			RenderEventArgs eventArgs = new RenderEventArgs(engine);
			this.OnDrawingBackground(eventArgs);
		}

		/// <summary>
		/// Renders the document and its objects.
		/// </summary>
		public override void Render(IRenderEngine engine)
		{
			lock(SyncObject)
			{
				// The engine is told about the start first, then the background is drawn under the
				// page content, then the engine is told about the finish.
				engine.OnStartRendering(this);

				// Render the background.
				DrawBackground(engine);

				// Render the elements contained in the page.
				DrawContents(engine);

				engine.OnFinishRendering(this);
			}
		}

		/// <summary>
		/// Save the document to the specified stream.
		/// </summary>
		[Description("Save the document to the specified stream.")]
		public void SaveDocument(Stream stream)
		{
			// Ordinary save: the dirty flag is cleared afterwards. SaveDocumentAR leaves it set,
			// so a recovery save does not hide unsaved edits.
			SaveDocument(stream, new StringDictionary(), true);
		}

		/// <summary>
		/// Save the document to the specified stream on application recovery
		/// </summary>
		[Description("Save the document to the specified stream on application recovery")]
		public void SaveDocumentAR(Stream stream)
		{
			SaveDocument(stream, new StringDictionary(), false);
		}

		/// <summary>
		/// Save the document to a file with the given filename.
		/// </summary>
		[Description("Save the document to a file with the given filename.")]
		public void SaveDocument(string filename)
		{
			SaveDocument(filename, new StringDictionary(), true);
		}

		/// <summary>
		/// Save the document to the specified stream.
		/// </summary>
		[Description("Save the document to the specified stream.")]
		public void SaveDocument(Stream stream, StringDictionary documentProperties, bool resetIsDirty)
		{
			try
			{
				// Save document information
				documentProperties.Add("DOM Version", Environment.Version.ToString());
				if ((documentInfo.ThumbnailImage != null) && (documentInfo.ThumbnailImage.Image != null))
				{
					using (MemoryStream tStream = new MemoryStream())
					{
						// The thumbnail is stored in the header as PNG bytes encoded in Base64.
						documentInfo.ThumbnailImage.Image.Save(tStream, System.Drawing.Imaging.ImageFormat.Png);
						documentProperties.Add("Thumbnail", System.Convert.ToBase64String(tStream.ToArray()));
					}
				}
				if ((documentInfo.Description != null) && (documentInfo.Description.Length > 0))
					documentProperties.Add("Description", documentInfo.Description);

				// The header is given a separate copy of the properties.
				StringDictionary originalProperties = new StringDictionary();
				foreach (string keyName in documentProperties.Keys)
					originalProperties.Add(keyName, documentProperties[keyName]);

				DocumentStream documentStream = new DocumentStream();
				// The file type, schema and container version written here are exactly what the
				// loaders check for.
				documentStream.OpenDocumentForWriting(stream, "Diagramming.Document", DocumentDataSchema.Structured, DottedVersion.BuildVersion(1,0,0,0), originalProperties);

				DocumentStorage documentStorage = new DocumentStorage();
				documentStorage.CreateStorage(stream, 256, 128);

				SerializationStorage serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomSerializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				// The type string is written before the object, which is the order
				// LoadStructuredData reads them in.
				DocumentFile documentFile = serializationStorage.RootFolder.CreateFile("DocumentInfo");
				new BinaryWriter(documentFile.Stream).Write("Diagramming.Document");
				serializationStorage.SaveObject(documentFile.Stream, this);

				documentFile.Close();
				((IDisposable)serializationStorage.ServiceProvider).Dispose();
				serializationStorage.RootFolder.Close();
				documentStorage.Close();

				documentStream.CloseDocument();
			}
			catch (Exception exception)
			{
				throw;
			}
			
			//only if save-as then do this, we don't want application recovery to do this.
			if (resetIsDirty)
				this.IsDirty = false;
		}

		/// <summary>
		/// Save the document to a file with the given filename.
		/// </summary>
		[Description("Save the document to a file with the given filename.")]
		public void SaveDocument(string filename, StringDictionary documentProperties, bool resetIsDirty)
		{
			FileStream fs = null;
			try
			{
				// FileMode.Create truncates an existing file. On failure the file is deleted, so a
				// failed save leaves no file under that name.
				fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

				SaveDocument(fs, documentProperties, resetIsDirty);

				fs.Close();
			}
			catch (Exception exception)
			{
				if (fs != null)
					fs.Close();

				File.Delete(filename);

				throw;
			}

			//only if save-as then do this, we don't want application recovery to do this.
			if (resetIsDirty)
				this.IsDirty = false;
		}

		[Description("Serializes the object info part for the document.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			base.SerializeObjectInfo(archive);

			// The write order must stay identical to the read order in DeserializeObjectInfo.
			// Adding a field means raising the version on both sides.
			archive.WriteVersion(1,0,0,6);
			archive.Write(this.documentInfoNeedsSerialization);
			if (this.documentInfoNeedsSerialization)
				archive.WriteObject(this.documentInfo);
			archive.WriteObject(this.styles);
			archive.WriteObject(this.defaultStyle);
			archive.Write(this.ownsDefaultStyle);
			archive.WriteObject(this.defaultConnectorStyle);
			archive.Write(this.ownsDefaultConnectorStyle);
			archive.Write(this.backgroundNeedsSerialization);
			if (backgroundNeedsSerialization)
				archive.WriteObject(this.background);
			archive.WriteObject(this.pages);
			archive.WriteObject(this.activePage);
			archive.Write(false);
			archive.Write(this.allowDirty);
			archive.WriteObject(propBaggage);
		}

		/// <summary>
		/// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
		///<exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			MemoryStream memoryStream = null;
			using (memoryStream = new MemoryStream())
			{	
				this.SaveDocument(memoryStream);
				// "blob" is the key that the serialization constructor reads back.
				info.AddValue("blob", memoryStream.ToArray());
			}
		}

		private void UnhookBackgroundEvents()
		{
			if (background != null)
			{
				background.PropertyChanging -= new PropertyChangedEventHandler(OnBackgroundPropertyChanging);
				background.PropertyChanged -= new PropertyChangedEventHandler(OnBackgroundPropertyChanged);
			}
		}

		private void UnhookDefaultStyleEvents()
		{
			if (defaultStyle != null)
			{
				defaultStyle.ValueChanging -= new StylePropertyValueChangedEventHandler(OnDefaultStyleChanging);
				defaultStyle.ValueChanged -= new StylePropertyValueChangedEventHandler(OnDefaultStyleChanged);
			}
		}

		private void UnhookDocumentInfoEvents()
		{
			if (documentInfo != null)
			{
				documentInfo.PropertyChanging -= new PropertyChangedEventHandler(OnDocumentInfoPropertyChanging);
				documentInfo.PropertyChanged -= new PropertyChangedEventHandler(OnDocumentInfoPropertyChanged);
			}
		}

		private void UnhookStylesEvents()
		{
			if (styles != null)
			{
				styles.CollectionChanging -= new CollectionChangeEventHandler(OnStylesCollectionChanging);
				styles.CollectionChanged -= new CollectionChangeEventHandler(OnStylesCollectionChanged);
			}
		}

		/// <summary>
		/// Visits all of the immediate children of the 'BaseObject' instance.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		public override void VisitChildObjects(BaseVisitor visitor)
		{
			visitor.VisitGraph(Pages);
		}

		#endregion

		#region Instance properties

		/// <summary>
		/// Gets or sets the active page within the document.
		/// </summary>
      [Browsable(false),Hookable(false)]
			[Recordable(true), InvalidateOnChanged(true)]
      public virtual Page ActivePage
      {
         get{ return activePage;}
         set
         {
            if (activePage!=value)
            {
               // The new page must already be in this document's pages, and null clears the
               // selection. Events fire in this order: new page activating, old page deactivating,
               // property changing, assignment, property changed, old page deactivated, new page
               // activated.
               if ( value!=null && !pages.Contains(value) )
                  throw new Exception("Specified page does not belong to this document page collection!");

               if (value != null)
                  value.RaiseActivatingEvent();

               Page oldValue = activePage;
               if (oldValue != null)
                  oldValue.RaiseDeactivatingEvent();

               this.RaisePropertyChangingEvent("ActivePage");
               activePage = value;
               RaisePropertyChangedEvent("ActivePage");

               if (oldValue != null)
                  oldValue.RaiseDeactivatedEvent();

               if (activePage != null)
                  activePage.RaiseActivatedEvent();
            }
         }
      }

		/// <summary>
		/// Gets or sets the index of the Page shown as active within the document.
		/// </summary>
		/// <remarks>
		/// A value of -1 indicates no active page.
		/// </remarks>
		[Category("Data"), Recordable(false), TypeConverter(typeof(DocumentActivePageIndexConverter)), Description("The index of the active Page in the document.")]
		public int ActivePageIndex
		{
			get
			{
				if (this.activePage != null)
					return Pages.IndexOf(this.activePage);
				else
					return -1;
			}
			set
			{
				// -1 clears the active page. Any other value indexes Pages and must refer to an
				// existing page.
				if (value == -1)
					this.ActivePage = null;
				else
					this.ActivePage = Pages[value];
			}
		}

		/// <summary>
		/// Gets or sets the "allow dirty" flag for the document.
		/// </summary>
		[MarkDocumentDirty(false), Recordable(false), Browsable(false), Description("The allow dirty flag for the document.")]
		public bool AllowDirty
		{
			get { return allowDirty; }
			set
			{ 
				if (value != this.AllowDirty)
				{
					allowDirty = value;
					// Switching dirty tracking off clears the flag directly, without raising
					// IsDirty change events.
					if (allowDirty == false)
					{
						isDirty = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the application hosting the base object.
		/// </summary>
		[XmlIgnore, Browsable(false), Recordable(false), Hookable(false), MarkDocumentDirty(false)]
		public override IDiagramHost Application
		{
			get{ return application;}
			set
			{
				if (application != value)
				{
					RaisePropertyChangingEvent("Application");
					application = value;
					RaisePropertyChangedEvent("Application");
					// Host-change propagation is skipped during deserialization.
					if (!Deserializing)
					{
						DiagramHostChangedVisitor visitorDHC = new DiagramHostChangedVisitor();
						visitorDHC.VisitGraph((BaseObject)this);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the presentation properties of the document's background.
		/// </summary>
		[Hookable(true), Category("Appearance"), Description("Presentation properties that determine how the document's background is rendered."), InvalidateOnChanged(true), Recordable(true)]
		public Background Background
		{
			get{ return background;}
			set
			{
				if (background!=value)
				{
					// The same value is a no-op, but null is rejected.
					if (value == null)
						throw new ArgumentNullException("value");
					
					RaisePropertyChangingEvent("Background");
					UnhookBackgroundEvents();
					// The replaced background is handed to DisposableObjects instead of being
					// disposed immediately.
					if (background != null)
						DisposableObjects.AddDisposableObject(this, background, false);
					background = value;
					if (!Deserializing)
						backgroundNeedsSerialization = true;
					HookBackgroundEvents();
					RaisePropertyChangedEvent("Background");
				}
			}
		}

		/// <summary>
		/// Gets or sets the default style of the document, which is applied to new connectors added to the document.
		/// </summary>
		[Browsable(false), Hookable(false), Category("Style"), Description("The default style of the document, which is applied to new connectors added to the document."), Recordable(false)]
		internal Style DefaultConnectorStyle
		{
			get{ return defaultConnectorStyle;}
			set
			{
				if (defaultConnectorStyle != value)
				{
					if (value == null)
						throw new ArgumentNullException("DefaultConnectorStyle");
					// This setter raises no change events, and the document gives up ownership of
					// whatever is assigned.
					if ((ownsDefaultConnectorStyle) && (defaultConnectorStyle != null))
						DisposableObjects.AddDisposableObject(this, defaultConnectorStyle, false);
					defaultConnectorStyle = value;
					ownsDefaultConnectorStyle = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the default style of the document, which is applied to new elements added to the document.
		/// </summary>
		[Hookable(false), Recordable(true), Category("Style"), Description("The default style of the document, which is applied to new elements added to the document.")]
		public Style DefaultStyle
		{
			get{ return defaultStyle;}
			set
			{
				if (defaultStyle != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("DefaultStyle");
					UnhookDefaultStyleEvents();
					// The replaced default style is handed to DisposableObjects only if the
					// document owned it. The new style is never owned.
					if ((ownsDefaultStyle) && (defaultStyle != null))
						DisposableObjects.AddDisposableObject(this, defaultStyle, false);
					defaultStyle = value;
					ownsDefaultStyle = false;
					HookDefaultStyleEvents();
					RaisePropertyChangedEvent("DefaultStyle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the document information, which provides authoring as well as discovery data.
		/// </summary>
		[Hookable(true), Recordable(true), Category("Data"), Description("Document information, which provides authoring as well as discovery data.")]
		public DocumentInfo DocumentInfo
		{
			get{ return documentInfo;}
			set
			{
				if (documentInfo != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("DocumentInfo");
					UnhookDocumentInfoEvents();
					if (documentInfo != null)
						DisposableObjects.AddDisposableObject(this, documentInfo, false);
					documentInfo = value;
					if (!Deserializing)
						documentInfoNeedsSerialization = true;
					HookDocumentInfoEvents();
					RaisePropertyChangedEvent("DocumentInfo");
				}
			}
		}

		/// <summary>
		/// Gets a functional sub-unit name for the base object.
		/// </summary>
		[Browsable(false), ReadOnly(true), DefaultValue("Document")]
		public override string FunctionalSubUnitName
		{
			get{ return "Document";}
		}

		/// <summary>
		/// Gets or sets the "dirty" (modified) flag for the document.
		/// </summary>
		[Recordable(true), MarkDocumentDirty(false), Browsable(false), Description("The \"dirty\" (modified) flag for the document.")]
		public bool IsDirty
		{
			get
			{
				// While dirty tracking is off, IsDirty reads false and writes are ignored, apart
				// from clearing the stored flag.
				if (allowDirty == false)
					return false;
				return isDirty; 
			}
			set
			{
				if (allowDirty == false)
				{
					isDirty = false;
					return;
				}

				if (isDirty != value)
				{
					RaisePropertyChangingEvent("IsDirty");
					isDirty = value;
					RaisePropertyChangedEvent("IsDirty");
				}
			}
		}

		/// <summary>
		/// Gets the number of pages in the document.
		/// </summary>
		[Browsable(false)]
		public int PageCount
		{
			get{ return pages.Count;}
		}

		/// <summary>
		/// Gets the collection of pages defined in the document.
		/// </summary>
		[Category("Data"), TypeConverter(typeof(StaticNameObjectConverter)), Hookable(true), MergableProperty(false), Description("Collection of all pages defined in the document. There can be only one active page.")]
		public DocumentPageCollection Pages
		{
			get{ return pages;}
		}

      /// <summary>
      /// Gets or sets the parent within the hierarchy.
      /// </summary>
      /// <remarks>
      /// Document has no parent, so it always returns null.
      /// </remarks>
      [Browsable(false), Hookable(false), DefaultValue(null)]
      public override BaseObject Parent
      {
			get { return null; }
        
      }
		/// <summary>
		/// Gets or sets the custom property bag.
		/// </summary>
		[Browsable(false), Hookable(false), DefaultValue(null)]
		public PropertyTable CustPropertyList
		{
			get { return propBaggage; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the document will raise any change events.
		/// </summary>
		[Browsable(false), Recordable(false)]
		public bool RaiseEvents
		{
			get{ return raiseEvents;}
			set{ raiseEvents = value;}
		}


		/// <summary>
		/// Gets or sets whether the document records diagram actions when performed.
		/// </summary>
		[Browsable(false), ReadOnly(true), Recordable(false), Hookable(false)]
		public bool RecordingActions
		{
			get
			{
				// Recording is on only while no stop is outstanding for this host instance.
				return stopRecordingEventCount == 0;
			}
			set
			{
				// The setter only broadcasts an event. The counter changes when the broadcast
				// comes back through the handlers, so it stays at zero if those handlers were
				// unhooked by Dispose.
				if (value == true)
					ActionUtility.RaiseRestartRecordingActionEvent(DiagramHostInstanceId); 
				else
					ActionUtility.RaiseStopRecordingActionEvent(DiagramHostInstanceId);
			}
		}

		/// <summary>
		/// Gets or sets the collection of named references to diagram styles that can be applied to diagram elements.
		/// </summary>
		/// <remarks>
		/// <p>Styles added to this collection can be specified as the base style of the document's diagram elements.</p>
		/// </remarks>
		[Hookable(true), XmlIgnore, Recordable(true), Category("Style"), Description("Collection of named references to diagram styles that can be applied to diagram elements.\n\nStyles added to this collection can be specified as the base style of the document's diagram elements.")]
		public StyleBag Styles
		{
			get	{ return styles; }
			set
			{
				if (styles != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");
					
					RaisePropertyChangingEvent("Styles");
					UnhookStylesEvents();
					// The old bag is not disposed here, only unhooked.
					styles = value;
					HookStylesEvents();
					RaisePropertyChangedEvent("Styles");
				}
			}
		}

		#endregion

		#region Instance events

		/// <summary>
		/// The DrawingBackground event will be raised when the background of this diagram document is about to be rendered.
		/// </summary>
		/// <remarks>
		/// <para>The event handler receives an argument of type RenderEventArgs containing data related to this event.
		/// The 'Engine' property references the object that provides rendering infrastructure.</para>
		/// </remarks>
		[Category("Rendering"), Description("The DrawingBackground event will be raised when the background of this diagram document is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingBackground
		{
			add{ Events.AddHandler("DrawingBackground",value);}
			remove{ Events.RemoveHandler("DrawingBackground",value);}
		}

		/// <summary>
		/// The DrawingBackground event will be raised after the background of this diagram document is rendered.
		/// </summary>
		/// <remarks>
		/// <para>The event handler receives an argument of type RenderEventArgs containing data related to this event.
		/// The 'Engine' property references the object that provides rendering infrastructure.</para>
		/// </remarks>
		[Category("Rendering"), Description("The DrawingBackground event will be raised after the background of this diagram document is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawBackgroundComplete
		{
			add{ Events.AddHandler("DrawBackgroundComplete",value);}
			remove{ Events.RemoveHandler("DrawBackgroundComplete",value);}
		}

		#endregion
		/// <summary>
		/// Raised if a document is deserialized and broken elements are found.
		/// </summary>
		[Description("The BrokenElementsDeserialized event.")]
		public static event BrokenElementsDeserializedHandler BrokenElementsDeserialized;

		/// <summary>
		/// Called when a context menu is being created to enable performig filtering of commands that may be invoked from the menu.
		/// </summary>
		[Description("The ContextMenuFilter event.")]
		public static event ContextMenuFilterHandler ContextMenuFilter;

		#region Instance fields

		/// <summary>
		/// The document's active page.
		/// </summary>
		private Page activePage;
		/// <summary>
		/// Allow the document to be dirty.
		/// </summary>
		private bool allowDirty;
		/// <summary>
		/// The application hosting this document.
		/// </summary>
		private IDiagramHost application;
		/// <summary>
		/// The presentation properties of the document's background.
		/// </summary>
		private Background background;
		/// <summary>
		/// Flag denoting if the background needs serialization.
		/// </summary>
		/// <remarks>This is necessary because the background is created in the document constructor.</remarks>
		private bool backgroundNeedsSerialization;
		/// <summary>
		/// A string collection holding references to all assemblies not placed in the GAC that are referenced by the application (excluding any references from System.Xml).
		/// </summary>
		private static StringCollection cleanReferencedAssemblies;
		/// <summary>
		/// The default style of the document, which is applied to new connectors added to the document.
		/// </summary>
		private Style defaultConnectorStyle;
		/// <summary>
		/// Shared template for every document's "Normal" style. It is filled once in the static
		/// constructor and always cloned before use.
		/// </summary>
		internal static Style DefaultNormalStyle;
		/// <summary>
		/// The default style of the document, which is applied to new elements added to the document.
		/// </summary>
		private Style defaultStyle;
		/// <summary>
		/// Information associated with the document.
		/// </summary>
		private DocumentInfo documentInfo;
		/// <summary>
		/// Flag denoting if document information needs serialization.  If false, information is read from the file in DocumentStream.
		/// </summary>
		private bool documentInfoNeedsSerialization;
		/// <summary>
		/// The "dirty"(modified) flag for the document.
		/// </summary>
		private bool isDirty;
		/// <summary>
		/// A string collection holding file names of all assemblies referenced by the application.
		/// </summary>
		private static StringCollection nonReferencedAssemblies;
		/// <summary>
		/// Flag denoting if the default connector style belongs to the document.
		/// </summary>
		private bool ownsDefaultConnectorStyle;
		/// <summary>
		/// Flag denoting if the default style belongs to the document.
		/// </summary>
		private bool ownsDefaultStyle;
		/// <summary>
		/// The collection of pages defined in the document.
		/// </summary>
		private DocumentPageCollection pages;
		/// <summary>
		/// Flag denoting if the document raises events.
		/// </summary>
		private bool raiseEvents;
		
		/// <summary>
		/// Count of outstanding stop-recording requests for this document's host instance. Zero
		/// means actions are being recorded.
		/// </summary>
		private int stopRecordingEventCount;
		/// <summary>
		/// The collection of styles defined in the document.
		/// </summary>
		private StyleBag styles;
		/// <summary> The property bag to be displayed in the custom property grid.  </summary>
		[Description("The property bag to be displayed in the custom property grid.")]
		private PropertyTable propBaggage = new PropertyTable();

		#endregion

		/// <summary>
		/// Initializes static data for the Document class.
		/// </summary>
		static Document()
		{
			cleanReferencedAssemblies = new StringCollection();
			// The style must exist before InitializeDefaultNormalStyle fills it.
			DefaultNormalStyle = new Style("Normal");
			nonReferencedAssemblies = new StringCollection();
			InitializeDefaultNormalStyle();
			lock(nonReferencedAssemblies)
			{
				// Names are lowercased so they can be compared with the lowercased file names
				// below.
				nonReferencedAssemblies.Add("IxdaLio.Editor.exe".ToLower());
				nonReferencedAssemblies.Add("IxdaLio.EditorFrame.dll".ToLower());
				nonReferencedAssemblies.Add("IxdaLio.EditorBase.dll".ToLower());
				nonReferencedAssemblies.Add("IxdaLio.EditorComponents.dll".ToLower());
				try
				{
					// The entry assembly may be missing or have no location. That failure is
					// ignored and the entry is simply not added.
					nonReferencedAssemblies.Add(System.IO.Path.GetFileName(AssemblyLocationHelper.GetAssemblyLocation(Assembly.GetEntryAssembly())).ToLower());
				}
				catch
				{}
			}
			// Build the collection of referenced assemblies that are not in the GAC.
			AppDomain myDomain = AppDomain.CurrentDomain;
			// Every loaded assembly except the excluded names and those loaded from http locations
			// is recorded by full location. Each location appears once, and assemblies that throw
			// are skipped.
			Assembly[] givenAssemblies = myDomain.GetAssemblies();
			foreach (Assembly myAssemblyElement in givenAssemblies)
			{
				try
				{
					string theLocation = AssemblyLocationHelper.GetAssemblyLocation(myAssemblyElement);
					if (theLocation.ToLower().StartsWith("http://") == false)
					{
						string theAssemblyFileName = System.IO.Path.GetFileName(theLocation);
						if (!nonReferencedAssemblies.Contains(theAssemblyFileName.ToLower()))
						{
							lock(cleanReferencedAssemblies)
							{
								// Add database assemblies to the collection.
								string aLocation = AssemblyLocationHelper.GetAssemblyLocation(myAssemblyElement);
								if (!cleanReferencedAssemblies.Contains(aLocation))
								{
									cleanReferencedAssemblies.Add(aLocation);
								}
							}
						}
					}
				}
				catch{}
			}
			// This runs last, after the assembly lists are built.
			TypeHashDescriptor.PrimeAssemblyCache(typeof(Document).Assembly);
		}
	}
}
