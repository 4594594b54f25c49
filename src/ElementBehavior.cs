/*
 * Stores an element's interactive behaviour settings in a property bag that keeps only entries
 * whose values differ from the defaults. The static constructor registers every property once,
 * keeping the hash code each property is looked up by. It also builds a table that maps codes
 * generated from a name string to codes generated from the type. MapFixedSizeHashCode consults
 * that table before deferring to the base bag. Each getter returns a fixed default when its entry
 * is absent. Each setter writes only if the entry already exists or the value differs from that
 * default, so assigning a default to an empty bag stores nothing. ElementBehaviorChangedEventArgs
 * carries the element whose behaviour changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    public class ElementBehaviorChangedEventArgs : EventArgs
    {
        private Element element;
        public ElementBehaviorChangedEventArgs(Element element)
        {
            this.element = element;
        }

        [Description("The Element that had a behavior change.")]
        public Element Element 
        { 
            get
            { 
                return element; 
            }
        }
    }

    public sealed class ElementBehavior : PropertyBag, ICloneable
    {
        /// <summary>
        /// Keys returned by RegisterProperty; every getter and setter below indexes the bag with
        /// one of these.
        /// </summary>
        private static readonly int CanGluePropertyHashCode;
        private static readonly int CanSnapPropertyHashCode;
        private static readonly int ConnectorRoutingPropertyHashCode;
        private static readonly int CursorPropertyHashCode;
        private static readonly int DynamicGuidesPropertyHashCode;
        /// <summary>
        /// Maps hash codes generated from the string name to those generated from the type. It is
        /// filled once in the static constructor and read under a lock.
        /// </summary>
        private static Hashtable propertyHashMapping;
        private static readonly int ProtectionPropertyHashCode;
        private static readonly int ResizeChildrenPropertyHashCode;
        private static readonly int ResizeInGroupPropertyHashCode;
        private static readonly int ShowInNormalStatePropertyHashCode;
        private static readonly int ShowInSelectedStatePropertyHashCode;

        [Description("Constructor.")]
        static ElementBehavior()
        {
            CanGluePropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "CanGlue", typeof(bool), false, true);
            CanSnapPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "CanSnap", typeof(bool), false, true);
            ConnectorRoutingPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "ConnectorRouting", typeof(ConnectorRouting), false, true);
            CursorPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "Cursor", typeof(CursorStyle), false, true);
            DynamicGuidesPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "DynamicGuides", typeof(bool), false, true);
            // The table must exist before the lock and loop below; none of the registrations above
            // or below use it.
            propertyHashMapping = new Hashtable();
            ProtectionPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "Protection", typeof(Protection), false, true);
            ResizeChildrenPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "ResizeChildren", typeof(ResizeChildren), false, true);
            ResizeInGroupPropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "ResizeInGroup", typeof(ResizeInGroup), false, true);
            ShowInNormalStatePropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "ShowInNormalState", typeof(ShowElementAttributes), false, true);
            ShowInSelectedStatePropertyHashCode = RegisterProperty(typeof(ElementBehavior),
                "ShowInSelectedState", typeof(ShowElementAttributes), false, true);

            // These are the same ten names registered above. Each is mapped from its name-string
            // code to its type code.
            string[] propertyNames = new string[] { "Protection", "ShowInNormalState", 
                "ShowInSelectedState", "ConnectorRouting", "ResizeInGroup", "ResizeChildren",
                "CanSnap", "CanGlue", "DynamicGuides", "Cursor" };
            lock (propertyHashMapping)
            {
                foreach (string propertyName in propertyNames)
                {
                    // Hashtable.Add throws on a duplicate key, so a repeated name here would make
                    // the static constructor fail.
                    propertyHashMapping.Add(
                        GeneratePropertyHashCode("IxdaLio.ElementBehavior", propertyName),
                        GeneratePropertyHashCode(typeof(ElementBehavior), propertyName));
                }
            }
        }
        public ElementBehavior() : base(true)
        {
        }

        [Description("Constructor.")]
        private ElementBehavior(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        /// <summary>
        /// With partialOK, any shared flag counts; otherwise every requested flag must be set.
        /// Example: with stored flags A|B and a request for A|C, partial gives true and full gives
        /// false. A request of Protection.None gives false for partial and true for full.
        /// </summary>
        public bool CheckProtection(Protection protection, bool partialOK)
        {
            if (partialOK)
            {
                return ((Protection & protection) != Protection.None);
            }
            return ((Protection & protection) == protection);
        }

        [Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
        protected override int MapFixedSizeHashCode(int hashCode)
        {
            // Codes missing from the table fall through to the base mapping.
            lock (propertyHashMapping)
            {
                if (propertyHashMapping.ContainsKey(hashCode))
                {
                    return (int)propertyHashMapping[hashCode];
                }
            }
            return base.MapFixedSizeHashCode(hashCode);
        }
        [Description("Specifies if other elements can glue to this element."), Recordable(true)]
        public bool CanGlue
        {
            get
            {
                // An absent entry reads as true. The setter stores only false, or a value when the
                // entry already exists, so setting true on an empty bag leaves it empty while
                // still reading true.
                return !Contains(CanGluePropertyHashCode) || (bool)this[CanGluePropertyHashCode];
            }
            set
            {
                if (Contains(CanGluePropertyHashCode) || !value)
                {
                    this[CanGluePropertyHashCode] = value;
                }
            }
        }
        [Description("Specifies whether the element can snap to grid, ruler, guides or other elements when it is moved interactively."), Recordable(true)]
        public bool CanSnap
        {
            get
            {
                // Same default-true storage rule as CanGlue.
                return !Contains(CanSnapPropertyHashCode) || (bool)this[CanSnapPropertyHashCode];
            }
            set
            {
                if (Contains(CanSnapPropertyHashCode) || !value)
                {
                    this[CanSnapPropertyHashCode] = value;
                }
            }
        }
        [Description("Defines what happens when an element lies in the way of a connector."), Recordable(true)]
        public ConnectorRouting ConnectorRouting
        {
            get
            {
                if (Contains(ConnectorRoutingPropertyHashCode))
                {
                    return (ConnectorRouting)this[ConnectorRoutingPropertyHashCode];
                }
                // The default is RouteAround, and that value is stored only when an entry already
                // exists.
                return ConnectorRouting.RouteAround;
            }
            set
            {
                if (Contains(ConnectorRoutingPropertyHashCode) || (value != ConnectorRouting.RouteAround))
                {
                    this[ConnectorRoutingPropertyHashCode] = value;
                }
            }
        }
        [Description("Specifies the style of the cursor displayed when the mouse hovers over the element."), Recordable(true)]
        public CursorStyle Cursor
        {
            get
            {
                if (Contains(CursorPropertyHashCode))
                {
                    return (CursorStyle)this[CursorPropertyHashCode];
                }
                // CursorStyle.Default is the implicit value and is not stored on an empty bag.
                return CursorStyle.Default;
            }
            set
            {
                if (Contains(CursorPropertyHashCode) || (value != CursorStyle.Default))
                {
                    this[CursorPropertyHashCode] = value;
                }
            }
        }
        [Description("Specifies if dynamic guides will be built  for this element. Dynamic guides help to align the position of elements during interactive move operations."), Recordable(true)]
        public bool DynamicGuides
        {
            get
            {
                // Unlike CanGlue and CanSnap, this defaults to false when absent.
                return Contains(DynamicGuidesPropertyHashCode) && (bool)this[DynamicGuidesPropertyHashCode];
            }
            set
            {
                // The non-short-circuit | evaluates Contains in every case; the outcome matches
                // ||, so the value is stored when true or when an entry already exists.
                if (Contains(DynamicGuidesPropertyHashCode) | value)
                {
                    this[DynamicGuidesPropertyHashCode] = value;
                }
            }
        }
        [Description("Set of flags that specify what element properties will be protected from being modified."), Recordable(true)]
        public Protection Protection
        {
            get
            {
                if (Contains(ProtectionPropertyHashCode))
                {
                    return (Protection)this[ProtectionPropertyHashCode];
                }
                // Protection.None is the implicit value and is not stored on an empty bag;
                // CheckProtection reads through this getter.
                return Protection.None;
            }
            set
            {
                if (Contains(ProtectionPropertyHashCode) || (value != Protection.None))
                {
                    this[ProtectionPropertyHashCode] = value;
                }
            }
        }
        [Description("Determines how a group modifies owned element's location and size when the group is resized. This behavior is applied only to elements for which the ElementBehavior.ResizeInGroup property is set to UseParentSettings. Only applicable when the element represents a group."), Recordable(true)]
        public ResizeChildren ResizeChildren
        {
            get
            {
                if (Contains(ResizeChildrenPropertyHashCode))
                {
                    return (ResizeChildren)this[ResizeChildrenPropertyHashCode];
                }
                // The default is Scale, which is not stored on an empty bag.
                return ResizeChildren.Scale;
            }
            set
            {
                if (Contains(ResizeChildrenPropertyHashCode) || (value != ResizeChildren.Scale))
                {
                    this[ResizeChildrenPropertyHashCode] = value;
                }
            }
        }
        [Description("Specifies the element's behavior when its parent group is resized. An element may choose to resize with the group or to only change its position when the group is resized. If UseParentSettings is true then the group's ElementBehavior.ResizeChildren value is used to determine the element's ResizeInGroup behavior."), Recordable(true)]
        public ResizeInGroup ResizeInGroup
        {
            get
            {
                if (Contains(ResizeInGroupPropertyHashCode))
                {
                    return (ResizeInGroup)this[ResizeInGroupPropertyHashCode];
                }
                // The default is UseParentSettings, which is not stored on an empty bag.
                return ResizeInGroup.UseParentSettings;
            }
            set
            {
                if (Contains(ResizeInGroupPropertyHashCode) || (value != ResizeInGroup.UseParentSettings))
                {
                    this[ResizeInGroupPropertyHashCode] = value;
                }
            }
        }
        [Description("Set of flags that specify what element attributes are displayed when the element is in its normal state."), Recordable(true)]
        public ShowElementAttributes ShowInNormalState
        {
            get
            {
                if (Contains(ShowInNormalStatePropertyHashCode))
                {
                    return (ShowElementAttributes)this[ShowInNormalStatePropertyHashCode];
                }
                // In the normal state only ConnectionPoints is shown by default.
                return ShowElementAttributes.ConnectionPoints;
            }
            set
            {
                if (Contains(ShowInNormalStatePropertyHashCode) || (value != ShowElementAttributes.ConnectionPoints))
                {
                    this[ShowInNormalStatePropertyHashCode] = value;
                }
            }
        }
        [Description("Set of flags that specify what element attributes are displayed when the element is in its selected state."), Recordable(true)]
        public ShowElementAttributes ShowInSelectedState
        {
            get
            {
                if (Contains(ShowInSelectedStatePropertyHashCode))
                {
                    return (ShowElementAttributes)this[ShowInSelectedStatePropertyHashCode];
                }
                // In the selected state All is shown by default; storage follows the same rule as
                // the other properties.
                return ShowElementAttributes.All;
            }
            set
            {
                if (Contains(ShowInSelectedStatePropertyHashCode) || (value != ShowElementAttributes.All))
                {
                    this[ShowInSelectedStatePropertyHashCode] = value;
                }
            }
        }
    }
}
