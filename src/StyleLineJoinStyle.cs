using System;
using System.Collections;

using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// <para>
    /// Line join style style property.
    /// </para>
    /// </summary>
    public sealed class StyleLineJoinStyle : BaseStyleProperty, IBasicTypeStyleProperty
    {
        /// <summary>
        /// Starts unlinked: no external source, so Current returns DefaultValue (Square) until a
        /// local value or source is set.
        /// </summary>
        public StyleLineJoinStyle()
        {
            local=DefaultValue;
            isLocal=false;
            // Set last, after the value fields, so the base class sees a fully built property.
            InitializationCompleted=true;
        }
        public StyleLineJoinStyle(string name) : base(name)
        {
            local=DefaultValue;
            isLocal=false;
            InitializationCompleted=true;
        }
        public StyleLineJoinStyle(string name, BaseStyleProperty parent) : base(name,parent)
        {
            local=DefaultValue;
            isLocal=false;
            InitializationCompleted=true;
        }

        /// <summary>
        /// Holds a local value and has no external source, so no dependant link is registered.
        /// </summary>
        public StyleLineJoinStyle(string name, LineJoinStyle local) : base(name)
        {
            this.local=local;
            isLocal=true;
            InitializationCompleted=true;
        }
        /// <summary>
        /// Links to a source without a local value. Current follows external.Current, and a null
        /// source is rejected because the link would be meaningless.
        /// </summary>
        public StyleLineJoinStyle(string name, StyleLineJoinStyle external) : base(name)
        {
            if(external==null)
                throw new ArgumentNullException("external");

            local=DefaultValue;
            this.external=external;
            isLocal=false;
            // Registers this property in the source's dependants so source changes reach it. This
            // only takes effect once Root is a Style.
            HookExternalSourceEvents();
            InitializationCompleted=true;
        }

        public StyleLineJoinStyle(string name, BaseStyleProperty parent, LineJoinStyle local) : base(name,parent)
        {			
            this.local=local;
            isLocal=true;
            InitializationCompleted=true;
        }
        public StyleLineJoinStyle(string name, BaseStyleProperty parent, StyleLineJoinStyle external) : base(name,parent)
        {
            if(external==null)
                throw new ArgumentNullException("external");

            local=DefaultValue;
            this.external=external;
            isLocal=false;
            HookExternalSourceEvents();
            InitializationCompleted=true;
        }

        /// <summary>
        /// Keeps both a local value and a source. Current returns the local value while isLocal is
        /// true; the source is only used after ClearLocalValue.
        /// </summary>
        public StyleLineJoinStyle(string name, LineJoinStyle local, StyleLineJoinStyle external) : base(name)
        {	
            if(external==null)
                throw new ArgumentNullException("external");
			
            this.local=local;
            this.external=external;
            isLocal=true;
            HookExternalSourceEvents();
            InitializationCompleted=true;
        }
        public StyleLineJoinStyle(string name, BaseStyleProperty parent, LineJoinStyle local, StyleLineJoinStyle external) : base(name,parent)
        {	
            if(external==null)
                throw new ArgumentNullException("external");
			
            this.local=local;
            this.external=external;
            isLocal=true;
            if(!isLocal)
            {
                HookExternalSourceEvents();
            }
            InitializationCompleted=true;
        }

		/// <summary>
		/// Releases all resources used by this <see cref="IxdaLio.DrariRix.StyleLineJoinStyle"/>.
		/// </summary>
		public override void Dispose()
		{
			// The try/finally makes base.Dispose run even if unhooking throws.
			try
			{
                if(!Disposed)
                {
                    // A local property has already left the source's dependants (the Local setter
                    // unhooks), so only a linked one needs removing.
                    if(!IsLocal)
                    {
                        UnhookExternalSourceEvents();
                    }
                    external=null;
                    // Drops the dependant set. The Dependants getter will not recreate it once
                    // Disposed is true.
                    dependants=null;
                }
			}
			finally
			{
				base.Dispose();
			}
		}

        /// <summary>
        /// <para>
        /// Clears locally assigned value of this style property.
        /// </para>
        /// <para/>
        /// </summary>
        public override void ClearLocalValue()
        {
            // Does nothing when there is no local flag and the stored value is already the
            // default, so repeated calls raise no events.
            if(isLocal || local!=DefaultValue)
            {
                // Predicts whether Current will differ after clearing. Example: local Round with a
                // source whose value is Round gives no change, so no events are raised.
                bool valueChanged=((external!=null && external.Current!=local) || (external==null && local!=DefaultValue));

                if(valueChanged)
                {
                    // ValueChanging must fire before any field changes, so handlers still see the
                    // old value.
                    RaiseValueChangingEvent(this);
                }

                if(isLocal)
                {
                    // Re-registers with the source before the flag flips back, since the value
                    // will follow the source again.
                    HookExternalSourceEvents();
                }
                local=DefaultValue;
                isLocal=false;

                if(valueChanged)
                {
                   RaiseValueChangedEvent(this);
                }
            }
         }

        /// <summary>
        /// Performs a deep copy of this style property.
        /// <para/>
        /// </summary>
        public override object Clone()
        {
            StyleLineJoinStyle clone=null;
            // The clone gets the same name and parent; CopyValue then copies source, local value
            // and flag.
            if(Parent==null)
            {
                clone=new StyleLineJoinStyle(Name);
            }
            else
	        {
                clone=new StyleLineJoinStyle(Name,Parent);
	        }
            CopyValue(clone);
            return clone;
        }
        
        /// <summary>
        /// <para>
        /// Performs a deep copy of current property value.
        /// </para>
        /// </summary>
        public LineJoinStyle CloneCurrentValue()
        {
            // Returns the value itself, taken from the source when not local.
            return Current;
        }

        /// <summary>
        /// Copies value from this property to the specified style property.
        /// </summary>
        /// <param name="copyTo">Style property, which value should be modified to match value from this style property.</param>
        public void CopyValue(StyleLineJoinStyle copyTo)
        {
            // Compared before any field changes, so events on copyTo are only raised when its
            // effective value really moves.
            bool valueChanged=(Current!=copyTo.Current);
            
            if(valueChanged)
            {
                copyTo.RaiseValueChangingEvent(copyTo);
            }

            // Switching the source while copyTo is linked must unhook from the old source first,
            // or the old source keeps notifying copyTo.
            if(copyTo.external!=external)
            {
                if(!copyTo.IsLocal)
                {
                    // If value of the target not linked to local value, unhook events
                    copyTo.UnhookExternalSourceEvents();
                }
                
                copyTo.external=external;

                if(!copyTo.IsLocal)
                {
                    // If value of the target not linked to local value, hook events
                    copyTo.HookExternalSourceEvents();
                }
            }

            // The stored local value is copied even when isLocal is false, so both properties hold
            // the same fallback value.
            copyTo.local=local;
            
            // When the local flag flips, the dependant link is added or removed to match: a local
            // property never listens to its source.
            if(copyTo.isLocal!=isLocal)
            {
                copyTo.isLocal=isLocal;
                if(copyTo.IsLocal)
                {
                    copyTo.UnhookExternalSourceEvents();
                }
                else
                {
                    copyTo.HookExternalSourceEvents();
                }
            }

            if(valueChanged)
            {
                copyTo.RaiseValueChangedEvent(copyTo);
            }
        }

        object IBasicTypeStyleProperty.CloneCurrentValue()
        {
            return CloneCurrentValue();
        }

        /// <summary>
        /// Used as a set: the keys are the dependants and the values are always true. It is created
        /// lazily through Dependants.
        /// </summary>
        private Hashtable dependants=null;
        private StyleLineJoinStyle external=null;
        private bool isLocal=false;
        private LineJoinStyle local;

        private void HookExternalSourceEvents()
        {
            // If source is assigned, create event link
            if(external!=null)
            {
                // Because events are disabled completely till root assignment, source prop and dependancy can
                // be null in some cases
                // But when root and parent are assigned then root event attachment logic will fix all issues
                if(Root is Style)
                {
                    // Goes through the Dependants getter so the source's set is created on first
                    // use. The indexer makes adding the same dependant twice harmless.
                    external.Dependants[this]=true;
                }
            }
        }

        /// <summary>
        /// <para>
        /// Replaces external source with local value.
        /// </para>
        /// </summary>
        /// <param name="replaceCurrentLocalValue">
        /// <b>True</b> to replace existing local value, if local value represents style sheet. <b>False</b> to keep local value.
        /// </param>
        public override void Localize(bool replaceCurrentLocalValue)
        {
            // With false, an existing local value is kept. Otherwise the source's current value,
            // or the default if there is no source, is frozen into the local value.
            if(replaceCurrentLocalValue || !IsLocal)
            {
                // Get external value only
                LineJoinStyle newValue=DefaultValue;
                if(external!=null)
                {
                    newValue=external.CloneCurrentValue();
                }
                
                // If style sheet assignment allowed for this property, update it
                Local=newValue;
            }
        }

        /// <summary>
        /// <para>
        /// Merges current style property value with another and returns merge result.
        /// Merging is a process of creating new style that overrides values in this style property with
        /// values from another and adopts parent and external source from this style.
        /// </para>
        /// </summary>
        /// <param name="mergeWith">Style property, that values should override values in current style property.</param>
        /// <param name="parent">Parent to be assigned to merge result.</param>
        /// <returns>Merging result.</returns>
        public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
        {
            // Throws InvalidCastException if mergeWith is of another property type.
            return Merge((StyleLineJoinStyle)mergeWith,parent);
        }

        /// <summary>
        /// <para>
        /// Merges current style property value with another and returns merge result.
        /// Merging is a process of creating new style that overrides values in this style property with
        /// values from another and adopts parent and external source from this style.
        /// </para>
        /// </summary>
        /// <param name="mergeWith">Style property, that values should override values in current style property.</param>
        /// <param name="parent">Parent to be assigned to merge result.</param>
        /// <returns>Merging result.</returns>
        public StyleLineJoinStyle Merge(StyleLineJoinStyle mergeWith, BaseStyleProperty parent)
        {
            // Prefers this name; mergeWith's name is used only when this name is empty.
            string name=(this.Name==mergeWith.Name ? this.Name : (this.Name.Length==0 ? mergeWith.Name : this.Name));

            // Prefers this source; mergeWith's source is used only when this one is null.
            StyleLineJoinStyle external=(this.external==mergeWith.external ? this.external : (this.external==null ? mergeWith.external : this.external));

            if(IsLocal || mergeWith.IsLocal)
            {
                // This property's value wins when both are local. mergeWith's value is used only
                // when this one is not local.
                LineJoinStyle newLocal=(IsLocal ? CloneCurrentValue() : mergeWith.CloneCurrentValue());

                if(parent!=null && external!=null)
                {
                    // The constructor is chosen by which of parent and source are non-null, since
                    // the source-taking constructors reject null.
                    return new StyleLineJoinStyle(name, parent, newLocal, external);
                }
                else
                {
                    if(parent!=null)
                    {
                        return new StyleLineJoinStyle(name, parent, newLocal);
                    }
                    else
                    {
                        return (external != null) ? new StyleLineJoinStyle(name, newLocal, external) : new StyleLineJoinStyle(name, newLocal);
                    }
                }
            }
            else
            {
                if(parent!=null && external!=null)
                {
                    return new StyleLineJoinStyle(name, parent, external);
                }
                else
                {
                    if(parent!=null)
                    {
                        return new StyleLineJoinStyle(name, parent);
                    }
                    else
                    {
                        return (external != null) ? new StyleLineJoinStyle(name, external) : new StyleLineJoinStyle(name);
                    }
                }
            }
        }

        private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
        {
            // Ignores notifications from a source this property no longer uses, and any
            // notification while a local value hides the source.
            if(sender==external && !IsLocal)
            {
                // Forwards the original source in the event args, so handlers further down the
                // chain see where the change began.
                RaiseValueChangedEvent(e.Source);
            }
        }

        private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
        {
            if(sender==external && !IsLocal)
            {
                RaiseValueChangingEvent(e.Source);
            }
        }

        /// <summary>
        /// <para>
        /// Raises ValueChanged event.
        /// </para>
        /// </summary>
        /// <param name="e"><b>StylePropertyValueChangedEventArgs</b> with event data.</param>
        protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
        {
            // On change, this property's own listeners run first, then the dependants. Skipped
            // during deserialization.
            base.OnValueChanged(e);
            if(!Deserializing && dependants!=null)
            {
                foreach(StyleLineJoinStyle dependant in dependants.Keys)
                {
                    dependant.OnExternalSourceValueChanged(this,e);
                }
            }
        }

        /// <summary>
        /// <para>
        /// Raises ValueChanging event.
        /// </para>
        /// </summary>
        /// <param name="e"><b>StylePropertyValueChangedEventArgs</b> with event data.</param>
        protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
        {
            // On changing, dependants are told first, then the base event. This is the reverse of
            // OnValueChanged.
            if(!Deserializing && dependants!=null)
            {
                foreach(StyleLineJoinStyle dependant in dependants.Keys)
                {
                    dependant.OnExternalSourceValueChanging(this,e);
                }
            }
            base.OnValueChanging (e);
        }

        /// <summary>
        /// <para>
        /// Converts <b>StyleLineJoinStyle</b> to <b>LineJoinStyle</b>
        /// </para>
        /// </summary>
        /// <param name="obj"><b>StyleLineJoinStyle</b> to convert.</param>
        /// <returns>Value of <b>StyleLineJoinStyle</b>.</returns>
        public static implicit operator LineJoinStyle(StyleLineJoinStyle obj)
        {
            // A null property has no value to convert to, so it throws instead of returning a
            // default.
            if(obj==null)
                throw new ArgumentNullException("obj");

            return obj.Current;
        }

        /// <summary>
        /// <para>
        /// Sets external style property to link with, to avoid value duplication in a big set of styles.
        /// External source property and this style property continue to have different names.
        /// External value can be changed later and all style properties referring to it will change automatically.
        /// </para>
        /// <para/>
        /// </summary>
        /// <param name="external"><b>StyleLineJoinStyle</b> to refer for values.</param>
        /// <param name="keepLocalValue">
        /// <b>True</b> to keep local value. <b>False</b> to remove local value automatically.
        /// When local value is removed, value lookup goes to external source for each access to
        /// value in this style property.
        /// </param>
        public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
        {
            // A property of another type becomes null through "as", so the link is removed rather
            // than rejected.
            SetExternalSource(external as StyleLineJoinStyle, keepLocalValue);
        }
        /// <summary>
        /// <para>
        /// Sets external style property to link with, to avoid value duplication in a big set of styles.
        /// External source property and this style property continue to have different names.
        /// External value can be changed later and all style properties referring to it will change automatically.
        /// </para>
        /// </summary>
        /// <param name="external"><b>StyleLineJoinStyle</b> to refer for values.</param>
        /// <param name="keepLocalValue">
        /// <b>True</b> to keep local value. <b>False</b> to remove local value automatically.
        /// When local value is removed, value lookup goes to external source for each access to
        /// value in this style property.
        /// </param>
        public void SetExternalSource(StyleLineJoinStyle external, bool keepLocalValue)
        {
            // Predicts a change when a local value is dropped, or when a linked property switches
            // source. Changing the source behind a kept local value changes nothing visible.
            bool valueChanged=((IsLocal && !keepLocalValue) || (!IsLocal && this.external!=external));

            if(valueChanged)
            {
                // Delays ValueChanged while the link and local value are both being updated. The
                // finally always releases the delay.
                DelayValueChangedEvent(true,true);
            }

            try
            {
                // The same rule as in CopyValue: unhook from the old source and hook to the new
                // one only while not local.
                if(this.external!=external)
                {
                    if(!IsLocal)
                    {
                        UnhookExternalSourceEvents();
                    }
                    this.external=external;
                    if(!IsLocal)
                    {
                        HookExternalSourceEvents();
                    }
                }

                if(!keepLocalValue)
                {
                    // ClearLocalValue re-registers with the new source, because the source field
                    // is already set at this point.
                    ClearLocalValue();
                }

            }
            finally
            {
                if(valueChanged)
                {
                    DelayValueChangedEvent(false,true);
                }
            }
        }

        private void UnhookExternalSourceEvents()
        {
            // If source is assigned, remove event link
            if(external!=null)
            {
                // In cae if root is not defined or not a Style, dependancy list can be null, so check
                // this conditions.
                if(external.dependants!=null && Root is Style)
                {
                    // Checks the field directly instead of the Dependants getter, so removing
                    // never creates an empty set.
                    external.dependants.Remove(this);
                }
            }
        }

        object IBasicTypeStyleProperty.Current { get { return Current; } }

        /// <summary>
        /// <para>
        /// Internal property for accessing line join style restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineJoinStyle Current
        {
            get
            {
                // A local value always wins. Without a source, the stored value (the default
                // unless assigned) is used.
                if(isLocal)
                    return local;
                if(external==null)
                    return local;
                // Follows the chain of sources until one that is local or has no source.
                return external.Current;
            }
        }

        [Hookable(false)]
        [Recordable(false)]
        object IBasicTypeStyleProperty.DefaultLocalValue { get { return DefaultValue; } }

        public static LineJoinStyle DefaultValue
        {
            get { return LineJoinStyle.Square; }
        }

        /// <summary>
        /// Returns null after disposal, so callers must allow for null then.
        /// </summary>
        private Hashtable Dependants
        {
            get
            {
                if(dependants==null && !Disposed)
                {
                    dependants=new Hashtable();
                }
                return dependants;
            }
        }

        object IBasicTypeStyleProperty.External { get { return External; } }

        /// <summary>
        /// <para>
        /// Internal property for accessing line join style restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineJoinStyle External
        {
            get
            {
                if(external==null)
                {
                    // Unlike Current, this does not fall back to a default; a property with no
                    // source throws.
                    throw new System.NullReferenceException("External sender for style property is not assigned!");
                }
                return external.Current;
            }
        }

        /// <summary>
        /// <para>
        /// Indicates if local value is used.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsLocal
        {
            get { return isLocal; }
        }

        object IBasicTypeStyleProperty.Local { get { return Local; } set { Local=(LineJoinStyle)value; } }

        /// <summary>
        /// <para>
        /// Internal property for accessing line join style restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineJoinStyle Local
        {
            get
            {
                return local;
            }
            set
            {
                // Setting the same value on a property that is already local is a no-op with no
                // events. Setting any value on a linked property always makes it local.
                if(!isLocal || local!=value)
                {
                    RaiseValueChangingEvent(this);
                    if(!isLocal)
                    {
                        // Unhooked before the flag flips, while the old link is still known to be
                        // registered.
                        UnhookExternalSourceEvents();
                    }
                    local=value;
                    isLocal=true;
                    RaiseValueChangedEvent(this);
                }
            }
        }
    }
}
