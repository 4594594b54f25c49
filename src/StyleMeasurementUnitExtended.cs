/*
 * Stores a MeasurementUnitExtended style value that comes either from a local setting or from
 * another StyleMeasurementUnitExtended serving as its external source; Current takes the local
 * value when local, otherwise the source's Current, or the stored default when no source exists. A
 * source tracks its inheriting properties in a lazily created Hashtable, which
 * HookExternalSourceEvents and UnhookExternalSourceEvents maintain only while the dependant's Root
 * is a Style. Change notifications flow from a source through OnValueChanging and OnValueChanged
 * to every listed dependant that is still inheriting. Mode switches go through Localize,
 * ClearLocalValue, SetExternalSource, CopyValue and the Local setter, which update that table and
 * raise the Changing and Changed pair.
 */
using IxdaLio.DrariRix.Measurement;
using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
    [Serializable]
    public sealed class StyleMeasurementUnitExtended : BaseStyleProperty, IBasicTypeStyleProperty
    {
        /// <summary>
        /// Dependants keyed by reference with value true; null until first needed and cleared in
        /// Dispose.
        /// </summary>
        private Hashtable dependants;
        /// <summary>
        /// Source followed while not local; null means Current falls back to local.
        /// </summary>
        private StyleMeasurementUnitExtended external;
        /// <summary>
        /// True makes Current return local and ignore the source.
        /// </summary>
        private bool isLocal;
        /// <summary>
        /// While not local this stays DefaultValue; every constructor, ClearLocalValue and
        /// CopyValue preserve that.
        /// </summary>
        private MeasurementUnitExtended local;

        public StyleMeasurementUnitExtended()
            : base(string.Empty)
        {
            // Starting state without a local value: inheriting, with DefaultValue stored.
            this.local = DefaultValue;
            this.isLocal = false;

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name)
            : base(name)
        {
            this.local = DefaultValue;
            this.isLocal = false;

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, BaseStyleProperty parent)
            : base(name, parent)
        {
            this.local = DefaultValue;
            this.isLocal = false;

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, MeasurementUnitExtended local)
            : base(name)
        {
            this.local = local;
            this.isLocal = true;

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, StyleMeasurementUnitExtended external)
            : base(name)
        {
            // A null source throws; Merge uses the source-free constructors instead of passing
            // null.
            if (external == null) throw new ArgumentNullException("external");

            this.local = DefaultValue;
            this.external = external;
            this.isLocal = false;
            // Adds this property to the source's table once external is assigned.
            this.HookExternalSourceEvents();

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, BaseStyleProperty parent, MeasurementUnitExtended local)
            : base(name, parent)
        {
            this.local = local;
            this.isLocal = true;

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, BaseStyleProperty parent, StyleMeasurementUnitExtended external)
            : base(name, parent)
        {
            if (external == null) throw new ArgumentNullException("external");

            this.local = DefaultValue;
            this.external = external;
            this.isLocal = false;
            this.HookExternalSourceEvents();

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, MeasurementUnitExtended local, StyleMeasurementUnitExtended external)
            : base(name)
        {
            if (external == null) throw new ArgumentNullException("external");

            this.local = local;
            this.external = external;
            this.isLocal = true;
            // Listed with the source even though it begins local; the handlers skip source events
            // while IsLocal is true.
            this.HookExternalSourceEvents();

            this.InitializationCompleted = true;
        }

        public StyleMeasurementUnitExtended(string name, BaseStyleProperty parent, MeasurementUnitExtended local, StyleMeasurementUnitExtended external)
            : base(name, parent)
        {
            if (external == null) throw new ArgumentNullException("external");

            this.local = local;
            this.external = external;
            this.isLocal = true;
            this.HookExternalSourceEvents();

            this.InitializationCompleted = true;
        }

        public override void ClearLocalValue()
        {
            // Skips work when already inheriting with DefaultValue stored.
            if (this.isLocal || this.local != DefaultValue)
            {
                // Once cleared, Current is the source's Current, or DefaultValue without a source,
                // so events fire only when that differs from the old local value. Example: no
                // source and local already DefaultValue raises nothing.
                var raiseValueChanged = ((this.external != null && this.external.Current != this.local) ||
                    (this.external == null && this.local != DefaultValue));

                if (raiseValueChanged) this.RaiseValueChangingEvent(this);
                // Leaving local mode re-registers with the source so its changes reach this
                // property again.
                if (this.isLocal) this.HookExternalSourceEvents();
                this.local = DefaultValue;
                this.isLocal = false;
                if (raiseValueChanged) this.RaiseValueChangedEvent(this);
            }
        }

        public override object Clone()
        {
            StyleMeasurementUnitExtended value = null;

            // Parentless or parented bare instance with the same name; CopyValue fills in the
            // rest.
            if (this.Parent == null)
                value = new StyleMeasurementUnitExtended(this.Name);
            else
                value = new StyleMeasurementUnitExtended(this.Name, this.Parent);

            this.CopyValue(value);

            return value;
        }

        public MeasurementUnitExtended CloneCurrentValue()
        {
            // Returns Current directly; no Clone is made.
            return this.Current;
        }

        public void CopyValue(StyleMeasurementUnitExtended copyTo)
        {
            // Captured before copying so the target's Changing and Changed events bracket the
            // whole copy.
            bool raiseValueChanged = (this.Current != copyTo.Current);

            if (raiseValueChanged) copyTo.RaiseValueChangingEvent(copyTo);

            // The target leaves its old source before the link is swapped and joins the new one
            // after only while it inherits.
            if (copyTo.external != this.external)
            {
                copyTo.UnhookExternalSourceEvents();
                copyTo.external = this.external;
                // A target that is still local after the swap is not registered with the new
                // source.
                if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
            }

            // Goes with the isLocal copy below, so an inheriting source hands over its
            // DefaultValue.
            copyTo.local = this.local;

            if (copyTo.isLocal != this.isLocal)
            {
                copyTo.isLocal = this.isLocal;
                // When the flag flips, the target joins or leaves its source's table to match.
                if (copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
                else copyTo.HookExternalSourceEvents();
            }

            if (raiseValueChanged) copyTo.RaiseValueChangedEvent(copyTo);
        }

        object IBasicTypeStyleProperty.CloneCurrentValue()
        {
            return this.CloneCurrentValue();
        }

        public override void Dispose()
        {
            try
            {
                // Runs cleanup once; the finally makes sure base.Dispose still runs if unhooking
                // throws.
                if (!this.Disposed)
                {
                    this.UnhookExternalSourceEvents();
                    this.external = null;
                    this.dependants = null;
                }
            }
            finally { base.Dispose(); }
        }

        private void HookExternalSourceEvents()
        {
            // Only recorded when Root is a Style; re-adding an existing key keeps one entry.
            if (this.external != null && this.Root is Style)
                this.external.Dependants[this] = true;
        }

        public override void Localize(bool replaceCurrentLocalValue)
        {
            // Turns the inherited value, or DefaultValue without a source, into a local value
            // through the Local setter, which raises events and unregisters from the source.
            // Skipped for a local property unless replaceCurrentLocalValue is true.
            if (replaceCurrentLocalValue || !this.IsLocal)
            {
                MeasurementUnitExtended value = DefaultValue;

                if (this.external != null) value = this.external.CloneCurrentValue();

                this.Local = value;
            }
        }

        public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
        {
            // The cast throws InvalidCastException when mergeWith is another property type.
            return (IStyleProperty)this.Merge((StyleMeasurementUnitExtended)mergeWith, parent);
        }

        public StyleMeasurementUnitExtended Merge(StyleMeasurementUnitExtended mergeWith, BaseStyleProperty parent)
        {
            // Same names stay, an empty name here adopts mergeWith's, and otherwise this name is
            // kept: "Size" and "Gap" gives "Size".
            string name = this.Name == mergeWith.Name ? this.Name : (this.Name.Length == 0 ? mergeWith.Name : this.Name);
            // Prefers this side's source and falls back to mergeWith's only when this one is null.
            StyleMeasurementUnitExtended resultExternal = (this.external == mergeWith.external ? this.external :
                (this.external == null ? mergeWith.external :
                this.external));

            if (this.IsLocal || mergeWith.IsLocal)
            {
                // This side's value is used when both are local.
                MeasurementUnitExtended local = this.IsLocal ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();

                // Constructor choice keeps a null parent or null source out of the overloads that
                // take them.
                if (parent != null && resultExternal != null)
                    return new StyleMeasurementUnitExtended(name, parent, local, resultExternal);
                else if (parent != null)
                    return new StyleMeasurementUnitExtended(name, parent, local);
                else
                    return (resultExternal != null) ? new StyleMeasurementUnitExtended(name, local, resultExternal) : new StyleMeasurementUnitExtended(name, local);
            }

            if (parent != null && resultExternal != null)
                return new StyleMeasurementUnitExtended(name, parent, resultExternal);
            else if (parent != null)
                return new StyleMeasurementUnitExtended(name, parent);
            else
                return (resultExternal != null) ? new StyleMeasurementUnitExtended(name, resultExternal) : new StyleMeasurementUnitExtended(name);
        }

        private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
        {
            // Events from a source no longer assigned, or arriving while local, are ignored;
            // e.Source keeps the originating property visible to every dependant.
            if (sender == this.external && !this.IsLocal)
                this.RaiseValueChangedEvent(e.Source);
        }

        private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
        {
            if (sender == this.external && !this.IsLocal) 
                this.RaiseValueChangingEvent(e.Source);
        }

        protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Forwarding follows this property's own base handling and is suppressed while
            // Deserializing.
            if (!this.Deserializing && this.dependants != null)
            {
                foreach (StyleMeasurementUnitExtended item in this.dependants.Keys)
                    item.OnExternalSourceValueChanged(this, e);
            }
        }

        protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
        {
            if (!this.Deserializing && this.dependants != null)
            {
                // Dependants are told of Changing before this property's base handling, the
                // reverse of the Changed order.
                foreach (StyleMeasurementUnitExtended item in this.dependants.Keys)
                    item.OnExternalSourceValueChanging(this, e);
            }

            base.OnValueChanging(e);
        }

        public static implicit operator MeasurementUnitExtended(StyleMeasurementUnitExtended obj)
        {
            // Null throws rather than converting to a null value.
            if (obj == null) throw new ArgumentNullException("obj");
            return obj.Current;
        }

        public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
        {
            // The as cast turns a source of another type into null, which detaches the current
            // source.
            this.SetExternalSource(external as StyleMeasurementUnitExtended, keepLocalValue);
        }

        public void SetExternalSource(StyleMeasurementUnitExtended external, bool keepLocalValue)
        {
            // The delay is used only when Current may change: a local value is being cleared, or
            // the source changes while inheriting. Example: inheriting with the same source passed
            // again and keepLocalValue true needs no delay.
            bool delayChangeEvent = (this.isLocal && !keepLocalValue) || ((this.external != external) && !this.IsLocal);
            if (delayChangeEvent) this.DelayValueChangedEvent(true, true);

            try
            {
                if (this.external != external)
                {
                    // Must run while external still names the old source, whose table holds the
                    // entry.
                    this.UnhookExternalSourceEvents();
                    this.external = external;
                    if (!this.IsLocal) this.HookExternalSourceEvents();
                }

                // Clearing after the swap means the change check in ClearLocalValue compares
                // against the new source.
                if (!keepLocalValue) this.ClearLocalValue();
            }
            finally { if (delayChangeEvent) this.DelayValueChangedEvent(false, true); }
        }

        private void UnhookExternalSourceEvents()
        {
            // Uses the raw field so unhooking never allocates a table on the source.
            if (this.external != null && this.external.dependants != null && this.Root is Style)
                this.external.dependants.Remove(this);
        }

        object IBasicTypeStyleProperty.Current
        {
            get { return this.Current; }
        }

        [Hookable(false), Recordable(false)]
        object IBasicTypeStyleProperty.DefaultLocalValue
        {
            get { return StyleMeasurementUnitExtended.DefaultValue; }
        }

        object IBasicTypeStyleProperty.External
        {
            get { return this.External; }
        }

        object IBasicTypeStyleProperty.Local
        {
            get { return this.Local; }
            set { this.Local = (MeasurementUnitExtended)value; }
        }

        [System.ComponentModel.Browsable(false)]
        public MeasurementUnitExtended Current
        {
            get
            {
                // Local mode takes priority over any source.
                if (this.isLocal) return this.local;
                // No source: the stored local, which is DefaultValue while inheriting.
                if (this.external == null) return this.local;
                // Reads the source's Current, which can chain through further sources.
                return this.external.Current;
            }
        }

        public static MeasurementUnitExtended DefaultValue
        {
            get { return MeasurementUnitExtended.Empty; }
        }

        private Hashtable Dependants
        {
            get
            {
                // Returns null after disposal instead of creating a new table.
                if (this.dependants == null && !this.Disposed)
                    this.dependants = new Hashtable();
                return this.dependants;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public MeasurementUnitExtended External
        {
            get
            {
                // No fallback to DefaultValue; callers must have a source assigned.
                if (this.external == null) throw new NullReferenceException("External sender for style property is not assigned!");
                return this.external.Current;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsLocal
        {
            get { return this.isLocal; }
        }

        [System.ComponentModel.Browsable(false)]
        public MeasurementUnitExtended Local
        {
            get { return this.local; }
            set
            {
                // An equal value on a local property raises no events; otherwise Changing and
                // Changed surround the switch.
                if (!this.isLocal || this.local != value)
                {
                    this.RaiseValueChangingEvent(this);
                    // Leaving inheritance first removes this property from its source's table.
                    if (!this.isLocal) this.UnhookExternalSourceEvents();
                    this.local = value;
                    this.isLocal = true;
                    this.RaiseValueChangedEvent(this);
                }
            }
        }
    }
}
