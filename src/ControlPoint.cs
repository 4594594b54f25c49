namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.Serialization;

	/// <summary>
	///     Describes a control point element point.
	/// </summary>
	public class ControlPoint : ElementPoint, ICloneable
	{
		/// <summary>
		///     Public constructor.
		/// </summary>
		/// <param name="position">The point position type.</param>
		public ControlPoint( ElementPointPositionType position )
			: base( position )
		{
			FillColor   = Color.LightGray;
			ShapeType   = ElementPointShapeType.Diamond;

			// Control points are never persisted (the archive constructor throws), so the rarely
			// modified properties are marked as not needing serialization.
			rarelyModifiedPropertiesNeedSerialization = false;
		}


		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="archive">The archive being read.</param>
		[Description( "Constructor." )]
		protected ControlPoint( StructuredDeserializationArchive archive )
			: base( archive )
		{
			// Reading a control point from an archive always fails, so no archive may contain one.
			throw new Exception("Control point should not be serialized");
		}

		/// <summary>
		///     Protected constructor.
		/// </summary>
		protected ControlPoint()
		{
		}

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="position">The point position in the owning element.</param>
		/// <param name="offset">The offset from the position point.</param>
		public ControlPoint( ElementPointPositionType position, Point2DExtended offset )
				: base( position, offset )
		{
			// The offset overload uses Gray, while the position-only overload uses LightGray.
			FillColor   = Color.Gray;
			ShapeType   = ElementPointShapeType.Diamond;

			rarelyModifiedPropertiesNeedSerialization = false;
		}

		#region ICloneable Members

		/// <summary>
		///     Creates a deep copy of the control point.
		/// </summary>
		public override object Clone()
		{
			// The offset is cloned so the copy and the original do not share one offset object,
			// and the owner is not copied, so the clone starts unowned.
			ControlPoint controlPoint = new ControlPoint( this.PositionType, (Point2DExtended)this.Offset.Clone() );

			controlPoint.FillColor                                 = this.FillColor;
			controlPoint.OutlineColor                              = this.OutlineColor;
			controlPoint.ShapeSize                                 = this.ShapeSize;
			controlPoint.ShapeType                                 = this.ShapeType;
			controlPoint.Locked                                    = this.Locked;
			controlPoint.rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization;
			
			return controlPoint;
		}

		#endregion

		/// <summary>
		///     Gets the custom clicked cursor for the point.
		/// </summary>
		/// <returns>If the point is enabled the move point cursor is returned - otherwise the no entry cursor is returnesd.</returns>
		[Hookable( false )]
		[Browsable( false )]
		public override Cursor ClickedCursor
		{
			get
			{
				if ( Enabled )
				{
					return ElementPointCursorHelper.Move;
				}
				else
				{
					return Cursors.No;
				}
			}
		}

		/// <summary>
		///     Gets the description of this point.
		/// </summary>
		/// <returns>The string "Control point".</returns>
		[Browsable( false )]
		public override string Description
		{
			get { return "Control point"; }
		}

		/// <summary>
		///     Gets the dragged copy cursor of the point.
		/// </summary>
		/// <returns>
		///     If the point is enabled the move copy point cursor is returned - otherwise the no entry
		///     cursor is returnesd.
		/// </returns>
		[Hookable( false )]
		[Browsable( false )]
		public override Cursor DraggedCopyCursor
		{
			get
			{
				if ( Enabled )
				{
					return ElementPointCursorHelper.MoveCopy;
				}
				else
				{
					return Cursors.No;
				}
			}
		}

		/// <summary>
		///     Gets the dragged cursor of the point.
		/// </summary>
		/// <returns>If the point is enabled the move point cursor is returned - otherwise the no entry cursor is returnesd.</returns>
		[Hookable( false )]
		[Browsable( false )]
		public override Cursor DraggedCursor
		{
			get
			{
				if ( Enabled )
				{
					return ElementPointCursorHelper.Move;
				}
				else
				{
					return Cursors.No;
				}
			}
		}

		/// <summary>
		///     Gets a value indicating whether the user can interact with the point.
		/// </summary>
		/// <returns>True if the user can interact with the point, otherwise false.</returns>
		[Browsable( false )]
		[DefaultValue( true )]
		public override bool Enabled
		{
			// Enabled is always true here, so the Cursors.No branches in the cursor getters are
			// reached only through overrides.
			get { return true; }
		}

		/// <summary>
		///     Gets the custom hovered cursor of the point.
		/// </summary>
		/// <returns>If the point is enabled the move hover point cursor is returned - otherwise the no entry cursor is returnesd.</returns>
		[Hookable( false )]
		[Browsable( false )]
		public override Cursor HoveredCursor
		{
			get
			{
				if ( Enabled )
				{
					return ElementPointCursorHelper.MoveHover;
				}
				else
				{
					return Cursors.No;
				}
			}
		}

		/// <summary>
		///     Gets/sets the owner of the point.
		/// </summary>
		[Hookable( false )]
		[Browsable( false )]
		[Recordable(false)]
		public override Element Owner
		{
			get
			{
				return base.Owner;
			}
			set
			{
				if ( base.Owner != value )
				{
					// The old owner is captured before the base setter changes it, so the point
					// can be taken out of the old owner's collection.
					Element oldOwner = Owner;

					base.Owner = value;
					
					if ( oldOwner != null )
					{
						oldOwner.ControlPoints.Remove( this );
					}

					// The Contains check keeps the point from being listed twice when the
					// assignment comes from the owner's own collection.
					if ( Owner != null && ! Owner.ControlPoints.Contains( this ) )
					{
						Owner.ControlPoints.Add( this );
					}
				}
			}
		}

		/// <summary>
		///     Gets a value indicating whether the point is visible for the owner element.
		/// </summary>
		[Browsable( false )]
		public override bool Visible
		{
			get
			{
				// A point with no owner is hidden, whatever its other state.
				if ( Owner == null )
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
	}
}
