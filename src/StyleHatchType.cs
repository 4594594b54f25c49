/*
 * Holds a HatchType style value that is either local or a reference to another StyleHatchType,
 * with a stored local value used whenever no source is set. A reference adds itself to its
 * source's dependants table when the property's Root is a Style. The source's OnValueChanging and
 * OnValueChanged then pass each notification to every dependant, which re-raises it only if the
 * sender is still its source and it is not local. Each mode switch (the Local setter,
 * ClearLocalValue, SetExternalSource, CopyValue) registers with the source or unregisters to match
 * the isLocal flag.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix
{
	public sealed class StyleHatchType: BaseStyleProperty, IBasicTypeStyleProperty {
		/// <summary>
		/// Acts as a set of dependent properties; each value is true and only the keys matter.
		/// </summary>
		private Hashtable dependants;
		private StyleHatchType external;
		private bool isLocal;
		/// <summary>
		/// Read by Current whenever no external source is assigned, local or not.
		/// </summary>
		private HatchType local;

		/// <summary>
		/// Passes an empty name explicitly.
		/// </summary>
		public StyleHatchType(): base("") { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleHatchType(string name): base(name) { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, BaseStyleProperty parent): base(name, parent) { 
			local = DefaultValue;
			isLocal = false;
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, HatchType local): base(name) { 
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		/// <summary>
		/// Registers with the source immediately because the new property starts as a reference;
		/// the local-plus-source constructors leave it unregistered.
		/// </summary>
		public StyleHatchType(string name, StyleHatchType external): base(name) { 
			if (external == null) throw new ArgumentNullException("external");
			local = DefaultValue;
			this.external = external;
			isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, BaseStyleProperty parent, HatchType local): base(name, parent) { 
			this.local = local;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, BaseStyleProperty parent, StyleHatchType external): base(name, parent) { 
			if (external == null) throw new ArgumentNullException("external");
			local = DefaultValue;
			this.external = external;
			isLocal = false;
			HookExternalSourceEvents();
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, HatchType local, StyleHatchType external): base(name) { 
			if (external == null) throw new ArgumentNullException("external");
			this.local = local;
			this.external = external;
			isLocal = true;
			InitializationCompleted = true;
		}

		public StyleHatchType(string name, BaseStyleProperty parent, HatchType local, StyleHatchType external):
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
			set { Local = (HatchType)value; }
		}

		/// <summary>
		/// Gets current value of the property.  
		/// It doesn't care about property's reference status.
		/// </summary>
		[Browsable(false)]
		public HatchType Current {
			get {
				// With no source, a reference reports its stored local value, normally
				// DefaultValue.
				if (isLocal) return local;
				else if (external == null) return local;
				return external.Current;
			}
		}
		
		/// <summary>
		/// Gets default value of reference property; If it isn't a reference then it's a shortcut for property's Current;
		/// </summary>
		public static HatchType DefaultValue {
			get { return HatchType.Horizontal; }
		}

		Hashtable Dependants {
			get { 
				// A disposed property hands back null rather than creating a new table.
				if ((dependants == null) && (!Disposed))
					dependants = new Hashtable();
				return dependants;
			}
		}

		/// <summary>
		/// Gets external value of the property for references
		/// and throws an exception for non-references
		/// </summary>
		[Browsable(false)]
		public HatchType  External {
			get { 
				// The check is only on the source field, not on IsLocal, so a local property with
				// a source still returns the source's value here.
				if ((external == null)) 
					throw new NullReferenceException("External sender for style property is not assigned!"); 
				return external.Current;
			}
		}
		
		/// <summary>
		/// Gets the state of the property (Local or Reference)
		/// </summary>
		[Browsable(false)]
		public bool IsLocal { 
			get { return isLocal; }
		}

		/// <summary>
		/// Gets or sets local value of property. 
		/// It doesn't care about property's reference status.
		/// </summary>
		[Browsable(false)]
		public HatchType Local {
			get { return local; }
			set { 
				// A switch from reference to local always raises events, even for an equal value;
				// a repeat of the current local value is ignored.
				if ((!isLocal) || (local != value)) {
					RaiseValueChangingEvent(this);
					
					// Leaves the source's table before the flag changes, so local properties are
					// never notified.
					if (!isLocal) UnhookExternalSourceEvents();
					local = value;
					isLocal = true;
					RaiseValueChangedEvent(this);
				}
			}
		}

		public override void ClearLocalValue() { 
			// Already a reference holding the default means nothing to clear. invokeEvents
			// compares the value shown before and after; for example, a local value equal to the
			// source's Current is cleared without events.
			if (isLocal || (local != DefaultValue)) {
				bool invokeEvents = ((external != null) && (external.Current != local)) ||
									((external == null) && (!(local == DefaultValue)));
				if (invokeEvents)
					RaiseValueChangingEvent(this);
				
				// Only a property leaving local mode needs to join the source's table.
				if (isLocal)
					HookExternalSourceEvents();
				
				local = DefaultValue;
				isLocal = false;

				if (invokeEvents)
					RaiseValueChangedEvent(this);
			}
		}

		public override object Clone() {
			StyleHatchType result = null;
			if (Parent == null) result = new StyleHatchType(Name);
			else result = new StyleHatchType(Name, Parent);
			// Copies external, local value and mode onto the new instance through CopyValue.
			CopyValue(result);
			return result;
		}

		public HatchType CloneCurrentValue() {
			return Current;
		}

		public void CopyValue(StyleHatchType copyTo) { 
			// HatchType is an enum, so value equality decides whether events fire.
			bool valueChanged = !(Current == copyTo.Current);
			if (valueChanged)
				copyTo.RaiseValueChangingEvent(copyTo);
			
			// A target in reference mode moves its registration from the old source to the new one
			// around the swap.
			if (copyTo.external != external) { 
				if (!copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
				copyTo.external = external;
				if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
			}

			// Enum values copy by assignment.
			copyTo.local = local;
			
			// The mode change is paired with registering or unregistering so the target's table
			// entry matches its new mode.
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
					// A reference removes itself from its source; the dependants of this property
					// are released without notice.
					if (!IsLocal) UnhookExternalSourceEvents();
					external = null;
					dependants = null;
				}
			} finally { 
				base.Dispose();
			}
		}

		void HookExternalSourceEvents() { 
			// Registration needs both a source and a Style root; without them the source's changes
			// will not reach this property.
			if ((external != null) && (Root is Style))
				external.Dependants[this] = true;
		}

		public override void Localize(bool replaceCurrentLocalValue) { 
			// With false, only a reference is converted: it becomes local with its source's
			// current value, or DefaultValue when there is none. With true, a local property is
			// reset from the source too.
			if (replaceCurrentLocalValue || (!IsLocal)) {
				HatchType newLocal = DefaultValue;
				if (external != null)
					newLocal = external.CloneCurrentValue();
				Local = newLocal;				
			}
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent) { 
			return Merge((StyleHatchType)mergeWith, parent);
		}

		public StyleHatchType Merge(StyleHatchType mergeWith, BaseStyleProperty parent) {
			string newName = (Name == mergeWith.Name) ? Name :
							(Name.Length == 0) ? mergeWith.Name : Name;
			// Identity comparison: a shared source is kept, otherwise this side's non-null source
			// wins.
			StyleHatchType newExternal = ((external == mergeWith.external) ? external :
									(external == null) ? mergeWith.external : external);

			// A local side makes the result local, preferring this side's value; otherwise the
			// result refers to the chosen source, if any.
			if (IsLocal || mergeWith.IsLocal) {
				HatchType newLocal = (IsLocal) ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if ((parent != null) && (newExternal != null))
					return new StyleHatchType(newName, parent, newLocal, newExternal);
				else if (parent != null)
					return new StyleHatchType(newName, parent, newLocal);
				else return (newExternal != null) ? new StyleHatchType(newName, newLocal, newExternal) : new StyleHatchType(newName, newLocal);
			} else { 				
				if ((parent != null) && (newExternal != null))
					return new StyleHatchType(newName, parent, newExternal);
				else if (parent != null)
					return new StyleHatchType(newName, parent);
				else return (newExternal != null) ? new StyleHatchType(newName, newExternal) : new StyleHatchType(newName);
			}
		}

		void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e) { 
			// Re-raises with e.Source so listeners see where the change began. Stale senders and
			// local properties are ignored.
			if ((sender == external) && (!IsLocal))
				RaiseValueChangedEvent(e.Source);
		}

		void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e) { 
			if ((sender == external) && (!IsLocal))
				RaiseValueChangingEvent(e.Source);
		}

		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e) {
			// Base handlers run before dependants for "changed"; OnValueChanging runs dependants
			// first, so dependants hear both before and after the source's own listeners.
			base.OnValueChanged (e);
			
			// No forwarding during deserialization or when nothing has registered.
			if (!Deserializing && (dependants != null)) {
				foreach (StyleHatchType dependant in dependants.Keys)
					dependant.OnExternalSourceValueChanged(this, e);
			}
		}
		
		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e) {
			if (!Deserializing && (dependants != null)) {
				foreach (StyleHatchType dependant in dependants.Keys)
					dependant.OnExternalSourceValueChanging(this, e);
			}

			base.OnValueChanging (e);
		}

		public static implicit operator HatchType(StyleHatchType obj) { 
			if (obj == null) throw new ArgumentNullException("obj");
			return obj.Current;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue) { 
			// Any other property type becomes null here and detaches the source.
			SetExternalSource(external as StyleHatchType, keepLocalValue);
		}

		public void SetExternalSource(StyleHatchType external, bool keepLocalValue) { 
			// Bracketing is needed when a local value is discarded or a reference changes source.
			// A local property kept as is stays silent even if its source changes.
			bool invokeEvents = (IsLocal && !(keepLocalValue)) || ((this.external != external) && (!IsLocal));
			if (invokeEvents) DelayValueChangedEvent(true, true);
				
			try {
				if (this.external != external) {
					if (!IsLocal) UnhookExternalSourceEvents();
					this.external = external;
					if (!IsLocal) HookExternalSourceEvents();
				}
					
				// Discarding the local value returns the property to reference mode, hooked to the
				// source just assigned.
				if (!keepLocalValue)
					ClearLocalValue();
			} finally {
				if (invokeEvents)
					DelayValueChangedEvent(false, true);
			}
		}

		void UnhookExternalSourceEvents() { 
			// Uses the field directly so that unhooking never allocates a table.
			if ((external != null) && (external.dependants != null) && (Root is Style))
				external.dependants.Remove(this);
		}
	}
}
