/*
 * Holds a GradientType style value that is either local or follows another StyleGradientType, and
 * falls back to the stored local value when no source is set. The class manages the link itself: a
 * reference registers in its source's dependants table, and the source's OnValueChanging and
 * OnValueChanged forward each notification to those dependants. A dependant re-raises the
 * notification only while it is still a reference to that sender. Registration happens only when
 * Root is a Style. The Local setter, ClearLocalValue, SetExternalSource, CopyValue and Dispose
 * keep registration in step with the isLocal flag.
 */
using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
	public sealed class StyleGradientType: BaseStyleProperty, IBasicTypeStyleProperty {
		/// <summary>
		/// Used as a set: the keys are dependent properties and the values are always true. The
		/// Dependants property creates it on first use.
		/// </summary>
		private Hashtable dependants;
		private StyleGradientType			external;
		private bool						isLocal;
		/// <summary>
		/// Still read when not local: Current returns it whenever no external source is set.
		/// </summary>
		private GradientType				local;

		public StyleGradientType(): base() { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleGradientType(string name): base(name) { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, BaseStyleProperty parent): base(name, parent) { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, GradientType local): base(name) { 
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		/// <summary>
		/// A reference constructor registers with its source at once. The constructors taking both
		/// a local value and a source do not register, because a local property must not receive
		/// its source's notifications.
		/// </summary>
		public StyleGradientType(string name, StyleGradientType external): base(name) { 
			if (external == null) throw new ArgumentNullException("external");
			local = DefaultValue;
			this.external = external;
			isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, BaseStyleProperty parent, GradientType local): base(name, parent) { 
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, BaseStyleProperty parent, StyleGradientType external): base(name, parent) { 
			if (external == null) throw new ArgumentNullException("external");
			local = DefaultValue;
			this.external = external;
			isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, GradientType local, StyleGradientType external): base(name) { 
			if (external == null) throw new ArgumentNullException("external");
			this.local = local;
			this.external = external;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleGradientType(string name, BaseStyleProperty parent, GradientType local, StyleGradientType external):
			base(name, parent) { 
			if (external == null) throw new ArgumentNullException("external");
			this.local = local;
			this.external = external;
			isLocal = true;
			InitializationCompleted = true;
		}

		object IBasicTypeStyleProperty.CloneCurrentValue() {  
			return CloneCurrentValue();
		}

		object IBasicTypeStyleProperty.Current {
			get { return Current; }
		}

		[Hookable(false), Recordable(false)]
		object IBasicTypeStyleProperty.DefaultLocalValue {
			get { return DefaultValue; }
		}

		object IBasicTypeStyleProperty.External {
			get { return External; }
		}

		object IBasicTypeStyleProperty.Local {
			get { return Local; }
			set { Local = (GradientType)value; }
		}

		/// <summary>
		/// Gets current value of the property.  
		/// It doesn't care about property's reference status.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public GradientType Current {
			get {
				// A reference without a source falls back to the stored local value, which these
				// constructors set to DefaultValue.
				if (isLocal) return local;
				else if (external == null) return local;
				return external.Current;
			}
		}
		
		/// <summary>
		/// Gets default value of reference property; If it isn't a reference then it's a shortcut for property's Current;
		/// </summary>
		public static GradientType DefaultValue {
			get { return GradientType.LeftRight; }
		}

		Hashtable Dependants {
			get { 
				// After disposal this returns null instead of creating a new table.
				if ((dependants == null) && (!Disposed))
					dependants = new Hashtable();
				return dependants;
			}
		}

		/// <summary>
		/// Gets external value of the property for references
		/// and throws an exception for non-references
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public GradientType  External {
			get { 
				// Throws whenever no source is set, even for a local property. The value returned
				// is the source's Current, which may in turn come from a further source.
				if ((external == null)) 
					throw new NullReferenceException("External sender for style property is not assigned!"); 
				return external.Current;
			}
		}
		
		/// <summary>
		/// Gets the state of the property (Local or Reference)
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsLocal { 
			get { return isLocal; }
		}

		/// <summary>
		/// Gets or sets local value of property. 
		/// It doesn't care about property's reference status.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public GradientType Local {
			get { return local; }
			set { 
				// Assigning the same value to an already local property does nothing and raises no
				// events. Any assignment to a reference switches it to local and raises events,
				// even when the value matches.
				if ((!isLocal) || (local != value)) {
					RaiseValueChangingEvent(this);
					
					// Unhooks while the flag still says reference, so a local property never stays
					// in its source's dependants table.
					if (!isLocal) UnhookExternalSourceEvents();
					local = value;
					isLocal = true;
					RaiseValueChangedEvent(this);
				}
			}
		}

		public override void ClearLocalValue() { 
			// Does nothing when the property is already a reference holding the default. Events
			// fire only if the visible value changes; for example, a local value equal to the
			// source's Current is dropped silently.
			if (isLocal || (local != DefaultValue)) {
				bool invokeEvents = ((external != null) && (external.Current != local)) ||
									((external == null) && (!(local == DefaultValue)));
				if (invokeEvents)
					RaiseValueChangingEvent(this);
				
				// Registers with the source only when leaving local mode; a reference is already
				// registered.
				if (isLocal)
					HookExternalSourceEvents();
				
				local = DefaultValue;
				isLocal = false;

				if (invokeEvents)
					RaiseValueChangedEvent(this);
			}
		}

		public override object Clone() {
			StyleGradientType result = null;
			if (Parent == null) result = new StyleGradientType(Name);
			else result = new StyleGradientType(Name, Parent);
			// CopyValue does the real copy, including event raising and hook management on the new
			// instance.
			CopyValue(result);
			return result;
		}

		public GradientType CloneCurrentValue() {
			return Current;
		}

		public void CopyValue(StyleGradientType copyTo) { 
			// Enum comparison, so value equality decides whether the target raises events.
			bool valueChanged = !(Current == copyTo.Current);
			if (valueChanged)
				copyTo.RaiseValueChangingEvent(copyTo);
			
			if (copyTo.external != external) { 
				if (!copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				copyTo.external = external;
				if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
			}

			// A plain assignment is enough for an enum value; nothing is cloned.
			copyTo.local = local;
			
			// Changing the mode also changes the subscription: a target that becomes local leaves
			// the source's table, and a target that becomes a reference joins it.
			if (copyTo.isLocal != isLocal) {
				copyTo.isLocal = isLocal;
				if (copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				else copyTo.HookExternalSourceEvents();
			}

			if (valueChanged)
				copyTo.RaiseValueChangedEvent(copyTo);
		}

		public override void Dispose() {
			try { 
				if (!Disposed) { 
					// Only references sit in a source's table, so only they need removing. This
					// property's own dependants are dropped without being told.
					if (!IsLocal) UnhookExternalSourceEvents();
					external = null;
					dependants = null;
				}
			} finally { 
				base.Dispose();
			}
		}

		void HookExternalSourceEvents() { 
			// Outside a Style nothing is registered, so the source's changes will not be forwarded
			// to this property.
			if ((external != null) && (Root is Style))
				external.Dependants[this] = true;
		}

		public override void Localize(bool replaceCurrentLocalValue) { 
			// Turns a reference into a local copy of its source's current value, or DefaultValue
			// if there is no source. With replaceCurrentLocalValue true, an already local property
			// is reset the same way. The Local setter raises the events.
			if (replaceCurrentLocalValue || (!IsLocal)) {
				GradientType newLocal = DefaultValue;
				if (external != null)
					newLocal = external.CloneCurrentValue();
				Local = newLocal;				
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent) { 
			return Merge((StyleGradientType)mergeWith, parent);
		}

		public StyleGradientType Merge(StyleGradientType mergeWith, BaseStyleProperty parent) {
			string newName = (Name == mergeWith.Name) ? Name :
							(Name.Length == 0) ? mergeWith.Name : Name;
			// Sources are compared by reference: this side's wins unless it is null, then the
			// other's is used.
			StyleGradientType newExternal = ((external == mergeWith.external) ? external :
									(external == null) ? mergeWith.external : external);

			// If either side is local the result is local, with this side's value preferred;
			// otherwise the result is a reference or a plain default.
			if (IsLocal || mergeWith.IsLocal) {
				GradientType newLocal = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if ((parent != null) && (newExternal != null))
					return new StyleGradientType(newName, parent, newLocal, newExternal);
				else if (parent != null)
					return new StyleGradientType(newName, parent, newLocal);
				else return (newExternal != null) ? new StyleGradientType(newName, newLocal, newExternal) : new StyleGradientType(newName, newLocal);
			} else { 				
				if ((parent != null) && (newExternal != null))
					return new StyleGradientType(newName, parent, newExternal);
				else if (parent != null)
					return new StyleGradientType(newName, parent);
				else return (newExternal != null) ? new StyleGradientType(newName, newExternal) : new StyleGradientType(newName);
			}
		}

		void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e) { 
			// Ignores notifications from a sender that is no longer the source, or while local.
			// e.Source is passed on unchanged, so the origin of the change survives a chain of
			// references.
			if ((sender == external) && (!IsLocal))
				RaiseValueChangedEvent(e.Source);
		}

		void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e) { 
			if ((sender == external) && (!IsLocal))
				RaiseValueChangingEvent(e.Source);
		}

		/// <summary>
		/// The source's own changed handlers run first, then the change is forwarded to dependants.
		/// OnValueChanging does the reverse, so dependants hear "changing" before the source and
		/// "changed" after it.
		/// </summary>
		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e) {
			base.OnValueChanged (e);
			
			// Suppressed while deserializing; the table may also still be null if nothing ever
			// registered.
			if (!Deserializing && (dependants != null)) {
				foreach (StyleGradientType dependant in dependants.Keys)
					dependant.OnExternalSourceValueChanged(this, e);
			}
		}
		
		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e) {
			if (!Deserializing && (dependants != null)) {
				foreach (StyleGradientType dependant in dependants.Keys)
					dependant.OnExternalSourceValueChanging(this, e);
			}

			base.OnValueChanging (e);
		}

		public static implicit operator GradientType(StyleGradientType obj) { 
			if (obj == null) throw new ArgumentNullException("obj");
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue) { 
			// The as cast turns a property of another type into null, which clears the source.
			SetExternalSource(external as StyleGradientType, keepLocalValue);
		}

		public void SetExternalSource(StyleGradientType external, bool keepLocalValue) { 
			// Events are bracketed only when the visible value may change: a local value is being
			// discarded, or a reference is switching sources. A local property kept with
			// keepLocalValue true gets no bracketing, even if its source changes.
			bool invokeEvents = (IsLocal && !(keepLocalValue)) || ((this.external != external) && (!IsLocal));
			if (invokeEvents) DelayValueChangedEvent(true, true);
				
			try {
				if (this.external != external) {
					if (!IsLocal) UnhookExternalSourceEvents();
					this.external = external;
					if (!IsLocal) HookExternalSourceEvents();
				}
					
				// ClearLocalValue switches back to reference mode and registers with the source
				// that was just set.
				if (!keepLocalValue)
					ClearLocalValue();
			} finally {
				if (invokeEvents)
					DelayValueChangedEvent(false, true);
			}
		}

		void UnhookExternalSourceEvents() { 
			// Reads the field rather than Dependants, so unhooking never creates a table.
			if ((external != null) && (external.dependants != null) && (Root is Style))
				external.dependants.Remove(this);
		}
	}
}
