/*
 * Strongly typed list of template instance types built on CollectionBase; each member forwards to
 * the inner list, so order follows insertion and duplicates are allowed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	[Description("Template Instance Type Collection class")]
	public sealed class TemplateInstanceTypeCollection : CollectionBase
	{
		[Description("Add a instance type")]
		public int Add(TemplateInstanceType instanceType)
		{
			return this.List.Add(instanceType);
		}

		[Description("Check for a instance type")]
		public bool Contains(TemplateInstanceType instanceType)
		{
			return this.List.Contains(instanceType);
		}

		[Description("Return index of a instance type")]
		public int IndexOf(TemplateInstanceType instanceType)
		{
			return this.List.IndexOf(instanceType);
		}

		[Description("Insert a instance type")]
		public void Insert(int index, TemplateInstanceType instanceType)
		{
			this.List.Insert(index, instanceType);
		}

		/// <summary>
		/// CollectionBase throws ArgumentException when the item is not present.
		/// </summary>
		[Description("Remove a instance type")]
		public void Remove(TemplateInstanceType instanceType)
		{
			this.List.Remove(instanceType);
		}

		[Description("The TemplateInstanceType at a specified index")]
		public TemplateInstanceType this[int index]
		{
			get
			{
				// Returns null rather than throwing if the stored entry is not a
				// TemplateInstanceType.
				return this.List[index] as TemplateInstanceType;
			}
			set
			{
				this.List[index] = value;
			}
		}
	}
}
