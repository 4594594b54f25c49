using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Base for style properties whose value is either local or borrowed from another style
	/// property; properties that borrow from this one are kept in Dependants so changes can be
	/// passed on to them.
	/// </summary>
	public abstract class BaseStyleReferenceType : BaseStyleProperty
	{
		/// <summary>
		/// Dictionary of the dependant style properties.
		/// </summary>
		private Hashtable dependants;

		/// <summary>
		/// Style property that provides a value to this style property.
		/// </summary>
		protected BaseStyleReferenceType externalValue = null;

		/// <summary>
		/// Special flag for overriding the external reference.
		/// </summary>
		protected bool isLocalValue = false;

		/// <summary>
		/// Local value of the style, is used when its value is not borrowed from somewhere else.
		/// </summary>
		protected object localValue = null;

		/// <summary>
		/// Gets the current external source value of the object.
		/// </summary>
		[Browsable(false), Recordable(false), Hookable(false)]
		public object External
		{
			get
			{
				if (externalValue == null)
				{
					// throws exception in this case
					throw new NullReferenceException("External source for style property is not assigned!");
				}

				return externalValue.Current;
			}
		}

		/// <summary>
		/// Gets or sets the local value of the object.
		/// </summary>
		[Browsable(false)]
		public object Local
		{
			set
			{
				// A repeated assignment of the same value while already local raises no events;
				// the first assignment always does, even if the value is equal, because it
				// switches the property to local.
				if (!isLocalValue || localValue != value)
				{
					RaiseValueChangingEvent(this);

					// Once local, external changes no longer affect this property, so it leaves
					// the external source's dependant list.
					if (!isLocalValue)
					{
						UnhookExternalSourceEvents();
					}

					localValue = value;
					isLocalValue = true;

					RaiseValueChangedEvent(this);
				}
			}

			get
			{
				return localValue;
			}
		}

		/// <summary>
		/// Created lazily and never recreated after disposal, so callers may get null once Disposed
		/// is true.
		/// </summary>
		protected Hashtable Dependants
		{
			get
			{
				if ((dependants == null) && !Disposed)
				{
					dependants = new Hashtable();
				}

				return dependants;
			}
		}

		#region Contructors & Destructor
		protected BaseStyleReferenceType()
		{
			// Non-local until an external source or a local value is given; Current then falls
			// back to this default.
			localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
			isLocalValue = false;
		}

		protected BaseStyleReferenceType(string name)
			: base(name)
		{
			localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
			isLocalValue = false;
		}

		protected BaseStyleReferenceType(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
			localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
			isLocalValue = false;
		}

		protected BaseStyleReferenceType(string name, BaseStyleReferenceType external)
			: base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}

			localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
			externalValue = external;
			isLocalValue = false;
			HookExternalSourceEvents();
		}

		protected BaseStyleReferenceType(string name, object local)
			: base(name)
		{
			localValue = local;
			isLocalValue = true;
		}

		protected BaseStyleReferenceType(string name, BaseStyleProperty parent, BaseStyleReferenceType external)
			: base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}

			localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
			externalValue = external;
			isLocalValue = false;
			HookExternalSourceEvents();
		}

		protected BaseStyleReferenceType(string name, BaseStyleProperty parent, object local)
			: base(name, parent)
		{
			localValue = local;
			isLocalValue = true;
		}

		protected BaseStyleReferenceType(string name, object local, BaseStyleReferenceType external)
			: base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}

			localValue = local;
			externalValue = external;
			isLocalValue = true;
		}

		protected BaseStyleReferenceType(string name, BaseStyleProperty parent, object local, BaseStyleReferenceType external)
			: base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}

			localValue = local;
			externalValue = external;
			isLocalValue = true;
		}
		#endregion

		/// <summary>
		/// Clears the local value and stops using it in the style property.
		/// </summary>
		public override void ClearLocalValue()
		{
			object defaultValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;

			// Nothing to do when the property is already non-local and holds the default value.
			if (isLocalValue || localValue != defaultValue)
			{
				// optimize event firing
				bool firePropertyChanged = (externalValue != null && externalValue.Current != localValue
					|| (externalValue == null && localValue != defaultValue));

				if (firePropertyChanged)
				{
					RaiseValueChangingEvent(this);
				}

				// Going back to borrowing the value, so this property registers again with its
				// source.
				if (isLocalValue)
				{
					HookExternalSourceEvents();
				}

				localValue = (this as IBasicTypeStyleProperty).DefaultLocalValue;
				isLocalValue = false;

				if (firePropertyChanged)
				{
					RaiseValueChangedEvent(this);
				}
			}
		}

		/// <summary>
		/// Clones the native type value returned by Current property.
		/// Throws an exception if the value does not implement ICloneable.
		/// </summary>
		/// <returns>Property value object or null if Current returns null.</returns>
		public object CloneCurrentValue()
		{
			// Reads through the external chain, so for a non-local property the clone is of the
			// source's value.
			object value = Current;

			if (value == null)
			{
				return null;
			}
			else
			{
				if (!(value is ICloneable))
				{
					throw new NotImplementedException("CloneCurrentValue() must be implemented for the .NET native types that do not implement ICloneable interface");
				}
				return (value as ICloneable).Clone();
			}
		}

		/// <summary>
		/// Releases the resources used by the object.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
					// unhook the events of source
					if (!IsLocal)
					{
						UnhookExternalSourceEvents();
					}

					localValue = null;
					externalValue = null;
					dependants = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Listens to the external source value change events.
		/// </summary>
		protected void HookExternalSourceEvents()
		{
			// Dependants are tracked only when this property belongs to a Style tree; elsewhere
			// external changes are not forwarded.
			if (externalValue != null && Root is Style)
			{
				externalValue.Dependants[this] = true;
			}
		}

		/// <summary>
		/// Clears local value and copies the external source value if assigned.
		/// </summary>
		/// <param name="replaceCurrentLocalValue">True if any local value should be replaced by the copy from the external source, otherwise false.</param>
		public override void Localize(bool replaceCurrentLocalValue)
		{
			if (replaceCurrentLocalValue || !IsLocal)
			{
				// ClearLocalValue may raise changing and changed events; they are held back until
				// the local copy is in place, so listeners see a single change.
				DelayValueChangedEvent(true, true);

				try
				{
					// clear existing local value
					ClearLocalValue();

					// copy the external source value
					if (externalValue != null)
					{
						// A copy, not the shared object, so later changes to the source do not
						// leak into this local value.
						localValue = externalValue.CloneCurrentValue();
					}

					// unhook the events of source
					UnhookExternalSourceEvents();

					isLocalValue = true;
				}
				finally
				{
					DelayValueChangedEvent(false, true);
				}
			}
		}

		/// <summary>
		/// Handles the value change notification of the external source.
		/// </summary>
		/// <param name="sender">External source object.</param>
		/// <param name="e">Event arguments.</param>

		protected virtual void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// Ignores notifications from a former source and from the source while this property
			// overrides it locally.
			if (sender == externalValue && !IsLocal)
			{
				RaiseValueChangedEvent(e.Source);
			}
		}

		/// <summary>
		/// Handles the value changing notification of the external source.
		/// </summary>
		/// <param name="sender">External source object.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (sender == externalValue && !IsLocal)
			{
				RaiseValueChangingEvent(e.Source);
			}
		}

		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);

			// Dependants are informed after this property's own listeners; during deserialization
			// nothing is forwarded.
			if (!Deserializing && dependants != null)
			{
				foreach (object dependant in dependants.Keys)
				{
					(dependant as BaseStyleReferenceType).OnExternalSourceValueChanged(this, e);
				}
			}
		}

		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
		{
			// Dependants are informed before this property's own listeners, the reverse of the
			// changed order.
			if (!Deserializing && dependants != null)
			{
				foreach (object dependant in dependants.Keys)
				{
					(dependant as BaseStyleReferenceType).OnExternalSourceValueChanging(this, e);
				}
			}

			base.OnValueChanging(e);
		}

		/// <summary>
		/// Sets a style property to depend on another.
		/// </summary>
		/// <param name="external">Style property that provides the value.</param>
		/// <param name="keepLocalValue">True to keep local value, otherwise false.</param>
		public void SetExternalSource(BaseStyleReferenceType external, bool keepLocalValue)
		{
			// Events are needed when a local value is about to be dropped, or when the source
			// changes while the value is borrowed.
			bool firePropertyChanged = (IsLocal && !keepLocalValue || externalValue != external && !IsLocal);

			if (firePropertyChanged)
			{
				// delay the property value events
				DelayValueChangedEvent(true, true);
			}

			try
			{
				if (externalValue != external)
				{
					// Registration follows the local flag: a local property stays off its source's
					// dependant list.
					if (!IsLocal)
					{
						UnhookExternalSourceEvents();
					}

					externalValue = external;

					if (!IsLocal)
					{
						HookExternalSourceEvents();
					}
				}

				if (!keepLocalValue)
				{
					ClearLocalValue();
				}
			}
			finally
			{
				if (firePropertyChanged)
				{
					DelayValueChangedEvent(false, true);
				}
			}
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as BaseStyleReferenceType, keepLocalValue);
		}

		/// <summary>
		/// Unhooks events from the current style property source.
		/// </summary>
		protected void UnhookExternalSourceEvents()
		{

			// Reads the field, not Dependants, so no empty table is created just to remove from
			// it.
			if (externalValue != null
				&& externalValue.dependants != null
				&& Root is Style)
			{
				externalValue.dependants.Remove(this);
			}
		}

		#region Properties
		/// <summary>
		/// Gets the current value of the object.
		/// </summary>
		[Browsable(false), Recordable(false), Hookable(false)]
		public object Current
		{
			get
			{
				// Local value wins; without a source the local field (the default) is used;
				// otherwise the chain of sources is followed.
				if (isLocalValue)
				{
					return localValue;
				}
				else if (externalValue == null)
				{
					return localValue;
				}
				else
				{
					return externalValue.Current;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the style property has local value.
		/// </summary>
		[Browsable(false)]
		public bool IsLocal
		{
			get
			{
				return isLocalValue;
			}
		}
		#endregion
	}
}
