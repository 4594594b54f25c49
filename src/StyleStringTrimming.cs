using System;
using System.Collections;
using System.Drawing;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///		Encapsulates a System.Drawing.StringTrimming value.
	/// </summary>
	public sealed class StyleStringTrimming : BaseStyleProperty, IBasicTypeStyleProperty
	{
		#region Constructors and Destructor

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		public StyleStringTrimming(string name) : base(name) 
		{
			// A new property starts with no external source and not local, so Current returns
			// DefaultValue until a local value or a source is assigned.
			this.local = StyleStringTrimming.DefaultValue;
			this.isLocal = false;
			// InitializationCompleted is set last in every constructor, after the fields are in
			// place.
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		public StyleStringTrimming(string name, BaseStyleProperty parent) : base(name, parent)
		{
			this.local = StyleStringTrimming.DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="external">The external sender of this property</param>
		public StyleStringTrimming(string name, StyleStringTrimming external) : base(name)
		{
			// The constructors that take an external source reject null. A property without a
			// source is built through the overloads without that parameter.
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = StyleStringTrimming.DefaultValue;
			this.external = external;
			this.isLocal = false;
			// Registration needs this.external, so it must come after the assignment above. It
			// only has an effect when Root is a Style.
			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="local">The local value to use from now</param>
		public StyleStringTrimming(string name, StringTrimming local) : base(name)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="external">The external sender of this property</param>
		public StyleStringTrimming(string name, BaseStyleProperty parent, StyleStringTrimming external) : base(name, parent)
		{
			if(external==null)
			{
				throw new ArgumentNullException("external");
			}

			this.local = StyleStringTrimming.DefaultValue;
			this.external = external;
			this.isLocal = false;
			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="local">The local value to use from now</param>
		public StyleStringTrimming(string name, BaseStyleProperty parent, StringTrimming local) : base(name, parent)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="local">The local value to use from now</param>
		/// <param name="external">The external sender of this property</param>
		public StyleStringTrimming(string name, StringTrimming local, StyleStringTrimming external) : base(name)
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
		///		Initializes a new instance of StyleStringTrimming
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <param name="parent">The parent of this property</param>
		/// <param name="local">The local value to use from now</param>
		/// <param name="external">The external sender of this property</param>
		public StyleStringTrimming(string name, BaseStyleProperty parent, StringTrimming local, StyleStringTrimming external) : base(name, parent)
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

        #region Data

        /// <summary>
        /// This is used as a set keyed by the dependant instance. The stored value is always true
        /// and is never read.
        /// </summary>
        private Hashtable dependants;
		private StyleStringTrimming external;
		private bool isLocal;
		private StringTrimming local;

		#endregion

		#region Behavior

		/// <summary>
		///		Clears the local value
		/// </summary>
		public override void ClearLocalValue()
		{
			// This is a no-op when the property is already non-local and still holds DefaultValue.
			if(this.isLocal || this.local!=StyleStringTrimming.DefaultValue)
			{
                // If we have no external OR Our current value differs from external value then raise value changing flag
                bool raiseEvent = this.external != null && (this.external.Current != this.local) || this.external == null && (this.local != StyleStringTrimming.DefaultValue);

				// Events are raised only when Current will actually change. Current moves to
				// external.Current, or to DefaultValue when there is no source. For example, local
				// Ellipsis with no source raises events; local Character with no source does not.
				if(raiseEvent == true)
				{
					this.RaiseValueChangingEvent(this);
				}

				if(this.isLocal == true)
				{
					// The Local setter removed this property from the source's dependants, so it
					// is put back here to receive bubbled events again.
					this.HookExternalSourceEvents();
				}

				// The stored local value is reset to DefaultValue, so a later fallback to local
				// (no source) yields DefaultValue and not the old value.
				this.local = StyleStringTrimming.DefaultValue;
				this.isLocal = false;

				if(raiseEvent == true)
				{
					RaiseValueChangedEvent(this);
				}
			}
		}

		/// <summary>
		///		Make a copy of the property
		/// </summary>
		/// <returns>A copy</returns>
		public override Object Clone()
		{
            StyleStringTrimming newProperty = null;

            // Create a new property with same name
            if (this.Parent == null)
			{
				// The copy is created without a source. CopyValue then brings over the external,
				// local value and flag, so the copy ends up with the same Current.
				newProperty = new StyleStringTrimming(this.Name);
			}
			else
			{
				newProperty = new StyleStringTrimming(this.Name, this.Parent);
			}
			
            // And assign same value as our own
			this.CopyValue(newProperty);
			return newProperty;
		}

		/// <summary>
		///		Clone the current value
		/// </summary>
		/// <returns>A copy of the current value</returns>
		public StringTrimming CloneCurrentValue()
		{
			StringTrimming clonedValue = this.Current;

			return clonedValue;
		}

        /// <summary>
        ///		Copy value
        /// </summary>
		/// <param name="copyTo">The property to make a copy</param>
		public void CopyValue(StyleStringTrimming copyTo)
		{
			// Raise event if current value differs
			bool raiseEvent = this.Current != copyTo.Current;

			// The comparison is made before any field changes, so it compares the old and new
			// Current of copyTo.
			if(raiseEvent == true)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			// Copy all values - consider whether copyTo is local or not
			if(copyTo.external != this.external)
			{
				if(copyTo.IsLocal == false)
				{
					// copyTo.IsLocal still holds the old flag here. The unhook has to run while
					// copyTo.external is still the old source, otherwise the old source keeps a
					// stale dependant.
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
				// The flag changes only after external is settled, so the hook or unhook below
				// acts on the new source.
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
				// The Disposed guard makes repeated calls skip the unhook. base.Dispose in finally
				// runs even if the unhook throws.
				if(this.Disposed == false)
				{
					// Unhook from external source
					if(this.IsLocal == false)
					{
						// A local property is not in the source's dependants (the Local setter
						// removed it), so only a non-local one is unhooked.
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
                // Bubbling is wired only for properties whose Root is a Style. Anywhere else the
                // source never notifies this property. The Dependants getter returns null once the
                // source is disposed.
                this.external.Dependants[this] = true;
            }
		}

		/// <summary>
		///		Must assign value from providing source
		/// </summary>
		/// <param name="replaceCurrentLocalValue">Replace the local value as well</param>
		public override void Localize(Boolean replaceCurrentLocalValue)
		{
			// With false, an existing local value is kept. Only a property that currently inherits
			// gets frozen to its inherited value.
			if(replaceCurrentLocalValue == true || this.IsLocal == false)
			{
                // Start from default value
				StringTrimming newValue = StyleStringTrimming.DefaultValue;

                // If external avaialble use its current value
                if (this.external != null)
				{
					// Without a source, the value frozen in is DefaultValue. Assigning through
					// Local raises the change events and unhooks from the source.
					newValue = (StringTrimming)this.external.CloneCurrentValue();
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
			// A mergeWith of another type throws InvalidCastException here. A null one throws on
			// mergeWith.Name below.
			return this.Merge((StyleStringTrimming)mergeWith, parent);
		}

		/// <summary>
		///		Merge two properties together
		/// </summary>
		/// <param name="mergeWith">The other property to merge with</param>
		/// <param name="parent">the parent of this property</param>
		/// <returns>a new property value</returns>
		public StyleStringTrimming Merge(StyleStringTrimming mergeWith, BaseStyleProperty parent)
		{
            // A non-empty name on this side wins. For example, "" merged with "Body" gives "Body",
            // and "Head" merged with "Body" gives "Head".
            String newName = (this.Name == mergeWith.Name) ? this.Name : (this.Name.Length == 0) ? mergeWith.Name : this.Name;
            // This side's source wins unless it is null.
            StyleStringTrimming newExternal = (this.external == mergeWith.external) ? this.external : (this.external == null) ? mergeWith.external : this.external;

			// Are we representing two local styles?
			if(this.IsLocal == true || mergeWith.IsLocal == true)
			{
                // Take either locals or currents, users becomes aware by checking IsLocal flag on result property
                StringTrimming newLocal = (this.IsLocal == true) ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();

				// Construct a property with local value
				if(parent != null && newExternal != null)
				{
					// The result is local, but it still keeps the source so that
					// ClearLocalValue can fall back to it.
					return new StyleStringTrimming(newName, parent, newLocal, newExternal);
				}
				else
				if(parent != null)
				{
					return new StyleStringTrimming(newName, parent, newLocal);
				}
				else
				{
					return (newExternal != null) ? new StyleStringTrimming(newName, newLocal, newExternal) : new StyleStringTrimming(newName, newLocal);
				}
			}

			// Are we working on external styles?
			if(parent != null && newExternal != null)
			{
				return new StyleStringTrimming(newName, parent, newExternal);
			}
			else
			if(parent != null)
			{
				// Without a parent, the parent is dropped from the result. Without a source, it is
				// dropped too.
				return new StyleStringTrimming(newName, parent);
			}
			else
			{
				return (newExternal != null) ? new StyleStringTrimming(newName, newExternal) : new StyleStringTrimming(newName);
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
		///		Called when property value has changed
		/// </summary>
		/// <param name="e"></param>
		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);

			// Bubble event into any dependants unless deserializing
			if(this.Deserializing == false && this.dependants != null)
			{
				// Hashtable enumeration throws if the table changes, so a dependant must not hook
				// or unhook on this source while handling the event. The base handler runs before
				// the dependants are told.
				foreach(Object obj in this.dependants.Keys)
				{
					((StyleStringTrimming)obj).OnExternalSourceValueChanged(this, e);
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
			if(this.Deserializing == false && this.dependants != null)
			{
				// This is the mirror of OnValueChanged: dependants hear "changing" before this
				// property's own handlers run.
				foreach(Object obj in this.dependants.Keys)
				{
					((StyleStringTrimming)obj).OnExternalSourceValueChanging(this, e);
				}
			}

			base.OnValueChanging(e);
		}

		/// <summary>
		///		Implicit conversion into current value
		/// </summary>
		/// <param name="obj">Object to convert</param>
		/// <returns>the value converted</returns>
		public static implicit operator StringTrimming(StyleStringTrimming obj) 
		{
			if(obj == null)
			{
				// Converting a null property throws, not returning DefaultValue.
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
			// With `as`, a property of another type becomes null, which removes the external
			// source instead of throwing.
			this.SetExternalSource(external as StyleStringTrimming, keepLocalValue);
		}

		/// <summary>
		///		Set the external source
		/// </summary>
		/// <param name="external">The external source</param>
		/// <param name="keepLocalValue">Wheter or not to change local or current value</param>
		public void SetExternalSource(StyleStringTrimming external, bool keepLocalValue)
		{
			// Changed current value?
			bool raiseEvent = (this.IsLocal == true && keepLocalValue == false) || (this.IsLocal==false && this.external!=external);

			if(raiseEvent == true)
			{
				// Change events are held back while the source and local value are swapped, and
				// released in finally. This keeps the Delay calls paired even if ClearLocalValue
				// throws.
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
						// The unhook runs against the old source before it is replaced. A local
						// property is not registered, so it is skipped.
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
					// Dropping the local value makes Current follow the new source, or
					// DefaultValue when external is null.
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
                // The dependants table is created lazily, so a source that was never hooked has
                // none to remove from.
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
				return StyleStringTrimming.DefaultValue;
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
				// Unboxing a value of another type throws InvalidCastException. Null throws
				// NullReferenceException.
				this.Local = (StringTrimming)value;
			}
		}

		/// <summary>
		///		Gets the current value (local or external depending on setting)
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public StringTrimming Current
		{
			get
			{
				// A local value always wins, even when a source is set.
				if(this.isLocal == true)
				{
					return this.local;
				}

				// May return an unassigned value, so return local
				if(this.external == null)
				{
					// Without a source, this returns the stored local value. That is DefaultValue
					// unless CopyValue copied in another one.
					return this.local;
				}

				// Return sender value
				return this.external.Current;
			}
		}

		/// <summary>
		///		The default value of this property
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		public static StringTrimming DefaultValue 
		{
			get
			{
				// Constructors, ClearLocalValue and Localize fall back to this value.
				return System.Drawing.StringTrimming.Character;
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
					// The table is not recreated after disposal, so callers on a disposed property
					// get null.
					this.dependants = new Hashtable();
				}

				return this.dependants;
			}
		}


		/// <summary>
		///		Gets the external value or exception if no sender is assigned
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public StringTrimming External 
		{
			get
			{
				if(this.external == null)
				{
					// Reading the inherited value without a source throws. Use Current for a value
					// that always exists.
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
		public StringTrimming Local 
		{
			get
			{
				return this.local;
			}
			set
			{
				// Events fire when switching from inherited to local even if the value is equal,
				// because Current may still change. Reassigning the same local value is silent.
				if(this.isLocal==false || this.local!=value)
				{
					this.RaiseValueChangingEvent(this);

					if(this.isLocal == false)
					{
						// The property stops receiving bubbled events from the source once it
						// holds its own value.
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
