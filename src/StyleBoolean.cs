/*
 * A boolean style property that either holds its own local value or, while not local, follows
 * another StyleBoolean given as its external source. Current resolves the value: the local field
 * when local or sourceless, otherwise the source's Current, so chains of sources resolve
 * recursively. A following property whose Root is a Style registers in its source's dependants
 * table, and the source relays each Changing and Changed notification to every dependant, which
 * re-raises it only while it still follows that source. Each switch between local and following
 * therefore hooks or unhooks that registration, and the constructors, Local, ClearLocalValue,
 * CopyValue, SetExternalSource and Dispose keep it in step.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Design;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Stylebool contains a boolean.
	/// </summary>
	/// <remarks>
	/// This object can hold state about whether or not is has a local
	/// value or not. It supports hierarchical styles and in the case
	/// of a hierarchical style, it will mean that the value
	/// changes or is queried will travel up the chain to get the
	/// topmost parent that has the local value. If no parent has the
	/// value set, the default will be returned. This provides a very
	/// efficient way of providing hierarchical styles.
	/// </remarks>
	public sealed class StyleBoolean : BaseStyleProperty, IBasicTypeStyleProperty, System.ICloneable
	{
		#region Private fields

		/// <summary>
		/// Used as a set of the properties following this one; created lazily by Dependants and
		/// read directly where an empty table should not be created.
		/// </summary>
		private Hashtable dependants;

		private StyleBoolean external;

		private bool isLocal;

		/// <summary>
		/// Keeps a value even while not local; ClearLocalValue resets it to DefaultValue.
		/// </summary>
		private bool local;

		#endregion Private fields

		#region Constructors

		public StyleBoolean()
			: base()
		{
			this.local = DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name)
			: base(name)
		{
			this.local = DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			BaseStyleProperty parent)
			: base(name, parent)
		{
			this.local = DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			StyleBoolean external
			)
			: base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;
			// Following constructors register with the source at once; those that also take a
			// local value start local and do not register.
			HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			bool local)
			: base(name)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			BaseStyleProperty parent,
			StyleBoolean external
			)
			: base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;
			HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			BaseStyleProperty parent,
			bool local)
			: base(name, parent)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			bool local,
			StyleBoolean external
			)
			: base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = local;
			this.external = external;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		public StyleBoolean(
			string name,
			BaseStyleProperty parent,
			bool local,
			StyleBoolean external
			)
			: base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = local;
			this.external = external;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		#endregion Constructors

		#region Public methods

		/// <summary>
		/// Acts only when there is something to clear. doUpdate predicts whether Current changes:
		/// with a source, when its Current differs from the local field; without one, when the
		/// local field differs from DefaultValue (true). For example, local false with a source
		/// reading true raises both events, while a local true with no source raises none.
		/// Registration resumes only if the property was local, because a following one is already
		/// registered.
		/// </summary>
		public override void ClearLocalValue()
		{
			// We need to do an update if the local value has been defined or if the current value
			// doesn't match the external
			if (isLocal || local != DefaultValue)
			{
				bool doUpdate = (external != null && external.Current != local || external == null && local != DefaultValue);

				if (doUpdate)
				{
					RaiseValueChangingEvent(this);
				}

				if (isLocal)
				{
					HookExternalSourceEvents();
				}
				local = DefaultValue;
				isLocal = false;

				if (doUpdate)
				{
					RaiseValueChangedEvent(this);
				}
			}
		}

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		/// <returns>A deep copy.</returns>
		public override object Clone()
		{
			// CopyValue then gives the clone this property's source, shared by reference rather
			// than cloned, and its local state.
			StyleBoolean clone = null;

			if (Parent == null)
			{
				clone = new StyleBoolean(Name);
			}
			else
			{
				clone = new StyleBoolean(Name, Parent);
			}
			CopyValue(clone);

			return clone;
		}

		public bool CloneCurrentValue()
		{
			return Current;
		}

		public void CopyValue(StyleBoolean copyTo)
		{
			// Compared before anything changes, so both events fire around the copy only when the
			// target's visible value changes.
			bool update = (this.Current != copyTo.Current);
			if (update)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			// Registration is fixed in two steps. For example, a target following A, copied from a
			// local property with source B, first moves its registration from A to B while still
			// following, then becomes local and drops the B registration, ending registered
			// nowhere.
			if (copyTo.external != this.external)
			{
				// Unhook old external
				if (!copyTo.IsLocal)
				{
					copyTo.UnhookExternalSourceEvents();
				}

				copyTo.external = this.external;

				// Hook new external
				if (!copyTo.IsLocal)
				{
					copyTo.HookExternalSourceEvents();
				}
			}

			copyTo.local = this.local;
			if (copyTo.isLocal != this.isLocal)
			{
				copyTo.isLocal = this.isLocal;
				if (copyTo.IsLocal)
				{
					copyTo.UnhookExternalSourceEvents();
				}
				else
				{
					copyTo.HookExternalSourceEvents();
				}
			}


			if (update)
			{
				copyTo.RaiseValueChangedEvent(copyTo);
			}
		}

		#region IBasicTypeStyleProperty Members

		object IBasicTypeStyleProperty.CloneCurrentValue()
		{
			return CloneCurrentValue();
		}

		#endregion IBasicTypeStyleProperty Members

		public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
					// A local property holds no registration, so only a following one unhooks.
					if (!IsLocal)
					{
						UnhookExternalSourceEvents();
					}
					external = null;
					dependants = null;
				}
			}
			finally
			{
				// The base Dispose runs even if unhooking throws.
				base.Dispose();
			}
		}

		private void HookExternalSourceEvents()
		{
			if (this.external != null)
			{
				// Only a property rooted in a Style registers, so others never hear their source's
				// changes, though Current still reads through it; reassigning an existing key
				// leaves one entry.
				if (this.Root is Style)
				{
					this.external.Dependants[this] = true;
				}
			}
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			// Copies the source's Current, or DefaultValue with no source, into Local, which makes
			// the property local; events fire whenever it was following or the value differs.
			if (replaceCurrentLocalValue || !IsLocal)
			{
				bool newLocal = DefaultValue;
				if (this.external != null)
				{
					newLocal = external.CloneCurrentValue();
				}
				Local = newLocal;
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((StyleBoolean)mergeWith, parent);
		}

		public StyleBoolean Merge(StyleBoolean mergeWith, BaseStyleProperty parent)
		{
			// Name and source come from this property unless its name is empty or it has no
			// source, in which case mergeWith's are used.
			string name = (Name == mergeWith.Name) ? Name : (Name.Length == 0 ? mergeWith.Name : Name);
			StyleBoolean external = (this.external == mergeWith.external) ? this.external : (this.external == null ? mergeWith.external : this.external);
			if (IsLocal || mergeWith.IsLocal)
			{
				// The local value comes from whichever side is local, this one first; for example,
				// this following with no source and mergeWith local false with source X, given no
				// parent, yields a new local false property holding X.
				bool local = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if (parent != null && external != null)
				{
					return new StyleBoolean(name, parent, local, external);
				}
				else if (parent != null)
				{
					return new StyleBoolean(name, parent, local);
				}
				else
				{
					return (external != null) ? new StyleBoolean(name, local, external) : new StyleBoolean(name, local);
				}
			}
			else
			{
				if (parent != null && external != null)
				{
					return new StyleBoolean(name, parent, external);
				}
				else if (parent != null)
				{
					return new StyleBoolean(name, parent);
				}
				else
				{
					return (external != null) ? new StyleBoolean(name, external) : new StyleBoolean(name);
				}
			}
		}

		private void OnExternalSourceValueChanged(object source, StylePropertyValueChangedEventArgs e)
		{
			// Ignores a replaced source or a local state, and passes e.Source on so the origin of
			// the change is kept.
			if (source == external && !IsLocal)
			{
				RaiseValueChangedEvent(e.Source);
			}
		}

		private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (sender == external && !IsLocal)
			{
				RaiseValueChangingEvent(e.Source);
			}
		}

		/// <summary>
		/// Dependants are told after this property's own Changed handling and before its own
		/// Changing handling, and not at all while deserializing.
		/// </summary>
		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);
			if (!Deserializing)
			{
				if (dependants != null)
				{
					foreach (StyleBoolean dependant in dependants.Keys)
					{
						dependant.OnExternalSourceValueChanged(this, e);
					}
				}
			}
		}

		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
		{
			if (!Deserializing)
			{
				if (dependants != null)
				{
					foreach (StyleBoolean dependant in dependants.Keys)
					{
						dependant.OnExternalSourceValueChanging(this, e);
					}
				}
			}
			base.OnValueChanging(e);
		}

		public static implicit operator bool(StyleBoolean obj)
		{
			// Converting null throws rather than yielding a default.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			// A source of another type becomes null through the as-cast, detaching the property
			// from any source.
			SetExternalSource(external as StyleBoolean, keepLocalValue);
		}

		public void SetExternalSource(StyleBoolean external, bool keepLocalValue)
		{
			// True when the visible value may change: a local value is about to be cleared, or a
			// following property switches source.
			bool delayValueChanged = IsLocal && !keepLocalValue || this.external != external && !IsLocal;
			if (delayValueChanged)
			{
				DelayValueChangedEvent(true, true);
			}
			try
			{
				if (this.external != external)
				{
					// Unhook old external
					if (!IsLocal)
					{
						UnhookExternalSourceEvents();
					}

					this.external = external;

					// Hook new external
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
				// The closing DelayValueChangedEvent call sits in finally so it pairs with the
				// opening one even when unhooking or clearing throws.
				if (delayValueChanged)
				{
					DelayValueChangedEvent(false, true);
				}
			}
		}

		private void UnhookExternalSourceEvents()
		{
			if (this.external != null)
			{
				// Reads the field rather than Dependants so unhooking never creates an empty
				// table.
				if (this.external.dependants != null)
				{
					if (this.Root is Style)
					{
						this.external.dependants.Remove(this);
					}
				}
			}
		}

		#endregion Public methods

		#region Public properties

		#region IBasicTypeStyleProperty Members

		object IBasicTypeStyleProperty.Current
		{
			get
			{
				return Current;
			}
		}

		[Hookable(false), Recordable(false)]
		object IBasicTypeStyleProperty.DefaultLocalValue
		{
			get
			{
				return DefaultValue;
			}
		}

		object IBasicTypeStyleProperty.External
		{
			get
			{
				return External;
			}
		}

		object IBasicTypeStyleProperty.Local
		{
			get
			{
				return Local;
			}
			set
			{
				// The unboxing cast throws for null or a non-bool value.
				Local = (bool)value;
			}
		}

		#endregion IBasicTypeStyleProperty Members

		[Browsable(false)]
		public bool Current
		{
			get
			{
				// For example, A local false, B following A and C following B gives C.Current
				// false.
				if (isLocal)
				{
					return local;
				}
				else if (this.external == null)
				{
					return local;
				}
				else
				{
					return external.Current;
				}
			}
		}

		public static bool DefaultValue
		{
			get
			{
				return true;
			}
		}

		private Hashtable Dependants
		{
			get
			{
				// After disposal this returns null instead of creating a table.
				if (dependants == null && !Disposed)
				{
					dependants = new Hashtable();
				}
				return dependants;
			}
		}

		[Browsable(false)]
		public bool External
		{
			get
			{
				if (this.external == null)
				{
					// Throws when no source is set, even if the property is local.
					throw new NullReferenceException("External source for style property is not assigned!");
				}
				return this.external.Current;
			}
		}

		[Browsable(false)]
		public bool IsLocal
		{
			get
			{
				return isLocal;
			}
		}

		[Browsable(false)]
		public bool Local
		{
			get
			{
				return this.local;
			}
			set
			{
				// Setting the same value on an already-local property does nothing; otherwise a
				// following property drops its registration before becoming local.
				if (!isLocal || local != value)
				{
					RaiseValueChangingEvent(this);
					if (!isLocal)
					{
						UnhookExternalSourceEvents();
					}
					local = value;
					isLocal = true;
					RaiseValueChangedEvent(this);
				}
			}
		}

		#endregion Public properties
	}
}
