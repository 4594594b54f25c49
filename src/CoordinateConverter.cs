namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;

	/// <summary>
	///     Represents a unit converter class for enhanced diagram.
	/// </summary>
	public sealed class CoordinateConverter
	{
		/// <summary>
		/// The constructor is private because the class has only static members and is never
		/// instantiated.
		/// </summary>
		private CoordinateConverter()
		{
		}

		/// <summary>
		///     Converts an IGeometryPrimitive object from cartesian (element) space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive CartesianToContainer( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no container, the input comes back unchanged, so element and container space
			// are treated as the same.
			if ( element.Container != null )
			{
				return element.Container.CartesianToContainer( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts a Point2D object from cartesian (element) space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D CartesianToContainer( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no container, the point is returned as given.
			if ( element.Container != null )
			{
				return element.Container.CartesianToContainer( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts a Rectangle2D object from cartesian (element) space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="rect">The Rectangle2D object to convert.</param>
		/// <returns>The converted Rectangle2D object.</returns>
		public static Rectangle2D CartesianToContainer( Element element, Rectangle2D rect )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no container, the rectangle is returned as given.
			if ( element.Container != null )
			{
				return element.Container.CartesianToContainer( rect );
			}
			else
			{
				return rect;
			}
		}

		/// <summary>
		///     Converts a Size2D object from cartesian (element) space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D CartesianToContainer( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no container, the size is returned as given.
			if ( element.Container != null )
			{
				return element.Container.CartesianToContainer( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts an IGeometry object from container space to cartesian (element) space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive ContainerToCartesian( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no container, container and element space coincide, so the primitive is
			// returned as is.
			if ( element.Container != null )
			{
				return element.Container.ContainerToCartesian( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts a Point2D object from container space to cartesian (element) space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D ContainerToCartesian( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.ContainerToCartesian( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts a Rectangle2D object from container space to cartesian (element) space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="rect">The Rectangle2D object to convert.</param>
		/// <returns>The converted Rectangle2D object.</returns>
		public static Rectangle2D ContainerToCartesian( Element element, Rectangle2D rect )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.ContainerToCartesian( rect );
			}
			else
			{
				return rect;
			}
		}

		/// <summary>
		///     Converts a Size2D object from container space to cartesian (element) space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D ContainerToCartesian( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.ContainerToCartesian( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts an IGeometry object from container space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive ContainerToPage( Element element, IGeometryPrimitive primitive )
		{
			// The conversion goes from container to world first, then from world to page.
			IGeometryPrimitive world = ContainerToWorld( element, primitive );
			IGeometryPrimitive page  = WorldToPage( element, world );

			// The intermediate world object is disposed only if it is a new object, different from
			// both the input and the result, so the caller's input and the returned page object
			// are never disposed.
			if ( world is IDisposable && world != primitive && world != page )
			{
				( world as IDisposable ).Dispose();
			}

			return page;
		}

		/// <summary>
		///     Converts a Point2D object from container space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D ContainerToPage( Element element, Point2D point )
		{
			// The order is container to world, then world to page; a missing container or page
			// skips that step.
			return WorldToPage( element, ContainerToWorld( element, point ) );
		}

		/// <summary>
		///     Converts a Size2D object from container space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D ContainerToPage( Element element, Size2D size )
		{
			return WorldToPage( element, ContainerToWorld( element, size ) );
		}

		/// <summary>
		///     Converts an IGeometry object from container space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive ContainerToWorld( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// Container-to-world uses the element's container, while the world-to-page step uses
			// its page, so the two can be missing independently.
			if ( element.Container != null )
			{
				return element.Container.ContainerToWorld( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts a Point2D object from container space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D ContainerToWorld( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.ContainerToWorld( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts a Size2D object from container space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D ContainerToWorld( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.ContainerToWorld( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts an IGeometry object from page space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive PageToContainer( Element element, IGeometryPrimitive primitive )
		{
			// This is the reverse of ContainerToPage: page to world, then world to container.
			IGeometryPrimitive world     = PageToWorld( element, primitive );
			IGeometryPrimitive container = WorldToContainer( element, world );

			// The intermediate is disposed only when it is neither the input nor the result.
			if ( world is IDisposable && world != primitive && world != container )
			{
				( world as IDisposable ).Dispose();
			}

			return container;
		}

		/// <summary>
		///     Converts a Point2D object from page space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D PageToContainer( Element element, Point2D point )
		{
			// Each step returns its input unchanged when the page or container is missing.
			return WorldToContainer( element, PageToWorld( element, point ) );
		}

		/// <summary>
		///     Converts a Size2D object from page space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D PageToContainer( Element element, Size2D size )
		{
			return WorldToContainer( element, PageToWorld( element, size ) );
		}

		/// <summary>
		///     Converts an IGeometry object from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive PageToWorld( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// Page conversions depend on element.Page, not the container; without a page the
			// primitive is returned unchanged.
			if ( element.Page != null )
			{
				return element.Page.PageToWorld( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts a Point2D object from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D PageToWorld( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.PageToWorld( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts an array of Point2D objects from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="points">The array of Point2D objects to convert.</param>
		/// <returns>The converted arrayof Point2D objects.</returns>
		public static Point2D[] PageToWorld( Element element, Point2D[] points )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( points == null )
			{
				throw new ArgumentNullException("points");
			}

			// With no page, the same array instance is returned, not a copy, so the caller and the
			// result share it.
			if ( element.Page != null )
			{
				return element.Page.PageToWorld( points );
			}
			else
			{
				return points;
			}
		}

		/// <summary>
		///     Converts a Rectangle2D object from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="rect">The Rectangle2D object to convert.</param>
		/// <returns>The converted Rectangle2D object.</returns>
		public static Rectangle2D PageToWorld( Element element, Rectangle2D rect )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.PageToWorld( rect );
			}
			else
			{
				return rect;
			}
		}

		/// <summary>
		///     Converts a Size2D object from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D PageToWorld( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.PageToWorld( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts a value from page space to world view space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		public static IMeasurementUnit PageToWorld( Element element, IMeasurementUnit value )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			// With no page, the measurement value object is returned as is.
			if ( element.Page != null )
			{
				return element.Page.PageToWorld( value );
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		///     Converts an IGeometry object from world view space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive WorldToContainer( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.WorldToContainer( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts a Point2D object from world view space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D WorldToContainer( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.WorldToContainer( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts a Size2D object from world view space to container space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D WorldToContainer( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Container != null )
			{
				return element.Container.WorldToContainer( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts an IGeometry object from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="primitive">The IGeometry object to convert.</param>
		/// <returns>The converted IGeometry object.</returns>
		public static IGeometryPrimitive WorldToPage( Element element, IGeometryPrimitive primitive )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.WorldToPage( primitive );
			}
			else
			{
				return primitive;
			}
		}

		/// <summary>
		///     Converts an array of Point2D objects from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules/</param>
		/// <param name="points">The array of Point2D objects to convert.</param>
		/// <returns>The converted array of Point2D objects.</returns>
		public static Point2D[] WorldToPage( Element element, Point2D[] points )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}
			if ( points == null )
			{
				throw new ArgumentNullException("points");
			}

			// A copy of the input is always allocated; when there is no page it is returned
			// unchanged, like the single-point overload returns its point.
			Point2D[] pts = (Point2D[])points.Clone();

			if ( element.Page != null )
			{
				for ( int i = 0; i < points.Length; ++i )
				{
					pts[ i ] = element.Page.WorldToPage( points[ i ] );
				}
			}
			return pts;
		}

		/// <summary>
		///     Converts a Point2D object from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="point">The Point2D object to convert.</param>
		/// <returns>The converted Point2D object.</returns>
		public static Point2D WorldToPage( Element element, Point2D point )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.WorldToPage( point );
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		///     Converts a Rectangle2D object from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="rect">The Rectangle2D object to convert.</param>
		/// <returns>The converted Rectangle2D object.</returns>
		public static Rectangle2D WorldToPage( Element element, Rectangle2D rect )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.WorldToPage( rect );
			}
			else
			{
				return rect;
			}
		}

		/// <summary>
		///     Converts a Size2D object from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="size">The Size2D object to convert.</param>
		/// <returns>The converted Size2D object.</returns>
		public static Size2D WorldToPage( Element element, Size2D size )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.WorldToPage( size );
			}
			else
			{
				return size;
			}
		}

		/// <summary>
		///     Converts a value from world view space to page space.
		/// </summary>
		/// <param name="element">The element to retrieve the containing page and container for conversion rules.</param>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		public static IMeasurementUnit WorldToPage( Element element, IMeasurementUnit value )
		{
			if ( element == null )
			{
				throw new ArgumentNullException("element");
			}

			if ( element.Page != null )
			{
				return element.Page.WorldToPage( value );
			}
			else
			{
				return value;
			}
		}
	}
}
