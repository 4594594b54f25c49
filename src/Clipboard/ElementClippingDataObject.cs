using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Element Clipping Data Object class.
	/// </summary>
	[Description("Element Clipping Data Object class.")]
	public class ElementClippingDataObject : IDataObject
	{
		/// <summary>
		/// The element clipping for this object.
		/// </summary>
		[Description("The element clipping for this object.")]
		ElementClipping clipping;

		/// <summary>
		/// The format string for the clipping object stream.
		/// </summary>
		[Description("The format string for the clipping object stream.")]
		public const string ClippingObjectStreamFormat = "IxdaLio.ElementClipping-ClippingObjectStream";

		/// <summary>
		/// The format string for the data object ID.
		/// </summary>
		[Description("The format string for the data object ID.")]
		public const string DataObjectIdFormat = "IxdaLio.ElementClipping-DataObjectId";

		/// <summary>
		/// The cached object stream for the element clipping.
		/// </summary>
		[Description("The cached object stream for the element clipping.")]
		byte[] objectStream;

		/// <summary>
		/// The format string for the source process ID.
		/// </summary>
		[Description("The format string for the source process ID.")]
		public const string ProcessIdFormat = "IxdaLio.ElementClipping-ProcessId";

		/// <summary>
		/// The object ID for this object.
		/// </summary>
		[Description("The object ID for this object.")]
		long objectId = -1;

		/// <summary>
		/// The source process ID used to determine format requirements.
		/// </summary>
		[Description("The source process ID used to determine format requirements.")]
		int sourceProcessId = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ElementClippingDataObject(ElementClipping clipping)
		{
			// Fill the data we know.
			sourceProcessId = Process.GetCurrentProcess().Id;
			// The object is registered in the table before the clipping is assigned, so a lookup
			// by this ID during construction finds a data object whose Clipping is still null.
			objectId = ClipboardObjectTable.AddClipping(this, true);

			// Remember the source clipping now we're filled.
			this.clipping = clipping;
		}

		/// <summary>
		/// Determines if there is an element clipping on the clipboard.
		/// </summary>
		[Description("Determines if there is an element clipping on the clipboard.")]
		public static bool ClipboardContainsElementClipping()
		{
			try
			{
				// Any clipboard failure, such as the clipboard being held by another process, is
				// swallowed and reported as no clipping.
				return IsElementClipping(System.Windows.Forms.Clipboard.GetDataObject());
			}
			catch
			{}

			return false;
		}

		/// <summary>
		/// Gets the element clipping from the clipboard.
		/// </summary>
		[Description("Gets the element clipping from the clipboard.")]
		public static ElementClipping GetClipboardElementClipping()
		{
			ElementClipping clipping = null;

			try
			{
				System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
				if (dataObject == null)
					return null;

				// The process ID format acts as the marker that the clipboard holds one of these
				// clippings; without it nothing else is read.
				if (!dataObject.GetDataPresent(ProcessIdFormat))
					return null;

				// The same process reuses the live object through its table ID; another process
				// must rebuild the clipping from the serialized stream.
				if ((int)dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id)
					return GetElementClipping((long)dataObject.GetData(DataObjectIdFormat));
				else
					clipping = GetElementClipping((byte[])dataObject.GetData(ClippingObjectStreamFormat));
			}
			catch
			{}

			// Null is returned when the data is absent, of an unexpected type, or fails to
			// deserialize, because every exception is swallowed.
			return clipping;
		}
		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		[Description("Gets the data for the given format of data requested.")]
		public object GetData(string format)
		{
			return GetData(format, true);
		}
		/// <summary>
		/// Gets the data for the given type of data requested.
		/// </summary>
		[Description("Gets the data for the given type of data requested.")]
		public object GetData(Type format)
		{
			// Type-based requests never yield data; only the string formats are served.
			return null;
		}
		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		[Description("Gets the data for the given format of data requested.")]
		public object GetData(string format, bool autoConvert)
		{
			if (format == ProcessIdFormat)
				return sourceProcessId;

			if (format == DataObjectIdFormat)
			{
				// Once SetProcessDead has run, the ID is no longer offered, so readers have to
				// fall back to the stream.
				if (sourceProcessId == -1)
					return null;

				return objectId;
			}

			if (format != ClippingObjectStreamFormat)
				return null;

			// The stream is built on the first request and cached, so later changes to the
			// clipping are not reflected in it.
			if (objectStream == null)
			{
				// Get a stream to write the clipping to as a serialized structure doc.
				MemoryStream stream = null;

				// Get a document storage for the stream to write clippings to.
				DocumentStorage storage = null;

				// Get a storage to write the clipping to as a serialized structure document.
				SerializationStorage serialStorage = null;

				// Get a document file .
				DocumentFile documentFile = null;
				
				try
				{
					stream = new MemoryStream();
					storage = new DocumentStorage();
					// This creates the structured storage in memory; the two 128 arguments are
					// passed to the storage layer unchanged.
					storage.CreateStorage(stream, 128, 128);
					serialStorage = new SerializationStorage(storage);
					// A fallback handler is installed before any saving, so objects the archive
					// cannot write directly still go through the DOM handler.
					serialStorage.LastChanceHandler = new DomSerializationLastChance();

					serialStorage.ServiceProvider =
						new DomSerializationServiceProvider(serialStorage, serialStorage.RootFolder);
					
					documentFile = serialStorage.RootFolder.CreateFile("ClippingDocument");
					serialStorage.SaveObject(documentFile.Stream, clipping);
				}
				finally
				{
					// Teardown runs in reverse order of setup: file, service provider, root
					// folder, storage, then the stream. Each step is null-checked because setup
					// may have stopped partway.
					if (documentFile != null)
						documentFile.Close();

					if (serialStorage != null && serialStorage.ServiceProvider != null)
						((IDisposable)serialStorage.ServiceProvider).Dispose();

					if (serialStorage != null && serialStorage.RootFolder != null)
						serialStorage.RootFolder.Close();

					if (storage != null)
						storage.Close();

					if (stream != null)
						stream.Close();
				}

				// GetBuffer still works after the stream is closed, but it returns the whole
				// internal buffer, which can be longer than the written data, so readers must not
				// rely on the array length.
				objectStream = stream.GetBuffer();
			}

			return objectStream;
		}

		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		[Description("Determines whether or not the given format of data is present.")]
		public bool GetDataPresent(string format)
		{
			return GetDataPresent(format, true);
		}
		/// <summary>
		/// Determines whether or not the given type of data is present.
		/// </summary>
		[Description("Determines whether or not the given type of data is present.")]
		public bool GetDataPresent(Type format)
		{
			return false;
		}
		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		[Description("Determines whether or not the given format of data is present.")]
		public bool GetDataPresent(string format, bool autoConvert)
		{
			// This mirrors GetData: the process ID and stream formats are always reported, and the
			// ID format only while the source process is live.
			if (format == ProcessIdFormat)
				return true;

			if (format == DataObjectIdFormat)
			{
				if (sourceProcessId == -1)
					return false;

				return true;
			}

			if (format == ClippingObjectStreamFormat)
				return true;

			return false;
		}

		/// <summary>
		/// Gets the element clipping object.
		/// </summary>
		[Description("Gets the element clipping object.")]
		static ElementClipping GetElementClipping(byte[] objectStream)
		{
			// Get a stream to read the clipping from as a serialized structure doc.
			MemoryStream stream = null;

			// Get a document storage for the stream to read from.
			DocumentStorage storage = null;

			// Get a storage to read the clipping from as a serialized structure document.
			SerializationStorage serialStorage = null;

			// Get a document file .
			DocumentFile documentFile = null;

			ElementClipping clipping = null;
			
			try
			{
				// This mirrors the save path, using the same file name and fallback handler but a
				// deserialization service provider; a mismatch between the two would make the load
				// fail.
				stream = new MemoryStream(objectStream);
				storage = new DocumentStorage();
				storage.OpenStorage(stream);
				serialStorage = new SerializationStorage(storage);
				serialStorage.LastChanceHandler = new DomSerializationLastChance();
				serialStorage.ServiceProvider =
					new DomDeserializationServiceProvider(serialStorage, serialStorage.RootFolder);
				documentFile = serialStorage.RootFolder.OpenFile("ClippingDocument");
				// A stream that holds some other type yields null rather than throwing.
				clipping = serialStorage.LoadObject(documentFile.Stream) as ElementClipping;
			}
			finally
			{
				if (documentFile != null)
					documentFile.Close();

				if (serialStorage != null && serialStorage.ServiceProvider != null)
					((IDisposable)serialStorage.ServiceProvider).Dispose();

				if (serialStorage != null && serialStorage.RootFolder != null)
					serialStorage.RootFolder.Close();

				if (storage != null)
					storage.Close();

				if (stream != null)
					stream.Close();
			}

			return clipping;
		}
		/// <summary>
		/// Gets the element clipping object.
		/// </summary>
		[Description("Gets the element clipping object.")]
		static ElementClipping GetElementClipping(long objectId)
		{
			ElementClippingDataObject dataObject =
				ClipboardObjectTable.GetClippingById(objectId) as ElementClippingDataObject;
			// The table may no longer hold the ID, or may hold another type, in which case there
			// is no clipping.
			if (dataObject == null)
				return null;

			return dataObject.Clipping;
		}

		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats()
		{
			return GetFormats(true);
		}
		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats(bool autoConvert)
		{
			// Format order is process ID first, which matches the order readers probe in.
			if (sourceProcessId == -1)
				return new string[] {ProcessIdFormat, ClippingObjectStreamFormat};

			return new string[] {ProcessIdFormat, DataObjectIdFormat, ClippingObjectStreamFormat};
		}

		/// <summary>
		/// Determines if the given data object is an element clipping or not.
		/// </summary>
		[Description("Determines if the given data object is an element clipping or not.")]
		public static bool IsElementClipping(System.Windows.Forms.IDataObject dataObject)
		{
			bool isClipping = false;

			try
			{
				if (!dataObject.GetDataPresent(ProcessIdFormat))
					return false;

				// For the current process, the live ID alone decides, without building the stream.
				if ((int)dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id)
					return dataObject.GetDataPresent(DataObjectIdFormat);
				else
					isClipping = dataObject.GetDataPresent(ClippingObjectStreamFormat);
			}
			catch
			{}

			return isClipping;
		}

		/// <summary>
		/// Sets the element clipping to the clipboard.
		/// </summary>
		[Description("Sets the element clipping to the clipboard.")]
		public static bool SetClipboardElementClipping(ElementClipping clipping)
		{
			try
			{
				// Passing false keeps the object from persisting on the clipboard after the
				// application exits, so other processes can read it only while this instance runs.
				System.Windows.Forms.Clipboard.SetDataObject(new ElementClippingDataObject(clipping), false);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sets the internal data for this object.
		/// </summary>
		[Description("Sets the internal data for this object.")]
		public void SetData(object data)
		{
			// The object is read-only; every SetData overload throws.
			throw new Exception("SetData is not implemented");
		}
		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
		/// <summary>
		/// Sets the internal data for this object for the given type of data.
		/// </summary>
		[Description("Sets the internal data for this object for the given type of data.")]
		public void SetData(Type format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, bool autoConvert, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the source process as dead.
		/// </summary>
		[Description("Sets the source process as dead.")]
		public void SetProcessDead()
		{
			// After this, the object serves only the process ID and the serialized stream.
			sourceProcessId = -1;
		}

		/// <summary>
		/// The element clipping for this object.
		/// </summary>
		[Description("The element clipping for this object.")]
		public ElementClipping Clipping
		{
			get
			{
				return clipping;
			}
		}
	}
}
