using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Process-wide registry of disposables grouped by owner. Objects are held by weak reference,
	/// so registering one never keeps it alive. Owners are held strongly as keys until their entry
	/// is removed.
	/// </summary>
	public class DisposableObjects
	{
		#region Private instance data

		// A collection of objects that we own
		private static Hashtable activeObjects = new Hashtable();
		/// <summary>
		/// Monitor locks let the same thread re-enter. So this flag, not the lock, stops a Dispose
		/// call from re-entering the dispose methods and changing tables while they are being
		/// enumerated. Only the parameterless DisposeAllObjects sets it.
		/// </summary>
		private static bool disposingAllObjects = false;

		#endregion

		#region Constructors

		private DisposableObjects()
		{
		}

		#endregion

		#region Static public methods

		/// <summary>
		/// If the object is no longer in use, and the owner has no application or cannot record
		/// actions, and it is not an Element that preserves page data, the object is disposed at
		/// once instead of registered.
		/// </summary>
		public static void AddDisposableObject(object owner,
			IDisposable disposableObject, bool stillInUse)
		{
			// Enforce parameters
			if(owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			if(disposableObject == null)
			{
				throw new ArgumentNullException("disposableObject");
			}

			// Check for the off-stage object condition.
			if(stillInUse == false && owner is BaseObject)
			{
				// Is this throw away or not.
				if((owner as BaseObject).Application == null ||
					(owner as BaseObject).Application.CanRecordActions == false)
				{
					// Check for elements and page data preservation.
					if((owner is Element) == false ||
						(owner as Element).PreservePageDataOnContainerChange == false)
					{
						disposableObject.Dispose();
						return;
					}
				}
			}			

			// Lock the collection.
			lock(activeObjects)
			{
				// Get the hashtable for this owner
				Hashtable collection = activeObjects[owner] as Hashtable;

				// Create it if it doesn't exist
				if(collection == null)
				{
					collection = new Hashtable();
					activeObjects[owner] = collection;
				}

				// Create a weak reference
				WeakReference reference = new WeakReference(disposableObject);

				// Put it in the collection
				collection[reference] = true;
			}
		}

		/// <summary>
		/// Same rule as AddDisposableObject. Items that are not IDisposable are skipped, both when
		/// disposing at once and when registering. An empty collection still creates the owner's
		/// table.
		/// </summary>
		public static void AddDisposableObjects(object owner,
			System.Collections.ICollection disposableObjects, bool stillInUse)
		{
			// Enforce parameters
			if(owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			if(disposableObjects == null)
			{
				throw new ArgumentNullException("disposableObjects");
			}

			// Check for the off-stage object condition.
			if(stillInUse == false && owner is BaseObject)
			{
				// Is this throw away or not.
				if(((owner as BaseObject).Application == null ||
					(owner as BaseObject).Application.CanRecordActions == false) &&
					((owner is Element) == false ||
					(owner as Element).PreservePageDataOnContainerChange == false))
				{
					foreach(object disposableObject in disposableObjects)
					{
						// Check for the IDisposable interface.
						if(disposableObject is IDisposable)
						{
							(disposableObject as IDisposable).Dispose();
						}
					}
					return;
				}
			}			

			// Lock the collection.
			lock(activeObjects)
			{
				// Get the hashtable for this owner
				Hashtable collection = activeObjects[owner] as Hashtable;

				// Create it if it doesn't exist
				if(collection == null)
				{
					collection = new Hashtable();
					activeObjects[owner] = collection;
				}

				foreach(object disposableObject in disposableObjects)
				{
					// Check for the IDisposable interface.
					if(disposableObject is IDisposable)
					{
						// Create a weak reference.
						WeakReference reference = new WeakReference(disposableObject);

						// Put it in the collection
						collection[reference] = true;
					}
				}
			}
		}

		/// <summary>
		/// Scans the owner's entries linearly and compares targets by reference. A collected target
		/// never matches, and an unknown owner returns false.
		/// </summary>
		public static bool Contains(object owner, object disposableObject)
		{
			// Enforce parameters
			if(owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			if(disposableObject == null)
			{
				throw new ArgumentNullException("disposableObject");
			}

			// Lock the collection.
			lock(activeObjects)
			{
				// Get the collection.
				Hashtable collection = activeObjects[owner] as Hashtable;

				if(collection != null)
				{
					foreach(WeakReference reference in collection.Keys)
					{
						// See if this weak reference is alive and if it has
						// the disposable object.
						if(reference.IsAlive == true &&
							reference.Target == disposableObject)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Disposes every live registered object and empties the whole registry. Calls made while
		/// it runs are ignored.
		/// </summary>
		public static void DisposeAllObjects()
		{
			// See if we are currently disposing data in which case
			// we don't want to readily dispose all the disposable
			// objects again as that likely will cause some other problem(s).
			if(disposingAllObjects == false)
			{
				// Lock the collection
				lock(activeObjects)
				{
					disposingAllObjects = true;
					foreach(Hashtable collection in activeObjects.Values)
					{
						foreach(WeakReference reference in collection.Keys)
						{
							// Alive?
							if(reference.IsAlive == true)
							{
								(reference.Target as IDisposable).Dispose();
							}
						}

						collection.Clear();
					}

					activeObjects.Clear();
					disposingAllObjects = false;
				}
			}
		}

		/// <summary>
		/// Disposes the entries of root and of every owner that IsDescendantObject places under it.
		/// Owners that are not BaseObjects are never touched.
		/// </summary>
		public static void DisposeAllObjects(BaseObject root)
		{
			// Enforce parameters
			if(root == null)
			{
				throw new ArgumentNullException("root");
			}

			// See if we are currently disposing data in which case
			// we don't want to readily dispose all the disposable
			// objects again as that likely will cause some other problem(s).
			if(disposingAllObjects == false)
			{
				// Lock the collection
				lock(activeObjects)
				{
					ArrayList disposedOwners = new ArrayList();

					// Go through the active objects checking for descendants of
					// the root.
					foreach(object owner in activeObjects.Keys)
					{
						// Should be a base object or derived from it.
						if(owner is BaseObject)
						{
							// Check to see if this is a descendant of the
							// root object.
							if(owner == root ||
								BaseObject.IsDescendantObject(root, owner as
								BaseObject) == true)
							{
								// Get the collection.
								Hashtable collection = activeObjects[owner]
									as Hashtable;

								foreach(WeakReference reference in collection.Keys)
								{
									// Alive?
									if(reference.IsAlive == true)
									{
										(reference.Target as IDisposable).Dispose();
									}
								}

								collection.Clear();
								disposedOwners.Add(owner);
							}
						}
					}

					// Owners are removed only after the loop, because a Hashtable cannot be
					// changed while it is enumerated.
					foreach(object disposedOwner in disposedOwners)
					{
						activeObjects.Remove(disposedOwner);
					}
				}
			}
		}

		/// <summary>
		/// Disposes one owner's live objects and forgets the owner. An unknown owner is a no-op,
		/// since Remove ignores missing keys.
		/// </summary>
		public static void DisposeObjects(object owner)
		{
			// Enforce parameters
			if(owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			// See if we are currently disposing data in which case
			// we don't want to readily dispose all the disposable
			// objects again as that likely will cause some other problem(s).
			if(disposingAllObjects == false)
			{
				// Lock the collection
				lock(activeObjects)
				{
					// Get the collection.
					Hashtable collection = activeObjects[owner] as Hashtable;

					if(collection != null)
					{
						foreach(WeakReference reference in collection.Keys)
						{
							// Alive?
							if(reference.IsAlive == true)
							{
								(reference.Target as IDisposable).Dispose();
							}
						}

						collection.Clear();
					}

					activeObjects.Remove(owner);
				}
			}
		}

		#endregion
	}
}
