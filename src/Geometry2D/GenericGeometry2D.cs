using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// This type supports all of the DOM infrastructure and is not intended to be used directly.
    /// </summary>
    public sealed class GenericGeometry2D
    {
        /// <summary>
        /// The maximum path length used for hit testing.
        /// </summary>
        internal const float MaxPathLengthForHitTesting = 4000;

        /// <summary>
        /// The minimum matrix element value regarded as non-zero.
        /// </summary>
        private const double MinMatrixLinearValue = 1E-06;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericGeometry2D()
        {
        }

        /// <summary>
        /// 	<para>
        /// Adds a primitive to the end of a <see cref="GraphicsPath"/> 
        /// using the specified unit type and then flattering it.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The geometry primitvite to add to the GraphicsPath.
        /// </para>
        /// </param>
        /// <param name="path">
        /// 	<para>
        /// The object that represents the system path to add this object to.
        /// </para>
        /// </param>
        /// <param name="unitType">
        /// 	<para>
        /// The <see cref="MeasurementUnitType"/> of the primitive.
        /// </para>
        /// </param>
        public static void AddToGraphicsPathAndFlatten(IGeometryPrimitive primitive, GraphicsPath path, MeasurementUnitType unitType)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // An empty primitive adds nothing, so the path keeps its point count.
            if (primitive.IsEmpty)
            {
                return;
            }

            // Set the default flatteness to a quarter of a pixel in the given unit type.
            float flatteness = (float)(0.25m / (decimal)UnitPixel.ToPixel(new MeasurementUnit(1, unitType)).Value);

            // The quarter-pixel default applies only when the added figure has zero-size bounds;
            // otherwise it is replaced below. If one unit is 96 pixels, the default is 0.25 / 96 ≈
            // 0.0026 units. A pixel value of 0 for one unit would throw DivideByZeroException in
            // the decimal division.
            using (Matrix identMatrix = new Matrix())
            {
                // An empty path is flattened as a whole. Otherwise a temporary path keeps the
                // figures already in the path from being flattened a second time.
                if (path.PointCount == 0)
                {
                    primitive.AddToGraphicsPath(path, unitType, false);

                    // The flatten method needs a valid value for flatteness for correct calculation.
                    RectangleF pathBounds = path.GetBounds();
                    if (!pathBounds.Size.IsEmpty)
                    {
                        // Flatness scales with the figure: bounds of 300 by 200 give (300 + 200) /
                        // 500 = 1.
                        flatteness = (pathBounds.Width + pathBounds.Height) / 500;
                    }
                    // The identity matrix flattens the path without moving any points.
                    path.Flatten(identMatrix, flatteness);
                }
                else
                {
                    // The temporary path takes the target's FillMode, so appended figures fill the
                    // same way.
                    using (GraphicsPath tempPath = new GraphicsPath(path.FillMode))
                    {
                        primitive.AddToGraphicsPath(tempPath, unitType, false);
                        if (tempPath.PointCount > 0)
                        {
                            // The flatten method needs a valid value for flatteness for correct calculation.
                            RectangleF pathBounds = tempPath.GetBounds();
                            if (!pathBounds.Size.IsEmpty)
                            {
                                flatteness = (pathBounds.Width + pathBounds.Height) / 500;
                            }
                            tempPath.Flatten(identMatrix, flatteness);
                            if (tempPath.PointCount > 0)
                            {
                                // connect is false so the flattened figure stays separate instead
                                // of joining the last figure already in the path.
                                path.AddPath(tempPath, false);
                                path.SetMarkers();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Calculates the angle between three points. One of them is the center point.
        /// </para>
        /// </summary>
        /// <param name="center">
        /// 	<para>
        /// Center point.
        /// </para>
        /// </param>
        /// <param name="point1">
        /// 	<para>
        /// First point.
        /// </para>
        /// </param>
        /// <param name="point2">
        /// 	<para>
        /// Second point.
        /// </para>
        /// </param>
        /// <returns>
        /// 	<para>
        /// The angle between the three points.
        /// </para>
        /// </returns>
        public static Angle CalculateAngle(Point2D center, Point2D point1, Point2D point2)
        {
            MeasurementUnit rad = new Line(point1, center).Length;
            if (rad.IsEmpty)
            {
                // When point1 coincides with the center there is no radius to measure an angle on,
                // so Angle.Empty is returned.
                return Angle.Empty;
            }
            else
            {
                // Each point lies on its own circle around the center, so Arc.CalculateAngle can
                // measure the point's angle within that circle's bounding square.
                Rectangle2D boundRect = Rectangle2D.FromCenter(center, new Size2D(rad * 2, rad * 2));
                Angle ang1 = Arc.CalculateAngle(point1, boundRect);
                rad = new Line(point2, center).Length;
                boundRect = Rectangle2D.FromCenter(center, new Size2D(rad * 2, rad * 2));
                Angle ang2 = Arc.CalculateAngle(point2, boundRect);
                // Signed difference from point1 to point2; swapping the two points flips the sign.
                Angle ang3 = ang2 - ang1;
                return ang3;
            }
        }

        /// <summary>
        /// 	<para>
        /// Given 3 points that include the center and both ends of a 
        /// two-dimensional arc, find and return the center point of the arc.
        /// </para>
        /// </summary>
        /// <param name="point1">
        /// 	<para>
        /// First point.
        /// </para>
        /// </param>
        /// <param name="point2">
        /// 	<para>
        /// Second point.
        /// </para>
        /// </param>
        /// <param name="point3">
        /// 	<para>
        /// Third point.
        /// </para>
        /// </param>
        /// <returns>
        /// 	<para>
        /// The center point of the arc.
        /// </para>
        /// </returns>
        public static Point2D CalculateCenterPoint(Point2D point1, Point2D point2, Point2D point3)
        {
            if (point1 == point2 || point1 == point3 || point2 == point3)
            {
                throw new Exception("Indefinite number of center points can be calculated when any two out of the specified 3 points have the same coordinates");
            }
            // The center (x, y) is equidistant from each pair of points, which gives two linear
            // equations: xy1·x + xy2·y = z1 and xy3·x + xy4·y = z2. Example: (3,1), (1,3), (-1,1)
            // give xy1 = 2, xy2 = -2, z1 = 0, xy3 = 4, xy4 = 0, z2 = 4, and the center is (1,1).
            MeasurementUnit xy1 = point1.X - point2.X;
            MeasurementUnit xy2 = point1.Y - point2.Y;
            MeasurementUnit z1 = ((xy1 * (point1.X + point2.X)) + (xy2 * (point1.Y + point2.Y))) / 2;
            MeasurementUnit xy3 = point1.X - point3.X;
            MeasurementUnit xy4 = point1.Y - point3.Y;
            MeasurementUnit z2 = ((xy3 * (point1.X + point3.X)) + (xy4 * (point1.Y + point3.Y))) / 2;
            // Catches three points that share one X or one Y. Other collinear triples are caught
            // by detY below.
            if ((xy1.IsEmpty && xy3.IsEmpty) || (xy2.IsEmpty && xy4.IsEmpty))
            {
                throw new Exception("Center point cannot be calculated when point1, point2 and point3 lay on the same line");
            }
            // When point1 and point2 share an X, the first equation gives y directly. xy2 and xy3
            // are non-zero here because of the checks above.
            if (xy1.IsEmpty)
            {
                Point2D result = Point2D.Empty;
                result.Y = z1 / xy2;
                result.X = (z2 - (xy4 * result.Y)) / xy3;
                return result;
            }
            else
            {
                // Second attempt to calculate the center point.
                MeasurementUnit det = (z2 * xy1) - (xy3 * z1);
                // Together with det above, this solves the two equations by Cramer's rule. For the
                // example, det = 4·2 − 4·0 = 8 and detY = 0·2 − 4·(−2) = 8, so y = 1 and x = (0 +
                // 2·1) / 2 = 1. detY is zero exactly when the three points are collinear.
                MeasurementUnit detY = (xy4 * xy1) - (xy3 * xy2);
                if (detY.IsEmpty)
                {
                    throw new Exception("Center point cannot be calculated when point1, point2 and point3 lay on the same line");
                }
                Point2D result = Point2D.Empty;
                result.Y = det / detY;
                result.X = (z1 - (xy2 * result.Y)) / xy1;
                return result;
            }
        }

        /// <summary>
        /// Identifies whether the primitive contains the specified point or not.
        /// Hit testing thickness here is 2 points.
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive.
        /// </para>
        /// </param>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the primitive contains it or not.
        /// </para>
        /// </param>
        public static bool Contains(IGeometryPrimitive primitive, Point2D point)
        {
            // The default thickness is 2 points.
            return Contains(primitive, point, new MeasurementUnit(2, MeasurementUnitType.Point));
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the primitive contains the specified point or not.
        /// Hit testing thickness is specified by the outlineWeight parameter.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive.
        /// </para>
        /// </param>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the primitive contains it or not.
        /// </para>
        /// </param>
        /// <param name="outlineWeight">
        /// 	<para>
        /// The value representing the thicknesses of the primitive outline.
        /// </para>
        /// </param>
        public static bool Contains(IGeometryPrimitive primitive, Point2D point, IMeasurementUnit outlineWeight)
        {
            // A null primitive throws NullReferenceException here.
            Rectangle2D pathBounds = primitive.Bounds;

            // Check if the primitive is smaller than the outline weight.
            if ((pathBounds.Width / 2) < outlineWeight ||
                (pathBounds.Height / 2) < outlineWeight)
            {
                // When the primitive is thinner than the outline weight, the test becomes a box
                // check: a square of side twice the weight, centred on the point, against the
                // bounds. Example: a weight of 2 pt and an ellipse 3 pt wide (half of 1.5 is less
                // than 2) uses a 4 by 4 pt square.
                Rectangle2D pointBounds = Rectangle2D.FromCenter(point, new Size2D(outlineWeight.MultiplyValue(2), outlineWeight.MultiplyValue(2)));
                return pathBounds.IntersectsWith(pointBounds);
            }
            else
            {
                if (primitive is IGeometry1DPrimitive)
                {
                    // Check if the primitive end points correspond to the specified.
                    if (((IGeometry1DPrimitive)primitive).StartPoint == point ||
                        ((IGeometry1DPrimitive)primitive).EndPoint == point)
                    {
                        // An exact end point match counts as a hit, even where the pen test might
                        // miss.
                        return true;
                    }
                }
                using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
                {
                    // All hit testing runs in points, whatever the primitive's own unit type.
                    MeasurementUnitType unitType = MeasurementUnitType.Point;
                    float penWidth = (float)MeasurementUnit.ConvertValue(outlineWeight, unitType);
                    // 0 corresponds to 1 pixel width in WinForms, this is why we set it to 2 points.
                    if (penWidth == 0)
                    {
                        penWidth = 2f;
                    }

                    primitive.AddToGraphicsPath(path, unitType, false);

                    // The algorithm doesn't work quite nice for huge pathes, so we need to challenge this problem.
                    RectangleF bounds = path.GetBounds();

                    // The pass offset value for width and height.
                    bounds.Inflate(penWidth / 4, penWidth / 4);

                    // Paths wider or taller than 4000 points are shrunk by 4000 / largest, so 8000
                    // pt gives a factor of 0.5. The point and the outline weight are scaled by the
                    // same factor.
                    float largest = Math.Max(bounds.Width, bounds.Height);
                    if (largest > MaxPathLengthForHitTesting)
                    {
                        // Huge path with width and height more that the maximum.
                        // We use scale to resize the path and the coordinates.
                        Scale scaleFactor = new Scale(MaxPathLengthForHitTesting, largest);
                        point = scaleFactor.OriginalToScaled(point);
                        outlineWeight = scaleFactor.OriginalToScaled(outlineWeight);
                        penWidth *= (float)scaleFactor.Value;

                        using (Matrix scaleTransform = new Matrix())
                        {
                            scaleTransform.Scale((float)scaleFactor.Value, (float)scaleFactor.Value);
                            path.Transform(scaleTransform);
                            bounds = path.GetBounds();
                        }
                    }

                    PointF translatedPoint = point.ToPointF(unitType);
                    // Early exit outside the inflated bounds. The exit is skipped when the bounds
                    // have zero width or height, as with axis-aligned lines, because
                    // RectangleF.Contains never succeeds on a flat rectangle.
                    if (bounds.Height > 0 && bounds.Width > 0 && !bounds.Contains(translatedPoint))
                    {
                        return false;
                    }
                    using (Pen pen = new Pen(System.Drawing.Color.Black, penWidth))
                    {
                        bool contains = path.IsOutlineVisible(translatedPoint, pen);
                        // Now we'll try to find if the point lies inside a figure provided the object is an closed polygon or a solid spline.
                        if (!contains && bounds.Height > 0 && bounds.Width > 0)
                        {
                            // Interior fill counts only for 2D primitives and closed 1D
                            // primitives; open curves hit only on their outline.
                            if (primitive is IGeometry2DPrimitive || (primitive is IGeometry1DPrimitive && ((IGeometry1DPrimitive)primitive).Closed))
                            {
                                contains = path.IsVisible(translatedPoint);
                            }
                        }
                        return contains;
                    }
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the primitive contains the specified point on the outline.
        /// Hit testing thickness here is 2 pixels.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive.
        /// </para>
        /// </param>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the primitive contains it or not.
        /// </para>
        /// </param>
        public static bool ContainsOnOutline(IGeometryPrimitive primitive, Point2D point)
        {
            // The default thickness is 2 pixels expressed in points.
            return ContainsOnOutline(primitive, point, UnitPixel.FromPixel(2, MeasurementUnitType.Point));
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the primitive contains the specified point on its outline or not.
        /// Hit testing thickness is specified by the outlineWeight parameter.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive.
        /// </para>
        /// </param>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the primitive contains it or not.
        /// </para>
        /// </param>
        /// <param name="outlineWeight">
        /// 	<para>
        /// The value representing the thicknesses of the primitive outline.
        /// </para>
        /// </param>
        public static bool ContainsOnOutline(IGeometryPrimitive primitive, Point2D point, IMeasurementUnit outlineWeight)
        {
            using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
            {
                MeasurementUnitType unitType = MeasurementUnitType.Point;
                primitive.AddToGraphicsPath(path, unitType, false);

                // The algorithm doesn't work quite nice for huge pathes, so we need to challenge this problem.
                RectangleF bounds = path.GetBounds();

                float largest = Math.Max(bounds.Width, bounds.Height);
                if (largest > MaxPathLengthForHitTesting)
                {
                    // Huge path with width and height more that the maximum.
                    // We use scale object to resize the path and the coordinates.
                    Scale scaleFactor = new Scale(MaxPathLengthForHitTesting, largest);
                    point = scaleFactor.OriginalToScaled(point);
                    outlineWeight = scaleFactor.OriginalToScaled(outlineWeight);

                    using (Matrix scaleTransform = new Matrix())
                    {
                        scaleTransform.Scale((float)scaleFactor.Value, (float)scaleFactor.Value);
                        path.Transform(scaleTransform);
                    }
                }

                // Computed from the outline weight after any rescaling, so the pen shrinks
                // together with the path.
                float penWidth = (float)MeasurementUnit.ConvertValue(outlineWeight, unitType);
                // 0 corresponds to 1 pixel width in WinForms, this is why we set it to 2 points.
                if (penWidth == 0)
                {
                    penWidth = 2f;
                }
                using (Pen pen = new Pen(System.Drawing.Color.Black, penWidth))
                {
                    // Only the stroke counts; a point inside the fill returns false.
                    return path.IsOutlineVisible(point.ToPointF(unitType), pen);
                }
            }
        }

        public static Path ConvertToPath(IGeometryPrimitive primitive, bool closeFigure)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            bool dummyMixed;
            // The path is built in the primitive's own unit type, which is passed to Path along
            // with it.
            MeasurementUnitType unitType = primitive.GetUnitType(out dummyMixed);

            using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
            {
                primitive.AddToGraphicsPath(path, unitType, false);
                if (closeFigure)
                {
                    path.CloseFigure();
                }
                // The closed flag is true for any 2D primitive and for 1D primitives whose Closed
                // is true.
                return new Path(path, unitType, primitive is IGeometry2DPrimitive || (primitive is IGeometry1DPrimitive && ((IGeometry1DPrimitive)primitive).Closed));
            }
        }

        public static Polyspline ConvertToPolyspline(IGeometry1DPrimitive primitive)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            Polyspline arcPolyspline = new Polyspline();
            // The polyspline holds the primitive as its only segment.
            arcPolyspline.AddToTail(primitive);
            return arcPolyspline;
        }

        /// <summary>
        /// 	<para>
        /// Gets the bounding rectangle of the specified primitive.
        /// The method automatically determines the unit type of the primitive.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive whose bounding rectangle to return.
        /// </para>
        /// </param>
        /// <param name="flatten">
        /// 	<para>
        /// true to flatten bounds; otherwise false.
        /// </para>
        /// </param>
        /// <returns>
        /// 	<para>
        /// The instance of the class defining the bounding rectangle of the 
        /// specified primitive.
        /// </para>
        /// </returns>
        public static Rectangle2D GetBounds(IGeometryPrimitive primitive, bool flatten)
        {
            bool dummyMixed;
            // The mixed flag is dropped; with mixed units, the reported type decides the units of
            // the result.
            MeasurementUnitType unitType = primitive.GetUnitType(out dummyMixed);
            return GetBounds(primitive, flatten, unitType);
        }

        /// <summary>
        /// 	<para>
        /// Gets the bounding rectangle of the specified primitive
        /// in the specified unit type.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primitive whose bounding rectangle to return.
        /// </para>
        /// </param>
        /// <param name="flatten">
        /// 	<para>
        /// true to flatten bounds; otherwise false.
        /// </para>
        /// </param>
        /// <param name="unitType">
        /// 	<para>
        /// The unit type of measurement produce after creating the geometries.
        /// </para>
        /// </param>
        /// <returns>
        /// 	<para>
        /// The instance of the class defining the bounding rectangle of the 
        /// specified primitive.
        /// </para>
        /// </returns>
        public static Rectangle2D GetBounds(IGeometryPrimitive primitive, bool flatten, MeasurementUnitType unitType)
        {
            if (primitive.IsEmpty)
            {
                return Rectangle2D.Empty;
            }
            using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
            {
                // Built in points and then converted, so bounds in every unit type come from the
                // same path.
                MeasurementUnitType pointType = MeasurementUnitType.Point;
                primitive.AddToGraphicsPath(path, pointType, flatten);
                RectangleF rectF = path.GetBounds();

                // Determine if this is a point line.
                if (rectF.Location.IsEmpty && rectF.Width == 0 && rectF.Height == 0 && path.PointCount > 0)
                {
                    // Zero-size bounds at the origin, while the path has points, are anchored to
                    // the first path point instead.
                    rectF.Location = path.PathPoints[0];
                }
                Rectangle2D rect = new Rectangle2D(rectF, pointType);

                // Adjust bounding rectangle with the given unit type.
                rect.SetUnitType(unitType);
                return rect;
            }
        }

        public static void GraphicsPathToPixels(GraphicsPath path, MeasurementUnitType unitType, float dpiX, float dpiY)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (path.PointCount == 0)
            {
                return;
            }

            // Calculates the shift in pixels required to map to the virtual plane of copy target.
            float dpiSh1 = (float)new Scale(new MeasurementUnit(1, unitType), UnitPixel.FromPixel(1, dpiX, unitType)).Value;
            // Each factor is pixels per unit on its axis: for inches at 96 dpi it is 1 / (1/96) =
            // 96.
            float dpiSh2 = (float)new Scale(new MeasurementUnit(1, unitType), UnitPixel.FromPixel(1, dpiY, unitType)).Value;
            // Factors of exactly 1 on both axes leave the path untouched.
            if (dpiSh1 != 1 || dpiSh2 != 1)
            {
                using (Matrix dpiTransform = new Matrix())
                {
                    dpiTransform.Scale(dpiSh1, dpiSh2);
                    path.Transform(dpiTransform);
                }
            }
        }

        public static bool HitTestGraphicsPath(GraphicsPath path, PointF point, float penWidth, bool outlineOnly)
        {
            // Check if an outline is selected.
            Pen pen = new Pen(System.Drawing.Color.Black, penWidth);
            // The path keeps the fill mode left here: Alternate if the first pass hit, Winding
            // otherwise.
            path.FillMode = FillMode.Alternate;
            bool result = path.IsOutlineVisible(point, pen);
            // With outlineOnly set, only the stroke is tested, in both fill modes.
            if (!result && !outlineOnly)
            {
                // Just because the fill's not Winding doesn't mean
                // it wasn't filled/selected.
                result = path.IsVisible(point);
            }
            if (!result)
            {
                // Try once again but this time with a Winding fill mode.
                path.FillMode = FillMode.Winding;
                result = path.IsOutlineVisible(point, pen);
                if (!result && !outlineOnly)
                {
                    // Just because the fill's not Alternate doesn't mean
                    // it wasn't filled/selected.
                    result = path.IsVisible(point);
                }
            }
            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }
            return result;
        }

        internal static bool MatrixHasFlip(Matrix matrix)
        {
            // Matrix elements are m11, m12, m21, m22, dx, dy. A flip is a negative m11 or m22
            // beyond -1E-06, so a 180-degree rotation also reports a flip.
            return (matrix.Elements[0] <= (-1E-06) || matrix.Elements[3] <= (-1E-06));
        }

        internal static bool MatrixHasRotation(Matrix matrix)
        {
            // A non-zero m12 or m21 means rotation or shear; 90 degrees gives m12 = 1 and m21 =
            // -1. A 180-degree rotation has both at zero, so it does not count.
            return (Math.Abs(matrix.Elements[1]) >= MinMatrixLinearValue || Math.Abs(matrix.Elements[2]) >= MinMatrixLinearValue);
        }

        /// <summary>
        /// 	<para>
        /// Offsets the primitive using a specified point.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The primtive to offset.
        /// </para>
        /// </param>
        /// <param name="offset">
        /// 	<para>
        /// The instance of the class defining the transformation offset.
        /// </para>
        /// </param>
        /// <returns>
        /// 	<para>
        /// The result of offseting of the specified primitive.
        /// </para>
        /// </returns>
        public static IGeometryPrimitive Offset(IGeometryPrimitive primitive, Point2D offset)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            bool dummyMixed;
            using (TransformOperationQueue transforms = new TransformOperationQueue(primitive.GetUnitType(out dummyMixed)))
            {
                // The offset is applied as a single translation in the primitive's unit type,
                // through the primitive's own Transform.
                TransformTranslate transformOffset = new TransformTranslate(offset.X, offset.Y);
                transforms.Enqueue(transformOffset);
                return primitive.Transform(transforms);
            }
        }

        public static IGeometryPrimitive Scale(IGeometryPrimitive primitive, float scaleX, float scaleY, Point2D origin)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            bool dummyMixed;
            using (TransformOperationQueue transforms = new TransformOperationQueue(primitive.GetUnitType(out dummyMixed)))
            {
                // The scale is applied as a single operation about origin in the primitive's unit
                // type, through the primitive's own Transform.
                TransformScale transformScale = new TransformScale(scaleX, scaleY, origin);
                transforms.Enqueue(transformScale);
                return primitive.Transform(transforms);
            }
        }

        /// <summary>
        /// 	<para>
        /// Widen this path (convert it to a set of bounded areas representing what would
        /// essentially be the outline of that path if drawn with that pen.
        /// </para>
        /// </summary>
        /// <param name="path">
        /// 	<para>
        /// The path to widen.
        /// </para>
        /// </param>
        /// <param name="pen">
        /// 	<para>
        /// A <see cref="Pen"/> that specified the widen options.
        /// </para>
        /// </param>
        public static void WidenGraphicsPath(GraphicsPath path, Pen pen)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // Paths with zero or one point are left untouched.
            if (path.PointCount > 1)
            {
                // An intelligent check since failing to do this would cause the
                // jaggies around a horizontal/vertical line using a pen w/ very small Width.
                bool equalPoints = true;
                PointF oldPoint = path.PathPoints[0];
                for (int i = 1; i < path.PointCount; i++)
                {
                    // Points are compared after rounding to whole coordinates, so sub-unit
                    // differences count as the same point.
                    if (Point.Round(oldPoint) != Point.Round(path.PathPoints[i]))
                    {
                        equalPoints = false;
                        break;
                    }
                }
                if (!equalPoints)
                {
                    path.Widen(pen);
                }
                else
                {
                    // The degenerate path becomes a square around the first point, inflated by the
                    // pen width on each side. A point at (10.2, 10.4) with pen width 3 gives a 6
                    // by 6 square at (7.2, 7.4).
                    path.Reset();
                    RectangleF rect = new RectangleF(oldPoint, SizeF.Empty);
                    rect.Inflate(pen.Width, pen.Width);
                    path.AddRectangle(rect);
                }
            }
        }

    }
}
