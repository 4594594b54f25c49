using System;
using System.Collections;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Provides static method to search elements.</summary>
	public class SearchDom
	{
		/// <summary>Counts the number of elements matching the specified search expression.</summary>
		/// <param name="searchRoot">The search root.</param>
		/// <param name="searchExpression">Search expression.</param>
		/// <returns>The number of elements found.</returns>
		public static int CountElements(BaseObject searchRoot, SearchExpression searchExpression)
		{
			return (FindElements(searchRoot, searchExpression).Count);
		}

		/// <summary>Counts the number of elements matching the specified search expression.</summary>
		/// <param name="searchRoot">The search root.</param>
		/// <param name="searchExpression">Search expression.</param>
		/// <returns>The number of elements found.</returns>
		public static int CountElements( ArrayList searchRoot, SearchExpression searchExpression )
		{
			return ( FindElements( searchRoot, searchExpression ).Count );
		}

		/// <summary>Find elements matching the specified search expression.</summary>
		/// <param name="searchRoot">The search root.</param>
		/// <param name="searchExpression">Search expression.</param>
		/// <returns>The elements found.</returns>
		public static ArrayList FindElements(BaseObject searchRoot, SearchExpression searchExpression)
		{
			if (searchRoot == null)
			{
				throw new ArgumentNullException("searchRoot");
			}

			// A throw for a null searchExpression happens only after the root check, since And is
			// an instance call. The type filter is added as the second operand, so under
			// short-circuit AND the caller's expression is tested first.
			SearchExpression completeSearchExpression = searchExpression.And(new SearchForType(typeof(Element), true));
			return searchRoot.Find(completeSearchExpression);
		}

		/// <summary>Find elements matching the specified search expression.</summary>
		/// <param name="searchRoot">The search root.</param>
		/// <param name="searchExpression">Search expression.</param>
		/// <returns>The elements found.</returns>
		public static ArrayList FindElements( ArrayList searchRoot, SearchExpression searchExpression )
		{
			if( searchRoot == null )
			{
				throw new ArgumentNullException( "searchRoot" );
			}

			SearchExpression completeSearchExpression = searchExpression.And( new SearchForType( typeof( Element ), true ) );
			ArrayList elementsFound = new ArrayList();
			// Each root is searched on its own and the results are appended. An element reachable
			// from two roots appears twice.
			foreach( BaseObject baseObject in searchRoot )
			{
				// A null entry in searchRoot throws here.
				ArrayList elementsFoundTemp = baseObject.Find( completeSearchExpression );
				elementsFound.AddRange(elementsFoundTemp);
			}

			return elementsFound;
		}

		/// <summary>Find a single element matching the specified search expression.</summary>
		/// <param name="searchRoot">The search root.</param>
		/// <param name="searchExpression">Search expression.</param>
		/// <returns>The first element found, or <b>null</b>.</returns>
		public static Element FindSingleElement(BaseObject searchRoot, SearchExpression searchExpression)
		{
			if (searchRoot == null)
			{
				throw new ArgumentNullException("searchRoot");
			}

			SearchExpression completeSearchExpression = searchExpression.And(new SearchForType(typeof(Element), true));
			// Returns null both when nothing matches and when the match is not an Element.
			return (searchRoot.FindSingleObject(completeSearchExpression) as Element);
		}
	}
}
