using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Measurement;
using GDIGraphicsPath = System.Drawing.Drawing2D.GraphicsPath;
using GDIPoint = System.Drawing.Point;
using GDIPointF = System.Drawing.PointF;
using GDIRectangle = System.Drawing.Rectangle;
using GDIRectangleF = System.Drawing.RectangleF;
using GDISize = System.Drawing.Size;
using GDISizeF = System.Drawing.SizeF;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// Rectangle represents a rectangle with float coordinates.
    /// </summary>
    /// <remarks>
    /// The Rectangle object defines the X coordinate, the Y coordinate, the Width and the Height for a specified rectangle.
    /// </remarks>
    [TypeConverterAttribute(typeof(ExpandableRectangle2DConverter))]
    public struct Rectangle2D : IGeometry2DPrimitive, ICloneable, IInlineSerialization
    {
        #region Private Fields

        /// <summary>
        /// X coordinate.
        /// </summary>
        private MeasurementUnit x;
        /// <summary>
        /// Y coordinate.
        /// </summary>
        private MeasurementUnit y;
        /// <summary>
        /// Width of the rectangle.
        /// </summary>
        private MeasurementUnit width;
        /// <summary>
        /// Height of the rectangle.
        /// </summary>
        private MeasurementUnit height;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="location">The coordinates for the upper-left corner of the rectangle.</param>
        /// <param name="size">The width and height of the rectangle.</param>
        public Rectangle2D(Point2D location, Size2D size)
        {
            this.deserializing = false;

            this.x = location.X;
            this.y = location.Y;
            this.width = size.Width;
            this.height = size.Height;

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="x">Left boundary of the rectangle.</param>
        /// <param name="y">Top boundary of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        public Rectangle2D(IMeasurementUnit x, IMeasurementUnit y, IMeasurementUnit width, IMeasurementUnit height)
        {
            this.deserializing = false;

            // Each incoming unit is copied into a new MeasurementUnit, so the rectangle does not
            // keep the caller's IMeasurementUnit instances.
            this.x = new MeasurementUnit(x.Value, x.UnitType);
            this.y = new MeasurementUnit(y.Value, y.UnitType);
            this.width = new MeasurementUnit(width.Value, width.UnitType);
            this.height = new MeasurementUnit(height.Value, height.UnitType);

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="x">Left boundary of the rectangle.</param>
        /// <param name="y">Top boundary of the rectangle.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="unitType">MeasurementUnit type for all coordinates.</param>
        public Rectangle2D(double x, double y, double width, double height, MeasurementUnitType unitType)
        {
            this.deserializing = false;

            this.x = new MeasurementUnit(x, unitType);
            this.y = new MeasurementUnit(y, unitType);
            this.width = new MeasurementUnit(width, unitType);
            this.height = new MeasurementUnit(height, unitType);

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="location">The coordinates of the upper-left corner
        /// of the rectangle to create.</param>
        /// <param name="size">The width and height of the rectangle to create.</param>
        /// <param name="unitType">MeasurementUnit type for all coordinates.</param>
        public Rectangle2D(PointF location, SizeF size, MeasurementUnitType unitType)
        {
            this.deserializing = false;

            x = new MeasurementUnit(location.X, unitType);
            y = new MeasurementUnit(location.Y, unitType);
            width = new MeasurementUnit(size.Width, unitType);
            height = new MeasurementUnit(size.Height, unitType);

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="rect">An original rectangle.</param>
        /// <param name="unitType">MeasurementUnit type for all coordinates.</param>
        public Rectangle2D(RectangleF rect, MeasurementUnitType unitType)
        {
            this.deserializing = false;

            x = new MeasurementUnit(rect.X, unitType);
            y = new MeasurementUnit(rect.Y, unitType);
            width = new MeasurementUnit(rect.Width, unitType);
            height = new MeasurementUnit(rect.Height, unitType);

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="rect">An original rectangle.</param>
        /// <param name="dpiX">The horizontal resolution, in dpi, used for the conversion.</param>
        /// <param name="dpiY">The vertical resolution, in dpi, used for the conversion.</param>
        /// <param name="unitType">MeasurementUnit type for all coordinates.</param>
        public Rectangle2D(RectangleF rect, float dpiX, float dpiY, MeasurementUnitType unitType)
        {
            this.deserializing = false;

            // The pixel values are converted through each axis's own resolution. X and width use
            // dpiX, while y and height use dpiY.
            x = UnitPixel.FromPixel(rect.X, dpiX, unitType);
            y = UnitPixel.FromPixel(rect.Y, dpiY, unitType);
            width = UnitPixel.FromPixel(rect.Width, dpiX, unitType);
            height = UnitPixel.FromPixel(rect.Height, dpiY, unitType);

            return;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rectangle"/> struct.
        /// </summary>
        /// <param name="rect">An original rectangle.</param>
        /// <param name="graphics">A <see cref="Graphics"/> context needed for the conversion.</param>
        /// <param name="unitType">MeasurementUnit type for all coordinates.</param>
        public Rectangle2D(RectangleF rect, Graphics graphics, MeasurementUnitType unitType)
        {
            this.deserializing = false;

            // The location and size are converted separately through the graphics context, then
            // split into the four fields.
            Point2D origin = new Point2D(rect.Location, graphics, unitType);
            Size2D size = new Size2D(rect.Size, graphics, unitType);

            x = origin.X;
            y = origin.Y;
            width = size.Width;
            height = size.Height;

            return;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets an empty <see cref="Rectangle"/> structure that has an X and Y value of 0,
        /// and a width and height of 0.
        /// </summary>
        /// <value>A <see cref="Rectangle2D"/> structure that has an X and Y value of 0,
        /// and a width and height of 0.</value>
        public static Rectangle2D Empty
        {
            get
            {
                // Empty is a new value on every read, so callers can change it freely without
                // affecting other users.
                return new Rectangle2D(MeasurementUnit.Empty, MeasurementUnit.Empty,
                    MeasurementUnit.Empty, MeasurementUnit.Empty);
            }
        }

        /// <summary>
        /// Tests whether this <see cref="Rectangle"/> structure has
        /// X, Y, width and height of 0.
        /// </summary>
        /// <value>This property returns <strong>true</strong> if this
        /// <see cref="Rectangle"/> structure has X, Y, width and height of 0;
        /// otherwise <strong>false</strong></value>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // IsEmpty requires all four parts to be empty. A zero-size rectangle placed away
                // from the origin is not empty.
                return x.IsEmpty && y.IsEmpty && width.IsEmpty && height.IsEmpty;
            }
        }

        #endregion


        #region IGeometry2DPrimitive Members

        /// <summary>
        /// Gets the bounding rectangle of geometric primitive.
        /// </summary>
        /// <value>The <see cref="Rectangle2D"/> object that contains bounding rectangle for
        /// the geometric primitive.</value>
        Rectangle2D IGeometryPrimitive.Bounds
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets or sets the width of the bounding rectangle of geometric primitive.
        /// </summary>
        /// <value>The width of the bounding rectangle of geometric primitive.</value>
        IMeasurementUnit IGeometry2DPrimitive.Width
        {
            get
            {
                return Width;
            }
            set
            {
                // The interface setter copies the value into a MeasurementUnit, so the width keeps
                // no reference to the caller's IMeasurementUnit.
                Width = new MeasurementUnit(value.Value, value.UnitType);
            }
        }

        /// <summary>
        /// Gets or sets the height of the bounding rectangle of geometric primitive.
        /// </summary>
        /// <value>The height of the bounding rectangle of geometric primitive.</value>
        IMeasurementUnit IGeometry2DPrimitive.Height
        {
            get
            {
                return Height;
            }
            set
            {
                Height = new MeasurementUnit(value.Value, value.UnitType);
            }
        }
        #endregion


        #region Public Properties From .NET

        /// <summary>
        /// Gets or sets the <see cref="Size"/> of the
        /// <see cref="Rectangle"/>.
        /// </summary>
        /// <value>A <see cref="Size2D"/> that represents the width and height
        /// of this <see cref="Rectangle"/> structure.</value>
        [Browsable(false)]
        public Size2D Size
        {
            get
            {
                return new Size2D(width, height);
            }
            set
            {
                if (this.Size != value)
                {
                    width = value.Width;
                    height = value.Height;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the width of the <see cref="Rectangle"/>.
        /// </summary>
        /// <value>The width of the <see cref="Rectangle"/>.</value>
        [Description("Rectangle's width.")]
        [Hookable(false)]
        public MeasurementUnit Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width != value)
                {
                    width = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the height of the <see cref="Rectangle"/>.
        /// </summary>
        /// <value>The height of the <see cref="Rectangle"/>.</value>
        [Description("Rectangle's height.")]
        [Hookable(false)]
        public MeasurementUnit Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height != value)
                {
                    height = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the coordinates of the upper-left corner
        /// of the rectangular region represented by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>A <see cref="Point2D"/> that represents the upper-left
        /// corner of this <see cref="Rectangle"/> structure.</value>
        [Browsable(false)]
        public Point2D Location
        {
            get
            {
                return new Point2D(x, y);
            }
            set
            {
                if (this.Location != value)
                {
                    x = value.X;
                    y = value.Y;
                }
                return;
            }
        }

        /// <summary>
        /// Gets the coordinates of the center of the rectangular region
        /// represented by this <see cref="Rectangle"/>
        /// structure.
        /// </summary>
        /// <value>A <see cref="Point2D"/> that represents the center of the
        /// rectangle.</value>
        [Browsable(false)]
        [Hookable(false)]
        public Point2D Center
        {
            get
            {
                // The center is the top-left corner plus half of each dimension. For example, x =
                // 10 and width = 4 give a center x of 12.
                Size2D size = new Size2D(width / 2, height / 2);
                return new Point2D(Left + size.Width, Top + size.Height);
            }
        }

        /// <summary>
        /// Gets or sets the X-coordinate of the upper-left corner of
        /// the rectangular region defined by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>The x-coordinate of the upper-left corner of the rectangular region.</value>
        [Hookable(false)]
        [Description("X-coordinate of the top/left corner of the bounding rectangle.")]
        public MeasurementUnit X
        {
            get
            {
                return x;
            }
            set
            {
                if (x != value)
                {
                    x = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of the upper-left corner of
        /// the rectangular region defined by this
        /// <see cref="Rectangle2D"/> structure.
        /// </summary>
        /// <value>The y-coordinate of the upper-left corner of the rectangular region.</value>
        [Hookable(false)]
        [Description("Y-coordinate of the top/left corner of the bounding rectangle.")]
        public MeasurementUnit Y
        {
            get
            {
                return y;
            }
            set
            {
                if (y != value)
                {
                    y = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the X-coordinate of the left side of
        /// the rectangular region defined by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>The x-coordinate of the left side of the rectangular region.</value>
        [Browsable(false)]
        [Hookable(false)]
        public MeasurementUnit Left
        {
            get
            {
                return x;
            }
            set
            {
                if (x != value)
                {
                    x = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of the top side of
        /// the rectangular region defined by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>The y-coordinate of the top side of the rectangular region.</value>
        [Browsable(false)]
        [Hookable(false)]
        public MeasurementUnit Top
        {
            get
            {
                return y;
            }
            set
            {
                if (y != value)
                {
                    y = value;
                }
                return;
            }
        }

        /// <summary>
        /// Gets or sets the X-coordinate of the right side of
        /// the rectangular region defined by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>The x-coordinate of the right side of the rectangular region.</value>
        [Browsable(false)]
        [Hookable(false)]
        public MeasurementUnit Right
        {
            get
            {
                return x + width;
            }
            set
            {
                // Setting Right keeps the left edge fixed and changes the width. A value left of x
                // produces a negative width.
                this.Width = value - x;
                return;
            }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of the bottom side of
        /// the rectangular region defined by this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <value>The y-coordinate of the bottom side of the rectangular region.</value>
        [Browsable(false)]
        [Hookable(false)]
        public MeasurementUnit Bottom
        {
            get
            {
                return y + height;
            }
            set
            {
                // Setting Bottom keeps the top edge fixed and changes the height, so a value above
                // y produces a negative height.
                this.Height = value - y;
                return;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Converts this instance of <see cref="Rectangle2D"/> struct into
        /// the <see cref="RectangleF"/> structure using the given measurement unit type.
        /// </summary>
        /// <param name="unitType">MeasurementUnit type for conversion.</param>
        /// <returns>The converted rectangle.</returns>
        public RectangleF ToRectangleF(MeasurementUnitType unitType)
        {
            return new RectangleF(
                this.Location.ToPointF(unitType),
                this.Size.ToSizeF(unitType));
        }

        /// <summary>
        /// Converts this instance of <see cref="Rectangle2D"/> struct into
        /// the <see cref="RectangleF"/> structure using the given resolution.
        /// </summary>
        /// <param name="dpiX">The horizontal resolution, in dpi, used for the conversion.</param>
        /// <param name="dpiY">The vertical resolution, in dpi, used for the conversion.</param>
        /// <returns>The converted rectangle.</returns>
        public RectangleF ToRectangleF(float dpiX, float dpiY)
        {
            return new RectangleF(
                this.Location.ToPointF(dpiX, dpiY),
                this.Size.ToSizeF(dpiX, dpiY));
        }

        /// <summary>
        /// Converts this instance of <see cref="Rectangle2D"/> struct into
        /// the <see cref="RectangleF"/> structure using the given graphics context.
        /// </summary>
        /// <param name="graphics">The <see cref="Graphics"/> instance used to convert
        /// coordinates.</param>
        /// <returns>The converted rectangle.</returns>
        public RectangleF ToRectangleF(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            return new RectangleF(
                this.Location.ToPointF(graphics),
                this.Size.ToSizeF(graphics));
        }
        #endregion Public methods

        #region ICloneable and IGeometry2DPrimitive Members

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns>Clone of this object.</returns>
        object ICloneable.Clone()
        {
            // Because this is a struct, the clone is a separate boxed copy built from the location
            // and size.
            return new Rectangle2D(this.Location, this.Size);
        }

        /// <summary>
        /// Copies the coordinates from the given source object.
        /// </summary>
        /// <param name="primitive">The source of the copy operation.</param>
        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            // The cast throws if the source primitive is not a Rectangle2D.
            this.CopyFrom((Rectangle2D)primitive);
        }

        /// <summary>
        /// Copies the coordinates from the given source object.
        /// </summary>
        /// <param name="source">The source of the copy operation.</param>
        public void CopyFrom(Rectangle2D source)
        {
            this.Location = source.Location;
            this.Size = source.Size;
            return;
        }
        #endregion ICloneable and IGeometry2DPrimitive Members

        #region General Methods

        /// <summary>
        /// Creates a rectangle with specified measurement unit type that has the specified location and size.
        /// </summary>
        /// <param name="left">X-coordinate of the upper-left corner.</param>
        /// <param name="top">Y-coordinate of the upper-left corner.</param>
        /// <param name="right">X-coordinate of the lower-right corner.</param>
        /// <param name="bottom">Y-coordinate of the lower-right corner.</param>
        /// <param name="unitType">Measurement unit of the given coordinates.</param>
        /// <returns>The new Rectangle2D that this method creates.</returns>
        public static Rectangle2D FromLTRB(
            double left,
            double top,
            double right,
            double bottom,
            MeasurementUnitType unitType)
        {
            return new Rectangle2D(
                new Point2D(left, top, unitType),
                new Size2D(right - left, bottom - top, unitType));
        }

        /// <summary>
        /// Creates an Rectangle with the specified location and size.
        /// </summary>
        /// <param name="left">The left side location.</param>
        /// <param name="top">The top side location.</param>
        /// <param name="right">The right side location.</param>
        /// <param name="bottom">The bottom side location.</param>
        /// <returns>The new Rectangle2D that this method creates.</returns>
        public static Rectangle2D FromLTRB(IMeasurementUnit left, IMeasurementUnit top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            // The width and height are computed with SubtractValue, working from the raw interface
            // values.
            return new Rectangle2D(new Point2D(left, top), new Size2D(right.SubtractValue(left), bottom.SubtractValue(top)));
        }

        /// <summary>
        /// Creates a new Rectangle with specified center and size.
        /// </summary>
        /// <param name="center">A center of the rectangle.</param>
        /// <param name="size">A size of the rectnagle.</param>
        /// <returns>The new Rectangle2D that this method creates.</returns>
        public static Rectangle2D FromCenter(Point2D center, Size2D size)
        {
            // The location is the center minus half of the size on each axis. For example, a
            // center of (10, 10) with size 4 x 6 gives a location of (8, 7).
            return new Rectangle2D(
                new Point2D(center.X - size.Width / 2, center.Y - size.Height / 2),
                size);
        }

        /// <summary>
        /// Normalizes the rectangle. The top-left corner will have the smallest coordinates and bottom-right corner
        /// - the largest.
        /// </summary>
        /// <param name="original">The original rectangle.</param>
        /// <returns>The normalized rectangle.</returns>
        public static Rectangle2D NormalizeRectangle(Rectangle2D original)
        {
            Point2D location = original.Location;
            Size2D size = original.Size;

            // A negative width means the stored x is really the right edge. The width is made
            // positive and the location moves to the old Right, which equals x + width. For
            // example, x = 10 and width = -4 become x = 6 and width = 4.
            if (size.Width < MeasurementUnit.Empty)
            {
                size.Width = -size.Width;
                location.X = original.Right;
            }

            // The height is handled like the width: y moves to the old Bottom. The two axes are
            // independent, so a rectangle can be flipped on one axis only.
            if (size.Height < MeasurementUnit.Empty)
            {
                size.Height = -size.Height;
                location.Y = original.Bottom;
            }

            return new Rectangle2D(location, size);
        }
        #endregion General Methods

        #region Misc Methods

        /// <summary>
        /// Gets the unit type of this <see cref="Rectangle2D"/>.
        /// </summary>
        /// <returns>The <see cref="MeasurementUnitType"/> enumerator
        /// which represents the current unit type.</returns>
        public MeasurementUnitType GetUnitType()
        {
            bool mixed;
            return this.GetUnitType(out mixed);
        }

        /// <summary>
        /// Gets the unit type of this <see cref="Rectangle2D"/>
        /// and indicates whether some parts of the rectangle has differ unit types.
        /// </summary>
        /// <param name="mixed">Indicates whether coordinates and size of this rectangle
        /// has differ measurement unit types.</param>
        /// <returns>The <see cref="MeasurementUnitType"/> enumerator
        /// which represents the current (or the location's) unit type.</returns>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            // If the location mixes units, the location's type is returned with mixed already set
            // to true, and the size is not examined.
            MeasurementUnitType locationUnitType = this.Location.GetUnitType(out mixed);
            if (!mixed)
            {
                MeasurementUnitType sizeUnitType = this.Size.GetUnitType(out mixed);
                if (mixed)
                {
                    return locationUnitType;
                }

                // An empty location carries no meaningful unit, so the size's unit type is
                // reported instead.
                if (this.Location.IsEmpty)
                {
                    return sizeUnitType;
                }

                else if (!this.Size.IsEmpty && sizeUnitType != locationUnitType)
                {
                    mixed = true;
                    return locationUnitType;
                }
            }

            return locationUnitType;
        }

        /// <summary>
        /// Sets a unit type for this measurement unit and all it's coordinates.
        /// </summary>
        /// <param name="unitType">A new <see cref="MeasurementUnitType"/> value for
        /// this <see cref="Rectangle2D"/> structure and all it's coordinates.</param>
        /// <remarks>This method conpletely replaces all the coordinates and the size of the rectangle.</remarks>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Each part is converted only when its unit differs, so a part already in the target
            // unit keeps its exact value and is not rounded through a conversion.
            if (x.UnitType != unitType)
            {
                x = new MeasurementUnit(MeasurementUnit.ConvertValue(x, unitType), unitType);
            }

            if (y.UnitType != unitType)
            {
                y = new MeasurementUnit(MeasurementUnit.ConvertValue(y, unitType), unitType);
            }

            if (width.UnitType != unitType)
            {
                width = new MeasurementUnit(MeasurementUnit.ConvertValue(width, unitType), unitType);
            }

            if (height.UnitType != unitType)
            {
                height = new MeasurementUnit(MeasurementUnit.ConvertValue(height, unitType), unitType);
            }
            return;
        }

        /// <summary>
        /// Adds this shape to the current figure of the specified path.
        /// </summary>
        /// <param name="path">The <see cref="GDIGraphicsPath"/> that describes the current figure.</param>
        /// <param name="unitType">The measurement unit type of path's coordinates.</param>
        /// <remarks>
        /// The current point is assumed to be at the beginning of this shape. Upon exiting this method, the
        /// current point is set to the end of the shape.
        /// </remarks>
        public void AddToGraphicsPath(GDIGraphicsPath path, MeasurementUnitType unitType)
        {
            AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>
        /// Adds this shape to the current figure of the specified path.
        /// </summary>
        /// <param name="path">The <see cref="GDIGraphicsPath"/> that describes the current figure.</param>
        /// <param name="unitType">The measurement unit type of path's coordinates.</param>
        /// <param name="flatten">Indicates whether a subpath needs to be added to the path for this
        /// arc or a bezier spline approximation will be used. <strong>False</strong> value indicates that a subpath
        /// will be added.</param>
        /// <remarks>
        /// The current point is assumed to be at the beginning of this shape. Upon exiting this method, the
        /// current point is set to the end of the shape.
        /// </remarks>
        public void AddToGraphicsPath(GDIGraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // A rectangle with both width and height empty adds nothing to the path. If only one
            // of them is empty, it degenerates to a line from the top-left to the bottom-right.
            // Only a rectangle with both dimensions non-empty adds a real rectangle figure.
            if (!width.IsEmpty || !height.IsEmpty)
            {
                if (width.IsEmpty || height.IsEmpty)
                {
                    Point2D other = new Point2D(Right, Bottom);
                    path.AddLine(Location.ToPointF(unitType), other.ToPointF(unitType));
                }
                else
                {
                    path.AddRectangle(ToRectangleF(unitType));
                }
                // SetMarkers runs only when something was added, so an empty rectangle leaves the
                // path's markers untouched.
                path.SetMarkers();
            }
        }

        #endregion

        #region Contains Methods

        /// <summary>
        /// Indicates whether the given point is contained within this rectangle.
        /// </summary>
        /// <param name="point">The <see cref="Point2D"/> to test.</param>
        /// <returns><strong>true</strong> if <strong>point</strong> is
        /// contained within this
        /// <see cref="Rectangle"/> structure, and <strong>false</strong> if this rectangle is empty or
        /// if the given point does not fall inside this rectangle.</returns>
        public bool Contains(Point2D point)
        {
            // An empty rectangle contains nothing, and the shared containment helper is never
            // consulted for it. A zero-size rectangle placed away from the origin is not empty, so
            // it still reaches the helper.
            if (this.IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>
        /// Indicates whether the given point is contained within this rectangle.
        /// </summary>
        /// <param name="point">The <see cref="Point2D"/> to test.</param>
        /// <param name="outlineWeight">Weight of the outline for this rectangle.</param>
        /// <returns><strong>true</strong> if <strong>point</strong> is
        /// contained within this
        /// <see cref="Rectangle"/> structure, and <strong>false</strong> if this rectangle is empty or
        /// if the given point does not fall inside this rectangle.</returns>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>
        /// Indicates whether the given point lies on the outline of this rectangle.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns><strong>true</strong> if the given point lies on the outline of this rectangle,
        /// or <strong>false</strong> otherwise.</returns>
        public bool ContainsOnOutline(Point2D point)
        {
            if (this.IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>
        /// Indicates whether the given point lies on the outline of this rectangle.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <param name="outlineWeight">Weight of the outline for this rectangle.</param>
        /// <returns><strong>true</strong> if the given point lies on the outline of this rectangle,
        /// or <strong>false</strong> otherwise.</returns>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>
        /// Determines if the specified rectangle is contained within this
        /// <see cref="Rectangle"/> structure.
        /// </summary>
        /// <param name="rect">The <see cref="Rectangle"/> to test.</param>
        /// <returns>This method returns <strong>true</strong> when this <see cref="Rectangle"/> structure contains
        /// the specified <strong>Rectangle</strong>, otherwise <strong>false</strong>.</returns>
        public bool Contains(Rectangle2D rect)
        {
            if (this.IsEmpty)
            {
                return false;
            }
            // Both rectangles are converted to points so that operands in different units can be
            // compared. The result then follows the RectangleF.Contains rules.
            RectangleF realRect = rect.ToRectangleF(MeasurementUnitType.Point);
            return this.ToRectangleF(MeasurementUnitType.Point).Contains(realRect);
        }
        #endregion Contains

        #region Inflate & Deflate

        /// <summary>
        /// Inflates the rectangle using the given size.
        /// </summary>
        /// <param name="size">Size to be used for inflation.</param>
        public void Inflate(Size2D size)
        {
            // An empty size leaves the rectangle untouched. Otherwise each side moves out by the
            // size, so the width grows by twice size.Width. For example, width 10 inflated by 2
            // becomes 14, with x reduced by 2.
            if (!size.IsEmpty)
            {
                x -= size.Width;
                y -= size.Height;
                width += size.Width * 2;
                height += size.Height * 2;
            }
        }

        /// <summary>
        /// Inflates the given rectangle using the given size.
        /// </summary>
        /// <param name="rect">Rectangle to be inflated.</param>
        /// <param name="size">Size to be used for inflation.</param>
        /// <returns>Inflated rectangle.</returns>
        public static Rectangle2D Inflate(Rectangle2D rect, Size2D size)
        {
            return new Rectangle2D(
                new Point2D(rect.x - size.Width, rect.y - size.Height),
                new Size2D(rect.width + size.Width * 2, rect.height + size.Height * 2));
        }

        /// <summary>
        /// Inflates the rectangle using the given margins.
        /// </summary>
        /// <param name="margins">Margins to be used for inflation.</param>
        public void Inflate(Margins2D margins)
        {
            // Each margin moves only its own side, so the width grows by left + right. For
            // example, x = 5 and width = 10 with left 1 and right 3 give x = 4 and width = 14.
            x -= margins.Left;
            y -= margins.Top;
            width = width + margins.Left + margins.Right;
            height = height + margins.Top + margins.Bottom;
            return;
        }

        /// <summary>
        /// Inflates the given rectangle using the given margins.
        /// </summary>
        /// <param name="rect">Rectangle to be inflated.</param>
        /// <param name="margins">Margins to be used for inflation.</param>
        /// <returns>Inflated rectangle.</returns>
        public static Rectangle2D Inflate(Rectangle2D rect, Margins2D margins)
        {
            // Inflation is built through FromLTRB, so the right and bottom are computed from the
            // original edges before the location changes.
            return Rectangle2D.FromLTRB(
                rect.Left - margins.Left,
                rect.Top - margins.Top,
                rect.Right + margins.Right,
                rect.Bottom + margins.Bottom);
        }

        /// <summary>
        /// Inflates the rectangle using the given margins.
        /// </summary>
        /// <param name="margins">Margins to be used for inflation.</param>
        public void Inflate(Margins2DExtended margins)
        {
            // A relative margin is a percentage of this rectangle's own dimension, taken before
            // inflation. Left and right scale with the width, top and bottom with the height. For
            // example, width 200 with a relative left of 10 gives left = 20.
            MeasurementUnit left;
            if (margins.Left.IsAbsoluteValue)
            {
                left = margins.Left.AbsoluteValue;
            }
            else
            {
                left = this.Width * margins.Left.RelativeValue.Value / 100;
            }

            MeasurementUnit top;
            if (margins.Top.IsAbsoluteValue)
            {
                top = margins.Top.AbsoluteValue;
            }
            else
            {
                top = this.Height * margins.Top.RelativeValue.Value / 100;
            }

            MeasurementUnit right;
            if (margins.Right.IsAbsoluteValue)
            {
                right = margins.Right.AbsoluteValue;
            }
            else
            {
                right = this.Width * margins.Right.RelativeValue.Value / 100;
            }

            MeasurementUnit bottom;
            if (margins.Bottom.IsAbsoluteValue)
            {
                bottom = margins.Bottom.AbsoluteValue;
            }
            else
            {
                bottom = this.Height * margins.Bottom.RelativeValue.Value / 100;
            }

            Margins2D margins2D = new Margins2D(left, top, right, bottom);
            this.Inflate(margins2D);
            return;
        }

        /// <summary>
        /// Inflates the given rectangle using the given margins.
        /// </summary>
        /// <param name="rect">Rectangle to be inflated.</param>
        /// <param name="margins">Margins to be used for inflation.</param>
        /// <returns>Inflated rectangle.</returns>
        public static Rectangle2D Inflate(Rectangle2D rect, Margins2DExtended margins)
        {
            // Relative margins are percentages of the input rectangle's width or height, resolved
            // before the rectangle is changed.
            MeasurementUnit left;
            if (margins.Left.IsAbsoluteValue)
            {
                left = margins.Left.AbsoluteValue;
            }
            else
            {
                left = rect.Width * margins.Left.RelativeValue.Value / 100;
            }

            MeasurementUnit top;
            if (margins.Top.IsAbsoluteValue)
            {
                top = margins.Top.AbsoluteValue;
            }
            else
            {
                top = rect.Height * margins.Top.RelativeValue.Value / 100;
            }

            MeasurementUnit right;
            if (margins.Right.IsAbsoluteValue)
            {
                right = margins.Right.AbsoluteValue;
            }
            else
            {
                right = rect.Width * margins.Right.RelativeValue.Value / 100;
            }

            MeasurementUnit bottom;
            if (margins.Bottom.IsAbsoluteValue)
            {
                bottom = margins.Bottom.AbsoluteValue;
            }
            else
            {
                bottom = rect.Height * margins.Bottom.RelativeValue.Value / 100;
            }

            Margins2D margins2D = new Margins2D(left, top, right, bottom);
            return Rectangle2D.Inflate(rect, margins2D);
        }

        /// <summary>
        /// Deflates the rectangle using the given size.
        /// </summary>
        /// <param name="size">Size to be used for deflation.</param>
        public void Deflate(Size2D size)
        {
            // Unlike Inflate, there is no empty check. Deflating by more than half a dimension
            // leaves a negative width or height, which NormalizeRectangle can flip.
            x += size.Width;
            y += size.Height;
            width -= size.Width * 2;
            height -= size.Height * 2;
        }

        /// <summary>
        /// Deflates the given rectangle using the given size.
        /// </summary>
        /// <param name="rect">Rectangle to be deflated.</param>
        /// <param name="size">Size to be used for deflation.</param>
        /// <returns>Deflated rectangle.</returns>
        public static Rectangle2D Deflate(Rectangle2D rect, Size2D size)
        {
            return new Rectangle2D(
                new Point2D(rect.x + size.Width, rect.y + size.Height),
                new Size2D(rect.width - size.Width * 2, rect.height - size.Height * 2));
        }

        /// <summary>
        /// Deflates the rectangle using the given margins.
        /// </summary>
        /// <param name="margins">Margins to be used for deflation.</param>
        public void Deflate(Margins2D margins)
        {
            // Each side moves in by its own margin. For example, width 10 with left 2 and right 3
            // gives width 5 and x moved by 2.
            x += margins.Left;
            y += margins.Top;
            width = width - margins.Left - margins.Right;
            height = height - margins.Top - margins.Bottom;
            return;
        }

        /// <summary>
        /// Deflates the given rectangle using the given margins.
        /// </summary>
        /// <param name="rect">Rectangle to be deflated.</param>
        /// <param name="margins">Margins to be used for deflation.</param>
        /// <returns>Deflated rectangle.</returns>
        public static Rectangle2D Deflate(Rectangle2D rect, Margins2D margins)
        {
            return Rectangle2D.FromLTRB(
                rect.Left + margins.Left,
                rect.Top + margins.Top,
                rect.Right - margins.Right,
                rect.Bottom - margins.Bottom);
        }

        /// <summary>
        /// Deflates the rectangle using the given margins.
        /// </summary>
        /// <param name="margins">Margins to be used for deflation.</param>
        public void Deflate(Margins2DExtended margins)
        {
            // Relative margins are taken from this rectangle's size before deflation. All four
            // values are resolved before any field changes.
            MeasurementUnit left;
            if (margins.Left.IsAbsoluteValue)
            {
                left = margins.Left.AbsoluteValue;
            }
            else
            {
                left = this.Width * margins.Left.RelativeValue.Value / 100;
            }

            MeasurementUnit top;
            if (margins.Top.IsAbsoluteValue)
            {
                top = margins.Top.AbsoluteValue;
            }
            else
            {
                top = this.Height * margins.Top.RelativeValue.Value / 100;
            }

            MeasurementUnit right;
            if (margins.Right.IsAbsoluteValue)
            {
                right = margins.Right.AbsoluteValue;
            }
            else
            {
                right = this.Width * margins.Right.RelativeValue.Value / 100;
            }

            MeasurementUnit bottom;
            if (margins.Bottom.IsAbsoluteValue)
            {
                bottom = margins.Bottom.AbsoluteValue;
            }
            else
            {
                bottom = this.Height * margins.Bottom.RelativeValue.Value / 100;
            }

            Margins2D margins2D = new Margins2D(left, top, right, bottom);
            this.Deflate(margins2D);
            return;
        }

        /// <summary>
        /// Deflates the given rectangle using the given margins.
        /// </summary>
        /// <param name="rect">Rectangle to be deflated.</param>
        /// <param name="margins">Margins to be used for deflation.</param>
        /// <returns>Deflated rectangle.</returns>
        public static Rectangle2D Deflate(Rectangle2D rect, Margins2DExtended margins)
        {
            // Percentages are taken from the input rectangle's dimensions.
            MeasurementUnit left;
            if (margins.Left.IsAbsoluteValue)
            {
                left = margins.Left.AbsoluteValue;
            }
            else
            {
                left = rect.Width * margins.Left.RelativeValue.Value / 100;
            }

            MeasurementUnit top;
            if (margins.Top.IsAbsoluteValue)
            {
                top = margins.Top.AbsoluteValue;
            }
            else
            {
                top = rect.Height * margins.Top.RelativeValue.Value / 100;
            }

            MeasurementUnit right;
            if (margins.Right.IsAbsoluteValue)
            {
                right = margins.Right.AbsoluteValue;
            }
            else
            {
                right = rect.Width * margins.Right.RelativeValue.Value / 100;
            }

            MeasurementUnit bottom;
            if (margins.Bottom.IsAbsoluteValue)
            {
                bottom = margins.Bottom.AbsoluteValue;
            }
            else
            {
                bottom = rect.Height * margins.Bottom.RelativeValue.Value / 100;
            }

            Margins2D margins2D = new Margins2D(left, top, right, bottom);
            return Rectangle2D.Deflate(rect, margins2D);
        }

        #endregion

        #region Offset

        /// <summary>
        /// Adjusts the location of this rectangle by the specified amount.
        /// </summary>
        /// <param name="point">Amount to offset the location.</param>
        public void Offset(Point2D point)
        {
            x += point.X;
            y += point.Y;
            return;
        }

        #endregion Offset

        #region Scale

        /// <summary>
        /// Scales the primitive.
        /// </summary>
        /// <param name="scaleX">The <see cref="float"/> value specifying the X scale.</param>
        /// <param name="scaleY">The <see cref="float"/> value specifying the Y scale.</param>
        public void Scale(float scaleX, float scaleY)
        {
            // With Point2D.Empty as the origin, scaling also moves the location, not just the
            // size.
            this.Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>
        /// Scales the primitive using the given origin.
        /// </summary>
        /// <param name="scaleX">The <see cref="float"/> value specifying the X scale.</param>
        /// <param name="scaleY">The <see cref="float"/> value specifying the Y scale.</param>
        /// <param name="origin">The <see cref="Point2D"/> value defining the origin for the scale.</param>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            // A scale of 1 on both axes, or an empty rectangle, leaves the fields untouched.
            // Scaling runs through the shared helper, and its result is cast back to Rectangle2D.
            if (scaleX != 1.0f || scaleY != 1.0f)
            {
                if (!this.IsEmpty)
                {
                    Rectangle2D result = (Rectangle2D)GenericGeometry2D.Scale(this, scaleX, scaleY, origin);
                    this.x = result.x;
                    this.y = result.y;
                    this.width = result.width;
                    this.height = result.height;
                }
            }
        }

        #endregion Scale

        #region Transform & Invert

        /// <summary>
        /// Transforms this primitive piecewise using the given transform.
        /// </summary>
        /// <param name="transforms">An <see cref="TransformOperationQueue"/> that can be used
        /// to transform the <see cref="IGeometryPrimitive"/>.</param>
        /// <returns>The <see cref="IGeometryPrimitive"/> object after it has been transformed.</returns>
        public IGeometryPrimitive Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            // The rotation test is made on the forward composite matrix before the corners are
            // transformed. With rotation, the four transformed corners no longer form an
            // axis-aligned box, so a Polygon is returned instead of a Rectangle2D.
            bool matrixHasRotation = GenericGeometry2D.MatrixHasRotation(transforms.CurrentCompositeMatrix);

            // The corners are listed clockwise from the top-left. The Polygon built from them
            // keeps this order.
            Point2D[] points = new Point2D[4];
            points[0] = new Point2D(Left, Top);
            points[1] = new Point2D(Right, Top);
            points[2] = new Point2D(Right, Bottom);
            points[3] = new Point2D(Left, Bottom);
            transforms.TransformPoints(points);

            MeasurementUnit left;
            MeasurementUnit top;
            MeasurementUnit right;
            MeasurementUnit bottom;

            if (matrixHasRotation)
            {
                Polygon polygon = new Polygon();
                for (int i = 0; i < points.Length; ++i)
                {
                    polygon.Add(points[i]);
                }

                return polygon;
            }
            else
            {
                // If it's only scale the for loop is an overkill, but in small loops, straightforward code wins.
                left = points[0].X;
                if (left > points[1].X)
                {
                    left = points[1].X;
                }
                if (left > points[2].X)
                {
                    left = points[2].X;
                }
                if (left > points[3].X)
                {
                    left = points[3].X;
                }

                top = points[0].Y;
                if (top > points[1].Y)
                {
                    top = points[1].Y;
                }
                if (top > points[2].Y)
                {
                    top = points[2].Y;
                }
                if (top > points[3].Y)
                {
                    top = points[3].Y;
                }

                right = points[0].X;
                if (right < points[1].X)
                {
                    right = points[1].X;
                }
                if (right < points[2].X)
                {
                    right = points[2].X;
                }
                if (right < points[3].X)
                {
                    right = points[3].X;
                }

                bottom = points[0].Y;
                if (bottom < points[1].Y)
                {
                    bottom = points[1].Y;
                }
                if (bottom < points[2].Y)
                {
                    bottom = points[2].Y;
                }
                if (bottom < points[3].Y)
                {
                    bottom = points[3].Y;
                }
                return FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>
        /// Inverts the result of transformation <see cref="IGeometryPrimitive"/> previously transformed
        /// by specified transformation queue.
        /// </summary>
        /// <param name="transforms">An <see cref="TransformOperationQueue"/> that was previously
        /// used to transform the <see cref="IGeometryPrimitive"/>.</param>
        /// <returns>The result of inverse transformation of this primitive.</returns>
        /// <remarks>The <paramref name="transforms"/> parameter must have all the same
        /// members as it did in the previous call of <see cref="Transform"/> method to give the correct value.</remarks>
        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            // The composite matrix is cloned because the test-and-invert below changes the matrix
            // it works on. The clone is disposed by the using block.
            Matrix matrix = transforms.CurrentCompositeMatrix.Clone();

            using (matrix)
            {
                // A singular matrix cannot be undone, so null is returned rather than a primitive.
                // Callers must handle a null result.
                if (!matrix.IsInvertible)
                {
                    return null;
                }

                matrix.Invert();

                // Rotation is tested on the inverted matrix, which rotates exactly when the
                // forward matrix does.
                bool matrixHasRotation = GenericGeometry2D.MatrixHasRotation(matrix);
                bool invertibleMatrix;

                Point2D[] points = new Point2D[4];
                points[0] = new Point2D(Left, Top);
                points[1] = new Point2D(Right, Top);
                points[2] = new Point2D(Right, Bottom);
                points[3] = new Point2D(Left, Bottom);
                // InvertPoints reports invertibility separately, so that failure also yields null.
                transforms.InvertPoints(points, out invertibleMatrix);
                if (!invertibleMatrix)
                {
                    return null;
                }

                MeasurementUnit left;
                MeasurementUnit top;
                MeasurementUnit right;
                MeasurementUnit bottom;

                if (matrixHasRotation)
                {
                    Polygon polygon = new Polygon();
                    for (int i = 0; i < points.Length; ++i)
                    {
                        polygon.Add(points[i]);
                    }

                    return polygon;
                }
                else
                {
                    // If it's only scale the for loop is an overkill, but in small loops, straightforward code wins.
                    left = points[0].X;
                    if (left > points[1].X)
                    {
                        left = points[1].X;
                    }
                    if (left > points[2].X)
                    {
                        left = points[2].X;
                    }
                    if (left > points[3].X)
                    {
                        left = points[3].X;
                    }

                    top = points[0].Y;
                    if (top > points[1].Y)
                    {
                        top = points[1].Y;
                    }
                    if (top > points[2].Y)
                    {
                        top = points[2].Y;
                    }
                    if (top > points[3].Y)
                    {
                        top = points[3].Y;
                    }

                    right = points[0].X;
                    if (right < points[1].X)
                    {
                        right = points[1].X;
                    }
                    if (right < points[2].X)
                    {
                        right = points[2].X;
                    }
                    if (right < points[3].X)
                    {
                        right = points[3].X;
                    }

                    bottom = points[0].Y;
                    if (bottom < points[1].Y)
                    {
                        bottom = points[1].Y;
                    }
                    if (bottom < points[2].Y)
                    {
                        bottom = points[2].Y;
                    }
                    if (bottom < points[3].Y)
                    {
                        bottom = points[3].Y;
                    }
                    return FromLTRB(left, top, right, bottom);
                }
            }
        }

        #endregion Transform & Invert

        #region Intersection Methods

        /// <summary>
        /// Determines if the specified line intersects this rectangle.
        /// </summary>
        /// <param name="line">The line to test.</param>
        /// <returns><strong>true</strong> if the specified line intersects this
        /// rectangle; otherwise, <strong>false</strong>.</returns>
        public bool IntersectsWith(Line line)
        {
            // An empty line or an empty rectangle never intersects. The line is turned into its
            // normalized bounding box, so a line drawn in any direction is tested against a box
            // with non-negative size.
            if (this.IsEmpty || line.IsEmpty)
            {
                return false;
            }
            Rectangle2D rect = NormalizeRectangle(
                Rectangle2D.FromLTRB(
                    line.StartPoint.X, line.StartPoint.Y,
                    line.EndPoint.X, line.EndPoint.Y));
            return this.IntersectsWith(rect);
        }

        /// <summary>
        /// Determines if the specified rectangle intersects with this
        /// rectangle.
        /// </summary>
        /// <param name="rect">The rectangle to test.</param>
        /// <returns>This method returns <strong>true</strong> if there is any
        /// intersection, otherwise <strong>false</strong>.</returns>
        public bool IntersectsWith(Rectangle2D rect)
        {
            if (this.IsEmpty || rect.IsEmpty)
            {
                return false;
            }

            // Intersection is tested in points, so mixed units can be compared. The RectangleF
            // rules apply, and rectangles that only touch along an edge do not count as
            // intersecting.
            RectangleF realRect = rect.ToRectangleF(MeasurementUnitType.Point);
            return this.ToRectangleF(MeasurementUnitType.Point).IntersectsWith(realRect);
        }

        /// <summary>
        /// Replaces this <see cref="Rectangle"/> structure with the intersection
        /// of itself and the specified <strong>Rectangle</strong>
        /// structure.
        /// </summary>
        /// <param name="rect">The <see cref="Rectangle"/> with which to intersect.</param>
        public void Intersect(Rectangle2D rect)
        {
            // The intersection is computed in this rectangle's location unit type, so the result
            // adopts that unit for all four fields.
            Rectangle2D result = Intersect(this, rect, GetUnitType());

            x = result.x;
            y = result.y;
            width = result.width;
            height = result.height;
        }

        /// <summary>
        /// Returns a third <see cref="Rectangle"/> structure that
        /// represents the intersection of two other
        /// <see cref="Rectangle"/> structures. If there is no intersection,
        /// and empty <see cref="Rectangle"/> is returned.
        /// </summary>
        /// <param name="rect1">The first rectangle to intersect.</param>
        /// <param name="rect2">The second rectangle to intersect.</param>
        /// <param name="unitType">Measurement unit to use for the result value.</param>
        /// <returns>A third <see cref="Rectangle"/> structure the size of which
        /// represents the overlapped area of the two specified rectangles.</returns>
        public static Rectangle2D Intersect(Rectangle2D rect1, Rectangle2D rect2, MeasurementUnitType unitType)
        {
            // If either operand is empty, the result is Empty without any conversion.
            if (rect1.IsEmpty || rect2.IsEmpty)
            {
                return Rectangle2D.Empty;
            }

            RectangleF r1 = rect1.ToRectangleF(unitType);
            RectangleF r2 = rect2.ToRectangleF(unitType);

            // RectangleF.Intersect collapses to an empty RectangleF when the rectangles do not
            // overlap. The result is then rebuilt in unitType.
            r2.Intersect(r1);

            return new Rectangle2D(r2, unitType);
        }

        #endregion intersection

        #region Union Methods

        /// <summary>
        /// Replaces this <see cref="Rectangle"/> structure with the union
        /// of itself and the specified <see cref="Rectangle"/>
        /// structure.
        /// </summary>
        /// <param name="rect">The rectangle to union with this structure.</param>
        public void Union(Rectangle2D rect)
        {
            // Uniting with an empty rectangle is a no-op. An empty rectangle here is replaced
            // outright, rather than growing to cover the origin.
            if (!rect.IsEmpty)
            {
                if (this.IsEmpty)
                {
                    x = rect.x;
                    y = rect.y;
                    width = rect.width;
                    height = rect.height;
                }
                else
                {
                    // The minimum and maximum edges are compared as measurement units, so the
                    // result keeps whatever units those comparisons and subtractions produce.
                    MeasurementUnit minX = Left < rect.Left ? Left : rect.Left;
                    MeasurementUnit minY = Top < rect.Top ? Top : rect.Top;

                    MeasurementUnit maxX = Right > rect.Right ? Right : rect.Right;
                    MeasurementUnit maxY = Bottom > rect.Bottom ? Bottom : rect.Bottom;

                    x = minX;
                    y = minY;
                    width = maxX - minX;
                    height = maxY - minY;
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="Rectangle"/> structure that
        /// contains the union of two <see cref="Rectangle"/>
        /// structures.
        /// </summary>
        /// <param name="rect1">A rectangle to union.</param>
        /// <param name="rect2">A rectangle to union.</param>
        /// <param name="unitType">Measurement unit to use for the result value.</param>
        /// <returns>A <see cref="Rectangle"/> structure that bounds the union of the two
        /// <see cref="Rectangle"/> structures.</returns>
        public static Rectangle2D Union(Rectangle2D rect1, Rectangle2D rect2, MeasurementUnitType unitType)
        {
            // An empty operand is skipped, so the result is the other rectangle converted to
            // unitType, not a box that reaches back to the origin.
            if (rect1.IsEmpty && rect2.IsEmpty)
            {
                return Empty;
            }

            if (rect1.IsEmpty)
            {
                Rectangle2D rect = rect2;
                rect.SetUnitType(unitType);
                return rect;
            }
            else if (rect2.IsEmpty)
            {
                Rectangle2D rect = rect1;
                rect.SetUnitType(unitType);
                return rect;
            }

            RectangleF r1 = rect1.ToRectangleF(unitType);
            RectangleF r2 = rect2.ToRectangleF(unitType);

            // RectangleF.Union gives the bounding box in unitType.
            return new Rectangle2D(RectangleF.Union(r1, r2), unitType);
        }
        #endregion Union Methods

        #region IRenderPrimitive Methods

        /// <summary>
        /// Renders the object using the given graphics context, if it is an outline rendering.
        /// </summary>
        /// <param name="graphics">The <see cref="IRenderGraphics"/> instance for rendering
        /// of this oject.</param>
        public void RenderOutline(IRenderGraphics graphics)
        {
            // The rectangle is converted into the unit type of the render target, so drawing does
            // not depend on the rectangle's own units.
            graphics.DrawRectangle(ToRectangleF(graphics.UnitType));
        }

        /// <summary>
        /// Renders the object using the given graphics context, if it is a fill and/or
        /// a possibly outlined rendering.
        /// </summary>
        /// <param name="graphics">The <see cref="IRenderGraphics"/> instance for rendering
        /// of this oject.</param>
        public void RenderFill(IRenderGraphics graphics)
        {
            graphics.FillRectangle(ToRectangleF(graphics.UnitType));
        }

        #endregion IRenderPrimitive Methods

        /// <summary>
        /// Creates an new element containing this geometric primitive.
        /// </summary>
        /// <returns>Element created.</returns>
        public Element ToElement()
        {
            return new ElementRectangle(this);
        }

        /// <summary>
        /// Converts the geometric primitive to a polygon.
        /// </summary>
        /// <returns>The <see cref="Polygon"/> instance created with the specified polygon coordinates.</returns>
        public Polygon ToPolygon()
        {
            return new Polygon
            {
                new Point2D(Left, Top),
                new Point2D(Right, Top),
                new Point2D(Right, Bottom),
                new Point2D(Left, Bottom)
            };
        }

        /// <summary>
        /// Converts the geometric primitive to a spline.
        /// </summary>
        /// <returns>The <see cref="Polyspline"/> instance created with the specified spline coordinates.</returns>
        public Polyspline ToPolyspline()
        {
            // Only three edges are added explicitly. CloseFigure supplies the fourth edge from the
            // bottom-left back to the top-left.
            Polyspline res = new Polyspline();
            res.AddToTail(new Line(new Point2D(Left, Top), new Point2D(Right, Top)));
            res.AddToTail(new Line(new Point2D(Right, Top), new Point2D(Right, Bottom)));
            res.AddToTail(new Line(new Point2D(Right, Bottom), new Point2D(Left, Bottom)));
            res.CloseFigure();
            return res;
        }

        /// <summary>
        /// Converts the primitive to path representation.
        /// </summary>
        /// <returns>The <see cref="Path"/> instance representation of this primitive.</returns>
        public Path ToPath()
        {
            return GenericGeometry2D.ConvertToPath(this, false);
        }

        #region Static Methods

        /// <summary>
        /// Converts the string representation of a number of measurement units to its
        /// <see cref="Rectangle2D"/> equivalent.
        /// </summary>
        /// <param name="valueToParse">A string representation of a number of measurement units.</param>
        /// <returns>A <see cref="Rectangle2D"/> that represents the value of units contained in <paramref name="valueToParse"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="valueToParse"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If <paramref name="valueToParse"/> does not contains a valid string presentation of a content.</exception>
        /// <remarks>
        /// The <paramref name="valueToParse"/> should contain four valid <see cref="MeasurementUnit"/> strings
        /// representation separated by commas (recommended). If it is there are not enough commas - the default
        /// measurment unit type will be used. Unit strings are converted to <see cref="MeasurementUnit"/> instances
        /// using <see cref="Parse(String)"/> method and are converted to current <see cref="MeasurementUnitType"/> value.
        /// Then the resulted coordinates are passed to create appropriate <see cref="Rectangle2D"/> instance.
        /// </remarks>
        public static Rectangle2D Parse(String valueToParse)
        {
            return (Rectangle2D)TypeDescriptor.GetConverter(typeof(Rectangle2D)).ConvertFromString(valueToParse);
        }

        /// <summary>
        /// Converts the string representation of a number of measurement units and the given default
        /// unit type to its <see cref="Rectangle2D"/> equivalent.
        /// </summary>
        /// <param name="valueToParse">A string representation of a number of measurement units.</param>
        /// <param name="defaultUnitType">Default unit type to use for missing unit types in the
        /// <see cref="String"/> representation of a number.</param>
        /// <returns>A <see cref="Rectangle2D"/> that represents the value of units contained in <paramref name="valueToParse"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="valueToParse"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If <paramref name="valueToParse"/> does not contains a valid string presentation of a content.</exception>
        /// <remarks>
        /// The <paramref name="valueToParse"/> should contain four valid <see cref="MeasurementUnit"/> strings
        /// representation separated by commas (recommended). If it is there are not enough commas - the default
        /// measurment unit type will be used. Unit strings are converted to <see cref="MeasurementUnit"/> instances
        /// using <see cref="Parse(string,MeasurementUnitType)"/> method and are converted to current <see cref="MeasurementUnitType"/> value.
        /// Then the resulted coordinates are passed to create appropriate <see cref="Rectangle2D"/> instance.
        /// </remarks>
        public static Rectangle2D Parse(String valueToParse, MeasurementUnitType defaultUnitType)
        {
            // DefaultUnitType is set on a converter created for this call only, so the setting
            // does not carry over into later parses.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Rectangle2D));
            Rectangle2DConverter rectConverter = converter as Rectangle2DConverter;
            if (rectConverter != null)
            {
                converter = new Rectangle2DConverter { DefaultUnitType = defaultUnitType };
            }
            return (Rectangle2D)converter.ConvertFromString(valueToParse);
        }

        /// <summary>
        /// Converts the string representation of a number of measurement units in the specified culture's format
        /// to its <see cref="Rectangle2D"/> equivalent.
        /// </summary>
        /// <param name="valueToParse">A string representation of a number of measurement units.</param>
        /// <param name="culture">A <see cref="CultureInfo"/> that supplies culture-specific format information.</param>
        /// <returns>A <see cref="Rectangle2D"/> that represents the value of units contained in <paramref name="valueToParse"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="valueToParse"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If <paramref name="valueToParse"/> does not contains a valid string presentation of a content.</exception>
        /// <remarks>
        /// The <paramref name="valueToParse"/> should contain four valid <see cref="MeasurementUnit"/> strings
        /// representation separated by commas (recommended). If it is there are not enough commas - the default
        /// measurment unit type will be used. Unit strings are converted to <see cref="MeasurementUnit"/> instances
        /// using <see cref="Parse(string,CultureInfo)"/> method and are converted to current <see cref="MeasurementUnitType"/> value.
        /// Then the resulted coordinates are passed to create appropriate <see cref="Rectangle2D"/> instance.
        /// </remarks>
        public static Rectangle2D Parse(String valueToParse, CultureInfo culture)
        {
            return (Rectangle2D)TypeDescriptor.GetConverter(typeof(Rectangle2D)).ConvertFromString(null, culture, valueToParse);
        }

        /// <summary>
        /// Converts the string representation of a number of measurement units in the specified culture's format
        /// and the given default unit type to its <see cref="Rectangle2D"/> equivalent.
        /// </summary>
        /// <param name="valueToParse">A string representation of a number of measurement units.</param>
        /// <param name="defaultUnitType">Default unit type to use for missing unit types in the
        /// <see cref="String"/> representation of a number.</param>
        /// <param name="culture">A <see cref="CultureInfo"/> that supplies culture-specific format information.</param>
        /// <returns>A <see cref="Rectangle2D"/> that represents the value of units contained in <paramref name="valueToParse"/>.</returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="valueToParse"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If <paramref name="valueToParse"/> does not contains a valid string presentation of a content.</exception>
        /// <remarks>
        /// The <paramref name="valueToParse"/> should contain four valid <see cref="MeasurementUnit"/> strings
        /// representation separated by commas (recommended). If it is there are not enough commas - the default
        /// measurment unit type will be used. Unit strings are converted to <see cref="MeasurementUnit"/> instances
        /// using <see cref="Parse(string,MeasurementUnitType,CultureInfo)"/> method and are converted to current <see cref="MeasurementUnitType"/> value.
        /// Then the resulted coordinates are passed to create appropriate <see cref="Rectangle2D"/> instance.
        /// </remarks>
        public static Rectangle2D Parse(String valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
        {
            // This works like the defaultUnitType overload above, with a culture also passed
            // through to the converter.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Rectangle2D));
            Rectangle2DConverter rectConverter = converter as Rectangle2DConverter;
            if (rectConverter != null)
            {
                converter = new Rectangle2DConverter { DefaultUnitType = defaultUnitType };
            }
            return (Rectangle2D)converter.ConvertFromString(null, culture, valueToParse);
        }

        #endregion

        #region From .NET

        /// <summary>
        /// Tests whether <paramref name="obj"/> is a <see cref="Rectangle"/>
        /// structure with the same location and size
        /// of this <strong>Rectangle</strong> structure.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to test.</param>
        /// <returns>This method returns <strong>true</strong> if
        /// <paramref name="obj"/> is a <see cref="Rectangle2D"/> structure equivalent
        /// to this <strong>Rectangle</strong> structure, otherwise
        /// <strong>false</strong>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is Rectangle2D))
                return false;

            Rectangle2D comp = (Rectangle2D)obj;

            // Comparison is field by field, including unit types as far as MeasurementUnit.Equals
            // compares them. Two rectangles that cover the same area but use different units may
            // therefore compare unequal.
            return X.Equals(comp.X) && Y.Equals(comp.Y) && Width.Equals(comp.Width) && Height.Equals(comp.Height);
        }

        /// <summary>
        /// Generates a hash code for this object.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this object.</returns>
        public override int GetHashCode()
        {
            // XOR of the four hashes means that swapping two equal-hashing fields gives the same
            // code. For example, a rectangle with x and y swapped hashes the same as the original.
            // Equal rectangles still hash equally, because Equals compares the same four fields.
            return x.GetHashCode() ^ y.GetHashCode() ^
                width.GetHashCode() ^ height.GetHashCode();
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the value of this instance.</returns>
        /// <remarks>
        /// The single (not array) measurement units converted to strings using current culture.
        /// The string contains coordinates and the size of this rectangle separated by commas.
        /// The resulted string could be used as a parameter of method <see cref="Parse(string)"/>.
        /// All coordinates and the size of this rectangle should have the same measurement unit type.
        /// </remarks>
        public override String ToString()
        {
            return TypeDescriptor.GetConverter(typeof(Rectangle2D)).ConvertToString(this);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified culture-specific format information.
        /// </summary>
        /// <param name="culture">The culture specific format.</param>
        /// <returns>A <see cref="String"/> that represents the value of this instance as specified by provider.</returns>
        /// <remarks>
        /// All the single (not array) measurement units converted to strings using specified culture.
        /// The string contains coordinates and the size of this rectangle separated by commas.
        /// The resulted string could be used as a parameter of method <see cref="Parse(string, CultureInfo)"/>.
        /// All coordinates and the size of this rectangle should have the same measurement unit type.
        /// </remarks>
        public String ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(Rectangle2D)).ConvertToString(null, culture, this);
        }

        /// <summary>
        /// Tests whether the two given <see cref="Rectangle"/>
        /// structures are equal.
        /// </summary>
        /// <param name="rect1">The first rectangle to test.</param>
        /// <param name="rect2">The second rectangle to test.</param>
        /// <returns>This operator returns true if the two given
        /// <see cref="Rectangle"/> structures are equal.</returns>
        public static bool operator ==(Rectangle2D rect1, Rectangle2D rect2)
        {
            // Casting a struct to Object boxes it, and a boxed value is never null. The first two
            // branches therefore reduce to a call to Equals, and the final return false is never
            // reached.
            if ((Object)rect1 == null && (Object)rect2 == null)
            {
                return true;
            }

            if ((Object)rect1 != null && (Object)rect2 != null)
            {
                return rect1.Equals(rect2);
            }
            return false;
        }

        /// <summary>
        /// Tests whether the two given <see cref="Rectangle2D"/>
        /// structures are different .
        /// </summary>
        /// <param name="rect1">The first rectangle to test.</param>
        /// <param name="rect2">The second rectangle to test.</param>
        /// <returns>This operator returns true if the two given
        /// <see cref="Rectangle2D"/> structures are different .</returns>
        public static bool operator !=(Rectangle2D rect1, Rectangle2D rect2)
        {
            // Boxing means neither operand can be null, so this operator always returns the
            // negation of Equals.
            if ((Object)rect1 == null && (Object)rect2 == null)
            {
                return false;
            }

            if ((Object)rect1 != null && (Object)rect2 != null)
            {
                return !rect1.Equals(rect2);
            }
            return true;
        }
        #endregion From .NET

        #region IInlineSerialization Members

        [Description("Constructor.")]
        private Rectangle2D(StructuredDeserializationArchive archive)
        {
            // A struct constructor must assign every field before it returns, so this flag and all
            // four coordinates are set here. Deserialize fills in the real values afterwards.
            this.deserializing = false;

            this.x = MeasurementUnit.Empty;
            this.y = MeasurementUnit.Empty;
            this.width = MeasurementUnit.Empty;
            this.height = MeasurementUnit.Empty;

            return;
        }

        [Description("The deserializing flag for the object.")]
        [Browsable(false)]
        bool IInlineSerialization.Deserializing
        {
            get
            {
                return this.deserializing;
            }
            set
            {
                this.deserializing = value;
                return;
            }
        }

        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;

        [Description("Serializes the object using the given archive.")]
        public void Serialize(StructuredSerializationArchive archive)
        {
            // The version written here decides which branch Deserialize takes. The four writes
            // that follow must keep the x, y, width, height order that the newer branch of
            // Deserialize reads.
            archive.WriteVersion(1, 0, 0, 1);
            DomSerializationHelper.WriteMeasurementUnit(archive, x);
            DomSerializationHelper.WriteMeasurementUnit(archive, y);
            DomSerializationHelper.WriteMeasurementUnit(archive, width);
            DomSerializationHelper.WriteMeasurementUnit(archive, height);
            return;
        }

        [Description("Deserializes the object using the given archive.")]
        public void Deserialize(StructuredDeserializationArchive archive)
        {
            if (archive.ReadVersion(1, 0, 0, 1) < DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                Point2D p = DomSerializationHelper.ReadPoint2D(archive);
                x = p.X;
                y = p.Y;
                Size2D s = DomSerializationHelper.ReadSize2D(archive);
                width = s.Width;
                height = s.Height;
                return;
            }

            x = DomSerializationHelper.ReadMeasurementUnit(archive);
            y = DomSerializationHelper.ReadMeasurementUnit(archive);
            width = DomSerializationHelper.ReadMeasurementUnit(archive);
            height = DomSerializationHelper.ReadMeasurementUnit(archive);
            return;
        }
        #endregion
    }
}
