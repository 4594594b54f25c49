using System;
using System.Collections;
using System.Drawing;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///		Encapsulates a System.Drawing.Color value.
	/// </summary>
	public sealed class StyleTextColor : BaseStyleProperty, IBasicTypeStyleProperty
	{
		#region Constructors and Destructor

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		public StyleTextColor(string name) : base(name)
		{
			// A new property starts with no external source and not local, so Current returns
			// Black until a local value or a source is assigned.
			this.local = StyleTextColor.DefaultValue;
			this.isLocal = false;
			// InitializationCompleted is set last in every constructor, after the fields are in
			// place.
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		public StyleTextColor(string name, BaseStyleProperty parent) : base(name, parent)
		{
			this.local = StyleTextColor.DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="external">The external sender of this property</param>
		public StyleTextColor(string name, StyleTextColor external) : base(name)
		{
			// The constructors that take a source reject null. A property without a source uses
			// the overloads without it.
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = StyleTextColor.DefaultValue;
			this.external = external;
			this.isLocal = false;
			// This must follow the assignment of external. It only has an effect when Root is a
			// Style.
			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="local">The local value to use from now</param>
		public StyleTextColor(string name, Color local) : base(name)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="external">The external sender of this property</param>
		public StyleTextColor(string name, BaseStyleProperty parent, StyleTextColor external) : base(name, parent)
		{
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = StyleTextColor.DefaultValue;
			this.external = external;
			this.isLocal = false;
			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="local">The local value to use from now</param>
		public StyleTextColor(string name, BaseStyleProperty parent, Color local) : base(name, parent)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="local">The local value to use from now</param>
		/// <param name="external">The external sender of this property</param>
		public StyleTextColor(string name, Color local, StyleTextColor external) : base(name)
		{
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = local;
			this.external = external;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleTextColor
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="local">The local value to use from now</param>
		/// <param name="external">The external sender of this property</param>
		public StyleTextColor(string name, BaseStyleProperty parent, Color local, StyleTextColor external) : base(name, parent)
		{
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = local;
			this.external = external;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

        #endregion

        #region Overridden & Private Members

        #region Data

        /// <summary>
        /// This is used as a set of dependant instances. The value true is never read.
        /// </summary>
        private Hashtable dependants;
		private StyleTextColor external;
		private bool isLocal;
		private Color local;

        #endregion

        #region Behavior

        /// <summary>
        ///		Clears the local value
        /// </summary>
		public override void ClearLocalValue()
		{
			// Color equality also compares the name and known-colour state, so Color.Black and an
			// ARGB-built opaque black count as different here and in every other comparison.
			if(this.isLocal == true || this.local!=StyleTextColor.DefaultValue)
			{
                // If we have no external OR Our current value differs from external value then raise value changing flag
                bool raiseEvent = this.external != null && (this.external.Current != this.local) || this.external == null && (this.local != StyleTextColor.DefaultValue);

				if(raiseEvent == true)
				{
					this.RaiseValueChangingEvent(this);
				}

				if(this.isLocal == true)
				{
					// The property is put back in the source's dependants, from which the Local
					// setter removed it.
					this.HookExternalSourceEvents();
				}

				// Resetting to Black means a later fallback with no source yields the default and
				// not the old colour.
				this.local = StyleTextColor.DefaultValue;
				this.isLocal = false;

				if(raiseEvent == true)
				{
					this.RaiseValueChangedEvent(this);
				}
			}
		}

        /// <summary>
        ///		Called when property value has changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Bubble event into any dependants unless deserializing
            if (this.Deserializing == false && this.dependants != null)
            {
                // Hashtable enumeration throws if the table changes, so dependants must not hook
                // or unhook on this source during the loop. The base handler runs before the
                // dependants are told.
                foreach (Object obj in this.dependants.Keys)
                {
                    ((StyleTextColor)obj).OnExternalSourceValueChanged(this, e);
                }
            }
        }


        /// <summary>
        ///		Called when property value is about to change
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
        {
            // Bubble event into any dependants unless deserializing
            if (this.Deserializing == false && this.dependants != null)
            {
                // Dependants hear "changing" before this property's own handlers, the reverse of
                // the order in OnValueChanged.
                foreach (Object obj in this.dependants.Keys)
                {
                    ((StyleTextColor)obj).OnExternalSourceValueChanging(this, e);
                }
            }

            base.OnValueChanging(e);
        }

        #endregion

        #endregion

        #region Member Methods

        /// <summary>
        ///		Make a copy of the property
        /// </summary>
        /// <returns>A copy</returns>
        public override Object Clone()
		{
			// Create a new property with same name
			StyleTextColor newProperty = null;
			if(this.Parent == null)
			{
				// The copy starts without a source. CopyValue then brings over the external, value
				// and local flag.
				newProperty = new StyleTextColor(this.Name);
			}
			else
			{
				newProperty = new StyleTextColor(this.Name, this.Parent);
			}
			
			// And assign same value as our own
			this.CopyValue(newProperty);
			return newProperty;
		}

		/// <summary>
		///		Clone the current value
		/// </summary>
		/// <returns>A copy of the current value</returns>
		public Color CloneCurrentValue()
		{
			Color clonedValue = this.Current;

			return clonedValue;
		}

        /// <summary>
        ///		Copy value
        /// </summary>
		/// <param name="copyTo">The property to make a copy</param>
		public void CopyValue(StyleTextColor copyTo)
		{
			// Raise event if current value differs
			bool raiseEvent = this.Current != copyTo.Current;

			// This is decided before any field changes, using the old Current of copyTo.
			if(raiseEvent == true)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}
			
			// Copy all values - consider whether copyTo is local or not
			if(copyTo.external != this.external)
			{
				if(copyTo.IsLocal == false)
				{
					// copyTo.IsLocal still holds the old flag here. The unhook must use the old
					// source before it is overwritten.
					copyTo.UnhookExternalSourceEvents();
				}

				copyTo.external = this.external;

				if(copyTo.IsLocal == false)
				{
					copyTo.HookExternalSourceEvents();
				}
			}
			
			copyTo.local = this.local;		

			// Finally, update local/not-local
			if(copyTo.isLocal != isLocal)
			{
				// The flag changes after external is settled, so the hook or unhook targets the
				// new source.
				copyTo.isLocal = isLocal;

				if(copyTo.IsLocal == true)
				{
					copyTo.UnhookExternalSourceEvents();
				}
				else
				{
					copyTo.HookExternalSourceEvents();
				}
			}
			
			if(raiseEvent == true)
			{
				copyTo.RaiseValueChangedEvent(copyTo);
			}
		}

		Object IBasicTypeStyleProperty.CloneCurrentValue()
		{
			return (Object)this.CloneCurrentValue();
		}

		/// <summary>
		///		Free up resources
		/// </summary>
		public override void Dispose()
		{
			try
			{
				// Repeated calls skip the unhook. base.Dispose in finally always runs.
				if(this.Disposed == false)
				{
					// Unhook from external source
					if(this.IsLocal == false)
					{
						this.UnhookExternalSourceEvents();
					}

					// Release references
					this.external = null;
                    this.dependants = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		private void HookExternalSourceEvents()
		{
			/** 
			 *	Clients should not be hooking into source to catch value changed events
			 *	when property are part of styles because styles are not related to visual changes
			 *	and should be treated as "the state of the object", not as a visual impact.
			 */
            if (this.external != null && this.Root is Style)
            {
                // Bubbling is wired only when Root is a Style. Elsewhere, changes to the source
                // are not forwarded. Dependants is null on a disposed source.
                this.external.Dependants[this] = true;
            }
		}

		/// <summary>
		///		Must assign value from providing source
		/// </summary>
		/// <param name="replaceCurrentLocalValue">Replace the local value as well</param>
		public override void Localize(Boolean replaceCurrentLocalValue)
		{
			// With false, a property that is already local keeps its colour.
			if(replaceCurrentLocalValue == true || this.IsLocal == false)
			{
                // Start from default value
				Color newValue = StyleTextColor.DefaultValue;

                // If external avaialble use its current value
				if(this.external != null)
				{
					// Without a source, Black is frozen in. Going through Local raises events and
					// unhooks.
					newValue = (Color)this.external.CloneCurrentValue();
				}

                // Assign local value
                this.Local = newValue;
			}
		}

		/// <summary>
		///		Merge two properties together
		/// </summary>
		/// <param name="mergeWith">The other property to merge with</param>
		/// <param name="parent">the parent of this property</param>
		/// <returns>a new property value</returns>
		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			// A mergeWith of another type throws InvalidCastException. A null one throws on Name
			// below.
			return this.Merge((StyleTextColor)mergeWith, parent);
		}

		/// <summary>
		///		Merge two properties together
		/// </summary>
		/// <param name="mergeWith">The other property to merge with</param>
		/// <param name="parent">the parent of this property</param>
		/// <returns>a new property value</returns>
		public StyleTextColor Merge(StyleTextColor mergeWith, BaseStyleProperty parent)
		{
            // A non-empty name on this side wins. For example, "" and "Caption" give "Caption",
            // and "Title" and "Caption" give "Title".
            String newName = (this.Name == mergeWith.Name) ? this.Name : (this.Name.Length == 0) ? mergeWith.Name : this.Name;
            // This side's source wins unless it is null.
            StyleTextColor newExternal = (this.external == mergeWith.external) ? this.external : (this.external == null) ? mergeWith.external : this.external;

			// Are we representing two local styles?
			if(this.IsLocal == true || mergeWith.IsLocal == true)
			{
                // Take either locals or currents, users becomes aware by checking IsLocal flag on result property
                Color newLocal = (this.IsLocal == true) ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();

                // Construct a property with local value
                if (parent != null && newExternal != null)
				{
					// The result keeps the source so that clearing its local value
					// later falls back to it.
					return new StyleTextColor(newName, parent, newLocal, newExternal);
				}
				else
				if(parent != null)
				{
					return new StyleTextColor(newName, parent, newLocal);
				}
				else
				{
					return (newExternal != null) ? new StyleTextColor(newName, newLocal, newExternal) : new StyleTextColor(newName, newLocal);
				}
			}

			// Are we working on external styles?
			if(parent != null && newExternal != null)
			{
				return new StyleTextColor(newName, parent, newExternal);
			}
			else
			if(parent != null)
			{
				return new StyleTextColor(newName, parent);
			}
			else
			{
				return (newExternal != null) ? new StyleTextColor(newName, newExternal) : new StyleTextColor(newName);
			}
		}

        /// <summary>
        ///		Bubbles changed external into this property
        /// </summary>
        /// <param name="sender">Typically the source object, but could also be a bubbled up source</param>
        /// <param name="e">event arguments containing source that raised value changed event</param>
        private void OnExternalSourceValueChanged(Object sender, StylePropertyValueChangedEventArgs e)
		{
			// Any "natural" event from external?
			if(sender == this.external && this.IsLocal == false)
			{
				// Notify clients
				this.RaiseValueChangedEvent(e.Source);
			}
		}

        /// <summary>
        ///		Bubbles changing external into this property
        /// </summary>
        /// <param name="sender">Typically the source object, but could also be a bubbled up source</param>
        /// <param name="e">event arguments containing source that raised value changing event</param>
        private void OnExternalSourceValueChanging(Object sender, StylePropertyValueChangedEventArgs e)
		{
			// Any "natural" event from external?
			if(sender == this.external && this.IsLocal == false)
			{
				// Notify clients
				this.RaiseValueChangingEvent(e.Source);
			}
		}
		
		/// <summary>
		///		Implicit conversion into current value
		/// </summary>
		/// <param name="obj">Object to convert</param>
		/// <returns>the value converted</returns>
		public static implicit operator Color(StyleTextColor obj) 
		{
			// A null property throws instead of converting to Black.
			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			return obj.Current;
		}

		/// <summary>
		///		Set the external source
		/// </summary>
		/// <param name="external">The external source</param>
		/// <param name="keepLocalValue">Wheter or not to change local or current value</param>
		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			// With `as`, a property of another type becomes null, which clears the source.
			this.SetExternalSource(external as StyleTextColor, keepLocalValue);
		}

		/// <summary>
		///		Set the external source
		/// </summary>
		/// <param name="external">The external source</param>
		/// <param name="keepLocalValue">Wheter or not to change local or current value</param>
		public void SetExternalSource(StyleTextColor external, bool keepLocalValue)
		{
			// Changed current value?
			bool raiseEvent = (this.IsLocal == true && keepLocalValue == false) || (this.external != external && this.IsLocal == false);

			if(raiseEvent == true)
			{
				// Change events are deferred during the swap. The finally block releases them even
				// if ClearLocalValue throws.
				this.DelayValueChangedEvent(true, true);
			}

			try
			{

				// Replace external source if local or not
				if(this.external != external)
				{
					// Unhook required?
					if(this.IsLocal == false)
					{
						// This unhooks from the old source before it is replaced. A local property
						// is not registered.
						this.UnhookExternalSourceEvents();
					}
						
					this.external = external;

					// Hook required?
					if(this.IsLocal == false)
					{
						this.HookExternalSourceEvents();
					}
				}

				// Clear local value?
				if(keepLocalValue == false)
				{
					// Current then follows the new source, or Black when external is null.
					this.ClearLocalValue();
				}
			}
			finally
			{
				if(raiseEvent == true)
				{
					this.DelayValueChangedEvent(false, true);
				}
			}
		}

		private void UnhookExternalSourceEvents()
		{
            // When unhooking from external we should remove us from external inspector list
            if (this.external != null && this.external.dependants != null && this.Root is Style)
            {
                // The dependants table is lazy, so it may not exist on the source.
                this.external.dependants.Remove(this);
            }
		}

		#endregion

		#region Properties

		Object IBasicTypeStyleProperty.Current 
		{
			get
			{
				return this.Current;
			}
		}

		[Recordable(false)]
		[Hookable(false)]
		Object IBasicTypeStyleProperty.DefaultLocalValue 
		{
			get
			{
				return StyleTextColor.DefaultValue;
			}
		}

		Object IBasicTypeStyleProperty.External 
		{
			get
			{
				return this.External;
			}
		}

		Object IBasicTypeStyleProperty.Local 
		{
			get
			{
				return this.Local;
			}
			set
			{
				// Unboxing another type throws InvalidCastException. Null throws
				// NullReferenceException.
				this.Local = (Color)value;
			}
		}

		/// <summary>
		///		Gets the current value (local or external depending on setting)
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Color Current
		{
			get
			{
				// A local colour always wins, even when a source is set.
				if(this.isLocal == true)
				{
					return this.local;
				}

				// May return an unassigned value, so return local
				if(this.external == null)
				{
					// Without a source, this returns the stored colour, normally Black.
					return this.local;
				}

				// Return sender value
				return this.external.Current;
			}
		}

		/// <summary>
		///		The default value of this property
		/// </summary>
		public static Color DefaultValue 
		{
			get
			{
				return System.Drawing.Color.Black;
			}
		}

		/// <summary>
		///		Gets the dependants of this property *internal use*
		/// </summary>
		private Hashtable Dependants
		{
			get
			{
				// Lazy initialization
				if(this.dependants == null && this.Disposed == false)
				{
					// The table is not recreated after disposal, so null is returned then.
					this.dependants = new Hashtable();
				}

				return this.dependants;
			}
		}


		/// <summary>
		///		Gets the external value or exception if no sender is assigned
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Color External 
		{
			get
			{
				if(this.external == null)
				{
					// This throws when no source is set. Use Current for a value that always
					// exists.
					throw new NullReferenceException("External sender for style property is not assigned!");
				}

				return this.external.Current;
			}
		}

		/// <summary>
		///		Whether or not to use local value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Boolean IsLocal
		{
			get
			{
				return this.isLocal;
			}
		}

		/// <summary>
		///		Gets/sets the local value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Color Local 
		{
			get
			{
				return this.local;
			}
			set
			{
				// Switching to local always raises events. Assigning an equal colour while already
				// local does not.
				if(this.isLocal==false || this.local!=value)
				{
					this.RaiseValueChangingEvent(this);

					if(this.isLocal == false)
					{
						// The property stops receiving forwarded events from the source.
						this.UnhookExternalSourceEvents();
					}

					this.local = value;
					this.isLocal = true;

					this.RaiseValueChangedEvent(this);
				}
			}
		}

		#endregion
	}
}
