using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///The EventBag class represents a list of events within a BaseObject. It is basically a list of delegates, with a name and
	///some convenience methods to access the events.
	///</summary>
	public class EventBag : DictionaryBase,ICloneable
	{
		/// <summary>
		///Adds a delegate to the dictionary.
		///</summary>
		/// <param name="name">event name</param>
		/// <param name="eventHandler">delegate</param>
		protected virtual void Add( string name, Delegate eventHandler )
		{
			this.Dictionary.Add( name, eventHandler );
		}
  
		/// <summary>
		///Adds a handler (a function pointer) to execute when a named event is fired.
		///</summary>
		/// <param name="name">the string name of the event to which we want to subscribe</param>
		/// <param name="eventHandler">the function pointer (may be null)</param>
		public virtual void AddHandler( string name, Delegate eventHandler )
		{
			// The indexer returns null for a missing name, so the first handler creates the entry
			// and later handlers are chained onto it with Delegate.Combine.
			Delegate exist = this[name];
			if (exist == null && !this.Contains( name ))
			{
				this.Add( name, eventHandler );
			}
			else
			{
				// Delegate.Combine with a null eventHandler gives back the existing chain
				// unchanged.
				this.Dictionary[ name ] = Delegate.Combine( exist, eventHandler );
			}
		}

		/// <summary>
		///Clones the class.
		///</summary>
		///<returns>Clone.</returns>
		public object Clone( )
		{
			// Activator needs a public parameterless constructor on the runtime type, so
			// subclasses must provide one or override InstantiateShallowCopy.
			EventBag shallowCopy = InstantiateShallowCopy();
			CloneInternals( shallowCopy );
			return shallowCopy;
		}
  
		/// <summary>
		///Copies all data that needs to be copied during cloning.
		///</summary>
		/// <param name="shallowCopy">The shallow copy used as a target.</param>
		protected virtual void CloneInternals( EventBag shallowCopy )
		{
			foreach ( DictionaryEntry item in Dictionary )
			{
				// Delegates are ICloneable, so the copy gets its own delegate objects while still
				// calling the same targets and methods.
				if ( item.Value != null && item.Value is ICloneable )
				{
					shallowCopy.Dictionary.Add( item.Key, ((ICloneable)item.Value).Clone() );
				}
				else
				{
					shallowCopy.Dictionary.Add( item.Key, item.Value );
				}
			}
		}

		/// <summary>
		///public accessor for the dictionary.
		///</summary>
		/// <param name="name">event name</param>
		public virtual bool Contains( string name )
		{
			return this.Dictionary.Contains( name );
		}

		///<summary>
		///returns true if there are any event handlers in the specified event.
		///</summary>
		/// <param name="name">The event name.</param>
		/// <returns>Whether event handler exist or not.</returns>
		public bool HasEventHandler( string name )
		{
			// An entry exists only while it holds at least one handler, because RemoveHandler
			// deletes the name once its chain is empty.
			return this.Contains( name );
		}
  
		/// <summary>
		///Instantiates the EventBag.
		///</summary>
		/// <returns>newly instantiated shallow copy of the EventBag</returns>
		protected virtual EventBag InstantiateShallowCopy()
		{
			return Activator.CreateInstance( this.GetType() ) as EventBag;
		}
  
		/// <summary>
		///public remover to remove named event.
		///</summary>
		/// <param name="name">event name</param>
		public virtual void Remove( string name )
		{
			this.Dictionary.Remove( name );
		}
  
		/// <summary>
		///Removes specified event handler from the event with specified name.
		///</summary>
		/// <param name="name">The event name.</param>
		/// <param name="eventHandler">The event handler to be removed.</param>
		public virtual void RemoveHandler( string name, Delegate eventHandler )
		{
			Delegate exist = this[ name ];
			if ( exist != null )
			{
				// Delegate.Remove returns null when the last handler goes. The name is then
				// removed, so Contains stays a true test for handlers.
				Delegate value = Delegate.Remove( exist, eventHandler );
				if ( value != null )
				{
					this.Dictionary[ name ] = value;
				}
				else
				{
					this.Remove( name );
				}
			}
		}
  
		/// <summary>
		///Default indexer for the EventBag.
		///</summary>
		public virtual Delegate this[ string name ]
		{
			get 
			{
				// DictionaryBase yields null for an unknown key, so callers get null rather than
				// an exception.
				return (Delegate)this.Dictionary[ name ];
			}
		}
	}
}
