/*
 * Keeps one LineCompoundStyle setting, taken from a local value when one is set, otherwise from
 * another StyleLineCompoundStyle serving as external source, and otherwise from the field, which
 * starts at OneLine. A property following a source registers in that source's dependants table
 * when its root is a Style. The source's change overrides then call into each registered property,
 * so events pass down a chain of sources. The methods that flip isLocal or replace external also
 * add or remove that registration, and only non-local followers re-raise forwarded events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IxdaLio.DrariRix
{
	public sealed class StyleLineCompoundStyle : BaseStyleProperty, IBasicTypeStyleProperty
	{
		/// <summary>
		/// Keys are the following properties and values are always true. The table is null until
		/// someone registers, and the change overrides skip it while it is null.
		/// </summary>
		private Hashtable dependants;
		private StyleLineCompoundStyle external;
		private bool isLocal;
		private LineCompoundStyle local;

		public StyleLineCompoundStyle() : base()
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name) : base(name)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, BaseStyleProperty parent) : base(name, parent)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, LineCompoundStyle local) : base(name)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, StyleLineCompoundStyle external) : base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, BaseStyleProperty parent, LineCompoundStyle local) : base(name, parent)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, BaseStyleProperty parent, StyleLineCompoundStyle external) : base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		/// <summary>
		/// The local value wins while the source is kept, so clearing it later falls back to the
		/// source.
		/// </summary>
		public StyleLineCompoundStyle(string name, LineCompoundStyle local, StyleLineCompoundStyle external) : base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = local;
			this.external = external;
			this.isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineCompoundStyle(string name, BaseStyleProperty parent, LineCompoundStyle local, StyleLineCompoundStyle external) : base(name, parent)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = local;
			this.external = external;
			this.isLocal = true;
			InitializationCompleted = true;
		}

		public override void ClearLocalValue()
		{
			// Example: a local TripleLine with a source resolving to OneLine gives doUpdate true
			// and a changing and changed pair around the reset. A local OneLine with no source
			// gives false and a silent reset. Hooking happens only when leaving local mode,
			// because a non-local property is already registered.
			if (isLocal || local != DefaultValue)
			{
				bool doUpdate = (external != null && external.Current != local) || (external == null && local != DefaultValue);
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

		public override object Clone()
		{
			// Builds a non-local copy with the same name and parent. CopyValue then brings over
			// the source, value and flag, and registers the copy if it ends up non-local.
			StyleLineCompoundStyle retVal = null;
			if (Parent == null)
			{
				retVal = new StyleLineCompoundStyle(Name);
			}
			else
			{
				retVal = new StyleLineCompoundStyle(Name, Parent);
			}
			CopyValue(retVal);
			return retVal;
		}

		public LineCompoundStyle CloneCurrentValue()
		{
			return Current;
		}

		public void CopyValue(StyleLineCompoundStyle copyTo)
		{
			// Taken before any field changes, so no events fire when both properties already
			// resolve to the same style.
			bool raiseEvents = Current != copyTo.Current;
			if (raiseEvents)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			if (copyTo.external != external)
			{
				if (!copyTo.IsLocal)
				{
					copyTo.UnhookExternalSourceEvents();
				}
				copyTo.external = external;
				if (!copyTo.IsLocal)
				{
					copyTo.HookExternalSourceEvents();
				}
			}

			copyTo.local = local;
			// When the flag flips, registration follows it: becoming local leaves the source's
			// table and becoming non-local joins it.
			if (copyTo.isLocal != isLocal)
			{
				copyTo.isLocal = isLocal;
				if (copyTo.IsLocal)
				{
					copyTo.UnhookExternalSourceEvents();
				}
				else
				{
					copyTo.HookExternalSourceEvents();
				}
			}

			if (raiseEvents)
			{
				copyTo.RaiseValueChangedEvent(copyTo);
			}
		}

		object IBasicTypeStyleProperty.CloneCurrentValue()
		{
			return CloneCurrentValue();
		}

		public override void Dispose()
		{
			try
			{
				if (!Disposed)
				{
					// Removes this property from its source's table whatever the flag;
					// Hashtable.Remove ignores a key that is absent. base.Dispose runs from
					// finally even if this throws.
					UnhookExternalSourceEvents();
					external = null;
					dependants = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		private void HookExternalSourceEvents()
		{
			// Only a property whose root is a Style is ever added, so outside a Style tree source
			// changes are not forwarded here.
			if (external != null && Root is Style)
			{
				external.Dependants[this] = true;
			}
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			// Fixes the effective value as a local one: the source's current style, or OneLine
			// without a source. With false, a property that is already local is left unchanged.
			if (replaceCurrentLocalValue || !IsLocal)
			{
				LineCompoundStyle newLocalValue = DefaultValue;
				if (external != null)
				{
					newLocalValue = external.CloneCurrentValue();
				}
				Local = newLocalValue;
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((StyleLineCompoundStyle)mergeWith, parent);
		}

		public StyleLineCompoundStyle Merge(StyleLineCompoundStyle mergeWith, BaseStyleProperty parent)
		{
			// Example: names "" and "Inner" give "Inner"; "Outer" and "Inner" give "Outer". The
			// source follows the same rule, taking this side's unless it is null.
			string newName = (Name == mergeWith.Name) ? Name : ((Name.Length == 0) ? mergeWith.Name : Name);
			StyleLineCompoundStyle newExternal = (external == mergeWith.external) ? external : ((external == null) ? mergeWith.external : external);
			if (IsLocal || mergeWith.IsLocal)
			{
				// Whichever side is local supplies the value, with this side first. The
				// constructor is then chosen by which of parent and source exist.
				LineCompoundStyle newLocalValue = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if (parent != null && newExternal != null)
				{
					return new StyleLineCompoundStyle(newName, parent, newLocalValue, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineCompoundStyle(newName, parent, newLocalValue);
				}
				return (newExternal != null) ? new StyleLineCompoundStyle(newName, newLocalValue, newExternal) : new StyleLineCompoundStyle(newName, newLocalValue);
			}
			else
			{
				if (parent != null && newExternal != null)
				{
					return new StyleLineCompoundStyle(newName, parent, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineCompoundStyle(newName, parent);
				}
				return (newExternal != null) ? new StyleLineCompoundStyle(newName, newExternal) : new StyleLineCompoundStyle(newName);
			}
		}

		private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// Only the current source's events count, and only while no local value hides them;
			// e.Source keeps pointing to where the change began.
			if (sender == external)
			{
				if (!IsLocal)
				{
					RaiseValueChangedEvent(e.Source);
				}
			}
		}

		private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (sender == external)
			{
				if (!IsLocal)
				{
					RaiseValueChangingEvent(e.Source);
				}
			}
		}

		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);
			if (!Deserializing)
			{
				if (dependants != null)
				{
					foreach (StyleLineCompoundStyle o in dependants.Keys)
					{
						o.OnExternalSourceValueChanged(this, e);
					}
				}
			}
		}

		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
		{
			// Dependants are told before this property's own changing handling, the reverse of
			// OnValueChanged.
			if (!Deserializing)
			{
				if (dependants != null)
				{
					foreach (StyleLineCompoundStyle o in dependants.Keys)
					{
						o.OnExternalSourceValueChanging(this, e);
					}
				}
			}
			base.OnValueChanging(e);
		}

		public static implicit operator LineCompoundStyle(StyleLineCompoundStyle obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as StyleLineCompoundStyle, keepLocalValue);
		}

		public void SetExternalSource(StyleLineCompoundStyle external, bool keepLocalValue)
		{
			// Example: a local property with keepLocalValue false gives true; a non-local one
			// given its existing source gives false. The finally block makes the closing
			// DelayValueChangedEvent call run even if the body throws.
			bool signalChanges = (IsLocal && !keepLocalValue) || (this.external != external && !IsLocal);
			if (signalChanges)
			{
				DelayValueChangedEvent(true, true);
			}

			try
			{
				if (this.external != external)
				{
					if (!IsLocal)
					{
						UnhookExternalSourceEvents();
					}
					this.external = external;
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
				if (signalChanges)
				{
					DelayValueChangedEvent(false, true);
				}
			}
		}

		private void UnhookExternalSourceEvents()
		{
			// Reads the field rather than Dependants, so unhooking never creates an empty table.
			if (external != null && external.dependants != null && Root is Style)
			{
				external.dependants.Remove(this);
			}
		}

		object IBasicTypeStyleProperty.Current
		{
			get
			{
				return Current;
			}
		}

		[Hookable(false)]
		[Recordable(false)]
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
				Local = (LineCompoundStyle)value;
			}
		}

		[Browsable(false)]
		public LineCompoundStyle Current
		{
			get
			{
				if (isLocal)
				{
					return local;
				}
				if (external == null)
				{
					return local;
				}
				return external.Current;
			}
		}

		public static LineCompoundStyle DefaultValue
		{
			get
			{
				return LineCompoundStyle.OneLine;
			}
		}

		private Hashtable Dependants
		{
			get
			{
				if (dependants == null && !Disposed)
				{
					dependants = new Hashtable();
				}
				return dependants;
			}
		}

		[Browsable(false)]
		public LineCompoundStyle External
		{
			get
			{
				if (external == null)
				{
					throw new NullReferenceException("External sender for style property is not assigned!");
				}
				return external.Current;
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
		public LineCompoundStyle Local
		{
			get
			{
				return local;
			}
			set
			{
				// Switching from a source to a local value raises events even when the field
				// already equals value. Unhooking comes first so the old source stops forwarding
				// to a property that now ignores it.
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
	}
}
