namespace IxdaLio.DrariRix.Clipboard
{
	using System;
	using System.IO;

	using IxdaLio.Serialization;

	/// <summary>
	/// Layer Clipping Data Object class.
	/// </summary>
	public class LayerClippingDataObject : System.Windows.Forms.IDataObject
	{
		/// <summary>
		/// The format string for the clipping object stream.
		/// </summary>
		public const string ClippingObjectStreamFormat = "IxdaLio.LayerClipping-ClippingObjectStream";
		/// <summary>
		/// The format string for the data object ID.
		/// </summary>
		public const string DataObjectIdFormat = "IxdaLio.LayerClipping-DataObjectId";
		/// <summary>
		/// The format string for the source process ID.
		/// </summary>
		public const string ProcessIdFormat = "IxdaLio.LayerClipping-ProcessId";

		/// <summary>
		/// The layer clipping for this object.
		/// </summary>
		private LayerClipping clipping;
		/// <summary>
		/// The cached object stream for the layer clipping.
		/// </summary>
		private byte [] objectStream;
		/// <summary>
		/// The object ID for this object.
		/// </summary>
		private long objectId = -1;
		/// <summary>
		/// The source process ID used to determine format requirements.
		/// </summary>
		private int sourceProcessId = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LayerClippingDataObject(LayerClipping clipping)
		{
			// Readers compare against this ID to choose the table lookup over the stream.
			sourceProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
			// The returned ID is handed out through DataObjectIdFormat and is how readers in this
			// process find this object again.
			objectId = ClipboardObjectTable.AddClipping(this, true);
			this.clipping = clipping;
		}

		/// <summary>
		/// Determines if there is an layer clipping on the clipboard.
		/// </summary>
		public static bool ClipboardContainsLayerClipping()
		{
			try
			{
				// Any exception from reading the clipboard counts as no clipping.
				return IsLayerClipping(System.Windows.Forms.Clipboard.GetDataObject());
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Gets the layer clipping from the clipboard.
		/// </summary>
		public static LayerClipping GetClipboardLayerClipping()
		{
			LayerClipping layerClipping = null;

			// Any failure, such as other clipboard data whose values do not cast, yields null
			// instead of an exception.
			try
			{
				System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();

				if (dataObject == null)
				{
					return null;
				}

				if (!dataObject.GetDataPresent(ProcessIdFormat))
				{
					return null;
				}

				// When the source is this process, the clipping is taken from the object table by
				// its ID. Otherwise it is rebuilt from the serialized stream, and that includes a
				// source marked dead, whose process ID reads as -1 and never matches a real one.
				if (((int) dataObject.GetData(ProcessIdFormat)) == System.Diagnostics.Process.GetCurrentProcess().Id)
				{
					// This returns the same LayerClipping instance the source data object holds,
					// not a copy.
					return GetLayerClipping((long) dataObject.GetData(DataObjectIdFormat));
				}
				else
				{
					layerClipping = GetLayerClipping((byte []) dataObject.GetData(ClippingObjectStreamFormat));
				}
			}
			catch
			{
			}

			return layerClipping;
		}

		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		public object GetData(string format)
		{
			// This version calls the autoconvert version.
			return GetData(format, true);
		}

		/// <summary>
		/// Gets the data for the given type of data requested.
		/// </summary>
		public object GetData(Type format)
		{
			// We do not support typed format requests yet.
			return null;
		}

		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		public object GetData(string format, bool autoConvert)
		{
			// We refuse autoconvert requests.

			if (format == ProcessIdFormat)
			{
				// Provides a way to restrict to other applications during cut/copy
				// and to determine if a cut application went down. We allow dragging
				// and dropping with in the process.

				return sourceProcessId;
			}
			else if (format == DataObjectIdFormat)
			{
				if (sourceProcessId == -1)
				{
					// since the cut/copy process went down, there is no way to retrieve the object ID since
					// there is no table available from the client side. We return a null value which simulates
					// what would be returned if there was no name data for this data object.

					// We still give the process ID so that we can determine that the process went down.

					return null;
				}
				else
				{
					return objectId;
				}
			}
			else if (format == ClippingObjectStreamFormat)
			{
				// Cut and Copy go through memory streams with serialized data.

				if (objectStream == null)
				{
					// The clipping is serialized only on the first stream request and then cached.
					// If saving throws, nothing is cached and the next request tries again.
					MemoryStream memoryStream = null;
					DocumentStorage documentStorage = null;
					SerializationStorage serializationStorage = null;
					DocumentFile file = null;

					try
					{
						memoryStream = new MemoryStream();

						documentStorage = new DocumentStorage();
						documentStorage.CreateStorage(memoryStream, 128, 128);

						serializationStorage = new SerializationStorage(documentStorage);
						serializationStorage.LastChanceHandler = new DomSerializationLastChance();
						serializationStorage.ServiceProvider = new DomSerializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

						// This name must match the one opened in GetLayerClipping(byte[]), or the
						// reader will not find the saved object.
						file = serializationStorage.RootFolder.CreateFile("ClippingDocument");

						// Cut/Copy to clipboard - from the context of the process that specified the cut/copy.

						serializationStorage.SaveObject(file.Stream, clipping);
					}
					finally
					{
						// Each resource is closed in reverse order of creation and only if it was
						// created, so a failure partway still releases what exists.
						if (file != null)
						{
							file.Close();
						}

						if ((serializationStorage != null) && (serializationStorage.ServiceProvider != null))
						{
							serializationStorage.ServiceProvider.Dispose();
						}

						if ((serializationStorage != null) && (serializationStorage.RootFolder != null))
						{
							serializationStorage.RootFolder.Close();
						}

						if (documentStorage != null)
						{
							documentStorage.Close();
						}

						if (memoryStream != null)
						{
							memoryStream.Close();
						}
					}

					// This line is reached only when saving succeeded, since an exception leaves
					// through the finally block.
					objectStream = memoryStream.GetBuffer();
				}

				return objectStream;
			}
			else
			{
				// Unsupported format.

				return null;
			}
		}

		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		public bool GetDataPresent(string format)
		{
			// This version calls the autoconvert version.
			return GetDataPresent(format, true);
		}

		/// <summary>
		/// Determines whether or not the given type of data is present.
		/// </summary>
		public bool GetDataPresent(Type format)
		{
			// We do not support typed format requests yet.
			return false;
		}

		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		public bool GetDataPresent(string format, bool autoConvert)
		{
			// The autoConvert format is not supported since we read the stream or table directly.

			if (format == ProcessIdFormat)
			{
				// Provides a way to restrict to other applications during cut/copy and to determine if a cut
				// application went down. We allow dragging and dropping with in the process.

				return true;
			}
			else if (format == DataObjectIdFormat)
			{
				return (sourceProcessId != -1);	// if a cut/copy application goes down, we will receive the process ID but will not receive the table ID.
			}
			else
			{
				return (format == ClippingObjectStreamFormat);
			}
		}

		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		public string [] GetFormats()
		{
			// This version calls the autoconvert version.
			return GetFormats(true);
		}

		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		public string [] GetFormats(bool autoConvert)
		{
			// The autoconvert version is not supported since we we read from the data object directly.

			if (sourceProcessId == -1)
			{
				// Without a live source the table ID is withheld, matching GetDataPresent, so a
				// reader sees only the process ID and the stream.
				return new string [] {ProcessIdFormat, ClippingObjectStreamFormat};
			}
			else
			{
				return new string [] {ProcessIdFormat, DataObjectIdFormat, ClippingObjectStreamFormat};
			}
		}

		/// <summary>
		/// Gets the layer clipping object.
		/// </summary>
		private static LayerClipping GetLayerClipping(byte [] objectStream)
		{
			MemoryStream memoryStream = null;
			DocumentStorage documentStorage = null;
			SerializationStorage serializationStorage = null;
			DocumentFile file = null;
			LayerClipping layerClipping = null;

			try
			{
				memoryStream = new MemoryStream(objectStream);

				documentStorage = new DocumentStorage();
				documentStorage.OpenStorage(memoryStream);

				serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				file = serializationStorage.RootFolder.OpenFile("ClippingDocument");

				// Cut/Copy to clipboard - from the context of the process that specified the cut/copy.

				layerClipping = serializationStorage.LoadObject(file.Stream) as LayerClipping;
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}

				if ((serializationStorage != null) && (serializationStorage.ServiceProvider != null))
				{
					serializationStorage.ServiceProvider.Dispose();
				}

				if ((serializationStorage != null) && (serializationStorage.RootFolder != null))
				{
					serializationStorage.RootFolder.Close();
				}

				if (documentStorage != null)
				{
					documentStorage.Close();
				}

				if (memoryStream != null)
				{
					memoryStream.Close();
				}
			}

			return layerClipping;
		}

		/// <summary>
		/// Gets the layer clipping object.
		/// </summary>
		private static LayerClipping GetLayerClipping(long objectId)
		{
			// This is null when the ID is not in the table or belongs to another kind of data
			// object.
			LayerClippingDataObject layerClippingDataObject = ClipboardObjectTable.GetClippingById(objectId) as LayerClippingDataObject;

			if (layerClippingDataObject == null)
			{
				return null;
			}

			return layerClippingDataObject.Clipping;
		}

		/// <summary>
		/// Determines if the given data object is an layer clipping or not.
		/// </summary>
		public static bool IsLayerClipping(System.Windows.Forms.IDataObject dataObject)
		{
			bool isLayerClipping = false;

			try
			{
				// A null data object throws here and is reported as false by the catch.
				if (!dataObject.GetDataPresent(ProcessIdFormat))
				{
					return false;
				}

				// From this process the table ID must be present, and from another process the
				// stream must be. After SetProcessDead the process ID reads as -1, so only the
				// stream check applies.
				if (((int) dataObject.GetData(ProcessIdFormat)) == System.Diagnostics.Process.GetCurrentProcess().Id)
				{
					return dataObject.GetDataPresent(DataObjectIdFormat);
				}
				else
				{
					isLayerClipping = dataObject.GetDataPresent(ClippingObjectStreamFormat);
				}
			}
			catch
			{
			}

			return isLayerClipping;
		}

		/// <summary>
		/// Sets the layer clipping to the clipboard.
		/// </summary>
		public static bool SetClipboardLayerClipping(LayerClipping clipping)
		{
			try
			{
				// Passing false keeps the data on the clipboard only while this process runs. The
				// constructor has already registered the object in the table.
				System.Windows.Forms.Clipboard.SetDataObject(new LayerClippingDataObject(clipping), false);
				return true;
			}
			catch
			{
				// Any exception, from the constructor or the clipboard, is reported as false.
				return false;
			}
		}

		/// <summary>
		/// Sets the internal data for this object.
		/// </summary>
		public void SetData(object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		public void SetData(string format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
	
		/// <summary>
		/// Sets the internal data for this object for the given type of data.
		/// </summary>
		public void SetData(Type format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
	
		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		public void SetData(string format, bool autoConvert, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the source process as dead.
		/// </summary>
		public void SetProcessDead()
		{
			// Afterwards the process ID reads as -1 and the table ID is neither offered nor
			// returned, so readers must use the stream.
			sourceProcessId = -1;
		}

		/// <summary>
		/// The layer clipping for this object.
		/// </summary>
		public LayerClipping Clipping
		{
			get
			{
				return clipping;
			}
		}
	}
}
