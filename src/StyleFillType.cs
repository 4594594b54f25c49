using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;



namespace IxdaLio.DrariRix
{
		/// <summary>
		/// Fill kind setting, same local/external rules as the colour settings, with Solid as
		/// default.
		/// </summary>
		[SerializableAttribute()]
		public sealed class StyleFillType : IxdaLio.DrariRix.BaseStyleProperty, IxdaLio.DrariRix.IBasicTypeStyleProperty, System.ICloneable
		{
			
			/// <summary>Default value of the FillType property set by the framework.</summary>
			public static IxdaLio.DrariRix.FillType DefaultValue
			{
				get
				{
					return IxdaLio.DrariRix.FillType.Solid;
				}
			}

			/// <summary>Value of this instance (this may be local value or the value of the external owner style).</summary>
			private IxdaLio.DrariRix.FillType local;
			
			/// <summary>This variable gets assigned to true when the nature of the underlying value of the instance is local.</summary>
			private bool isLocal;
			
			/// <summary>The external style reference that may me assigned when a 'shared' style sheet exists.</summary>
			private IxdaLio.DrariRix.StyleFillType external = null;

			/// <summary>Dependants of this instance that follow its value.</summary>
			private System.Collections.Hashtable dependants = null;
			//BaseStyleProperty implements IDispose already
			//don't redefine IDispose by defining it in 
			//a derived class.
			public override void Dispose()
			{
				try 
				{
					// Only a non-local instance is registered with its external, so only that case
					// unhooks.
					if (!Disposed)
					{
						// Unhook from the style linking
						if (!IsLocal)
							UnhookExternalSourceEvents();
						// Get rid of the external source
						external = null;
						// Get rid of the possible child links
						dependants = null;
					}
				}
				finally 
				{
					base.Dispose();
				}
			}

			public StyleFillType(System.String name) : base(name)
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillType() : base("")
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent) : base(name, parent)
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.FillType local) : base(name)
			{
				this.local = local;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.StyleFillType external) : base(name)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = DefaultValue;
				this.external = external;
				this.isLocal = false;
				this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, IxdaLio.DrariRix.FillType local) : base(name, parent)
			{
				this.local = local;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, IxdaLio.DrariRix.StyleFillType external) : base(name, parent)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = DefaultValue;
				this.external = external;
				this.isLocal = false;
				this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.FillType local, IxdaLio.DrariRix.StyleFillType external) : base(name)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = local;
				this.external = external;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			public StyleFillType(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, IxdaLio.DrariRix.FillType local, IxdaLio.DrariRix.StyleFillType external) : base(name, parent)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = local;
				this.external = external;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			/// <summary>
			/// C# operators are not inherited so we have to redefine them in all derived classes
			/// to keep a single implementation
			/// </summary>
			public static implicit operator IxdaLio.DrariRix.FillType (IxdaLio.DrariRix.StyleFillType obj)
			{
				if(obj == null) 
					throw new System.ArgumentNullException("obj");
				return obj.Current;
			}
			
			/// <summary>Sets the external source for this value holder.</summary>
			/// <param name="keepLocalValue">When this parameter is false all local values are discarded.</param>
			public override void SetExternalSource(IxdaLio.DrariRix.IStyleProperty external, bool keepLocalValue)
			{
				SetExternalSource(external as IxdaLio.DrariRix.StyleFillType, keepLocalValue);
			}
			/// <summary>Sets the external source for this value holder.</summary>
			/// <param name="keepLocalValue">When this parameter is false all local values are discarded.</param>
			public void SetExternalSource(IxdaLio.DrariRix.StyleFillType external, bool keepLocalValue)
			{
				// Notices are delayed only when dropping a local value or switching the source of
				// a non-local instance.
				bool suppressEvents = ((this.IsLocal && !keepLocalValue) || (this.external != external && !this.IsLocal));
				if (suppressEvents)
					DelayValueChangedEvent(true, true);
				try
				{
					if (this.external != external)
					{
						if (!this.IsLocal)
							UnhookExternalSourceEvents();
						this.external = external;
						if (!this.IsLocal)
							HookExternalSourceEvents();
					}
					// After the swap, so the clear's notice uses the new external's value.
					if (!keepLocalValue)
						this.ClearLocalValue();
				}
				finally
				{
					if (suppressEvents)
						DelayValueChangedEvent(false, true);
				}
			}
			
			#region IBasicTypeStyleProperty Members

			object IxdaLio.DrariRix.IBasicTypeStyleProperty.Current
			{
				get
				{
					return this.Current;
				}
			}
			[RecordableAttribute(false)]
			[HookableAttribute(false)]			
			object IxdaLio.DrariRix.IBasicTypeStyleProperty.DefaultLocalValue
			{
				get
				{
					return DefaultValue;
				}
			}
			object IxdaLio.DrariRix.IBasicTypeStyleProperty.External
			{
				get
				{
					return this.External;
				}
			}
			object IxdaLio.DrariRix.IBasicTypeStyleProperty.Local
			{
				get
				{
					return this.Local;
				}
				set
				{
					this.Local = (IxdaLio.DrariRix.FillType)value;
				}
			}
			object IxdaLio.DrariRix.IBasicTypeStyleProperty.CloneCurrentValue()
			{
				return this.CloneCurrentValue();
			}

			#endregion
			
			/// <summary>Current value of the instance. when not local ownership local value will be retrieved from the external source.</summary>
			[Browsable(false)]							
			public IxdaLio.DrariRix.FillType Current
			{
				get
				{
					if (this.isLocal)
						return this.local;
					else
					{
						// Falls back to the stored default when no external is set.
						if (this.external == null)
							return this.local;
						else
							return this.external.Current;
					}
				}
			}
			
			private System.Collections.Hashtable Dependants
			{
				get
				{
					// Lazily made; stays null after Dispose.
					if (dependants == null && !Disposed)
						dependants = new System.Collections.Hashtable();
					return dependants;
				}
			}

			/// <summary>The value of the external style that have been set for this instance.</summary>
			[Browsable(false)]							
			public IxdaLio.DrariRix.FillType External
			{
				get
				{
					// Throws when no external is assigned, where Current falls back.
					if (external == null)
						throw new System.NullReferenceException("External sender for style property is not assigned!");
					return this.external.Current;
				}
			}
			
			/// <summary>An indicator showing whether the property has any local value.</summary>
			[Browsable(false)]			
			public bool IsLocal 
			{
				get
				{
					return this.isLocal;
				}
			}

			/// <summary>Local value of the instance</summary>
			[Browsable(false)]							
			public IxdaLio.DrariRix.FillType Local 
			{ 
				get
				{
					return this.local;
				}
				set
				{
					// A first set notifies even if the value equals the inherited one.
					if ((this.isLocal == false) || (this.local != value))
					{
						RaiseValueChangingEvent(this);

						if (!this.isLocal)
							UnhookExternalSourceEvents();

						this.local = value;
						this.isLocal = true;

						RaiseValueChangedEvent(this);
					}
				}
			}

			public override object Clone()
			{
				StyleFillType clone;

				if (this.Parent == null)
					clone = new StyleFillType(this.Name);
				else
					clone = new StyleFillType(this.Name, this.Parent);

				// Clone the entire state
				this.CopyValue(clone);

				return clone;
			}
			
			/// <summary>Copies the value of this instance into another instance.</summary>
			public void CopyValue(IxdaLio.DrariRix.StyleFillType copyTo)
			{
				// To be able to copy only local value, this is a MUST
				// Because when changing value of a reference type
				// all referencing values should be notified of this change.
				bool raiseValueChangedEvent = (this.Current != copyTo.Current);
				if (raiseValueChangedEvent)
					copyTo.RaiseValueChangingEvent(copyTo);

				// Source swapped before ownership so link moves hit the right external.
				if (copyTo.external != this.external)
				{
					if (!copyTo.IsLocal)
						copyTo.UnhookExternalSourceEvents();
					copyTo.external = this.external;
					if (!copyTo.IsLocal)
						copyTo.HookExternalSourceEvents();
				}
				copyTo.local = this.local;
				if (copyTo.isLocal != this.isLocal)
				{
					copyTo.isLocal = this.isLocal;
					if (copyTo.IsLocal)
						copyTo.UnhookExternalSourceEvents();
					else
						copyTo.HookExternalSourceEvents();
				}

				if (raiseValueChangedEvent)
					copyTo.RaiseValueChangedEvent(copyTo);
			}


			/// <summary>Clones the current value of this instance's underlying value.</summary>
			/// <returns>Current value of this style property.</returns>
			public IxdaLio.DrariRix.FillType CloneCurrentValue()
			{
				return this.Current;
			}

			/// <summary>Clears local value of this instance that has made it 'local owner' of the value.
			/// The instance then will hook onto the external source again to retrieve its value.</summary>
			public override void ClearLocalValue()
			{
				// Also resets a non-local instance whose stored value is not the default.
				if (this.isLocal || this.local != DefaultValue)
				{
					// Notice only when the visible value changes.
					bool raiseValueChangedEvent = (this.external != null && this.external.Current != this.local) || (this.external == null && this.local != DefaultValue);
					if (raiseValueChangedEvent)
						RaiseValueChangingEvent(this);

					// Hook back onto the external source
					if (this.isLocal)
						HookExternalSourceEvents();
					
					this.local = DefaultValue;
					this.isLocal = false;
					if (raiseValueChangedEvent)
						RaiseValueChangedEvent(this);
				}
			}

			/// <summary>Localizes current value when it is not local.</summary>
			/// <param name="replaceCurrentLocalValue">
			/// When this parameter is false and a local value exits, the method does nothing.
			/// When TRUE and a local value exists, local value is discarded and a new local
			/// value is set with the value of the external.
			/// </param>
			public override void Localize(bool replaceCurrentLocalValue)
			{
				if (replaceCurrentLocalValue || !this.IsLocal)
				{
					// With no external, Solid is pinned as local value.
					IxdaLio.DrariRix.FillType localValue = DefaultValue;
					if (this.external != null)
						localValue = this.external.CloneCurrentValue();
					
					this.Local = localValue;
				}
			}
			
			/// <summary>
			/// Merges this instance with another instance.
			/// </summary>
			public IxdaLio.DrariRix.StyleFillType Merge(IxdaLio.DrariRix.StyleFillType mergeWith, IxdaLio.DrariRix.BaseStyleProperty parent)
			{
				string name = (this.Name == mergeWith.Name) ? this.Name : ((this.Name.Length == 0) ? mergeWith.Name : this.Name);

				// This instance's source wins when both exist.
				IxdaLio.DrariRix.StyleFillType external = (this.external == mergeWith.external) ? this.external : ((this.external == null) ? mergeWith.external : this.external);

				if (this.IsLocal || mergeWith.IsLocal)
				{
					// This instance's local value wins over mergeWith's.
					IxdaLio.DrariRix.FillType localValue = this.IsLocal ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();
					if (parent != null && external != null)
						return new IxdaLio.DrariRix.StyleFillType(name, parent, localValue, external);
					else if (parent != null)
						return new IxdaLio.DrariRix.StyleFillType(name, parent, localValue);
					else 
						return (external != null) ? new IxdaLio.DrariRix.StyleFillType(name, localValue, external) : new IxdaLio.DrariRix.StyleFillType(name, localValue);
				}
				else
				{
					if (parent != null && external != null)
						return new IxdaLio.DrariRix.StyleFillType(name, parent, external);
					else if (parent != null)
						return new IxdaLio.DrariRix.StyleFillType(name, parent);
					else
						return (external != null) ? new IxdaLio.DrariRix.StyleFillType(name, external) : new IxdaLio.DrariRix.StyleFillType(name);
				}					
			}



			/// <summary>Merges this instance with another instance.</summary>
			public override IxdaLio.DrariRix.IStyleProperty Merge(IxdaLio.DrariRix.IStyleProperty mergeWith, IxdaLio.DrariRix.BaseStyleProperty parent)
			{
				return Merge((IxdaLio.DrariRix.StyleFillType)mergeWith, parent);
			}

			/// <summary>
			///  Hooks up to external source value changed event to enable 'chaining'.
			///  Even though the external sources are doesn't have any parent/child
			///  relation in the tree model, they 'form' a style flow that requirest 'events'
			///  of style changes to be passed among them. 
			/// </summary>
			private void HookExternalSourceEvents()
			{
				// Links only within trees rooted at a Style.
				if (this.external != null && this.Root is IxdaLio.DrariRix.Style)
					this.external.Dependants[this] = true;
			}

			/// <summary>
			///  UnHooks the external source value changed event.
			///  Even though the external sources are doesn't have any parent/child
			///  relation in the tree model, they 'form' a style flow that requirest 'events'
			///  of style changes to be passed among them. 
			/// </summary>
			private void UnhookExternalSourceEvents()
			{
				if (this.external != null && this.external.dependants != null && this.Root is IxdaLio.DrariRix.Style)
					this.external.dependants.Remove (this);
			}

			protected override void OnValueChanged(IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				base.OnValueChanged (e);
	
				if (!this.Deserializing && this.dependants != null)
					foreach (StyleFillType dependant in this.dependants.Keys)
						dependant.OnExternalSourceValueChanged(this, e);
			}
			private void OnExternalSourceValueChanged(object sender, IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				if (sender == external && !this.IsLocal)
					RaiseValueChangedEvent(e.Source);
			}
			protected override void OnValueChanging(IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{					
				// Dependants hear of a coming change before own listeners; skipped during
				// deserialization.
				if (!this.Deserializing && this.dependants != null)
					foreach (StyleFillType dependant in this.dependants.Keys)
						dependant.OnExternalSourceValueChanging(this, e);
	
				base.OnValueChanging (e);
			}
			private void OnExternalSourceValueChanging(object sender, IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				// Relays only from its current external and only while not local.
				if (sender == external && !this.IsLocal)
					RaiseValueChangingEvent(e.Source);
			}


		}
}
