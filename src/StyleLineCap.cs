/*
 * Holds one line-cap style setting that comes from a local value if one is set, otherwise from
 * another StyleLineCap used as its external source, and otherwise from the field, which starts at
 * LineCap.Flat. Sources can chain, because a source's own Current may follow its own source. A
 * property that follows a source registers in that source's dependants table when its root is a
 * Style. The source's OnValueChanging and OnValueChanged overrides then pass each event on to
 * those dependants. Local, ClearLocalValue, SetExternalSource, CopyValue and Dispose keep that
 * registration in step with the isLocal flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IxdaLio.DrariRix
{
	public sealed class StyleLineCap : BaseStyleProperty, IBasicTypeStyleProperty
	{
		/// <summary>
		/// Used as a set: keys are the properties that follow this one and values are always true.
		/// It stays null until the first registration, so the notifying overrides skip it while
		/// nobody follows this property.
		/// </summary>
		private Hashtable dependants;
		private StyleLineCap external;
		/// <summary>
		/// While true, local wins in Current even when external is set, so the constructors taking
		/// both a value and a source keep the source without registering with it.
		/// </summary>
		private bool isLocal;
		private LineCap local;

		public StyleLineCap(string name) : base(name)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCap() : base("")
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCap(string name, BaseStyleProperty parent) : base(name, parent)
		{
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleLineCap(string name, LineCap local) : base(name)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineCap(string name, StyleLineCap external) : base(name)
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

		public StyleLineCap(string name, BaseStyleProperty parent, LineCap local) : base(name, parent)
		{
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleLineCap(string name, BaseStyleProperty parent, StyleLineCap external) : base(name, parent)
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

		public StyleLineCap(string name, LineCap local, StyleLineCap external) : base(name)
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

		public StyleLineCap(string name, BaseStyleProperty parent, LineCap local, StyleLineCap external) : base(name, parent)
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
			// This branch is entered when the property is local, or when the field holds a
			// non-default value that CopyValue can leave on a non-local property. doUpdate tests
			// whether Current will really change. With local Round and a source at Flat it is
			// true, so the reset is wrapped in changing and changed events. With no source and
			// local already Flat it is false and nothing is raised. Registration is renewed only
			// when leaving local mode.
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
			StyleLineCap retVal = null;
			if (Parent == null)
			{
				retVal = new StyleLineCap(Name);
			}
			else
			{
				retVal = new StyleLineCap(Name, Parent);
			}
			CopyValue(retVal);
			return retVal;
		}

		public LineCap CloneCurrentValue()
		{
			return Current;
		}

		public void CopyValue(StyleLineCap copyTo)
		{
			// This is compared before anything changes, so events depend only on the old and new
			// effective values: copying between two properties that both resolve to Flat raises
			// nothing.
			bool raiseEvents = Current != copyTo.Current;
			if (raiseEvents)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			// Only a non-local target sits in its source's table, so the old registration is
			// dropped and the new one made only in that case.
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
			// Registration only happens when the root of this property's tree is a Style;
			// otherwise the source forwards nothing here. The Hashtable indexer adds or
			// overwrites, so hooking twice still leaves one entry.
			if (external != null && Root is Style)
			{
				external.Dependants[this] = true;
			}
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			// Copies the effective value into Local: the source's current value, or Flat when
			// there is no source. The Local setter raises events and unregisters from the source.
			if (replaceCurrentLocalValue || !IsLocal)
			{
				LineCap newLocalValue = DefaultValue;
				if (external != null)
				{
					newLocalValue = external.CloneCurrentValue();
				}
				Local = newLocalValue;
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((StyleLineCap)mergeWith, parent);
		}

		public StyleLineCap Merge(StyleLineCap mergeWith, BaseStyleProperty parent)
		{
			// The name is this one's unless it is empty and the other differs: "" and "Edge" give
			// "Edge", while "Start" and "Edge" give "Start". The source is picked the same way,
			// with this side first unless it is null.
			string newName = (Name == mergeWith.Name) ? Name : ((Name.Length == 0) ? mergeWith.Name : Name);
			StyleLineCap newExternal = (external == mergeWith.external) ? external : ((external == null) ? mergeWith.external : external);
			if (IsLocal || mergeWith.IsLocal)
			{
				LineCap newLocalValue = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if (parent != null && newExternal != null)
				{
					return new StyleLineCap(newName, parent, newLocalValue, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineCap(newName, parent, newLocalValue);
				}
				return (newExternal != null) ? new StyleLineCap(newName, newLocalValue, newExternal) : new StyleLineCap(newName, newLocalValue);
			}
			else
			{
				if (parent != null && newExternal != null)
				{
					return new StyleLineCap(newName, parent, newExternal);
				}
				else if (parent != null)
				{
					return new StyleLineCap(newName, parent);
				}
				return (newExternal != null) ? new StyleLineCap(newName, newExternal) : new StyleLineCap(newName);
			}
		}

		private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// The sender check ignores calls from a source this property no longer follows, and a
			// local value hides the source's changes. e.Source is passed on unchanged along a
			// chain of sources.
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
				// Dependants hear of a change after this property's own handling, whereas
				// OnValueChanging tells them before it. Neither forwards anything while
				// deserializing.
				if (dependants != null)
				{
					foreach (StyleLineCap o in dependants.Keys)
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
					foreach (StyleLineCap o in dependants.Keys)
					{
						o.OnExternalSourceValueChanging(this, e);
					}
				}
			}
			base.OnValueChanging(e);
		}

		public static implicit operator LineCap(StyleLineCap obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as StyleLineCap, keepLocalValue);
		}

		public void SetExternalSource(StyleLineCap external, bool keepLocalValue)
		{
			// True when a local value is about to be cleared or a followed source is replaced; a
			// non-local property keeping the same source gives false. The paired
			// DelayValueChangedEvent calls bracket the work, and finally makes the second call run
			// even if the body throws.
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

				// This runs after the new source is in place, so doUpdate in ClearLocalValue
				// compares against the new source's value.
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
				Local = (LineCap)value;
			}
		}

		[Browsable(false)]
		public LineCap Current
		{
			// With no source the field is returned, normally Flat for a non-local property.
			// Otherwise the source's own Current is asked, which may follow a further source.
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

		[Hookable(false)]
		[Recordable(false)]
		public static LineCap DefaultValue
		{
			get
			{
				return LineCap.Flat;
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
		public LineCap External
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
		public LineCap Local
		{
			get
			{
				return local;
			}
			set
			{
				// Events fire when switching from a source to a local value even if the field
				// already equals value, since Current may have come from the source. Unhooking
				// stops forwarding, because a local property ignores its source.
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
