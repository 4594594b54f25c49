using System;
using System.Collections;

using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// <para>
    /// Line weight style property.
    /// </para>
    /// </summary>
    public sealed class StyleLineWeight : BaseStyleProperty, IBasicTypeStyleProperty
    {
        /// <summary>
        /// Starts unlinked: no external source, so Current returns DefaultValue (Normal) until a
        /// local value or source is set.
        /// </summary>
        public StyleLineWeight()
        {
            local=DefaultValue;
            isLocal=false;
            // Set last, after the value fields, so the base class sees a fully built property.
            InitializationCompleted=true;
        }
        public StyleLineWeight(string name) : base(name)
        {
            local=DefaultValue;
            isLocal=false;
            InitializationCompleted=true;
        }
        public StyleLineWeight(string name, BaseStyleProperty parent) : base(name,parent)
        {
            local=DefaultValue;
            isLocal=false;
            InitializationCompleted=true;
        }

        public StyleLineWeight(string name, LineWeight local) : base(name)
        {
            this.local=local;
            isLocal=true;
            InitializationCompleted=true;
        }
        /// <summary>
        /// Links to a source without a local value. Current follows external.Current, and a null
        /// source is rejected because the link would be meaningless.
        /// </summary>
        public StyleLineWeight(string name, StyleLineWeight external) : base(name)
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

        public StyleLineWeight(string name, BaseStyleProperty parent, LineWeight local) : base(name,parent)
        {			
            this.local=local;
            isLocal=true;
            InitializationCompleted=true;
        }
        public StyleLineWeight(string name, BaseStyleProperty parent, StyleLineWeight external) : base(name,parent)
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
        public StyleLineWeight(string name, LineWeight local, StyleLineWeight external) : base(name)
        {	
            if(external==null)
                throw new ArgumentNullException("external");
			
            this.local=local;
            this.external=external;
            isLocal=true;
            InitializationCompleted=true;
        }
        public StyleLineWeight(string name, BaseStyleProperty parent, LineWeight local, StyleLineWeight external) : base(name,parent)
        {	
            if(external==null)
                throw new ArgumentNullException("external");
			
            this.local=local;
            this.external=external;
            isLocal=true;
            InitializationCompleted=true;
        }

		/// <summary>
		/// Releases all resources used by this <see cref="IxdaLio.DrariRix.StyleLineWeight"/>.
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
                // Predicts whether Current will differ after clearing. A local value equal to the
                // source's value clears silently.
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
            StyleLineWeight clone=null;
            // The clone gets the same name and parent; CopyValue then copies source, local value
            // and flag.
            if(Parent==null)
            {
                clone=new StyleLineWeight(Name);
            }
            else
	        {
                clone=new StyleLineWeight(Name,Parent);
	        }
            CopyValue(clone);
            return clone;
        }
        
        /// <summary>
        /// <para>
        /// Performs a deep copy of current property value.
        /// </para>
        /// </summary>
        public LineWeight CloneCurrentValue()
        {
            return Current;
        }

        /// <summary>
        /// Copies value from this property to the specified style property.
        /// </summary>
        /// <param name="copyTo">Style property, which value should be modified to match value from this style property.</param>
        public void CopyValue(StyleLineWeight copyTo)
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
        private StyleLineWeight external=null;
        private bool isLocal=false;
        private LineWeight local;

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
                    // use. Adding the same dependant twice is harmless.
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
            // With false, an existing local value is kept. Otherwise the source's value, or the
            // default, is frozen into the local value.
            if(replaceCurrentLocalValue || !IsLocal)
            {
                // Get external value only
                LineWeight newValue=DefaultValue;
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
            return Merge((StyleLineWeight)mergeWith,parent);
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
        public StyleLineWeight Merge(StyleLineWeight mergeWith, BaseStyleProperty parent)
        {
            // Prefers this name; mergeWith's name is used only when this name is empty.
            string name=(this.Name==mergeWith.Name ? this.Name : (this.Name.Length==0 ? mergeWith.Name : this.Name));

            // Prefers this source; mergeWith's source is used only when this one is null.
            StyleLineWeight external=(this.external==mergeWith.external ? this.external : (this.external==null ? mergeWith.external : this.external));

            if(IsLocal || mergeWith.IsLocal)
            {
                // This property's value wins when both are local. mergeWith's value is used only
                // when this one is not local.
                LineWeight newLocal=(IsLocal ? CloneCurrentValue() : mergeWith.CloneCurrentValue());

                // The constructor is chosen by which of parent and source are non-null.
                // Constructors do not run the weight range check.
                if(parent!=null && external!=null)
                {
                    return new StyleLineWeight(name, parent, newLocal, external);
                }
                else
                {
                    if(parent!=null)
                    {
                        return new StyleLineWeight(name, parent, newLocal);
                    }
                    else
                    {
                        return (external != null) ? new StyleLineWeight(name, newLocal, external) : new StyleLineWeight(name, newLocal);
                    }
                }
            }
            else
            {
                if(parent!=null && external!=null)
                {
                    return new StyleLineWeight(name, parent, external);
                }
                else
                {
                    if(parent!=null)
                    {
                        return new StyleLineWeight(name, parent);
                    }
                    else
                    {
                        return (external != null) ? new StyleLineWeight(name, external) : new StyleLineWeight(name);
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
                foreach(StyleLineWeight dependant in dependants.Keys)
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
                foreach(StyleLineWeight dependant in dependants.Keys)
                {
                    dependant.OnExternalSourceValueChanging(this,e);
                }
            }
            base.OnValueChanging (e);
        }

        /// <summary>
        /// <para>
        /// Converts <b>StyleLineWeight</b> to <b>LineWeight</b>
        /// </para>
        /// </summary>
        /// <param name="obj"><b>StyleLineWeight</b> to convert.</param>
        /// <returns>Value of <b>StyleLineWeight</b>.</returns>
        public static implicit operator LineWeight(StyleLineWeight obj)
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
        /// <param name="external"><b>StyleLineWeight</b> to refer for values.</param>
        /// <param name="keepLocalValue">
        /// <b>True</b> to keep local value. <b>False</b> to remove local value automatically.
        /// When local value is removed, value lookup goes to external source for each access to
        /// value in this style property.
        /// </param>
        public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
        {
            // A property of another type becomes null through "as", so the link is removed rather
            // than rejected.
            SetExternalSource(external as StyleLineWeight, keepLocalValue);
        }
        /// <summary>
        /// <para>
        /// Sets external style property to link with, to avoid value duplication in a big set of styles.
        /// External source property and this style property continue to have different names.
        /// External value can be changed later and all style properties referring to it will change automatically.
        /// </para>
        /// </summary>
        /// <param name="external"><b>StyleLineWeight</b> to refer for values.</param>
        /// <param name="keepLocalValue">
        /// <b>True</b> to keep local value. <b>False</b> to remove local value automatically.
        /// When local value is removed, value lookup goes to external source for each access to
        /// value in this style property.
        /// </param>
        public void SetExternalSource(StyleLineWeight external, bool keepLocalValue)
        {
            // Predicts a change when a local value is dropped, or when a linked property switches
            // source.
            bool valueChanged=((IsLocal && !keepLocalValue) || (this.external!=external && !IsLocal));

            if(valueChanged)
            {
                // Delays ValueChanged while the link and local value are both updated. The finally
                // always releases the delay.
                DelayValueChangedEvent(true,true);
            }

            try
            {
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
        /// Internal property for accessing line weight restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineWeight Current
        {
            get
            {
                // A local value always wins. Without a source, the stored value (the default
                // unless assigned) is used.
                if(isLocal)
                    return local;
                if(external==null)
                    return local;
                return external.Current;
            }
        }

        [Hookable(false)]
        [Recordable(false)]
        object IBasicTypeStyleProperty.DefaultLocalValue { get { return DefaultValue; } }

        [Hookable(false)]
        [Recordable(false)]
        public static LineWeight DefaultValue
        {
            get { return LineWeight.Normal; }
        }

        /// <summary>
        /// Upper bound for a local weight: 200 points, inclusive.
        /// </summary>
        public static readonly DrariRix.Measurement.MeasurementUnit MaxWeight=new DrariRix.Measurement.MeasurementUnit(200,DrariRix.Measurement.MeasurementUnitType.Point);

        /// <summary>
        /// Lower bound: 0.01 points, inclusive. A weight of 0 is rejected, and so is 200.5 points.
        /// </summary>
        public static readonly DrariRix.Measurement.MeasurementUnit MinWeight=new DrariRix.Measurement.MeasurementUnit(0.01,DrariRix.Measurement.MeasurementUnitType.Point);

        private Hashtable Dependants
        {
            get
            {
                // Returns null after disposal, so callers must allow for null then.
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
        /// Internal property for accessing line weight restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineWeight External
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

        object IBasicTypeStyleProperty.Local { get { return Local; } set { Local=(LineWeight)value; } }

        /// <summary>
        /// <para>
        /// Internal property for accessing line weight restriction for style properties.
        /// </para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public LineWeight Local
        {
            get
            {
                return local;
            }
            set
            {
                // Setting the same value on a property that is already local is a no-op. Setting
                // any value on a linked property makes it local.
                if(!isLocal || local!=value)
                {
                    // The range is only enforced once the property belongs to a Style root. Values
                    // set earlier, or through constructors, are not checked.
                    if(Root is Style)
                    {
                        DrariRix.Measurement.MeasurementUnit newWeight=value.Weight;
                        // Checked before any event is raised, so a rejected value leaves the
                        // property and its listeners untouched.
                        if(newWeight<MinWeight || newWeight>MaxWeight)
                        {
                            throw new System.ArgumentOutOfRangeException("LineWeight",newWeight.ToString(),"Specified line weight value is out of acceptable range from "+MinWeight.ToString()+" to "+MaxWeight.ToString());
                        }
                    }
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
