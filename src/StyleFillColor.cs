using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;



namespace IxdaLio.DrariRix
{
		/// <summary>
		/// A fill colour setting that either holds its own value (local) or follows an external
		/// StyleFillColor from a shared style sheet; when both are set the local value wins, and
		/// value-change notices flow from an external to the settings that follow it.
		/// </summary>
		[SerializableAttribute()]
		public sealed class StyleFillColor : IxdaLio.DrariRix.BaseStyleProperty, IxdaLio.DrariRix.IBasicTypeStyleProperty, System.ICloneable
		{
			
			/// <summary>Value of this instance (this may be local value or the value of the external owner style).</summary>
			private System.Drawing.Color local;
			
			/// <summary>This variable gets assigned to true when the nature of the underlying value of the instance is local.</summary>
			private bool isLocal;
			
			/// <summary>The external style reference that may me assigned when a 'shared' style sheet exists.</summary>
			private IxdaLio.DrariRix.StyleFillColor external = null;

			/// <summary>Dependants of this instance that follow its value.</summary>
			private System.Collections.Hashtable dependants = null;
			
			/// <summary>Default value of the FillColor property set by the framework.</summary>
			public static System.Drawing.Color DefaultValue
			{
				get
				{
					return System.Drawing.Color.White;
				}
			}

			//BaseStyleProperty implements IDispose already
			//don't redefine IDispose by defining it in 
			//a derived class.
			public override void Dispose()
			{
				try 
				{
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
			
			public StyleFillColor() : base()
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name) : base(name)
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent) : base(name, parent)
			{
				this.local = DefaultValue;
				this.isLocal = false;
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, IxdaLio.DrariRix.StyleFillColor external) : base(name)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = DefaultValue;
				this.external = external;
				this.isLocal = false;
				this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, System.Drawing.Color local) : base(name)
			{
				this.local = local;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, IxdaLio.DrariRix.StyleFillColor external) : base(name, parent)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = DefaultValue;
				this.external = external;
				this.isLocal = false;
				this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, System.Drawing.Color local) : base(name, parent)
			{
				this.local = local;
				this.isLocal = true;
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, System.Drawing.Color local, IxdaLio.DrariRix.StyleFillColor external) : base(name)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = local;
				this.external = external;
				this.isLocal = true;
				if (!this.isLocal)
					this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			public StyleFillColor(System.String name, IxdaLio.DrariRix.BaseStyleProperty parent, System.Drawing.Color local, IxdaLio.DrariRix.StyleFillColor external) : base(name, parent)
			{
				if(external == null) 
					throw new System.ArgumentNullException("external");

				this.local = local;
				this.external = external;
				this.isLocal = true;
				if (!this.isLocal)
					this.HookExternalSourceEvents();
				this.InitializationCompleted = true;
			}

			/// <summary>
			/// C# operators are not inherited so we have to redefine them in all derived classes
			/// to keep a single implementation
			/// </summary>
			public static implicit operator System.Drawing.Color (IxdaLio.DrariRix.StyleFillColor obj)
			{
				if(obj == null) 
					throw new System.ArgumentNullException("obj");
				return obj.Current;
			}
			
			/// <summary>Sets the external source for this value holder.</summary>
			/// <param name="keepLocalValue">When this parameter is false all local values are discarded.</param>
			public override void SetExternalSource(IxdaLio.DrariRix.IStyleProperty external, bool keepLocalValue)
			{
				SetExternalSource(external as IxdaLio.DrariRix.StyleFillColor, keepLocalValue);
			}
			/// <summary>Sets the external source for this value holder.</summary>
			/// <param name="keepLocalValue">When this parameter is false all local values are discarded.</param>
			public void SetExternalSource(IxdaLio.DrariRix.StyleFillColor external, bool keepLocalValue)
			{
				// Notices are delayed only when the visible value may change: a local value is
				// about to be dropped, or a non-local instance is switching to another source.
				bool suppressEvents = ((this.IsLocal && !keepLocalValue) || (this.external != external && !this.IsLocal));
				if (suppressEvents)
					DelayValueChangedEvent(true, true);
				try
				{
					// The dependant link is moved only while not local, because a local instance
					// is never listed as a dependant of its external.
					if (this.external != external)
					{
						if (!this.IsLocal)
							UnhookExternalSourceEvents();
						this.external = external;
						if (!this.IsLocal)
							HookExternalSourceEvents();
					}
					// Clearing runs after the new source is set, so the notice from
					// ClearLocalValue compares against the new external's value.
					if (!keepLocalValue)
						this.ClearLocalValue();
				}
				finally
				{
					// Released in finally so an exception never leaves notices delayed.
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
					this.Local = (System.Drawing.Color)value;
				}
			}
			object IxdaLio.DrariRix.IBasicTypeStyleProperty.CloneCurrentValue()
			{
				return this.CloneCurrentValue();
			}

			#endregion
			
			/// <summary>Current value of the instance. when not local ownership local value will be retrieved from the external source.</summary>
			[Browsable(false)]							
			public System.Drawing.Color Current
			{
				get
				{
					// Order of lookup: local value, then the external chain, then the stored
					// default when no external exists.
					if (this.isLocal)
						return this.local;
					else
					{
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
					// Created lazily; after Dispose it stays null, so HookExternalSourceEvents on
					// a disposed external would index a null table.
					if (dependants == null && !Disposed)
						dependants = new System.Collections.Hashtable();
					return dependants;
				}
			}

			/// <summary>The value of the external style that have been set for this instance.</summary>
			[Browsable(false)]							
			public System.Drawing.Color External
			{
				get
				{
					// Unlike Current, this does not fall back to the default when no external is
					// assigned.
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
			public System.Drawing.Color Local 
			{ 
				get
				{
					return this.local;
				}
				set
				{
					// Setting the same value on a local instance does nothing; a first set always
					// notifies, even if it equals the inherited value, because ownership changes.
					if ((this.isLocal == false) || (this.local != value))
					{
						RaiseValueChangingEvent(this);

						// Once local, this instance leaves its external's dependant list so
						// changes upstream no longer reach it.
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
				StyleFillColor clone;

				// The clone starts as a plain instance; CopyValue then brings over the external,
				// local value and ownership.
				if (this.Parent == null)
					clone = new StyleFillColor(this.Name);
				else
					clone = new StyleFillColor(this.Name, this.Parent);

				// Clone the entire state
				this.CopyValue(clone);

				return clone;
			}
			
			/// <summary>Copies the value of this instance into another instance.</summary>
			public void CopyValue(IxdaLio.DrariRix.StyleFillColor copyTo)
			{
				// To be able to copy only local value, this is a MUST
				// Because when changing value of a reference type
				// all referencing values should be notified of this change.
				bool raiseValueChangedEvent = (this.Current != copyTo.Current);
				if (raiseValueChangedEvent)
					copyTo.RaiseValueChangingEvent(copyTo);

				// The external is swapped before ownership is copied, so hook and unhook always
				// act on the right source.
				if (copyTo.external != this.external)
				{
					if (!copyTo.IsLocal)
						copyTo.UnhookExternalSourceEvents();
					copyTo.external = this.external;
					if (!copyTo.IsLocal)
						copyTo.HookExternalSourceEvents();
				}
				copyTo.local = this.local;
				// Ownership is compared after the external is set; changing it moves the dependant
				// link to match.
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
			public System.Drawing.Color CloneCurrentValue()
			{
				return this.Current;
			}

			/// <summary>Clears local value of this instance that has made it 'local owner' of the value.
			/// The instance then will hook onto the external source again to retrieve its value.</summary>
			public override void ClearLocalValue()
			{
				// Also runs when not local but the stored value differs from the default, so a
				// stale stored value is reset.
				if (this.isLocal || this.local != DefaultValue)
				{
					// A notice is raised only if the visible value changes: against the external's
					// value, or against the default when there is no external.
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
					// With no external, localizing pins the default; for example a non-local
					// instance without source becomes local White.
					System.Drawing.Color localValue = DefaultValue;
					if (this.external != null)
						localValue = this.external.CloneCurrentValue();
					
					this.Local = localValue;
				}
			}
			
			/// <summary>
			/// Merges this instance with another instance.
			/// </summary>
			public IxdaLio.DrariRix.StyleFillColor Merge(IxdaLio.DrariRix.StyleFillColor mergeWith, IxdaLio.DrariRix.BaseStyleProperty parent)
			{
				// Name: if they differ, a non-empty own name wins over the other's name.
				string name = (this.Name == mergeWith.Name) ? this.Name : ((this.Name.Length == 0) ? mergeWith.Name : this.Name);

				// External: this instance's source wins; the other's is used only when this has
				// none.
				IxdaLio.DrariRix.StyleFillColor external = (this.external == mergeWith.external) ? this.external : ((this.external == null) ? mergeWith.external : this.external);

				if (this.IsLocal || mergeWith.IsLocal)
				{
					// A local value on this instance wins over one on mergeWith; the result has a
					// fresh local value and is not linked to either input.
					System.Drawing.Color localValue = this.IsLocal ? this.CloneCurrentValue() : mergeWith.CloneCurrentValue();
					if (parent != null && external != null)
						return new IxdaLio.DrariRix.StyleFillColor(name, parent, localValue, external);
					else if (parent != null)
						return new IxdaLio.DrariRix.StyleFillColor(name, parent, localValue);
					else 
						return (external != null) ? new IxdaLio.DrariRix.StyleFillColor(name, localValue, external) : new IxdaLio.DrariRix.StyleFillColor(name, localValue);
				}
				else
				{
					if (parent != null && external != null)
						return new IxdaLio.DrariRix.StyleFillColor(name, parent, external);
					else if (parent != null)
						return new IxdaLio.DrariRix.StyleFillColor(name, parent);
					else
						return (external != null) ? new IxdaLio.DrariRix.StyleFillColor(name, external) : new IxdaLio.DrariRix.StyleFillColor(name);
				}					
			}



			/// <summary>Merges this instance with another instance.</summary>
			public override IxdaLio.DrariRix.IStyleProperty Merge(IxdaLio.DrariRix.IStyleProperty mergeWith, IxdaLio.DrariRix.BaseStyleProperty parent)
			{
				return Merge((IxdaLio.DrariRix.StyleFillColor)mergeWith, parent);
			}

			/// <summary>
			///  Hooks up to external source value changed event to enable 'chaining'.
			///  Even though the external sources are doesn't have any parent/child
			///  relation in the tree model, they 'form' a style flow that requirest 'events'
			///  of style changes to be passed among them. 
			/// </summary>
			private void HookExternalSourceEvents()
			{
				// Links are kept only inside trees rooted at a Style; elsewhere no dependant entry
				// is made and upstream notices are not passed on.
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
				// Mirrors the hook condition, and uses the field so no empty table is created just
				// to remove from it.
				if (this.external != null && this.external.dependants != null && this.Root is IxdaLio.DrariRix.Style)
					this.external.dependants.Remove (this);
			}

			protected override void OnValueChanged(IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				// Own listeners are told first on change, dependants after; for changing the order
				// is reversed, so outer notices wrap inner ones.
				base.OnValueChanged (e);
	
				// During deserialization notices are not passed on, since links may be half built.
				if (!this.Deserializing && this.dependants != null)
					foreach (StyleFillColor dependant in this.dependants.Keys)
						dependant.OnExternalSourceValueChanged(this, e);
			}
			private void OnExternalSourceValueChanged(object sender, IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				// Ignores a notice from a source it no longer follows, or when its own local value
				// hides the external's.
				if (sender == external && !this.IsLocal)
					RaiseValueChangedEvent(e.Source);
			}
			protected override void OnValueChanging(IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{					
				if (!this.Deserializing && this.dependants != null)
					foreach (StyleFillColor dependant in this.dependants.Keys)
						dependant.OnExternalSourceValueChanging(this, e);
	
				base.OnValueChanging (e);
			}
			private void OnExternalSourceValueChanging(object sender, IxdaLio.DrariRix.StylePropertyValueChangedEventArgs e)
			{
				if (sender == external && !this.IsLocal)
					RaiseValueChangingEvent(e.Source);
			}


		}
}
