namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.Serialization;

	/// <summary>
	///     Describes a collection of ControlPoint instances.
	/// </summary>
	[Editor( typeof( ExtendedCollectionEditor ), typeof( UITypeEditor ) )]
	public sealed class ControlPointCollection : ExtendedCollectionBase, ICloneable, IInlineSerialization
	{
		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="owner">Owning element</param>
		public ControlPointCollection( Element owner )
				: base( false )
		{
			// The public constructor needs an owner; the archive constructor instead restores the
			// owner later in DeserializeExtraData.
			if ( owner == null )
			{
				throw new ArgumentNullException("owner");
			}

			this.owner = owner;
		}

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="archive">The archive being read.</param>
		[Description( "Constructor." )]
		private ControlPointCollection( StructuredDeserializationArchive archive )
			: base( archive )
		{
			// The archive path turns off refreshes when an item property changes, while the owner
			// constructor leaves the base default in place.
			RaiseRefreshOnItemPropertyChanged = false;
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public int Add( ControlPoint controlPoint )
		{
			return List.Add( controlPoint );
		}

		#region ICloneable Members

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public object Clone()
		{
			// The clone shares the same owner, and adding the clones gives each of them that owner
			// through InitializeItem.
			ControlPointCollection controlPointCollection = new ControlPointCollection(owner);

			foreach ( ControlPoint controlPoint in this )
			{
				ControlPoint cloned = (ControlPoint)controlPoint.Clone();
				controlPointCollection.Add(cloned);
			}

			return controlPointCollection;
		}

		#endregion

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public bool Contains( ControlPoint controlPoint )
		{
			return List.Contains( controlPoint );
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public void CopyTo( ControlPoint[] array, int index )
		{
			List.CopyTo( array, index );
		}

		/// <summary>
		///     Serializes extra data for the collection.
		/// </summary>
		/// <param name="archive">Archive used for deserialization</param>
		[Description( "Serializes extra data for the collection." )]
		protected override void DeserializeExtraData( StructuredDeserializationArchive archive )
		{
			base.DeserializeExtraData( archive );

			// The version tag must match the one SerializeExtraData writes, and the owner is read
			// after it in the same order it was written.
			archive.ReadVersion( (byte)1, (byte)0, (byte)0, (byte)0 );

			// An archived object that is not an Element leaves the owner null instead of throwing.
			owner = archive.ReadObject() as Element;
		}

		/// <summary>
		///     Dispose the object.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if ( ! Disposed )
				{
					// The owner reference is released only on the first dispose, and base disposal
					// runs even if this step throws.
					owner = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public int IndexOf( ControlPoint controlPoint )
		{
			return List.IndexOf( controlPoint );
		}

		/// <summary>
		///     Initialize an item.
		/// </summary>
		/// <param name="item">Item being added.</param>
		protected override void InitializeItem( object item )
		{
			base.InitializeItem( item );

			if ( item is ControlPoint )
			{
				( item as ControlPoint ).SetOwner( Owner );
			}
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public void Insert( int index, ControlPoint controlPoint )
		{
			List.Insert( index, controlPoint );
		}

		/// <summary>
		///     Validate the value to be stored.
		/// </summary>
		/// <remarks>Override to code the validation required for the collection.</remarks>
		/// <param name="value">The value to validate</param>
		protected override void OnValidate( object value )
		{
			base.OnValidate( value );

			if ( ! ( value is ControlPoint ) )
			{
				// Items that are not control points, including null, are rejected before they are
				// stored.
				throw new Exception( "This collection only handles items of ControlPoint type" );
			}
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public void Remove( ControlPoint controlPoint )
		{
			// Removing a point that is not present does nothing and does not throw.
			if ( Contains( controlPoint ) )
			{
				List.Remove( controlPoint );
			}
		}

		/// <summary>
		///     Reset an item.
		/// </summary>
		/// <param name="item">Item being reset.</param>
		protected override void ResetItem( object item )
		{
			if ( item is ControlPoint )
			{
				ControlPoint controlPoint = item as ControlPoint;

				// The point is detached only if this collection's owner still owns it, so a point
				// already moved to another element keeps its new owner.
				if ( controlPoint.Owner == this.Owner )
				{
					controlPoint.SetOwner( null );
				}
			}

			base.ResetItem( item );
		}

		/// <summary>
		///     Serializes extra data for the collection.
		/// </summary>
		/// <param name="archive">Archive to be used for serialization</param>
		[Description( "Serializes extra data for the collection." )]
		protected override void SerializeExtraData( StructuredSerializationArchive archive )
		{
			base.SerializeExtraData( archive );

			archive.WriteVersion( (byte)1, (byte)0, (byte)0, (byte)0 );

			archive.WriteObject( owner );
		}

		/// <summary>
		///     Gets the base object owner.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get
			{
				return this.Owner;
			}
		}

		/// <summary>
		///     This method is not documented in the user manual.
		/// </summary>
		public ControlPoint this[ int index ]
		{
			get
			{
				return List[ index ] as ControlPoint;
			}
			set
			{
				List[ index ] = value;
			}
		}

		/// <summary>
		///     Gets/sets the collection owner.
		/// </summary>
		[Browsable( false )]
		[Hookable( false )]
		[Recordable(false)]
		public Element Owner
		{
			get
			{
				return owner;
			}
			set
			{
				// Every item is reassigned when the owner changes; the Owner setter on each point
				// also moves it between owners' ControlPoints collections.
				if ( owner != value )
				{
					owner = value;

					// update all the items; a copy is enumerated because each Owner setter
					// changes this collection
					ControlPoint[] items = new ControlPoint[Count];
					CopyTo( items, 0 );
					foreach ( ControlPoint item in items )
					{
						item.Owner = owner;
					}
				}
			}
		}

		private Element owner;
	}
}
