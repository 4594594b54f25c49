/*
 * Holds an outline color that a property either stores locally or inherits from another
 * StyleOutlineColor acting as its external source, with Black as the fallback. Current resolves
 * the value: the local field when IsLocal, otherwise the source's Current followed recursively, or
 * the stored field when there is no source. An inheriting property registers itself in its
 * source's dependants table, but only while its Root is a Style. When the source raises its
 * changing or changed event, it forwards the event to each registered dependant that still
 * inherits, so notifications travel down inheritance chains. Local, ClearLocalValue, CopyValue and
 * SetExternalSource keep that registration in step with the local flag.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Implements IBasicTypeStyleProperty so StylePropertyHelper can copy, compare and serialize it
	/// through untyped object members.
	/// </summary>
	public sealed class StyleOutlineColor : BaseStyleProperty, IBasicTypeStyleProperty
	{		
		/// <summary>
		/// Stored color; Current reads it only while isLocal is true or no external source is set.
		/// </summary>
		private System.Drawing.Color local;
		/// <summary>
		/// Source to inherit from while not local; it may stay assigned while local, so that
		/// ClearLocalValue can fall back to it.
		/// </summary>
		private StyleOutlineColor external;
		private bool isLocal;
		/// <summary>
		/// Used as a set: keys are the properties inheriting from this one, and values are true.
		/// Dependants creates it lazily, and OnValueChanging and OnValueChanged walk it.
		/// </summary>
		private Hashtable dependants;

		/// <summary>
		/// Starts inheriting with no source, so Current is DefaultValue; every constructor sets
		/// InitializationCompleted as its last step.
		/// </summary>
		public StyleOutlineColor(string name) : base (name)
		{
			local = DefaultValue;
			isLocal = false;			
			InitializationCompleted = true;
		}

        public StyleOutlineColor() : base("")
        {
            local = DefaultValue;
            isLocal = false;
            InitializationCompleted = true;
        }
        public StyleOutlineColor(string name, BaseStyleProperty parent) : base (name, parent)
		{
			local = DefaultValue;
			isLocal = false;			
			InitializationCompleted = true;
		}

		/// <summary>
		/// Registers with the source at once so its changes are forwarded here, though Hook only
		/// does so when Root is already a Style.
		/// </summary>
		public StyleOutlineColor(string name, StyleOutlineColor external) : base (name)
		{
			if (external == null)
			{
                throw new System.ArgumentNullException("external");
			}

			local = DefaultValue;
			this.external = external;
			isLocal = false;

			HookExternalSourceEvents();

			InitializationCompleted = true;
		}

		/// <summary>
		/// Starts local, so nothing is registered with any source.
		/// </summary>
		public StyleOutlineColor(string name, System.Drawing.Color local) : base (name)
		{
			this.local = local;
			isLocal = true;

			InitializationCompleted = true;
		}

		public StyleOutlineColor(string name, BaseStyleProperty parent, StyleOutlineColor external) : base (name, parent)
		{
			if (external == null)
			{
                throw new System.ArgumentNullException("external");
			}

			local = DefaultValue;
			this.external = external;
			isLocal = false;

			HookExternalSourceEvents();

			InitializationCompleted = true;
		}

		public StyleOutlineColor(string name, BaseStyleProperty parent, System.Drawing.Color local) : base (name, parent)
		{
			this.local = local;
			isLocal = true;

			InitializationCompleted = true;
		}

		/// <summary>
		/// Keeps the source for a later ClearLocalValue but does not register with it, because a
		/// local property ignores its source's changes.
		/// </summary>
		public StyleOutlineColor(string name, System.Drawing.Color local, StyleOutlineColor external) : base (name)
		{
			if (external == null)
			{
                throw new System.ArgumentNullException("external");
			}

			this.local = local;
			this.external = external;
			isLocal = true;

			InitializationCompleted = true;
		}

		public StyleOutlineColor(string name, BaseStyleProperty parent, System.Drawing.Color local, StyleOutlineColor external) : base (name, parent)
		{
			if (external == null)
			{
                throw new System.ArgumentNullException("external");
			}

			this.local = local;
			this.external = external;
			isLocal = true;

			InitializationCompleted = true;
		}

		/// <summary>
		/// An inheriting property removes itself from its source's table so it is no longer
		/// notified; base.Dispose sits in finally and runs even if unhooking throws.
		/// </summary>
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
				base.Dispose ();
			}
		}

		/// <summary>
		/// Returns to inheriting, doing nothing when already inheriting with the field at
		/// DefaultValue. Events fire only if the effective value changes. For example, local Red
		/// over a source whose Current is Red raises none, while local Red with no source falls
		/// back to Black and raises both.
		/// </summary>
		public override void ClearLocalValue()
		{
			if (isLocal||local != DefaultValue)
			{
				bool raiseEvents =
                    (external != null && external.Current != local) || (external == null && local != DefaultValue);

				if (raiseEvents)
					RaiseValueChangingEvent(this);

				if (isLocal)
				{
					HookExternalSourceEvents();
				}

				local = DefaultValue;
				isLocal = false;

				if (raiseEvents)
					RaiseValueChangedEvent(this);
			}
		}
            /// <summary>
            /// Builds an empty property with the same name and parent, then CopyValue brings over
            /// source, stored color and flag, registering the clone when it inherits.
            /// </summary>
            public override object Clone()
		{
			StyleOutlineColor ret = null;
            if (this.Parent == null)
            {
                ret = new StyleOutlineColor(this.Name);
            }
            else
            {
                ret = new StyleOutlineColor(this.Name,this.Parent);
            }
            CopyValue(ret);
			return ret;
		}

        object IBasicTypeStyleProperty.CloneCurrentValue()
        {
            return CloneCurrentValue();
        }

        /// <summary>
        /// Color is a struct, so returning Current already yields an independent copy.
        /// </summary>
        public System.Drawing.Color CloneCurrentValue()
		{
			return Current;
		}

		/// <summary>
		/// Makes copyTo match this property's source, stored color and flag. The changing event
		/// comes before any state change and the changed event after, both only when copyTo's
		/// Current will differ.
		/// </summary>
		public void CopyValue(StyleOutlineColor copyTo)
		{
			bool raiseEvents = Current != copyTo.Current;

			if (raiseEvents)
				copyTo.RaiseValueChangingEvent(copyTo);

			// The registration moves with the source only while copyTo inherits, because a local
			// copyTo is registered nowhere.
			if (copyTo.external != external)
			{
				if (!copyTo.IsLocal)
					copyTo.UnhookExternalSourceEvents();

				copyTo.external = external;

				if (!copyTo.IsLocal)
					copyTo.HookExternalSourceEvents();
			}

			copyTo.local = local;
			
			// Example: copyTo is local and this inherits from X. The source becomes X without
			// registering, then the flag turns false and Hook adds copyTo to X's table.
			if (copyTo.isLocal != isLocal)
			{
				copyTo.isLocal = isLocal;
				if (copyTo.IsLocal)
					copyTo.UnhookExternalSourceEvents();
				else
					copyTo.HookExternalSourceEvents();
			}

			if (raiseEvents)
				copyTo.RaiseValueChangedEvent(copyTo);
		}

                /// <summary>
                /// A mergeWith of another type fails the cast with InvalidCastException.
                /// </summary>
                public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
                {
                    return Merge((StyleOutlineColor)mergeWith, parent);
                }
                /// <summary>
                /// Builds a new property and leaves both inputs unchanged. Name and source come
                /// from this side unless empty or null. If either side is local, the result is
                /// local, with this side's Current winning: this inheriting plus mergeWith local
                /// Red gives local Red. The constructor is picked by which of parent and source are
                /// non-null, because the source-taking constructors reject null.
                /// </summary>
                public StyleOutlineColor Merge(StyleOutlineColor mergeWith, BaseStyleProperty parent)
		{
			string name = (Name == mergeWith.Name) ? Name : (Name.Length == 0) ? mergeWith.Name : Name;
            StyleOutlineColor external = (this.external == mergeWith.external) ? this.external : (this.external == null) ? mergeWith.external : this.external;

			if (IsLocal||mergeWith.IsLocal)
			{
				System.Drawing.Color local = IsLocal ? CloneCurrentValue() : mergeWith.CloneCurrentValue();
				if (parent != null && external != null)
				{
					return new StyleOutlineColor(name, parent, local, external);
				}
				else if (parent != null)
				{
					return new StyleOutlineColor(name, parent, local);
				}
				else
				{
					return (external != null) ? new StyleOutlineColor(name, local, external) : new StyleOutlineColor(name, local);
				}
			}
			else
			{
				if (parent != null && external != null)
				{
					return new StyleOutlineColor(name, parent, external);
				}
				else if (parent != null)
				{
					return new StyleOutlineColor(name, parent);
				}
				else
				{
					return (external != null) ? new StyleOutlineColor(name, external) : new StyleOutlineColor(name);
				}
			}
		}

		/// <summary>
		/// Copies the source's Current, or DefaultValue when there is no source, into Local, which
		/// unregisters and raises events. False keeps an existing local value; true overwrites it.
		/// </summary>
		public override void Localize(bool replaceCurrentLocalValue)
		{
			if (replaceCurrentLocalValue || !IsLocal)
			{
				System.Drawing.Color newLocal = DefaultValue;

                if (this.external != null)
                {
                    newLocal = this.external.CloneCurrentValue();
                }
				
				Local = newLocal;
			}
		}

		/// <summary>
		/// The as cast turns a source of another type into null, detaching this property.
		/// </summary>
		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as StyleOutlineColor, keepLocalValue);
		}
		public void SetExternalSource(StyleOutlineColor external, bool keepLocalValue)
		{
			// Delays changed events when the effective value may change, that is, a local value is
			// about to be cleared or an inheriting property switches source; finally undoes the
			// delay.
			bool cacheEvents = (IsLocal && !keepLocalValue) || ((this.external != external) && !IsLocal);

			if (cacheEvents)
				DelayValueChangedEvent(true, true);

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
	
				// Runs after the new source is in place, so its event check compares against the
				// new source.
				if (!keepLocalValue)
				{
					ClearLocalValue();
				}
			}
			finally
			{
				if (cacheEvents)
					DelayValueChangedEvent(false, true);
			}
		}

		/// <summary>
		/// Own handlers run before dependants hear of the change; during deserialization dependants
		/// are skipped.
		/// </summary>
		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged (e);
			if (!Deserializing&&dependants != null)
			{
				foreach (StyleOutlineColor dependant in dependants.Keys)
				{
					dependant.OnExternalSourceValueChanged(this, e);
				}
			}
		}

		/// <summary>
		/// Reverse order: dependants hear of the pending change before this property's own
		/// handlers.
		/// </summary>
		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
		{
			if (!Deserializing&&dependants != null)
			{
				foreach (StyleOutlineColor dependant in dependants.Keys)
				{
					dependant.OnExternalSourceValueChanging(this, e);
				}
			}

			base.OnValueChanging (e);
		}

		/// <summary>
		/// Registration is skipped unless Root is a Style. Reading Dependants creates the source's
		/// table on first use.
		/// </summary>
		private void HookExternalSourceEvents()
		{
            if (external != null && Root is Style)
				external.Dependants[this] = true;
		}

		/// <summary>
		/// Uses the field directly so removing never allocates a table.
		/// </summary>
		private void UnhookExternalSourceEvents()
		{
            if (external != null && external.dependants != null && Root is Style)
                external.dependants.Remove(this);
		}

		/// <summary>
		/// Ignores a sender that is not the current source, or any event while local. It re-raises
		/// with e.Source, the origin, so the change continues on to this property's dependants.
		/// </summary>
		private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (sender == external && !IsLocal)
				RaiseValueChangedEvent(e.Source);
		}

		private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if (sender == external && !IsLocal)
				RaiseValueChangingEvent(e.Source);
		}

		/// <summary>
		/// After disposal this returns null instead of creating a table.
		/// </summary>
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
	
		object IBasicTypeStyleProperty.Current {get {return Current;}}
		/// <summary>
		/// Example: in a chain A→B→C where only C is local, A returns C's color.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.Drawing.Color Current
		{
			get
			{
				if (isLocal)
					return local;

				if (external == null)
					return local;

				return external.Current;
			}
		}

		/// <summary>
		/// Throws NullReferenceException with no source, whereas Current falls back to the stored
		/// field.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public System.Drawing.Color External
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

		object IBasicTypeStyleProperty.External {get {return External;}}

		[System.ComponentModel.Browsable(false)]
		public System.Drawing.Color Local
		{
			get
			{
				return local;
			}
			// A no-op for an already local property given the same color; otherwise it becomes
			// local and unregisters from its source.
			set
			{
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

			
		object IBasicTypeStyleProperty.Local {get{return Local;} set{Local = (System.Drawing.Color)value;}}

        [System.ComponentModel.Browsable(false)]
		public bool IsLocal
		{
			get
			{
				return isLocal;
			}
		}

		/// <summary>
		/// Black is both the initial stored value and what Current gives with no local value and no
		/// source.
		/// </summary>
		public static System.Drawing.Color DefaultValue {get {return System.Drawing.Color.Black;}}
                [Recordable(false)][Hookable(false)]
        object IBasicTypeStyleProperty.DefaultLocalValue { get { return DefaultValue; } }
		/// <summary>
		/// Null throws ArgumentNullException rather than converting to a default.
		/// </summary>
		public static implicit operator System.Drawing.Color (StyleOutlineColor obj)
		{
			if (obj == null)
			{
                throw new System.ArgumentNullException("obj");
			}

			return obj.Current;
		}
	}
}
