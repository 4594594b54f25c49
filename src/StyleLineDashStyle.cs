/*
 * Stores one LineDashStyle setting for a style, resolved as a local value, else the value of
 * another StyleLineDashStyle acting as external source, else the field, which starts at Solid.
 * When a property follows a source and its root is a Style, it sits in that source's dependants
 * table. Changes to the source are then forwarded through OnValueChanging and OnValueChanged to
 * it. Local, ClearLocalValue, SetExternalSource, CopyValue and Dispose add or remove that entry as
 * isLocal and external change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IxdaLio.DrariRix
{
	public sealed class StyleLineDashStyle : BaseStyleProperty, IBasicTypeStyleProperty
	{
		/// <summary>
		/// A set of following properties, keyed by instance with the value always true. It is
		/// created lazily through Dependants, and the notifying overrides skip it while it is null.
		/// </summary>
		private Hashtable dependants;
		private StyleLineDashStyle external;
		private bool isLocal;
		private LineDashStyle local;

		public StyleLineDashStyle(string name) : base(name)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineDashStyle() : base()
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineDashStyle(string name, BaseStyleProperty parent) : base(name, parent)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineDashStyle(string name, LineDashStyle local) : base(name)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineDashStyle(string name, StyleLineDashStyle external) : base(name)
		{
			if (external == null)
			{
				throw new ArgumentNullException("external");
			}
			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;
			// The property starts out following the source, so it registers right away; a null
			// source throws ArgumentNullException.
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleLineDashStyle(string name, BaseStyleProperty parent, LineDashStyle local) : base(name, parent)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineDashStyle(string name, BaseStyleProperty parent, StyleLineDashStyle external) : base(name, parent)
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

		public StyleLineDashStyle(string name, LineDashStyle local, StyleLineDashStyle external) : base(name)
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

		/// <summary>
		/// Keeps a local value and the source, so ClearLocalValue can fall back to it.
		/// </summary>
		public StyleLineDashStyle(string name, BaseStyleProperty parent, LineDashStyle local, StyleLineDashStyle external) : base(name, parent)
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
			// Example: a local Dash with a source at Solid gives doUpdate true, so the reset is
			// wrapped in changing and changed events. A local Solid with no source gives false and
			// no events. The branch also runs for a non-local property whose field CopyValue left
			// non-default. Hooking is redone only when leaving local mode.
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
			StyleLineDashStyle retVal = null;
			if (Parent == null)
			{
				retVal = new StyleLineDashStyle(Name);
			}
			else
			{
				retVal = new StyleLineDashStyle(Name, Parent);
			}
			// The new property starts non-local, and CopyValue then sets its source, value and
			// flag and registers it if it stays non-local.
			CopyValue(retVal);
			return retVal;
		}

		public LineDashStyle CloneCurrentValue()
		{
			return Current;
		}

		public void CopyValue(StyleLineDashStyle copyTo)
		{
			bool raiseEvents = Current != copyTo.Current;
			if (raiseEvents)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			// The registration moves only for a non-local target, since a local one is not in any
			// source's table.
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
					// Only a non-local property is registered, hence the test; base.Dispose is in
					// finally so it runs even if unhooking throws.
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
				base.Dispose();
			}
		}

		private void HookExternalSourceEvents()
		{
			// Without a Style root nothing is registered and the source never forwards here.
			// Setting the same key again overwrites, leaving one entry.
			if (external != null && Root is Style)
			{
				external.Dependants[this] = true;
			}
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			if (replaceCurrentLocalValue || !IsLocal)
			{
				LineDashStyle newLocalValue = DefaultValue;
				if (external != null)
				{
					newLocalValue = external.CloneCurrentValue();
				}
				Local = newLocalValue;
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((StyleLineDashStyle)mergeWith, parent);
		}

		public StyleLineDashStyle Merge(StyleLineDashStyle mergeWith, BaseStyleProperty parent)
		{
			// Example: names "" and "Border" give "Border", while "Grid" and "Border" give "Grid".
			// The source likewise prefers this side unless it is null.
			string newName = (Name == mergeWith.Name) ? Name : ((Name.Length == 0) ? mergeWith.Name : Name);
			StyleLineDashStyle newExternal = (external == mergeWith.external) ? external : ((external == null) ? mergeWith.external : external);
			if (IsLocal || mergeWith.IsLocal)
			{
				// The local side supplies the value, with this side first, and the constructor
				// matches which of parent and source are present.
				LineDashStyle newLocalValue = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if (parent != null && newExternal != null)
				{
					return new StyleLineDashStyle(newName, parent, newLocalValue, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineDashStyle(newName, parent, newLocalValue);
				}
				return (newExternal != null) ? new StyleLineDashStyle(newName, newLocalValue, newExternal) : new StyleLineDashStyle(newName, newLocalValue);
			}
			else
			{
				if (parent != null && newExternal != null)
				{
					return new StyleLineDashStyle(newName, parent, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineDashStyle(newName, parent);
				}
				return (newExternal != null) ? new StyleLineDashStyle(newName, newExternal) : new StyleLineDashStyle(newName);
			}
		}

		private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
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
				// Forwarding happens after this property's own handling and is skipped during
				// deserialization.
				if (dependants != null)
				{
					foreach (StyleLineDashStyle o in dependants.Keys)
					{
						o.OnExternalSourceValueChanged(this, e);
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
					foreach (StyleLineDashStyle o in dependants.Keys)
					{
						o.OnExternalSourceValueChanging(this, e);
					}
				}
			}
			base.OnValueChanging(e);
		}

		public static implicit operator LineDashStyle(StyleLineDashStyle obj)
		{
			// A null property throws rather than turning into a default dash style.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			// Through as, a property of another type becomes null, which detaches the current
			// source.
			SetExternalSource(external as StyleLineDashStyle, keepLocalValue);
		}

		public void SetExternalSource(StyleLineDashStyle external, bool keepLocalValue)
		{
			// True when a local value will be cleared or a followed source is swapped; a non-local
			// property keeping the same source gives false. The paired DelayValueChangedEvent
			// calls are closed in finally even if the body throws.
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

				// This runs only after the new source is set, so ClearLocalValue compares against
				// it.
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
				Local = (LineDashStyle)value;
			}
		}

		[Browsable(false)]
		public LineDashStyle Current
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

		public static LineDashStyle DefaultValue
		{
			get
			{
				return LineDashStyle.Solid;
			}
		}

		private Hashtable Dependants
		{
			get
			{
				// After disposal this returns null instead of building a new table.
				if (dependants == null && !Disposed)
				{
					dependants = new Hashtable();
				}
				return dependants;
			}
		}

		[Browsable(false)]
		public LineDashStyle External
		{
			get
			{
				// Throws instead of returning a default when no source is assigned.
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
		public LineDashStyle Local
		{
			get
			{
				return local;
			}
			set
			{
				// Events fire when leaving source mode even if the field already equals value,
				// since Current may change. Unhooking first stops the source from forwarding to a
				// property that now ignores it.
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
