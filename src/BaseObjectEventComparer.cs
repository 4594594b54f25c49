/*
 * Orders EventDescriptor objects for sorting, by category and then by name when includeCategories
 * is set, or by name alone otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	[ Description( "Base Object Event Comparer class." ) ]
    public class BaseObjectEventComparer : IComparer
	{
		[ Description( "The include categories flag for the sort." ) ]
		public bool includeCategories = true;

		[ Description( "Constructor." ) ]
		public BaseObjectEventComparer( bool includeCategories )
		{
			this.includeCategories = includeCategories;
		}
       
		[ Description( "Compares two values to determine sort order." ) ]
		public int Compare( object x, object y )
		{
			EventDescriptor e1 = ( x as EventDescriptor );
			EventDescriptor e2 = ( y as EventDescriptor );

			// Anything that is not an EventDescriptor counts as null and sorts before every
			// descriptor; two such values compare equal.
			if ( e1 == null && e2 == null )
				return 0;
			if ( e1 == null )
				return -1;
			if ( e2 == null )
				return 1;

			if ( this.includeCategories )
			{
				int c = String.Compare( e1.Category, e2.Category );
				if ( c != 0 )
					return c;
			}

			return String.Compare( e1.Name, e2.Name );
		}
	}
}
