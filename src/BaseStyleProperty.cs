/*
 * Base for style properties that form a parent chain, where each property keeps a name and an
 * optional parent and passes value change notifications up that chain. RaiseValueChangingEvent
 * notifies this property's handlers before its ancestors, while RaiseValueChangedEvent notifies
 * the ancestors first. Both stop at any level whose notifications are delayed or whose
 * initialization, checked up through all ancestors, is not completed. DelayValueChangedEvent keeps
 * a nesting counter, so its calls must come in pairs. Serialization writes a version and the
 * parent, and the name is read back only from archives reporting version 1.0.0.0.
 */
using System;
using IxdaLio.Serialization;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
    [ DefaultEvent( "ValueChanged" ) ]
    public abstract class BaseStyleProperty : IStyleProperty, IHierarchicalObject, ICloneable, IDisposable, IInlineSerialization
    {
        #region Instance variables

        /// <summary>
        /// Nesting depth of DelayValueChangedEvent calls; change notifications on this property are
        /// suppressed while it is above zero.
        /// </summary>
        private int delayValueChangedCount;
        /// <summary>
        /// The deserializing flag for deserialization.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;
        private bool disposed;
        /// <summary>
        /// Holds only this object's own flag; the InitializationCompleted getter also requires
        /// every ancestor's flag.
        /// </summary>
        private bool initializationCompleted;
        private string name;
        private BaseStyleProperty parent;

        #endregion //Instance variables


        #region Events
        /// <summary>
        /// The ValueChanged event will be raised after a property in an object has changed.
        /// The event handler receives an argument of type StylePropertyValueChangedEventArgs containing
        /// data related to this event. The "Source" property of the argument object
        /// specifies which property was changed.
        /// </summary>
        public event StylePropertyValueChangedEventHandler ValueChanged;

        /// <summary>
        /// The ValueChanging event will be raised before a property in an object has changed.
        /// The event handler receives an argument of type StylePropertyValueChangedEventArgs containing
        /// data related to this event. The "Source" property of the argument object
        /// specifies which property was changed.
        /// </summary>
        public event StylePropertyValueChangedEventHandler ValueChanging;

        #endregion //Events


        #region Constructors/destructor

        protected BaseStyleProperty()
        {
            this.name = string.Empty;
            this.parent = null;
        }

        [Description("Constructor.")]
        protected BaseStyleProperty( StructuredDeserializationArchive archive ) : base() {}

        protected BaseStyleProperty(string name)
        {
            this.name = name;
            this.parent = null;
        }

        /// <summary>
        /// Unlike SetParent, this constructor refuses a null parent and throws
        /// ArgumentNullException.
        /// </summary>
        protected BaseStyleProperty(string name, BaseStyleProperty parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            this.parent = parent;

            this.name = name;
        }

        #endregion //Constructors/destructor


        #region Public methods

        /// <summary>
        /// Only the outermost pair of calls produces events, because the counter is checked before
        /// incrementing and after decrementing. For example, two nested delays with raiseEvent true
        /// go 0→1 (ValueChanging raised), then 1→2 (nothing), then 2→1 (nothing), then 1→0
        /// (ValueChanged raised).
        /// </summary>
        public void DelayValueChangedEvent( bool delay, bool raiseEvent )
        {
            if ( raiseEvent && delay ) 
                RaiseValueChangingEvent( this );
            if ( delay ) 
                delayValueChangedCount++;
            else 
                delayValueChangedCount--;
            if ( raiseEvent && !delay ) 
                RaiseValueChangedEvent( this );
        }

        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize( StructuredDeserializationArchive archive )
        {
            int version = archive.ReadVersion( 1, 0, 0, 1 );
            parent = ( archive.ReadObject() as BaseStyleProperty );
            if ( version == DottedVersion.BuildVersion( 1, 0, 0, 0 ) )
                name = archive.ReadString();
        }

        /// <summary>
        /// Repeated calls are harmless; the method only drops the parent reference and does not
        /// dispose the parent.
        /// </summary>
        public virtual void Dispose()
        {
            if ( !disposed )
                parent = null;
            disposed  = true;
        }

        /// <summary>
        /// Walks up from testProperty's parent, so testProperty never counts as its own descendant.
        /// Passing null as parentProperty yields true, because the walk ends at a null parent.
        /// </summary>
        public static bool IsDescendantStyleProperty(IStyleProperty parentProperty, IStyleProperty testProperty)
        {
            IStyleProperty p = (testProperty.Parent as IStyleProperty);

            if (p == parentProperty)
                return true;
            if (p == null)
                return false;

            return IsDescendantStyleProperty(parentProperty, p);
        }
        

        #endregion //Public methods


        #region IBaseStyleProperty methods

        public abstract void ClearLocalValue();

        public abstract object Clone();

        public abstract void Localize( bool replaceCurrentLocalValue );

        public abstract IStyleProperty Merge( IStyleProperty mergeWith, BaseStyleProperty parent );

        public abstract void SetExternalSource( IStyleProperty external, bool keepLocalValue );

        #endregion //IBaseStyleProperty methods


        #region Protected methods

        protected virtual void OnValueChanged( StylePropertyValueChangedEventArgs e )
        {
            // Only this object's Deserializing flag is checked; ancestors reached by the chain
            // walk check their own.
            if ( Deserializing ) 
                return;
            if ( ValueChanged != null )
                ValueChanged( this, e );
        }

        protected virtual void OnValueChanging( StylePropertyValueChangedEventArgs e )
        {
            if ( Deserializing ) 
                return;
            if ( ValueChanging != null )
                ValueChanging( this, e );
        }

        /// <summary>
        /// Notifies ancestors before its own handlers, and passes the original source unchanged so
        /// every level can tell where the change began.
        /// </summary>
        protected void RaiseValueChangedEvent( BaseStyleProperty source )
        {
            if ( IsValueChangedEventDelayed || !InitializationCompleted ) 
                return;

            if ( Parent != null )
                Parent.RaiseValueChangedEvent( source );
            StylePropertyValueChangedEventArgs e = new StylePropertyValueChangedEventArgs( source );
            OnValueChanged( e );
        }

        protected void RaiseValueChangingEvent( BaseStyleProperty source )
        {
            if ( IsValueChangedEventDelayed || !InitializationCompleted ) 
                return;

            // Own handlers run before the ancestors', the reverse of RaiseValueChangedEvent, so
            // ancestors hear ValueChanging last and ValueChanged first.
            StylePropertyValueChangedEventArgs e = new StylePropertyValueChangedEventArgs( source );
            OnValueChanging( e );
            if ( Parent != null )
                Parent.RaiseValueChangingEvent( source );
        }

        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize( StructuredSerializationArchive archive )
        {
            archive.WriteVersion( 1, 0, 0, 1 );
            // Only the version and the parent are written; the name is not part of the current
            // format.
            archive.WriteObject( parent );
        }

        protected void SetName( string name )
        {
            this.name = name;
        }

        protected void SetParent( BaseStyleProperty parent )
        {
            // Accepts null, which makes this property a root; event routing and
            // InitializationCompleted follow the new parent from then on.
            this.parent = parent;
        }

        #endregion //Protected methods


        #region Properties

        [Hookable(false)]
        [Recordable(false)]
        IHierarchicalObject IHierarchicalObject.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Gets or sets the object's deserializing flag.
        /// </summary>
        [ Browsable( false ),
        Description( "The deserializing flag for the object." ) ]
        public bool Deserializing
        {
            get { return deserializing; }
            set { deserializing = value; }
        }

        [ Browsable( false ) ]
        public bool Disposed
        {
            get { return disposed; }
        }

        [Recordable(false)]
        protected bool InitializationCompleted
        {
            get
            {
                // True only if this property and every ancestor up to the root have their flag
                // set; the setter changes this object's flag alone.
                if (!initializationCompleted)
                    return false;
                if (Parent == null)
                    return true;
                return Parent.InitializationCompleted;
            }
            set { initializationCompleted = value; }
        }

        [ Browsable( false ) ]
        public bool IsValueChangedEventDelayed
        {
            get { return delayValueChangedCount > 0; }
        }

        [ Browsable( false ) ]
        public string Name
        {
            get{ return name; }
        }

        /// <summary>
        /// Gets the object's parent style property.
        /// </summary>
        [ Browsable( false ),
        Recordable(false),
        Hookable(false) ]
        public BaseStyleProperty Parent
        {
            get{ return parent; }
        }

        [ Browsable( false ),
        Recordable(false),
        Hookable(false) ]
        public BaseStyleProperty Root
        {
            get
            {
                // Follows Parent links until one is null, so a property without a parent is its
                // own root.
                if (Parent == null)
                    return this;
                else
                    return Parent.Root;
            }
        }
        #endregion //Properties
    }
}
