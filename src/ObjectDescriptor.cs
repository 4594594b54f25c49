/*
 * Generates unique child names for a parent object by tracking, per parent, the highest numeric
 * suffix seen for each name prefix, and provides a base class for pooling reusable objects.
 * ObjectNameGenerator keeps a shared, locked table mapping each parent to an ObjectDescriptor,
 * created on first request, which scans the parent's existing children once to seed its counters.
 * Names are built by appending the next counter value, stripping a fixed set of characters, and
 * asking the parent whether the result is unique. ObjectPoolBase moves objects between an active
 * and a released table under a lock on itself, calling OnActivate and OnDeactivate hooks and
 * disposing objects that are not kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace IxdaLio.DrariRix
{
#pragma warning disable 1591

	/// <summary>
	/// Holds the last used index for the specified object type.
	/// </summary>
	internal sealed class ObjectDescriptor
	{
		private ObjectDescriptor()
		{
			lastUsedIds = new Hashtable();
		}
		public ObjectDescriptor(BaseObject obj)
		{
			lastUsedIds = new Hashtable();
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			this.obj = obj;
			// Seeding from existing children makes generated numbers continue past names already
			// in use rather than starting again at 1.
			GenerateLastUsedIds();
		}
		
		/// <summary>
		/// Keeps the maximum suffix per prefix across every supported child type; for example,
		/// children named "Table1", "Table3" and "Chart" give Table→3 and Chart→0.
		/// </summary>
		private void GenerateLastUsedIds()
		{
			lastUsedIds.Clear();

			for (int i=0; i<obj.GetSupportedChildTypeCount(); i++)
			{
				Type childType = obj.GetSupportedChildType(i);

				for (int j=0; j<obj.GetChildCount(childType); j++)
				{
					string prefix;
					int uniqueID;
					BaseObject childObj = obj.GetChild(j, childType);

					ParseObjectName(childObj, out prefix, out uniqueID);
					if (lastUsedIds.Contains(prefix))
					{
						int lastUsed = (int)lastUsedIds[prefix];
						if (uniqueID > lastUsed)
						{
							lastUsedIds[prefix] = uniqueID;
						}
					}
					else
					{
						lastUsedIds[prefix] = uniqueID;
					}
				}
			}
		}
		/// <summary>
		/// Reuses the prefix of the object's current name, so "Table7" is numbered within the Table
		/// family; FriendlyTypeName is used only when the name itself is empty.
		/// </summary>
		public string GetObjectName(BaseObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			string prefix;
			int uniqueID;

			ParseObjectName(obj, out prefix, out uniqueID);
			if (prefix.Length == 0)
			{
				prefix = obj.FriendlyTypeName;
			}
			return GetObjectName(obj, prefix);
		}
		/// <summary>
		/// Starts one past the stored counter and keeps incrementing until the parent accepts the
		/// candidate; returns an empty string if the cleaned candidate is empty.
		/// </summary>
		public string GetObjectName(BaseObject obj, string nameOverride)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (nameOverride == null)
			{
				throw new ArgumentNullException("nameOverride");
			}
			if (nameOverride.Length == 0)
			{
				throw new ArgumentException("Given desired name must not be empty", "nameOverride");
			}

			if (!lastUsedIds.Contains(nameOverride))
			{
				lastUsedIds[nameOverride] = 0;
			}

			string objName = string.Empty;
			// With Table→3 stored, the first candidate tried is "Table4"; an unseen prefix starts
			// at 0, so its first candidate ends in 1.
			int lastUsed = (int)lastUsedIds[nameOverride] + 1;

			for (; ;)
			{
				// Characters are stripped after concatenation, so "My Table" yields "MyTable1",
				// while the counter stays keyed by the unstripped "My Table".
				objName = ObjectNameGenerator.EnsureValidObjectName(nameOverride + lastUsed.ToString());
				if (!ObjectNameGenerator.IsValidObjectName(objName))
				{
					return string.Empty;
				}
				// The descriptor's own obj is the parent, and it decides whether objName is free
				// for the given child.
				if (this.obj.IsUniqueChildObjectName(obj, objName))
				{
					break;
				}
				lastUsed++;
			}

			// Stores the number actually used, so numbers skipped because of collisions are not
			// tried again on the next call.
			lastUsedIds[nameOverride] = lastUsed;

			return objName;
		}
		/// <summary>
		/// Splits a name into text and trailing digits: "Table12" gives prefix "Table" and 12.
		/// </summary>
		private void ParseObjectName(BaseObject obj, out string prefix, out int uniqueID)
		{
			prefix = obj.Name;
			string uniqueIdStr = string.Empty;

			// A name made only of digits never reaches the split branch, so "123" keeps prefix
			// "123" and ID 0.
			int i = prefix.Length-1;
			while (i >= 0)
			{
				if (prefix[i] >= '0' && prefix[i] <= '9')
				{
					i--;
				}
				else if (i >= prefix.Length-1)
				{
					// A non-digit last character means there is no numeric suffix.
					break;
				}
				else
				{
					uniqueIdStr	= prefix.Substring(i+1);
					prefix		= prefix.Substring(0, i+1);
					break;
				}
			}

			// Fails when there is no suffix or it overflows int, for example "T99999999999"; the
			// digits are then put back into the prefix and the ID is 0.
			if (!int.TryParse(uniqueIdStr, out uniqueID))
			{
				uniqueID = 0;
				prefix = prefix + uniqueIdStr;
			}
		}

		private Hashtable	lastUsedIds;
		private BaseObject	obj;
	}
	/// <summary>
	/// Summary description for ObjectNameGenerator.
	/// </summary>
	public sealed class ObjectNameGenerator
	{
		/// <summary>
		/// Dropping the cached descriptor makes the next request for this parent rescan its
		/// children.
		/// </summary>
		internal static void ReleaseObjectDescriptor(BaseObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}					

			lock (Descriptors)
			{
				Descriptors.Remove(obj);
			}
		}
		/// <summary>
		/// Top-level objects and BaseObjectCollection subclasses get a cleaned type name with no
		/// counter; the CLR type name is the fallback when the friendly name cleans to empty.
		/// </summary>
		public static string CreateUniqueObjectName(BaseObject obj, BaseObject parent)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			string objName = "";
			if(parent == null)
			{
				objName = EnsureValidObjectName(obj.FriendlyTypeName);
				if (!IsValidObjectName(objName))
				{
					objName = EnsureValidObjectName(obj.GetType().Name);
				}	
			}
			else if(obj.GetType().IsSubclassOf (typeof(BaseObjectCollection)))
			{
				objName = EnsureValidObjectName(obj.FriendlyTypeName);
				if (!IsValidObjectName(objName))
				{
					objName = EnsureValidObjectName(obj.GetType().Name);
				}
			}
			else
			{
				objName = GetObjectDescriptor(parent).GetObjectName(obj);
			}

			

			// Event handlers receive the name by ref and may replace it; the possibly changed
			// value is what is returned.
			obj.RaiseGenerateUniqueObjectNameEvent(ref objName, parent);

			return objName;

		}
		/// <summary>
		/// Without a parent, or for a collection, desiredName is returned as given, without
		/// character stripping or numbering.
		/// </summary>
		public static string CreateUniqueObjectName(BaseObject obj, BaseObject parent, string desiredName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (desiredName == null)
			{
				throw new ArgumentNullException("desiredName");
			}
			if (desiredName.Length == 0)
			{
				throw new ArgumentNullException("desiredName");
			}

			string objName = desiredName;

			if(parent == null)
			{
				objName = desiredName;
			}
			else if(obj.GetType().IsSubclassOf (typeof(BaseObjectCollection)))
			{
				objName = desiredName;
			}
			else
			{
				objName = GetObjectDescriptor(parent).GetObjectName(obj, desiredName);
			}

			obj.RaiseGenerateUniqueObjectNameEvent(ref objName, parent);

			return objName;
		}
		public static string EnsureValidObjectName(string name)
		{
			StringBuilder temp = new StringBuilder(name);
			return temp.Replace(" ", "").Replace(@"\", "").Replace(@"/", "").Replace("+", "").Replace("-", "").Replace("*", "").Replace("<", "").Replace(">", "").Replace("=", "").Replace("?", "").ToString();

		}
		/// <summary>
		/// Lookup and creation share one lock, so concurrent callers for the same parent get the
		/// same descriptor.
		/// </summary>
		private static ObjectDescriptor GetObjectDescriptor(BaseObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}					

			lock (Descriptors)
			{
				if (!Descriptors.Contains(obj))
				{
					ObjectDescriptor desc = new ObjectDescriptor(obj);
					Descriptors[obj] = desc;
				}

				return (ObjectDescriptor)Descriptors[obj];
			}
		}
		/// <summary>
		/// Only emptiness is checked; a null name throws NullReferenceException.
		/// </summary>
		public static bool IsValidObjectName(string	name)
		{
			if (name.Length == 0)
			{
				return false;
			}
			return true;
		}

		private ObjectNameGenerator()
		{
		}

		/// <summary>
		/// Keyed by parent instance; entries stay until ReleaseObjectDescriptor removes them.
		/// </summary>
		private static Hashtable Descriptors = new Hashtable();
	}

	/// <summary>
	/// Represents an object that maintains a collection of objects of the same type in a pool.
	/// </summary>
	public abstract class ObjectPoolBase : IObjectPool
	{
		/// <summary>
		/// Frees all resources allocated by objects inside this pool.
		/// </summary>
		public void Clear()
		{
			// Active objects are deactivated and disposed first; then every pooled released object
			// is disposed and the table is emptied.
			ReleaseAllObjects(false);
			lock (this)
			{
				foreach (Object obj in this.releasedObjects.Keys)
				{
					if (obj is IDisposable)
						(obj as IDisposable).Dispose();
				}
				this.releasedObjects.Clear();
			}
		}
		/// <summary>
		/// Called to create a new object instance.
		/// </summary>
		/// <returns></returns>
		protected abstract object CreateNewInstance();

		#region IObjectPool
		object IObjectPool.GetObject()
		{
			lock (this)
			{
				object obj = null;
				bool  firstUse = false;

				// Hashtable enumeration order is unspecified, so whichever released object comes
				// first is reused.
				if (this.releasedObjects.Count > 0)
				{
					foreach (object item in this.releasedObjects.Keys)
					{
						obj = item;
						break;
					}

					firstUse = false;

					this.releasedObjects.Remove(obj);
				}
				else
				{
					obj = CreateNewInstance();
					firstUse = true;
				}

				// Registered as active before OnActivate; if the hook throws, the object is
				// removed again and the exception propagates without returning it to the released
				// table.
				this.activeObjects.Add(obj, null);

				try
				{
					OnActivate(obj, firstUse);
					return obj;
				}
				catch
				{
					this.activeObjects.Remove(obj);
					throw;
				}
			}
		}
		void IObjectPool.ReleaseObject(object obj, bool keepInUse)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			lock (this)
			{
				if (!this.activeObjects.ContainsKey(obj))
				{
					throw new ArgumentException("Specified object does not belong to the collection of active objects in this pool", "obj");
				}

				this.activeObjects.Remove(obj);

				// Adding before OnDeactivate lets the catch block undo the addition if the hook
				// throws.
				if (keepInUse)
				{
					this.releasedObjects.Add(obj, null);
				}

				try 
				{
					OnDeactivate(obj);
				}
				catch
				{
					if (keepInUse)
					{
						this.releasedObjects.Remove(obj);
					}
					throw;
				}

				// Disposal happens only after OnDeactivate has succeeded.
				if (!keepInUse && (obj is IDisposable))
				{
					(obj as IDisposable).Dispose();
				}
			}
		}
		#endregion

		/// <summary>
		/// Called when an object instance is activated (allocated to some object). The flag indicates whether the object instance is first time used.
		/// </summary>
		/// <param name="obj">The activated object.</param>
		/// <param name="firstUse">true, if the object instance is first time used.</param>
		protected virtual void OnActivate(object	obj, bool firstUse)
		{
		}
		/// <summary>
		/// Called when an object instance is returned to the pool.
		/// </summary>
		/// <param name="obj"></param>
		protected virtual void OnDeactivate(object	obj)
		{
		}
		/// <summary>
		/// Releases all allocated objects and, if needed, removes them from the pool.
		/// </summary>
		/// <param name="keepInUse">true, if the released objects should be kept in the pool for reuse.</param>
		public void ReleaseAllObjects(bool keepInUse)
		{
			lock (this)
			{
				if (this.activeObjects.Count > 0)
				{
					// Keys are copied and the table cleared first; if OnDeactivate throws partway,
					// the objects not yet processed are in neither table.
					Object[] tmp = new Object[this.activeObjects.Count];
					this.activeObjects.Keys.CopyTo(tmp, 0);
					this.activeObjects.Clear();
							
					foreach (object obj in tmp)
					{
						if (keepInUse)
						{
							this.releasedObjects.Add(obj, null);
						}

						try 
						{
							OnDeactivate(obj);
						}
						catch
						{
							if (keepInUse)
							{
								this.releasedObjects.Remove(obj);
							}
							throw;
						}

						if (!keepInUse && (obj is IDisposable))
						{
							(obj as IDisposable).Dispose();
						}
					}
				}
			}
		}
		/// <summary>
		/// Gets the object pool that is this object.
		/// </summary>
		protected IObjectPool ObjectPool
		{
			get
			{
				// Lets subclasses reach the explicitly implemented interface members.
				return this;
			}
		}

		/// <summary>
		/// Both tables are used as sets with null values, keyed by the objects' Equals and
		/// GetHashCode.
		/// </summary>
		private Hashtable		activeObjects = new System.Collections.Hashtable();
		private Hashtable		releasedObjects = new System.Collections.Hashtable();
	}
}
