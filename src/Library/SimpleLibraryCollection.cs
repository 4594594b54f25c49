using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Simple Library Collection class.
	/// </summary>
	[Description( "Simple Library Collection class." )]
	[Editor( typeof( ExtendedCollectionEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
	public sealed class SimpleLibraryCollection : ExtendedCollectionBase, ICloneable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description( "Constructor." )]
		public SimpleLibraryCollection() : base( false )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description( "Constructor." )]
		private SimpleLibraryCollection( StructuredDeserializationArchive archive )
			: base( archive )
		{
			// Collections built from an archive do not raise a refresh when an item's property
			// changes.
			RaiseRefreshOnItemPropertyChanged = false;
		}

		/// <summary>
		/// Adds a library to the collection.
		/// </summary>
		[Description( "Adds a library to the collection." )]
		public int Add( Library library )
		{
			return List.Add( library );
		}

		/// <summary>
		/// Clone the collection.
		/// </summary>
		public object Clone()
		{
			SimpleLibraryCollection libraryCollection = new SimpleLibraryCollection();
			foreach ( Library library in List )
			{
				// Items are added to InnerList directly, so no insert events or validation run.
				// The libraries themselves are shared with the source, not copied.
				libraryCollection.InnerList.Add(library);
			}

			foreach (object item in libraryCollection.InnerList)
			{
				// Hooking is done as a separate pass because items added to InnerList skip the
				// normal insert hooks.
				libraryCollection.HookItem(item);
			}

			return libraryCollection;
		}

		/// <summary>
		/// Determines if a library is in the collection.
		/// </summary>
		[Description( "Determines if a library is in the collection." )]
		public bool Contains( Library library )
		{
			return List.Contains( library );
		}
		
		/// <summary>
		/// Returns the index of the library in the collection.
		/// </summary>
		[Description( "Returns the index of the library in the collection." )]
		public int IndexOf( Library library )
		{
			return List.IndexOf( library );
		}

		/// <summary>
		/// Inserts a library in the collection at a specified index.
		/// </summary>
		[Description( "Inserts a library in the collection at a specified index." )]
		public void Insert( int index, Library library )
		{
			List.Insert( index, library );
		}

		/// <summary>
		/// Removes a library from the collection.
		/// </summary>
		[Description( "Removes a library from the collection." )]
		public void Remove( Library library )
		{
			List.Remove( library );
		}

		/// <summary>
		/// The Library at a specified index.
		/// </summary>
		[Description( "The Library at a specified index." )]
		public Library this[ int index ]
		{
			get
			{
				return List[ index ] as Library;
			}

			set
			{
				List[ index ] = value;
			}
		}
	}
}
