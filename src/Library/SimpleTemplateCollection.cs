/*
 * Holds Template references and rejects non-Template items, nulls and duplicates. Inserts through
 * List pass through OnValidate and OnInsert, and Remove does nothing for a template that is not
 * present. Clone builds a new collection with the same template references by filling InnerList
 * directly and then calling HookItem on each item.
 */
using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Simple Template Collection class.
	/// </summary>
	[Description( "Simple Template Collection class." )]
	[Editor( typeof( ExtendedCollectionEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
	public sealed class SimpleTemplateCollection : ExtendedCollectionBase, ICloneable
	{
		public SimpleTemplateCollection() : base(false)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private SimpleTemplateCollection(StructuredDeserializationArchive archive) : base(archive)
		{
			// Only the archive-based constructor sets this flag to false.
			RaiseRefreshOnItemPropertyChanged = false;
		}

		public void Add( Template template )
		{
			List.Add( template );
		}

		/// <summary>
		/// Clone the collection.
		/// </summary>
		public object Clone()
		{
			SimpleTemplateCollection templateCollection = new SimpleTemplateCollection();
			
			foreach ( Template template in List )
			{
				// Adding through InnerList bypasses OnValidate and OnInsert, so no duplicate or
				// type checks run here; HookItem is then called explicitly for each copied item.
				templateCollection.InnerList.Add(  template );
			}

			foreach (object item in templateCollection.InnerList)
			{
				templateCollection.HookItem(item);
			}

			return templateCollection;
		}
		
		public bool Contains( Template template )
		{
			return List.Contains( template );
		}

		public void CopyTo( Template[] array, int index )
		{
			List.CopyTo( array, index );
		}

		/// <summary>
		/// The Template at a specified index.
		/// </summary>
		public Template this[ int index ]
		{
			get
			{
				return List[ index ] as Template;
			}
		}

		public int IndexOf( Template template )
		{
			return List.IndexOf( template );
		}

		protected override void OnInsert( int index, object item )
		{
			// Duplicates are detected with InnerList.Contains, which uses Equals; because the
			// indexer has no setter, inserts are the only way items enter through List.
			if ( item is Template )
			{
				Template template = item as Template;
				if ( InnerList.Contains( template ) )
				{
					throw new Exception( "Specified template is already in this collection. Duplicates are not allowed" );
				}
			}

			base.OnInsert( index, item );
		}

		protected override void OnValidate( object value )
		{
			base.OnValidate( value );

			// Null never reaches this check, because base.OnValidate throws ArgumentNullException
			// for it first.
			if ( !( value is Template ) )
			{
				throw new Exception( "This collection only handles items of Template type" );
			}
		}

		public void Remove( Template template )
		{
			// The Contains check makes removing an absent template a no-op, since List.Remove
			// throws ArgumentException for an item it cannot find.
			if ( Contains( template ) )
			{
				List.Remove( template );
			}
		}
	}
}
