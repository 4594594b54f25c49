/*
 * Wraps a Margins2DExtended style value around BaseStyleReferenceType, whose localValue,
 * externalValue and isLocalValue fields this class reads and writes directly. Each constructor
 * passes its arguments to the base and only then sets InitializationCompleted. Clone builds a bare
 * instance with the same name and parent, then has CopyValue move the external link, a deep copy
 * of the local value and the local flag into it, raising change events on the copy only when its
 * current value differs. Merge builds a new property from two others, and the typed accessors cast
 * the base's object values to Margins2DExtended.
 */
using IxdaLio.DrariRix.Geometry2D;
using System;

namespace IxdaLio.DrariRix
{
    [Serializable]
    public sealed class StyleMargins2DExtended : BaseStyleReferenceType, IBasicTypeStyleProperty
    {
        public StyleMargins2DExtended()
            : base(string.Empty)
        {
            // Set last, after the base constructor has run with the given arguments.
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name)
            : base(name)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, BaseStyleProperty parent)
            : base(name, parent)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, Margins2DExtended local)
            : base(name, local)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, StyleMargins2DExtended external)
            : base(name, external)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, BaseStyleProperty parent, Margins2DExtended local)
            : base(name, parent, local)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, BaseStyleProperty parent, StyleMargins2DExtended external)
            : base(name, parent, external)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, Margins2DExtended local, StyleMargins2DExtended external)
            : base(name, local, external)
        {
            this.InitializationCompleted = true;
        }

        public StyleMargins2DExtended(string name, BaseStyleProperty parent, Margins2DExtended local, StyleMargins2DExtended external)
            : base(name, parent, local, external)
        {
            this.InitializationCompleted = true;
        }

        public override object Clone()
        {
            StyleMargins2DExtended value = null;

            // The parentless constructor is chosen when Parent is null; the new instance starts
            // without local value or source until CopyValue fills them in.
            if (this.Parent == null)
                value = new StyleMargins2DExtended(this.Name);
            else
                value = new StyleMargins2DExtended(this.Name, this.Parent);

            this.CopyValue(value);

            return value;
        }

        public Margins2DExtended CloneCurrentValue()
        {
            Margins2DExtended current = this.Current;

            // A missing current value yields null rather than an exception.
            if (current == null) return null;

            // A Clone is returned so the caller can alter the margins without changing this
            // property's value.
            return (Margins2DExtended)current.Clone();
        }

        public void CopyValue(StyleMargins2DExtended copyTo)
        {
            // Compared before any field moves, so copyTo's Changing and Changed events wrap the
            // whole copy and are skipped when both already show an equal current value.
            bool raiseValueChanged = (this.Current != copyTo.Current);

            if (raiseValueChanged) copyTo.RaiseValueChangingEvent(copyTo);

            if (copyTo.externalValue != this.externalValue)
            {
                // Unhooking and rehooking happen only while copyTo inherits, judged by its flag
                // before the copy; the flag is synced further down.
                if (!copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
                copyTo.externalValue = this.externalValue;
                if (!copyTo.IsLocal) copyTo.HookExternalSourceEvents();
            }

            // Deep-copied, so the two properties never share one Margins2DExtended instance.
            if (this.localValue != null) copyTo.localValue = (Margins2DExtended)((Margins2DExtended)this.localValue).Clone();
            else copyTo.localValue = null;

            if (copyTo.isLocalValue != this.isLocalValue)
            {
                copyTo.isLocalValue = this.isLocalValue;
                // A target that turns local leaves its source's notifications; one that turns
                // inheriting rejoins them.
                if (copyTo.IsLocal) copyTo.UnhookExternalSourceEvents();
                else copyTo.HookExternalSourceEvents();
            }

            if (raiseValueChanged) copyTo.RaiseValueChangedEvent(copyTo);
        }

        public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
        {
            return (IStyleProperty)this.Merge((StyleMargins2DExtended)mergeWith, parent);
        }

        public StyleMargins2DExtended Merge(StyleMargins2DExtended mergeWith, BaseStyleProperty parent)
        {
            // Equal names are kept, an empty name on this side takes mergeWith's, otherwise this
            // side wins: "" with "Width" gives "Width", "A" with "B" gives "A".
            string name = this.Name == mergeWith.Name ? this.Name : (this.Name.Length == 0 ? mergeWith.Name : this.Name);
            // This side's external source wins unless it is null, in which case mergeWith's is
            // used.
            StyleMargins2DExtended resultExternal = (this.externalValue == mergeWith.externalValue ? (StyleMargins2DExtended)this.externalValue :
                (this.externalValue == null ? (StyleMargins2DExtended)mergeWith.externalValue :
                (StyleMargins2DExtended)this.externalValue));

            if (this.IsLocal || mergeWith.IsLocal)
            {
                // When both sides are local, this side's value is taken.
                Margins2DExtended local = this.IsLocal ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();

                // The branches avoid passing a null parent or null source to a constructor that
                // takes one.
                if (parent != null && resultExternal != null)
                    return new StyleMargins2DExtended(name, parent, local, resultExternal);
                else if (parent != null)
                    return new StyleMargins2DExtended(name, parent, local);
                else
                    return (resultExternal != null) ? new StyleMargins2DExtended(name, local, resultExternal) : new StyleMargins2DExtended(name, local);
            }

            if (parent != null && resultExternal != null)
                return new StyleMargins2DExtended(name, parent, resultExternal);
            else if (parent != null)
                return new StyleMargins2DExtended(name, parent);
            else if (resultExternal != null)
                return new StyleMargins2DExtended(name, resultExternal);
            else
                return new StyleMargins2DExtended(name);
        }

        [Hookable(false), Recordable(false)]
        object IBasicTypeStyleProperty.DefaultLocalValue
        {
            // Margins2DExtended.Empty, which DefaultValue also returns.
            get { return StyleMargins2DExtended.DefaultValue; }
        }

        [System.ComponentModel.Browsable(false), Hookable(false)]
        public Margins2DExtended Current
        {
            get { return base.Current as Margins2DExtended; }
        }

        [Hookable(false), Recordable(false)]
        public static Margins2DExtended DefaultValue
        {
            get { return Margins2DExtended.Empty; }
        }

        [System.ComponentModel.Browsable(false), Hookable(false)]
        public new Margins2DExtended External
        {
            get { return (Margins2DExtended)base.External; }
        }

        [System.ComponentModel.Browsable(false), Hookable(false)]
        public new Margins2DExtended Local
        {
            get { return (Margins2DExtended)base.Local; }
            set { base.Local = value; }
        }

        public new void SetExternalSource(StyleMargins2DExtended external, bool keepLocalValue)
        {
            base.SetExternalSource((BaseStyleReferenceType)external, keepLocalValue);
        }

        public static implicit operator Margins2DExtended(StyleMargins2DExtended obj)
        {
            // A null property throws instead of converting to a null margins value.
            if (obj == null) throw new ArgumentNullException("obj");
            return obj.Current;
        }
    }
}
