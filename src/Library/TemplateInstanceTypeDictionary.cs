/*
 * Name-keyed map of template instance types that belong to one element type assembly, keeping each
 * value's Owner set to that assembly while it is stored. DictionaryBase calls the On* hooks around
 * Add, Remove, Clear and indexer sets. The pre-hooks attach or detach owners, and the Complete
 * hooks raise a dirty notification on the assembly's own owner when it has one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	[Description("Template Instance Type Dictionary class")]
	public sealed class TemplateInstanceTypeDictionary : DictionaryBase
	{
		[Description("The element type assembly that owns this dictionary.")]
		private ElementTypeAssembly owner;

		[Description("Constructor")]
		public TemplateInstanceTypeDictionary(ElementTypeAssembly owner)
		{
			this.owner = owner;
		}

		[Description("Add a instance type")]
		public void Add(string name, TemplateInstanceType instanceType)
		{
			// A duplicate name makes the underlying Hashtable throw.
			this.Dictionary.Add(name, instanceType);
		}

		[Description("Check for a instance type")]
		public bool Contains(string name)
		{
			return this.Dictionary.Contains(name);
		}

		[Description("Handle the clear event")]
		protected override void OnClear()
		{
			// This runs before the entries are removed, so the items can still be enumerated and
			// detached.
			foreach (DictionaryEntry entry in Dictionary)
			{
				TemplateInstanceType b = entry.Value as TemplateInstanceType;
				if (b != null)
				{
					b.Owner = null;
				}
			}
			base.OnClear();
		}

		[Description("Handle the clear complete event")]
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			// DictionaryBase.Clear always fires this hook, so the notification is raised even when
			// the dictionary was already empty.
			if (this.owner.Owner != null)
			{
				this.owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		[Description("Handle the insert event")]
		protected override void OnInsert(object key, object item)
		{
			base.OnInsert(key, item);
			TemplateInstanceType b = item as TemplateInstanceType;
			if (b != null)
			{
				b.Owner = this.owner;
			}
		}

		[Description("Handle the insert complete event")]
		protected override void OnInsertComplete(object key, object item)
		{
			base.OnInsertComplete(key, item);
			if (this.owner.Owner != null)
			{
				this.owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		[Description("Handle the remove event")]
		protected override void OnRemove(object key, object item)
		{
			TemplateInstanceType b = item as TemplateInstanceType;
			if (b != null)
			{
				b.Owner = null;
			}
			base.OnRemove(key, item);
		}

		[Description("Handle the remove complete event")]
		protected override void OnRemoveComplete(object key, object item)
		{
			base.OnRemoveComplete(key, item);
			if (this.owner.Owner != null)
			{
				this.owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		[Description("Handle the set event")]
		protected override void OnSet(object key, object oldItem, object newItem)
		{
			// oldItem is detached before the base call and newItem is attached after it, so
			// replacing an entry with itself still leaves it attached.
			TemplateInstanceType a = oldItem as TemplateInstanceType;
			if (a != null)
			{
				a.Owner = null;
			}
			base.OnSet(key, oldItem, newItem);
			a = newItem as TemplateInstanceType;
			if (a != null)
			{
				a.Owner = this.owner;
			}
		}

		[Description("Handle the set complete event")]
		protected override void OnSetComplete(object key, object oldItem, object newItem)
		{
			base.OnSetComplete(key, oldItem, newItem);
			if (this.owner.Owner != null)
			{
				this.owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		[Description("Remove a instance type")]
		public void Remove(string name)
		{
			this.Dictionary.Remove(name);
		}

		[Description("The TemplateInstanceType at a specified name")]
		public TemplateInstanceType this[string name]
		{
			get
			{
				return this.Dictionary[name] as TemplateInstanceType;
			}
			set
			{
				this.Dictionary[name] = value;
			}
		}
	}
}
