namespace IxdaLio.DrariRix{
	/// <summary>
	/// It represents a local or external style wrap-mode property. This type is supposed to be used internally, for 
	/// setting the style of elements.
	/// </summary>
	public sealed class StyleWrapMode: BaseStyleProperty, IBasicTypeStyleProperty
	{
		/// <summary>
		/// A list containing dependents which depends on this style property.
		/// </summary>
		private System.Collections.Hashtable dependants;
		/// <summary>
		/// The external wrap mode.
		/// </summary>
		private StyleWrapMode external;
		/// <summary>
		/// A flag indicating whether local value is set or not.
		/// </summary>
		private bool isLocal;
		/// <summary>
		/// The local wrap mode.
		/// </summary>
		private ImageWrapMode local;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		public StyleWrapMode(string name): base(name)
		{
			// The property starts with no local value, so Current falls back to the external
			// value, or to DefaultValue when there is none.
			local = DefaultValue;
			this.isLocal = false;
			// InitializationCompleted is set last in every constructor, after local, isLocal and
			// external are assigned.
			this.InitializationCompleted = true;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public StyleWrapMode(): base("")
		{
			local = DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="parent">The parent style.</param>
		public StyleWrapMode(string name, BaseStyleProperty parent): base(name, parent)
		{
			local = DefaultValue;
			this.isLocal = false;
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="local">The local wrap mode.</param>
		public StyleWrapMode(string name, ImageWrapMode local): base(name)
		{
			// A local value given at construction counts as set, even when it equals DefaultValue.
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="external">The external wrap mode.</param>
		public StyleWrapMode(string name, StyleWrapMode external): base(name)
		{
			if(external == null)
			{
				throw new System.ArgumentNullException("external");
			}

			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;

			// Only properties that have an external source register as its dependants, and then
			// only when Root is a Style.
			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="parent">The parent style.</param>
		/// <param name="local">The local wrap mode.</param>
		public StyleWrapMode(string name, BaseStyleProperty parent, ImageWrapMode local): base(name, parent)
		{
			this.local = local;
			this.isLocal = true;
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="parent">The parent style.</param>
		/// <param name="external">The external wrap mode.</param>
		public StyleWrapMode(string name, BaseStyleProperty parent, StyleWrapMode external): base(name, parent)
		{
			if(external == null)
			{
				throw new System.ArgumentNullException("external");
			}

			this.local = DefaultValue;
			this.external = external;
			this.isLocal = false;

			this.HookExternalSourceEvents();
			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="local">The local wrap mode.</param>
		/// <param name="external">The external wrap mode.</param>
		public StyleWrapMode(string name, ImageWrapMode local, StyleWrapMode external): base(name)
		{
			if(external == null)
			{
				throw new System.ArgumentNullException("external");
			}

			// The external source is still kept here although the local value wins, so the
			// constructor that takes both can drop back to the external value after
			// ClearLocalValue.
			this.local = local;
			this.external = external;
			this.isLocal = true;

			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the style property.</param>
		/// <param name="parent">The parent style.</param>
		/// <param name="local">The local wrap mode.</param>
		/// <param name="external">The external wrap mode.</param>
		public StyleWrapMode(string name, BaseStyleProperty parent, ImageWrapMode local, StyleWrapMode external): base(name, parent)
		{
			if(external == null)
			{
				throw new System.ArgumentNullException("external");
			}

			this.local = local;
			this.external = external;
			this.isLocal = true;

			this.InitializationCompleted = true;
		}

		/// <summary>
		/// Clears the local value of the style property.
		/// </summary>
		public override void ClearLocalValue()
		{
			// This also runs when a non-local property holds a value other than DefaultValue, for
			// example after CopyValue, so that the stale value gets reset.
			if(this.isLocal || this.local != DefaultValue)
			{
				// Events fire only when the visible value changes: with an external source, if it
				// differs from the local value being dropped; without one, if the local value is
				// not already DefaultValue.
				bool raiseEvents = (this.external != null && this.external.Current != this.local) ||
					(this.external == null && this.local != DefaultValue);

				if(raiseEvents)
				{
					this.RaiseValueChangingEvent(this);
				}

				if(this.isLocal)
				{
					// Registering again with the external source lets changes there flow to this
					// property once it is no longer local.
					this.HookExternalSourceEvents();				
				}

				this.local = DefaultValue;
				this.isLocal = false;

				if(raiseEvents)
				{
					this.RaiseValueChangedEvent(this);
				}
			}
		}

		/// <summary>
		/// Returns a deep copy of this style property.
		/// </summary>
		/// <returns>A deep copy of this style property.</returns>
		public override object Clone()
		{
			// Clone makes a property with the same name and parent, and then CopyValue carries
			// over the local value, the external link and the flag.
			StyleWrapMode gm = null;
			
			if(this.Parent == null)
			{
				gm = new StyleWrapMode(this.Name);
			}
			else
			{
				gm = new StyleWrapMode(this.Name, this.Parent);
			}

			this.CopyValue(gm);
			return gm;
		}

		/// <summary>
		/// Copies the underlying value of the style property to the given style property.
		/// </summary>
		/// <param name="copyTo">The style property to which the underlying value is copied.</param>
		public void CopyValue(StyleWrapMode copyTo)
		{
			// The old and new Current are compared before any field changes, so the Changing and
			// Changed pair fires once, and only when the visible value differs.
			bool valueChanged = this.Current != copyTo.Current;

			if(valueChanged)
			{
				copyTo.RaiseValueChangingEvent(copyTo);
			}

			if(copyTo.external != this.external)
			{
				// Registration with the external source is kept only while copyTo is not local, so
				// it moves from the old source to the new one under the same rule.
				if(!copyTo.IsLocal)
				{
					copyTo.UnhookExternalSourceEvents();
				}

				copyTo.external = this.external;

				if(!copyTo.IsLocal)
				{
					copyTo.HookExternalSourceEvents();
				}
			}

			copyTo.local = this.local;

			if(copyTo.isLocal != this.isLocal)
			{
				copyTo.isLocal = this.isLocal;
			
				// When the local flag flips, registration follows: a property that becomes local
				// leaves its source, and one that stops being local joins it.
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

		/// <summary>
		/// Creates a deep copy of the current value of the style property.
		/// </summary>
		/// <returns>A deep copy of the current value of the style wrap mode.</returns>
		public new ImageWrapMode CloneCurrentValue()
		{
			return this.Current;
		}

		/// <summary>
		/// Creates a deep copy of the current value of the style property.
		/// </summary>
		/// <returns>A deep copy of the current value of the style property.</returns>
		object IBasicTypeStyleProperty.CloneCurrentValue()
		{
			return this.CloneCurrentValue();
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if(!this.Disposed)
				{
					// Only non-local properties are registered with the external source, so only
					// they need to unregister.
					if(!this.IsLocal)
					{
						this.UnhookExternalSourceEvents();
					}

					this.external = null;
					this.dependants = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Hooks the external value source events.
		/// </summary>
		private void HookExternalSourceEvents()
		{
			// The Root check keeps properties that do not belong to a Style out of the external
			// source's dependant table.
			if(this.external != null && this.Root is Style)
			{
				this.external.Dependants[this] = true;
			}
		}

		/// <summary>
		/// Localizes this style property using current value.
		/// </summary>
		/// <param name="replaceCurrentLocalValue">A flag indicating whether the local value will be replaced even if it is already localized or not.</param>
		public override void Localize(bool replaceCurrentLocalValue)
		{
			if(replaceCurrentLocalValue || !this.IsLocal)
			{
				// With no external source, localizing stores DefaultValue as an explicit local
				// value.
				ImageWrapMode currentValue = DefaultValue;

				if(this.external != null)
				{
					currentValue = this.external.CloneCurrentValue();
				}

				this.Local = currentValue;
			}
		}

		/// <summary>
		/// Merges the style property with the given style property and returns a new style property.
		/// </summary>
		/// <remarks>
		/// If both local and external value are set then local will have a higher priority. The merge operation will be performed between
		/// local values. The merged style property will store the merged, local value. The merge operation is asymmetryc, which means style1.Merge(style2) != style2.Merge(style1).
		/// </remarks>
		/// <param name="mergeWith">The style property which will be merged with the current one.</param>
		/// <param name="parent">The parent styleing acting as a container for the style property.</param>
		/// <returns>A new style property representing the merged one.</returns>
		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return this.Merge((StyleWrapMode)mergeWith, parent);
		}

		/// <summary>
		/// Merges the given wrap mode property with the current one and returns a new wrap mode property with the result.
		/// </summary>
		/// <remarks>
		/// If both local and external value are set then local will have a higher priority. The merge operation will be performed between
		/// local values. The merged style property will store the merged, local value. The merge operation is asymmetryc, which means style1.Merge(style2) != style2.Merge(style1).
		/// </remarks>
		/// <param name="mergeWith">The wrap mode property which will be merged with the current one.</param>
		/// <param name="parent">The style acting as a container for the style property.</param>
		/// <returns>A wrap mode property representing the merged one.</returns>
		public StyleWrapMode Merge(StyleWrapMode mergeWith, BaseStyleProperty parent)
		{
			// The name of this property wins unless it is empty: ("A", "B") gives "A" and ("",
			// "B") gives "B".
			string name = (this.Name == mergeWith.Name) ? this.Name: ((this.Name.Length == 0) ? mergeWith.Name: (this.Name));

			// The external source of this property wins; mergeWith's is used only when this one
			// has none.
			StyleWrapMode merged = (this.external == mergeWith.external) ? this.external: ((this.external == null)? mergeWith.external: this.external);

			//If either of them has local value, the merged style property will be created with
			//merged wrap mode. The value will be stored as local.
			if(this.IsLocal || mergeWith.IsLocal)
			{
				// The local value of this property takes priority; mergeWith's is used only when
				// this one is not local. Either way the result is stored as a local value.
				ImageWrapMode localMerge = (this.IsLocal)? (this.CloneCurrentValue()): (mergeWith.CloneCurrentValue());

				if(parent != null && merged != null)
				{
					return new StyleWrapMode(name, parent, localMerge, merged);
				}
					
				if(parent != null)
				{
					return new StyleWrapMode(name, parent, localMerge);
				}

				return (merged != null) ? new StyleWrapMode(name, localMerge, merged) : new StyleWrapMode(name, localMerge);
			}

			//There is no local value, the merged style property will be created with merged wrap mode as external to the values of the original wrap modes.
			if(parent != null && merged != null)
			{
				return new StyleWrapMode(name, parent, merged);
			}

			if(parent != null)
			{
				return new StyleWrapMode(name, parent);
			}

			if(merged != null)
			{
				return new StyleWrapMode(name, merged);
			}

			return new StyleWrapMode(name);
		}

		/// <summary>
		/// Handler of the OnValueChanged event of the external source value.
		/// </summary>
		/// <param name="sender">The source of event.</param>
		/// <param name="e">A StylePropertyValueChangedEventArgs containing data related to this event.</param>
		private void OnExternalSourceValueChanged(object sender, StylePropertyValueChangedEventArgs e)
		{
			// A dependant passes the change on only while it still reads the external source; once
			// it has a local value, changes upstream do not affect its Current.
			if(sender == this.external && !this.IsLocal)
			{
				this.RaiseValueChangedEvent(e.Source);
			}
		}

		/// <summary>
		/// Handler of the OnValueChanging event of the external source value.
		/// </summary>
		/// <param name="sender">The source of event.</param>
		/// <param name="e">A StylePropertyValueChangedEventArgs containing data related to this event.</param>
		private void OnExternalSourceValueChanging(object sender, StylePropertyValueChangedEventArgs e)
		{
			if(sender == this.external && !this.IsLocal)
			{
				this.RaiseValueChangingEvent(e.Source);
			}
		}

		/// <summary>
		/// Called when the value has been changed.
		/// </summary>
		/// <param name="e">A StylePropertyValueChangedEventArgs containing data related to this event.</param>
		protected override void OnValueChanged(StylePropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);

			if(!this.Deserializing)
			{
				if(this.dependants != null)
				{
					// The table's keys are the dependant properties themselves; the values are
					// always true.
					System.Collections.ICollection keys = this.dependants.Keys;

					foreach(StyleWrapMode dependant in keys)
					{
						dependant.OnExternalSourceValueChanged(this, e);
					}
				}				
			}
		}
		
		/// <summary>
		/// Called when the value is about to be changed.
		/// </summary>
		/// <param name="e">A StylePropertyValueChangedEventArgs containing data related to this event.</param>
		protected override void OnValueChanging(StylePropertyValueChangedEventArgs e)
		{
			// Dependants are told before this property's own Changing event fires, and for Changed
			// (see OnValueChanged) after its own event fires. Nothing is passed on while
			// Deserializing.
			if(!this.Deserializing)
			{
				if(this.dependants != null)
				{
					System.Collections.ICollection keys = this.dependants.Keys;

					foreach(StyleWrapMode dependant in keys)
					{
						dependant.OnExternalSourceValueChanging(this, e);
					}
				}
			}

			base.OnValueChanging(e);
		}

		/// <summary>
		/// Retrieves the appropriate wrap mode from the given style property.
		/// </summary>
		/// <param name="obj">A wrap mode property.</param>
		/// <returns>The appropriate wrap mode.</returns>
		public static implicit operator ImageWrapMode (StyleWrapMode obj)
		{
			if(obj == null)
			{
				throw new System.ArgumentNullException("obj");
			}

			return obj.Current;
		}

		/// <summary>
		/// Sets the given style property as external wrap mode.
		/// </summary>
		/// <param name="external">The external style which will be set to the current one.</param>
		/// <param name="keepLocalValue">A flag inidcating whether to keep the local value or not.</param>
		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			this.SetExternalSource(external as StyleWrapMode, keepLocalValue);
		}

		/// <summary>
		/// Sets the given style property as external wrap mode.
		/// </summary>
		/// <param name="external">The external wrap mode which will be set to the current one.</param>
		/// <param name="keepLocalValue">A flag inidcating whether to keep the local value or not.</param>
		public void SetExternalSource(StyleWrapMode external, bool keepLocalValue)
		{
			// Events fire if a local value is about to be dropped, or if a non-local property gets
			// a different source, since both can change Current.
			bool raiseEvents = (this.IsLocal && !keepLocalValue) ||
				(this.external != external && !this.IsLocal);

			if(raiseEvents)
			{
				// Change events are delayed so that swapping the source and clearing the local
				// value are reported as one change.
				this.DelayValueChangedEvent(true, true);
			}

			try
			{
				if(this.external != external)
				{
					if(!this.IsLocal)
					{
						this.UnhookExternalSourceEvents();
					}

					this.external = external;
				
					if(!this.IsLocal)
					{
						this.HookExternalSourceEvents();
					}
				}

				if(!keepLocalValue)
				{
					this.ClearLocalValue();
				}
			}
			finally
			{
				if(raiseEvents)
				{
					this.DelayValueChangedEvent(false, true);
				}
			}
		}

		/// <summary>
		/// Unhooks the external value source event.
		/// </summary>
		private void UnhookExternalSourceEvents()
		{
			// The Root check matches HookExternalSourceEvents, which registers only when Root is a
			// Style.
			if(this.external != null && this.external.dependants != null && this.Root is Style)
			{
				this.external.dependants.Remove(this);
			}
		}

		/// <summary>
		/// Gets the current wrap mode.
		/// </summary>
		object IBasicTypeStyleProperty.Current
		{
			get
			{
				return this.Current;
			}
		}

		/// <summary>
		/// Gets the default local value.
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		object IBasicTypeStyleProperty.DefaultLocalValue
		{
			get
			{
				return DefaultValue;
			}
		}

		/// <summary>
		/// Gets the external value.
		/// </summary>
		object IBasicTypeStyleProperty.External
		{
			get
			{
				return this.External;
			}
		}

		/// <summary>
		/// Gets/Sets the local value.
		/// </summary>
		object IBasicTypeStyleProperty.Local
		{
			get
			{
				return this.Local;
			}
			set
			{
				this.Local = (ImageWrapMode)value;
			}
		}

		/// <summary>
		/// Gets the current wrap mode.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ImageWrapMode Current
		{
			get
			{
				if(this.isLocal)
				{
					return this.local;
				}
				else 
				{
					// A non-local property with no source returns its stored local field, which
					// ClearLocalValue and the constructors keep at DefaultValue.
					if(this.external == null)
					{
						return this.local;
					}
					else
					{
						return this.external.Current;
					}
				}		
			}
		}

		/// <summary>
		/// Gets the default wrap mode.
		/// </summary>
		public static ImageWrapMode DefaultValue
		{
			get
			{
				return ImageWrapMode.Scaled;
			}
		}

		/// <summary>
		/// Gets the list of dependants of this style property.
		/// </summary>
		private System.Collections.Hashtable Dependants
		{
			get
			{
				// The table is created lazily; once disposed it stays null, so
				// HookExternalSourceEvents must not be used on a disposed source.
				if(this.dependants == null && !this.Disposed)
				{
					this.dependants = new System.Collections.Hashtable();
				}

				return this.dependants;
			}
		}

		/// <summary>
		/// Gets the external wrap mode.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ImageWrapMode External
		{
			get
			{
				if(this.external == null)
				{
					// Callers must check for an external source before reading this; there is no
					// fallback value.
					throw new System.NullReferenceException("External source for style property is not assigned!");
				}

				return this.external.Current;
			}
		}

		/// <summary>
		/// Gets a flag indicating whether local wrap mode is set or not.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsLocal
		{
			get
			{
				return this.isLocal;
			}
		}

		/// <summary>
		/// Gets/Sets the local wrap mode.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ImageWrapMode Local
		{
			get
			{
				return this.local;
			}
			set
			{
				// Assigning the same value again does nothing, but assigning DefaultValue to a
				// non-local property still makes it local.
				if(!this.isLocal || this.local != value)
				{
					this.RaiseValueChangingEvent(this);

					if(!isLocal)
					{
						// A local value hides the external one, so this property leaves the
						// source's dependant table and stops getting its change events.
						this.UnhookExternalSourceEvents();
					}
					
					this.local = value;
					this.isLocal = true;

					this.RaiseValueChangedEvent(this);
				}				
			}
		}
	}
}
