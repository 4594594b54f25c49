#region === using directives ===

using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Forms;

using IxdaLio.Utility;
using IxdaLio.DrariRix;

#endregion

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Clipboard Object Table class.
	/// </summary>
	[System.ComponentModel.Description("Clipboard Object Table class.")]
	public class ClipboardObjectTable
	{
		#region === types and constants declarations ===
	
		#endregion


		#region === static variable declarations ===
		
		/// <summary>
		/// The static single instance of the table.
		/// </summary>
		[System.ComponentModel.Description("The static single instance of the table.")]
		private static ClipboardObjectTable instance = new ClipboardObjectTable();

		#endregion


		#region === instance variable declarations ===

		#region === private ===

		/// <summary>
		/// The last clipping added to the clipboard.
		/// </summary>
		[System.ComponentModel.Description("The last clipping added to the clipboard.")]
		private IDataObject lastClipping = null;

		/// <summary>
		/// The hash table of object ID to clipping.
		/// </summary>
		[System.ComponentModel.Description("The hash table of object ID to clipping.")]
		private Hashtable clippings = new Hashtable();

		/// <summary>
		/// The object ID generator for the hashtable.
		/// </summary>
		[System.ComponentModel.Description("The object ID generator for the hashtable.")]
		private ObjectIDGenerator objectIdGenerator = new ObjectIDGenerator();
		
		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		#endregion

		#endregion


		#region === static constructor declarations ===

		#endregion


		#region === constructor and destructor declarations ===

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		private ClipboardObjectTable()
		{
		}

		#endregion


		#region === finalizer declarations ===

		#endregion


		#region === delegate and event declarations ===

		#endregion


		#region === static method declarations ===

		#region === instance method overrides ===

		/// <summary>
		/// Adds a clipping to the clipboard object table.
		/// </summary>
		[System.ComponentModel.Description("Adds a clipping to the clipboard object table.")]
		public static long AddClipping(IDataObject dataObject, bool clipboardClipping)
		{
			// All access to the single table is locked on the instance.
			lock(instance)
			{
				bool firstTime;
				// The generator keeps a strong reference to each object, and so does the table, so
				// clippings stay in memory for the life of the process. The same object gets the
				// same ID each time.
				long objectId = instance.objectIdGenerator.GetId(dataObject, out firstTime);
				// Adding the same data object twice throws, because Add rejects a duplicate ID.
				instance.clippings.Add(objectId, dataObject);

				if(clipboardClipping)
				{
					// Only clippings meant for the system clipboard become the last clipping.
					instance.lastClipping = dataObject;
				}

				return objectId;
			}
		}
				
		/// <summary>
		/// Gets a clipping in the clipboard object table by it's object ID.
		/// </summary>
		[System.ComponentModel.Description("Gets a clipping in the clipboard object table by it's object ID.")]
		public static IDataObject GetClippingById(long objectId)
		{
			lock(instance)
			{
				if(instance.clippings.Contains(objectId))
				{
					return instance.clippings[objectId] as IDataObject;
				}
			}
			// An unknown ID returns null.
			return null;
		}

		/// <summary>
		/// Gets the last clipping added to the clipboard.
		/// </summary>
		[System.ComponentModel.Description("Gets the last clipping added to the clipboard.")]
		public static IDataObject GetLastClipping()
		{
			// This read does not take the lock.
			return instance.lastClipping;
		}

		/// <summary>
		/// Makes any current clipboard data that is owned by this process persistent.
		/// </summary>
		[System.ComponentModel.Description("Makes any current clipboard data that is owned by this process persistent.")]
		public static void MakeClippingPersistent(Control topLevelControl, bool askUser)
		{
			// check if the last thing on the clipboard for this process
			if(instance.lastClipping != null)
			{
				// Clipboard access can fail while shutting down or when another process holds the
				// clipboard, so every error here is ignored.
				try
				{
					// was our last clipping from this process
					IDataObject iDataObj = System.Windows.Forms.Clipboard.GetDataObject();
					// Only data whose stored process ID equals this process counts as ours; data
					// from other processes is left alone.
					if(iDataObj!=null && iDataObj.GetDataPresent("IxdaLio.ElementClipping-ProcessId") && 
						((int)iDataObj.GetData("IxdaLio.ElementClipping-ProcessId") == Process.GetCurrentProcess().Id))
					{
						// The stored data-object ID must be a long or the cast throws. That
						// exception is swallowed by the catch below.
						ElementClippingDataObject clippingDataObj = GetClippingById((long)iDataObj.GetData("IxdaLio.ElementClipping-DataObjectId")) as ElementClippingDataObject;
						if(clippingDataObj != null)
						{
							// The prompt is shown only when the caller asks for it and the session
							// is interactive. Answering Yes leaves the data unpersisted, so it is
							// lost when the process exits; otherwise the data is kept.
							if(askUser && Environment.UserInteractive && MessageBox.Show("There is data from this application on the clipboard.\n\nWould you like to clear the clipboard?", TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
							{
								// no thanks
							}
							else
							{
								// The clipping is marked as coming from a process that has ended
								// before it is copied out, so later pastes do not look back into
								// this process.
								clippingDataObj.SetProcessDead();
								// Passing true keeps the data on the clipboard after the
								// application exits.
								System.Windows.Forms.Clipboard.SetDataObject(clippingDataObj, true);
							}
						}
					}
				}
				catch
				{
					// just in case we fail, don't crash we may have closed the clipboard
				}
			}
		}

		#endregion

		#endregion
	}
}
