/*
 * Provides a pin-point handle on an Element whose offset can only change along the axes the
 * owner's capability flags allow and its protection settings do not block. Constructors give new
 * pin points a yellow crossed-circle look, and Clone builds a copy for the same owner with the
 * same appearance. The Offset setter and Move both use the per-axis capability and protection
 * checks to discard blocked components. ComputeCursorIndex runs the same checks to pick the click,
 * drag and hover cursors. Visible depends on whether the owner shows resize handles and on how the
 * origin rectangle compares with the frame rectangle.
 */
using System;

namespace IxdaLio.DrariRix
{
    public sealed class ElementPinPoint : ElementPoint, ICloneable
    {
        /// <summary>
        /// Used when reading a stored pin point back; all state comes from the base constructor
        /// reading the archive.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        private ElementPinPoint(
            Serialization.StructuredDeserializationArchive archive
            ) : base(archive)
        {
        }

        [System.ComponentModel.Description("Emptry Constructor.")]
        public ElementPinPoint() : base() { }

        public ElementPinPoint(Element owner, ElementPointPositionType position)
            : base(owner, position)
        {
            // Appearance defaults are set after the base constructor runs, and the serialization
            // flag is cleared last, after those assignments.
            FillColor = System.Drawing.Color.Yellow;
            ShapeType = ElementPointShapeType.CrossedCircle;
            rarelyModifiedPropertiesNeedSerialization = false;
        }

        public ElementPinPoint(Element owner, ElementPointPositionType position, DrariRix.Geometry2D.Point2DExtended offset)
            : base(owner, position, offset)
        {
            FillColor = System.Drawing.Color.Yellow;
            ShapeType = ElementPointShapeType.CrossedCircle;
            rarelyModifiedPropertiesNeedSerialization = false;
        }

        /// <summary>
        /// Returns false when the owner lacks the X-offset capability or has X-offset protection
        /// set; with no owner there is nothing to consult, so it returns true. The XY and Y
        /// variants below follow the same pattern with their own flags.
        /// </summary>
        private bool CanChangeOffsetX()
        {
            if (Owner != null)
            {
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetX, false))
                {
                    return false;
                }

                if (Owner.Behavior.CheckProtection(Protection.PinPointOffsetX, true))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanChangeOffsetXY()
        {
            if (Owner != null)
            {
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffset, false))
                {
                    return false;
                }

                if (Owner.Behavior.CheckProtection(Protection.PinPointOffset, true))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanChangeOffsetY()
        {
            if (Owner != null)
            {
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetY, false))
                {
                    return false;
                }

                if (Owner.Behavior.CheckProtection(Protection.PinPointOffsetY, true))
                {
                    return false;
                }
            }

            return true;
        }

        public override object Clone()
        {
            // The offset goes through Offset.Clone before reaching the constructor, and the owner
            // reference is passed as is. The serialization flag is the last assignment in the
            // initializer, so the copy ends up with this point's value after the property setters
            // above it have run.
            return new ElementPinPoint(Owner, PositionType, (Geometry2D.Point2DExtended)Offset.Clone())
            {
                FillColor = FillColor,
                OutlineColor = OutlineColor,
                ShapeSize = ShapeSize,
                ShapeType = ShapeType,
                Locked = Locked,
                rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization
            };
        }

        /// <summary>
        /// Picks a cursor by priority: full move if both axes may change, else vertical resize for
        /// Y only, else horizontal resize for X only, else -1. For example, an owner with
        /// CanChangePinPointOffsetY but not CanChangePinPointOffset gets SizeNSCursorIndex.
        /// </summary>
        private int ComputeCursorIndex()
        {
            if (Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffset, false) &&
                !Owner.Behavior.CheckProtection(Protection.PinPointOffset, true))
            {
                return ElementPointCursorHelper.MoveCursorIndex;
            }
            else if (Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetY, false) &&
                !Owner.Behavior.CheckProtection(Protection.PinPointOffsetY, false))
            {
                return ElementPointCursorHelper.SizeNSCursorIndex;
            }
            else if (Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetX, false) &&
                !Owner.Behavior.CheckProtection(Protection.PinPointOffsetX, false))
            {
                return ElementPointCursorHelper.SizeWECursorIndex;
            }

            return -1;
        }

        public override void Move(
            Geometry2D.Size2D offset)
        {
            // Each axis is checked on its own: a blocked axis has its component reset to Empty,
            // and the other axis is kept. For example, a move of (5, 3) with Y protected becomes
            // (5, Empty), so the point only moves horizontally.
            if (!offset.Width.IsEmpty)
            {
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetX, false) ||
                    Owner.Behavior.CheckProtection(Protection.PinPointOffsetX, true))
                {
                    offset.Width = Measurement.MeasurementUnit.Empty;
                }
            }

            if (!offset.Height.IsEmpty)
            {
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffsetY, false) ||
                    Owner.Behavior.CheckProtection(Protection.PinPointOffsetY, true))
                {
                    offset.Height = Measurement.MeasurementUnit.Empty;
                }
            }

            // If both components were blocked, or both were empty to begin with, nothing is left
            // to apply, and base.Move is skipped.
            if (!offset.IsEmpty)
            {
                base.Move(offset);
            }
        }

        [System.ComponentModel.Browsable(false)]
        [Hookable(false)]
        public override System.Windows.Forms.Cursor ClickedCursor
        {
            get
            {
                // The click and drag cursors both use GetNormalCursor with the same index, so they
                // match. The hover cursor uses GetHoverCursor instead.
                return ElementPointCursorHelper.GetNormalCursor(ComputeCursorIndex());
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override string Description
        {
            get
            {
                return "Pin point";
            }
        }

        [Hookable(false)]
        [System.ComponentModel.Browsable(false)]
        public override System.Windows.Forms.Cursor DraggedCursor
        {
            get
            {
                return ElementPointCursorHelper.GetNormalCursor(ComputeCursorIndex());
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool Enabled
        {
            get
            {
                // Only the combined offset capability and protection are consulted here, not the
                // per-axis ones.
                if (!Owner.CheckCapabilities(ElementCapabilities.CanChangePinPointOffset, true))
                {
                    return false;
                }

                if (Owner.Behavior.CheckProtection(Protection.PinPointOffset, false))
                {
                    return false;
                }

                return true;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [Hookable(false)]
        public override System.Windows.Forms.Cursor HoveredCursor
        {
            get
            {
                return ElementPointCursorHelper.GetHoverCursor(ComputeCursorIndex());
            }
        }

        [System.ComponentModel.Category("Size and location")]
        [Recordable(true)]
        [Hookable(false)]
        [System.ComponentModel.Description("The absolute or relative offset that is used for calculating the element point's location by applying it to the coordinates of the point that corresponds to the ElementPoint.PositionType location. If the offset is defined as a relative value then the size of the element frame rectangle is used to convert the relative value to an absolute value.")]
        [RecordingCollapsible(true)]
        [System.Xml.Serialization.XmlIgnore]
        public override DrariRix.Geometry2D.Point2DExtended Offset
        {
            get
            {
                return base.Offset;
            }
            set
            {
                // Each coordinate that differs from the current one is reverted when its axis
                // cannot change. The remaining value is then passed to the base setter. For
                // example, going from (10, 20) to (15, 25) with Y blocked stores (15, 20). If both
                // axes are blocked, the base setter receives the current coordinates.
                if (Offset != value)
                {
                    if (Offset.X != value.X && !CanChangeOffsetX())
                    {
                        value.X = Offset.X;
                    }

                    if (Offset.Y != value.Y && !CanChangeOffsetY())
                    {
                        value.Y = Offset.Y;
                    }

                    base.Offset = value;
                }
            }
        }

        [System.ComponentModel.DefaultValue(4)]
        [System.ComponentModel.TypeConverterAttribute(typeof(Design.ElementPinPointPositionTypeConverter))]
        public override ElementPointPositionType PositionType
        {
            get
            {
                return base.PositionType;
            }
            set
            {
                // The PinPoint position type is rejected with an ArgumentException before it
                // reaches the base setter.
                if (ElementPointPositionType.PinPoint == value)
                {
                    throw new ArgumentException("Cannot use ElementPointPositionType.PinPoint for pin point.", "value");
                }

                base.PositionType = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool Visible
        {
            get
            {
                // With no owner, the point is hidden.
                if (Owner == null)
                {
                    return false;
                }

                bool checkVisible = true;

                // If the owner shows no resize handles, the point is visible whatever its size.
                if (!Owner.HasVisibleElementPoints(typeof(ResizeHandle)))
                {
                    return checkVisible;
                }

                Geometry2D.Rectangle2D originRectangle = OriginRectangle;
                Geometry2D.Rectangle2D frameRectangle = FrameRectangle;

                // When resize handles are shown, the point is visible only if the origin rectangle
                // is at least twice the frame rectangle in both width and height. For example, a
                // 10x10 frame with a 20x15 origin is hidden, because 15 is less than 20.
                return (originRectangle.Width >= frameRectangle.Width * 2d &&
                    originRectangle.Height >= frameRectangle.Height * 2d) && checkVisible;
            }
        }
    }
}
