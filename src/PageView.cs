using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a page view, and allows setting or getting the viewing properties of a page.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("ZoomLevel")]
	public sealed class PageView : ICloneable, IDisposable, IInlineSerialization
	{
		/// <summary>
		/// The deserializing flag for deserialization.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>
		/// A value indicating weather this object is disposed or not.
		/// </summary>
		private bool disposed;

        /// <summary>
        /// Gets the default page bounding rectangle padding size, which can be used for this type of view.
        /// </summary>
        public static readonly Size2D DefaultPagePaddingSize = new Size2D(new SizeF(SystemInformation.HorizontalScrollBarHeight / 2, SystemInformation.HorizontalScrollBarHeight / 2), UnitPixel.PrimaryOutputDeviceDpiX, UnitPixel.PrimaryOutputDeviceDpiY, MeasurementUnitType.Point);

        /// <summary>
        /// The maximum possible zoom value.
        /// </summary>
        public const double MaxZoomValue = 10000.0;

		/// <summary>
		/// The maximum possible value for page boundaries coordinates.
		/// </summary>
		public static readonly MeasurementUnit MaxPageBoundsValue = new MeasurementUnit(Math.Pow(2, 20), MeasurementUnitType.Point);

		/// <summary>
		/// The minimum possible zoom value.
		/// </summary>
		public const double MinZoomValue = 0.1;

		/// <summary>
		/// The parent page of this page view.
		/// </summary>
		private Page owner;

		/// <summary>
		/// The current pad area rectangle.
		/// </summary>
		private Rectangle2D padAreaRect;

		/// <summary>
		/// The bounding rectangle of the page, which it has in the design space.
		/// </summary>
		private Rectangle2D pageBoundingRect;

        /// <summary>
        /// Gets the page bounding padding size.
        /// </summary>
        private Size2D pagePaddingSize;

		/// <summary>
		/// The content render size (i.e. size of a window area to render content).
		/// </summary>
		private Size2D renderSize;

		/// <summary>
		/// The current view rectangle.
		/// </summary>
		private Rectangle2D viewRect;

		/// <summary>
		/// The zoom level for this page view.
		/// </summary>
		private ZoomLevel zoomLevel;

		/// <summary>
		/// The current zoom option applied to this page view.
		/// </summary>
		private PageZoomOption zoomOption;

        #region Public Events

        /// <summary>
        /// The PropertyChanged event, raised after any object property value has been changed.
        /// </summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The PropertyChanging event, raised when any object propertyvalue is about to be changed.
        /// </summary>
        [Description("The PropertyChanging event, raised when any object propertyvalue is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        public PageView()
		{
			this.pagePaddingSize = DefaultPagePaddingSize;
            this.owner = null;
			this.pageBoundingRect = Rectangle2D.Empty;
			this.padAreaRect = Rectangle2D.Empty;
			this.viewRect = Rectangle2D.Empty;
			this.renderSize = Size2D.Empty;
			this.zoomLevel = new ZoomLevel(PredefinedZoomValue.Zoom_100);
            // A parameterless instance has no owner. Methods that read Owner, such as the fit and
            // alignment code, need one assigned first.
            this.zoomOption = PageZoomOption.Constant;
        }

		/// <summary>
		/// Constructor.
		/// </summary>

		[Description("Constructor.")]
		private PageView(StructuredDeserializationArchive archive)
        {
            this.pagePaddingSize = DefaultPagePaddingSize;
        }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"><see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.Page"/> object, which owns this page view.</param>
		/// <param name="pageBoundingRect">The <see cref="IxdaLio.DrariRix.Geometry2D.Rectangle2D"/> rectangle describing new bounding rectangle for the page.</param>
		/// <param name="renderSize">The <see cref="IxdaLio.DrariRix.Geometry2D.Size2D"/> content render size for this page view.</param>
		public PageView(Page owner, Rectangle2D pageBoundingRect, Size2D renderSize)
		{
			this.pagePaddingSize = DefaultPagePaddingSize;
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.owner = owner;
			this.pageBoundingRect = pageBoundingRect;
			this.renderSize = renderSize;
            // A page created with an owner starts fitted to the whole page.
            this.zoomOption = PageZoomOption.WholePage;

			// The zoom must be fitted before the view is calculated, because the view size is
			// derived from the zoom. RaisePropertyChangedEvent has no subscribers yet inside the
			// constructor.
			if (AdjustZoomLevel())
			{
				// This is a no-op in the constructor.
				RaisePropertyChangedEvent("ZoomLevel");
			}

            // padAreaRect must be set before CalculateViewRectangle, which tests the result
            // against PadAreaRectangle.
            padAreaRect = Rectangle2D.Inflate(this.pageBoundingRect, this.pagePaddingSize);
            viewRect = Rectangle2D.Empty;
			// The view starts centred on the origin, with alignment overriding this per axis.
			viewRect = CalculateViewRectangle(Point2D.Empty);
			// Alignment uses the application's PageAlignment, or MiddleCenter when the owner has
			// no application.
			AlignPage(this.PageAlignment);

			// Owner events are hooked only once the state is complete, so a page change cannot
			// refit a half-built view.
			HookOwnerEvents();
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Change the <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PadAreaRectangle"/> to completelly surround <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/>.
		/// </summary>
		/// <returns>True, if <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PadAreaRectangle"/> has been changed; otherwise returns false.</returns>
		private bool AdjustPadAreaRectangle()
		{
			bool changed = false;
			// The pad area only ever grows to include the view. It shrinks only through
			// NormalizePadArea.
			if (padAreaRect.Contains(viewRect) == false)
			{
				MeasurementUnit	left = padAreaRect.Left;
				MeasurementUnit	top = padAreaRect.Top;
				MeasurementUnit	right = padAreaRect.Right;
				MeasurementUnit	bottom = padAreaRect.Bottom;

				if (viewRect.Left < left)
				{
					left = viewRect.Left;
					changed = true;
				}
				if (viewRect.Top < top)
				{
					top = viewRect.Top;
					changed = true;
				}
				if (viewRect.Right > right)
				{
					right = viewRect.Right;
					changed = true;
				}
				if (viewRect.Bottom > bottom)
				{
					bottom = viewRect.Bottom;
					changed = true;
				}

				if (changed)
				{
					// Only PropertyChanging is raised here. The caller decides when to raise
					// PropertyChanged so it can order it after related changes.
					RaisePropertyChangingEvent("PadAreaRectangle");
				}

                // The pad area is rebuilt from its edges, some of which are taken from the view.
                padAreaRect = Rectangle2D.FromLTRB(left, top, right, bottom);
			}

			return changed;
		}

		/// <summary>
		/// Changes the <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/> to fully cover <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PadAreaRectangle"/>
		/// and keep it at selected current alignment.
		/// </summary>
		/// <returns>True, if <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/> has been changed; otherwise returns false.</returns>
		private bool AdjustViewPosition()
		{
			bool resultChanged = false;
			if (padAreaRect.Contains(viewRect) == false)
			{
				Point2D offset = Point2D.Empty;
				if (padAreaRect.Width > viewRect.Width)
				{
					// When the pad area is wider, the view is moved just far enough to bring its
					// overflowing edge back in. The left or top edge is checked first.
					if (padAreaRect.Left > viewRect.Left)
					{
						offset.X = padAreaRect.Left - viewRect.Left;
					}
					else if (viewRect.Right > padAreaRect.Right)
					{
						offset.X = padAreaRect.Right - viewRect.Right;
					}
				}
				else
				{
                    // When the pad area is not wider than the view, the view is centred on it. For
                    // example, with the pad left at 0 and width 100, and the view left at 10 and
                    // width 140, the offset is 0 + (100 - 140) / 2 - 10 = -30. The view then spans
                    // -20..120 and overhangs 20 on each side.
                    offset.X = padAreaRect.Left + (padAreaRect.Width - viewRect.Width)/2 - viewRect.Left;
				}

				if (padAreaRect.Height > viewRect.Height)
				{
					if (padAreaRect.Top > viewRect.Top)
					{
						offset.Y = padAreaRect.Top - viewRect.Top;
					}
					else if (viewRect.Bottom > padAreaRect.Bottom)
					{
						offset.Y = padAreaRect.Bottom - viewRect.Bottom;
					}
				}
				else
				{
                    offset.Y = padAreaRect.Top + (padAreaRect.Height - viewRect.Height)/2 - viewRect.Top;
				}

				RaisePropertyChangingEvent("ViewRectangle");
				resultChanged = true;
				// The view is moved by the offset, not resized.
				viewRect.Offset(offset);
			}

			Point2D aPosition = viewRect.Location;
			Size2D viewSize = viewRect.Size;
			Rectangle2D wholePageRect = CalculateWholePageRectangle();
			Rectangle2D wholePadAreaRect = Rectangle2D.Inflate(pageBoundingRect, pagePaddingSize);
			ContentAlignment alignment = PageAlignment;
			Point2D viewOffset = ViewOffset;

			// After being moved inside the pad area, the view is aligned to the page again on each
			// axis where it covers the whole padded page or the zoom option fits that axis. This
			// uses the same rule as CalculateViewRectangle.
			if(viewSize.Width >= wholePadAreaRect.Width || zoomOption == PageZoomOption.PageWidth || zoomOption == PageZoomOption.WholePage)
			{
				switch (alignment)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						aPosition.X = wholePageRect.Left;
						break;

					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						aPosition.X = wholePageRect.Left + (wholePageRect.Width - viewSize.Width) / 2;
						break;

					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						aPosition.X = wholePageRect.Right - viewSize.Width;
						break;
				}
				aPosition.X -= viewOffset.X;
			}

			if(viewSize.Height >= wholePadAreaRect.Height || zoomOption == PageZoomOption.WholePage)
			{
				switch (alignment)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						aPosition.Y = wholePageRect.Top;
						break;

					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						aPosition.Y = wholePageRect.Top + (wholePageRect.Height - viewSize.Height) / 2;
						break;

					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						aPosition.Y = wholePageRect.Bottom - viewSize.Height;
						break;
				}
				aPosition.Y -= viewOffset.Y;
			}

			if (aPosition != viewRect.Location)
			{
				// PropertyChanging for ViewRectangle is raised at most once, even when both steps
				// move the view.
				if (!resultChanged)
				{
					RaisePropertyChangingEvent("ViewRectangle");
					resultChanged = true;
				}
				// The view's size is kept and only its location changes.
				viewRect = new Rectangle2D(aPosition, viewSize);
			}

			return resultChanged;
		}

		/// <summary>
		/// Changes the <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/> to fully cover <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PadAreaRectangle"/>
		/// and keep it at selected current alignment.
		/// </summary>
		/// <returns>True, if <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/> has been changed; otherwise returns false.</returns>
		private bool AdjustViewRectangle()
		{
			bool changed = false;
			if (padAreaRect.Contains(viewRect) == false)
			{
				MeasurementUnit	left = viewRect.Left;
				MeasurementUnit	top = viewRect.Top;
				MeasurementUnit	right = viewRect.Right;
				MeasurementUnit	bottom = viewRect.Bottom;

				// When the pad area is wider than the view, both overflowing edges are clipped.
				// Otherwise only one edge is clipped, with left and top preferred, and the other
				// is left outside.
				if (padAreaRect.Width > viewRect.Width)
				{
					if (padAreaRect.Left > left)
					{
						left = padAreaRect.Left;
						changed = true;
					}
					if (padAreaRect.Right < right)
					{
						right = padAreaRect.Right;
						changed = true;
					}
				}
				else
				{
					if (padAreaRect.Left > left)
					{
						left = padAreaRect.Left;
						changed = true;
					}
					else if (padAreaRect.Right < right)
					{
						right = padAreaRect.Right;
						changed = true;
					}
				}

				if (padAreaRect.Height > viewRect.Height)
				{
					if (padAreaRect.Top > top)
					{
						top = padAreaRect.Top;
						changed = true;
					}
					if (padAreaRect.Bottom < bottom)
					{
						bottom = padAreaRect.Bottom;
						changed = true;
					}
				}
				else
				{
					if (padAreaRect.Top > top)
					{
						top = padAreaRect.Top;
						changed = true;
					}
					else if (padAreaRect.Bottom < bottom)
					{
						bottom = padAreaRect.Bottom;
						changed = true;
					}
				}

				if (changed)
				{
					RaisePropertyChangingEvent("ViewRectangle");
				}

                // The view is rebuilt from its clipped edges.
                viewRect = Rectangle2D.FromLTRB(left, top, right, bottom);
			}

			return changed;
		}

		/// <summary>
		/// Changes the zoom level, to make selected view rectangle fit into render size.
		/// </summary>
		/// <returns>True, if <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.ViewRectangle"/> has been changed; otherwise returns false.</returns>
		private bool AdjustZoomLevel()
		{
			bool result = false;

			ZoomLevel zoom = this.ZoomLevel;
			Size2D pageSize = this.Owner.PageSize.DisplaySize.Size;
			Margins2D pageMargins = this.Owner.CalculatePageMargins(false);
			// The size to fit is the page plus both side margins plus the padding counted on each
			// side. This must match CalculateWholePageRectangle, or a fitted page overflows the
			// view.
			pageSize = new Size2D(pageSize.Width + pageMargins.Left + pageMargins.Right + 2 * this.PagePaddingSize.Width, pageSize.Height + pageMargins.Top + pageMargins.Bottom + 2 * this.PagePaddingSize.Height);

			// The horizontal ruler takes height and the vertical ruler takes width. Each counts
			// only when rulers are shown and visible on the primary render device.
			MeasurementUnit hOffset = (Owner.Application != null) && Owner.Application.ShowRulers &&
				Owner.HorizontalRuler.RenderVisibility[Owner.Application.PrimaryRenderDeviceName] ?
				Owner.HorizontalRuler.Height : MeasurementUnit.Empty;
			MeasurementUnit vOffset = (Owner.Application != null) && Owner.Application.ShowRulers &&
				Owner.VerticalRuler.RenderVisibility[Owner.Application.PrimaryRenderDeviceName]?
				Owner.VerticalRuler.Height : MeasurementUnit.Empty;

			switch(this.ZoomOption)
			{
                // Do not ehange anything for constant zoom level.
				case PageZoomOption.Constant:
					// A constant zoom is never refitted. Returning here leaves zoomLevel untouched
					// and raises no event.
					return false;
				case PageZoomOption.WholePage:
					if (RenderSize.Width > vOffset && RenderSize.Height > hOffset)
					{
                        MeasurementUnit width = RenderSize.Width-vOffset;
                        // The fit ratio is the width left after the vertical ruler over the padded
                        // page width, in percent, computed in decimal millimetres. For example,
                        // 200 mm free over a 400 mm padded page gives 50.
                        ZoomLevel hZoom = new ZoomLevel((double)(((decimal)width.Millimeter * 100) / (decimal)pageSize.Width.Millimeter));
                        MeasurementUnit height = RenderSize.Height-hOffset;
                        ZoomLevel vZoom = new ZoomLevel((double)(((decimal)height.Millimeter * 100) / (decimal)pageSize.Height.Millimeter));
						// The smaller of the two ratios is taken so the whole padded page fits
						// both ways. For example, 50 across and 40 down gives 40.
						zoom = hZoom > vZoom ? vZoom : hZoom;
					}
					else
					{
						// When the render area is no larger than the ruler, no space is left to
						// fit into, so the minimum zoom is used instead of a zero or negative
						// ratio.
						zoom = new ZoomLevel(MinZoomValue);
					}
					break;
				case PageZoomOption.PageWidth:
					if (RenderSize.Width > vOffset)
					{
                        ZoomLevel hZoom = new ZoomLevel((double)(((decimal)(RenderSize.Width-vOffset).Millimeter * 100) / (decimal)pageSize.Width.Millimeter));
						zoom = hZoom; 
					}
					else
					{
						zoom = new ZoomLevel(MinZoomValue);
					}
					break;
				default:
					// Only Constant, WholePage and PageWidth are handled. Any other option makes
					// every refit throw.
					throw new NotSupportedException(string.Format("Support for PageZoomOption.{0} is not implemented", ZoomOption));
			}

			// Returns true when zoomLevel was replaced. In that case only PropertyChanging has
			// been raised, and the caller raises PropertyChanged after the view and pad area are
			// updated.
			if (this.ZoomLevel != zoom)
			{
                // Above 1% a fitted zoom with non-empty padding is floored to a whole percent,
                // e.g. 123.7 becomes 123. If the floored value equals the current zoom, nothing
                // changes and false is returned, so a refit that only differs by a fraction raises
                // no events.
                if (zoom.Value > 1.0 && !this.pagePaddingSize.IsEmpty)
                {
                    zoom = new ZoomLevel(Math.Floor(zoom.Value));
                    if (this.ZoomLevel != zoom)
                    {
                        RaisePropertyChangingEvent("ZoomLevel");
                        result = true;
                        zoomLevel = zoom;
                    }
                    return result;
                }
                RaisePropertyChangingEvent("ZoomLevel");
				result = true;
				zoomLevel = zoom;
			}

			return result;
		}

		/// <summary>
		/// Changes <see cref="ViewRectangle"/> so that the entire page (or only
		/// area specified by <see cref="ZoomOption"/>.<see cref="PageZoomOption.None"/>) is aligned according to the specified alignment.
		/// </summary>
		/// <remarks>
		/// The current zoom level specified by <see cref="ZoomLevel"/> is preserved.
		/// </remarks>
		/// <param name="alignment">The page alignment to apply.</param>
        public void AlignPage(ContentAlignment alignment)
		{
			Point2D aPosition = Point2D.Empty;
			Rectangle2D wholePageRect = CalculateWholePageRectangle();

			switch (alignment)
			{
				case ContentAlignment.TopLeft:
					aPosition = wholePageRect.Location;
					break;

				case ContentAlignment.TopCenter:
					aPosition = new Point2D(wholePageRect.Left + (wholePageRect.Width - viewRect.Width) / 2, wholePageRect.Top);
					break;

				case ContentAlignment.TopRight:
					aPosition = new Point2D(wholePageRect.Right - viewRect.Width, wholePageRect.Top);
					break;

				case ContentAlignment.MiddleLeft:
					aPosition = new Point2D(wholePageRect.Left, wholePageRect.Top + (wholePageRect.Height - viewRect.Height) / 2);
					break;

				case ContentAlignment.MiddleCenter:
					aPosition = new Point2D(wholePageRect.Left + (wholePageRect.Width - viewRect.Width) / 2, 
						wholePageRect.Top + (wholePageRect.Height - viewRect.Height) / 2);
					break;

				case ContentAlignment.BottomCenter:
					aPosition = new Point2D(wholePageRect.Left + (wholePageRect.Width - viewRect.Width) / 2, 
						wholePageRect.Bottom - viewRect.Height);
					break;

				case ContentAlignment.BottomRight:
					aPosition = new Point2D(wholePageRect.Right - viewRect.Width, wholePageRect.Bottom - viewRect.Height);
					break;

				case ContentAlignment.MiddleRight:
					aPosition = new Point2D(wholePageRect.Right - viewRect.Width,
						wholePageRect.Top + (wholePageRect.Height - viewRect.Height) / 2);
					break;

				case ContentAlignment.BottomLeft:
					aPosition = new Point2D(wholePageRect.Left, wholePageRect.Bottom - viewRect.Height);
					break;
			}

			Rectangle2D newRect = new Rectangle2D(aPosition, viewRect.Size);
			if (viewRect != newRect)
			{
				RaisePropertyChangingEvent("ViewRectangle");
				// The offset is taken before viewRect is replaced, because it is measured from the
				// old location.
				Point2D offset = aPosition - viewRect.Location;
				viewRect = newRect;

				// How the pad area follows depends on the option. Constant only grows the pad to
				// include the view. WholePage moves the pad with the view on both axes. PageWidth
				// moves it only horizontally.
				switch (ZoomOption)
				{
					case PageZoomOption.Constant:
						if (AdjustPadAreaRectangle())
						{
							RaisePropertyChangedEvent("PadAreaRectangle");
						}
						break;

					case PageZoomOption.WholePage:
						RaisePropertyChangingEvent("PadAreaRectangle");
						// The pad area moves by the same offset as the view.
						padAreaRect.Offset(offset);
						RaisePropertyChangedEvent("PadAreaRectangle");
						break;

					case PageZoomOption.PageWidth:
						RaisePropertyChangingEvent("PadAreaRectangle");
						// Only the X position is shifted in PageWidth mode.
						padAreaRect.X += offset.X;
						RaisePropertyChangedEvent("PadAreaRectangle");
						break;
				}

				RaisePropertyChangedEvent("ViewRectangle");
			}
		}

		/// <summary>
		/// Calculates the suitable render size for the current view rectangle.
		/// </summary>
		/// <returns>The calculated render size.</returns>
		private Size2D CalculateRenderSize()
		{
			// The render size is the view size in screen units at the current zoom.
			return zoomLevel.OriginalToZoomed(viewRect.Size);
		}

		/// <summary>
		/// Calculates new view rectangle to completely fit into current render size.
		/// </summary>
		/// <returns>Calculated view rectangle.</returns>
		private Rectangle2D CalculateViewRectangle()
		{
			// Keeps the current view centre. Callers that must keep a chosen point pass it to the
			// other overload instead.
			Point2D aMiddlePoint = this.ViewRectangle.Center;
			return CalculateViewRectangle(aMiddlePoint);
		}

		/// <summary>
		/// Calculates new view rectangle to completely fit into current render size,
		/// keeping the specified point positioned at the middle of new view rectangle.
		/// </summary>
		/// <param name="middlePoint">The point to be positioned in a middle.</param>
		/// <returns>Calculated view rectangle.</returns>
		private Rectangle2D CalculateViewRectangle(Point2D middlePoint)
		{
			// The view size is the render size converted to original units at the current zoom.
			// zoomLevel must therefore be updated before this is called, which is why every caller
			// adjusts the zoom first.
			Size2D viewSize = zoomLevel.ZoomedToOriginal(renderSize);
			Point2D viewPosition = new Point2D(middlePoint.X - viewSize.Width / 2, middlePoint.Y - viewSize.Height / 2);
			Rectangle2D wholePageRect = CalculateWholePageRectangle();
			Rectangle2D wholePadAreaRect = Rectangle2D.Inflate(pageBoundingRect, pagePaddingSize);
			ContentAlignment alignment = PageAlignment;
			Point2D viewOffset = ViewOffset;

			bool size1 = false;
			// in case of view with page width or whole page we need to adjust it to fit there
			if(viewSize.Width >= wholePadAreaRect.Width || this.zoomOption == PageZoomOption.PageWidth || this.zoomOption == PageZoomOption.WholePage)
			{
				size1 = true;
				switch (alignment)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						viewPosition.X = wholePageRect.Left;
						break;

					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						viewPosition.X = wholePageRect.Left + (wholePageRect.Width - viewSize.Width) / 2;
						break;

					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						viewPosition.X = wholePageRect.Right - viewSize.Width;
						break;
				}
				// ViewOffset is subtracted after alignment, so a positive offset moves the page
				// right or down on screen.
				viewPosition.X -= viewOffset.X;
			}

			bool size2 = false;
			// in case of view with whole page we need to adjust it to fit there
			if(viewSize.Height >= wholePadAreaRect.Height || this.zoomOption == PageZoomOption.WholePage)
			{
				size2 = true;
				switch (alignment)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						viewPosition.Y = wholePageRect.Top;
						break;

					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						viewPosition.Y = wholePageRect.Top + (wholePageRect.Height - viewSize.Height) / 2;
						break;

					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						viewPosition.Y = wholePageRect.Bottom - viewSize.Height;
						break;
				}
				viewPosition.Y -= viewOffset.Y;
			}

			Rectangle2D result = new Rectangle2D(viewPosition, viewSize);
			if (!this.PadAreaRectangle.Contains(result))
			{
				Size2D topLeftOffset = new Size2D(viewPosition.X - this.PadAreaRectangle.Left, viewPosition.Y - this.PadAreaRectangle.Top);
				Size2D bottomRightOffset = new Size2D(this.PadAreaRectangle.Right - result.Right, this.PadAreaRectangle.Bottom - result.Bottom);
				Point2D offset = Point2D.Empty;
				// Axes already snapped to the page alignment are not moved back into the pad area.
				// In fit modes the page position wins over the pad area.
				if (!size1)
				{
					if (topLeftOffset.Width < MeasurementUnit.Empty)
					{
						offset.X = -topLeftOffset.Width;
					}
					else if (bottomRightOffset.Width < MeasurementUnit.Empty)
					{
						// The view overflows the pad area on the right or bottom. It is shifted
						// back by the overflow, but never past the pad's left or top edge. For
						// example, with the pad at 0..100 and the view at 40..120, the view moves
						// by -20 to 20..100. Any overflow that remains is removed later by
						// AdjustPadAreaRectangle, which grows the pad.
						if (-bottomRightOffset.Width > topLeftOffset.Width)
						{
							offset.X = -topLeftOffset.Width;
						}
						else
						{
							offset.X = bottomRightOffset.Width;
						}
					}
				}
				if (!size2)
				{
					if (topLeftOffset.Height < MeasurementUnit.Empty)
					{
						offset.Y = -topLeftOffset.Height;
					}
					else if (bottomRightOffset.Height < MeasurementUnit.Empty)
					{
						if (-bottomRightOffset.Height > topLeftOffset.Height)
						{
							offset.Y = -topLeftOffset.Height;
						}
						else
						{
							offset.Y = bottomRightOffset.Height;
						}
					}
				}
				result.Offset(offset);
			}

			return result;
		}

		/// <summary>
		/// Calculates the whole page rectangle (i.e. the rectangle that
		/// includes all margins) in the original units (i.e. unscaled).
		/// </summary>
		/// <returns>Calculated whole page rectangle.</returns>
		private Rectangle2D CalculateWholePageRectangle()
		{
			// The page is placed at the origin and inflated by margins and then by padding. Page
			// coordinates therefore start at a negative offset.
			Rectangle2D result = new Rectangle2D(Point2D.Empty, Owner.PageSize.DisplaySize.Size);
			Margins2D margins = Owner.CalculatePageMargins(false);
			result.Inflate(margins);
			result.Inflate(PagePaddingSize);

			Size2D size = new Size2D(Owner.Application != null && Owner.Application.ShowRulers &&
				Owner.VerticalRuler.RenderVisibility[Owner.Application.PrimaryRenderDeviceName] ?
				Owner.VerticalRuler.Height : MeasurementUnit.Empty,
				Owner.Application != null && Owner.Application.ShowRulers &&
				Owner.HorizontalRuler.RenderVisibility[Owner.Application.PrimaryRenderDeviceName] ?
				Owner.HorizontalRuler.Height : MeasurementUnit.Empty);
			// The ruler sizes are put in the page's unit type before the zoom conversion, so they
			// combine with the page rectangle in one unit.
			size.SetUnitType(Owner.PageUnitType);
			size = this.ZoomLevel.ZoomedToOriginal(size);

			// The whole page rectangle is widened to the left and upwards by the ruler thickness,
			// converted from screen to original units at the current zoom, so aligned content
			// starts beside the rulers. The right and bottom edges stay where they were because
			// the width grows by the same amount.
			result.X = result.X - size.Width;
			result.Y = result.Y - size.Height;
			result.Width = result.Width + size.Width;
			result.Height = result.Height + size.Height;
			return result;
		}

		/// <summary>
		/// Calculates the current zoom level needed to fit the current view rectangle
		/// to the current render size rectangle.
		/// </summary>
		/// <returns>The calculated zoom level.</returns>
		/// <exception cref="OverflowException">The calculated zoom level is out of the legal range {0.1..10000}</exception>
		private ZoomLevel CalculateZoomLevel()
		{
			// Each axis gives its own render-to-view scale. The smaller one is used so the view
			// fits the render size on both axes.
			Scale horzScale = new Scale(this.renderSize.Width, this.viewRect.Width);
			Scale vertScale = new Scale(this.renderSize.Height, this.viewRect.Height);
			ZoomLevel aResult = new ZoomLevel(Math.Min(horzScale.Value, vertScale.Value) * 100);
			// Values outside MinZoomValue..MaxZoomValue throw OverflowException. The callers catch
			// this and restore what they changed before rethrowing.
			if (aResult.Value < MinZoomValue)
			{
				throw new OverflowException("Calculated zoom level is less than allowed minimum of " + MinZoomValue.ToString() + "%");
			}
			if (aResult.Value > MaxZoomValue)
			{
				throw new OverflowException("Calculated zoom level is more than allowed maximum of " + MaxZoomValue.ToString() + "%");
			}

			return aResult;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance. 
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone()
		{
			// Fields are assigned directly, so no events are raised for the copy and it is not
			// subscribed to the owner's PropertyChanged. Only the zoom level is cloned; the other
			// values are copied as they are.
			return new PageView()
			{
				owner = this.Owner,
				pageBoundingRect = this.PageBoundingRectangle,
				padAreaRect = this.PadAreaRectangle,
				viewRect = this.ViewRectangle,
				renderSize = this.RenderSize,
				zoomLevel = (ZoomLevel)this.ZoomLevel.Clone(),
				zoomOption = this.ZoomOption,
				pagePaddingSize = this.pagePaddingSize
			};
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			int aTypeVersion = archive.ReadVersion(1, 0, 0, 1);

			// A non-Page object yields a null owner. HookOwnerEvents then subscribes to nothing.
			this.owner = archive.ReadObject() as Page;
			this.pageBoundingRect = DomSerializationHelper.ReadRectangle2D(archive);
			this.padAreaRect = DomSerializationHelper.ReadRectangle2D(archive);
			this.viewRect = DomSerializationHelper.ReadRectangle2D(archive);
			this.renderSize = DomSerializationHelper.ReadSize2D(archive);
			this.zoomLevel = DomSerializationHelper.ReadZoomLevel(archive);
			this.zoomOption = (PageZoomOption)archive.ReadInt32();
			if(aTypeVersion >= DottedVersion.BuildVersion(1, 0, 0, 1))
				this.pagePaddingSize = DomSerializationHelper.ReadSize2D(archive);

			HookOwnerEvents();
		}

		/// <summary>
		/// Performs object finalization before garbage collection should
		/// determine that the object is dead and ready to be reclaimed.
		/// </summary>
		public void Dispose()
		{
			// Repeated calls do nothing. Unhooking removes this view's handler from the owner's
			// event, so the owner stops calling it.
			if (!disposed)
			{
				UnhookOwnerEvents();
				owner = null;
				disposed = true;
			}
		}

		/// <summary>
		/// Hook the notifications sent from the parent page object.
		/// </summary>
		private void HookOwnerEvents()
		{
			if (owner != null)
			{
				// Subscribes so fit modes refit when the page changes.
				owner.PropertyChanged += new PropertyChangedEventHandler(OnOwnerPropertyChanged);
			}
		}

		/// <summary>
		/// Adjusts <see cref="PadAreaRectangle"/> property to fit precisly the value of <see cref="PageBoundingRectangle"/> property.
		/// </summary>
        public void NormalizePadArea()
		{
            // Unlike the setters, this can shrink the pad area back to exactly the padded page
            // bounds.
            Rectangle2D aNewValue = Rectangle2D.Inflate(pageBoundingRect, pagePaddingSize);
			if (padAreaRect != aNewValue)
			{
				RaisePropertyChangingEvent("PadAreaRectangle");
				padAreaRect = aNewValue;

				// The view is first moved back inside the reset pad area. If it is larger than the
				// pad, the pad is then grown again to contain it.
				bool viewPositionChanged = AdjustViewPosition();
				if (AdjustPadAreaRectangle())
				{
					RaisePropertyChangedEvent("PadAreaRectangle");
				}

				if (viewPositionChanged)
				{
					RaisePropertyChangedEvent("ViewRectangle");
				}

				RaisePropertyChangedEvent("PadAreaRectangle");
			}
		}

		/// <summary>
		/// Handles the <see cref="Page.PropertyChanged"/> event, raised by the parent page object,
		/// so that the related properties of <see cref="PageView"/> object can be changed accordingly.
		/// </summary>
		/// <param name="sender"><see cref="Page"/> object raised the event.</param>
		/// <param name="e">Event arguments.</param>
		private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HorizontalRuler"
				|| e.PropertyName == "VerticalRuler"
				|| e.PropertyName == "PageSize"
                || e.PropertyName == "Border"
                || e.PropertyName == "ShadowOffset")
			{
                // Only the fit modes react to page size, border, shadow or ruler changes. A
                // constant zoom keeps its view.
                if(this.ZoomOption != PageZoomOption.Constant)
                {
                    bool viewRectChanged = false;
                    bool padAreaRectChanged = false;

                    // The zoom is restored if the view can no longer be computed. Listeners are
                    // told through PropertyChanged, because PropertyChanging was already raised
                    // inside AdjustZoomLevel.
                    ZoomLevel backup = zoomLevel;
                    bool zoomChanged = AdjustZoomLevel();

                    if (zoomChanged)
                    {
                        try
                        {
                            Rectangle2D newViewRect = CalculateViewRectangle();
                            if (viewRect != newViewRect)
                            {
                                RaisePropertyChangingEvent("ViewRectangle");
                                viewRect = newViewRect;
                                viewRectChanged = true;

                                padAreaRectChanged = AdjustPadAreaRectangle();
                            }
                        }
                        catch
                        {
                            zoomLevel = backup;
                            RaisePropertyChangedEvent("ZoomLevel");
                            throw;
                        }
                    }

                    if (padAreaRectChanged)
                    {
                        // PropertyChanged follows the same order as the other setters: pad area,
                        // then view, then zoom.
                        RaisePropertyChangedEvent("PadAreaRectangle");
                    }

                    if (viewRectChanged)
                    {
                        RaisePropertyChangedEvent("ViewRectangle");
                    }

                    if (zoomChanged)
                    {
                        RaisePropertyChangedEvent("ZoomLevel");
                    }
                }
			}
		}

		/// <summary>
		/// Raises the <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PropertyChanged"/> event, which occurs after property value is changed.
		/// </summary>
		/// <param name="propertyName">Changed property name.</param>
		private void RaisePropertyChangedEvent(string propertyName)
		{
			// No events are raised while Deserializing is true, so restoring fields does not
			// notify listeners with partial state.
			if (!(Deserializing || PropertyChanged == null))
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageView.PropertyChanging"/> event, which occurs before property value is changed.
		/// </summary>
		/// <param name="propertyName">Changed property name.</param>
		private void RaisePropertyChangingEvent(string propertyName)
		{
			// PropertyChanging uses PropertyChangedEventArgs, as its declared handler type
			// requires.
			if (!(Deserializing || PropertyChanging == null))
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				PropertyChanging(this, e);
			}
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// The fields are written in the same order Deserialize reads them, with padding last.
			// Reordering breaks existing archives.
			archive.WriteVersion(1, 0, 0, 1);

			archive.WriteObject(owner);
			DomSerializationHelper.WriteRectangle2D(archive, pageBoundingRect);
			DomSerializationHelper.WriteRectangle2D(archive, padAreaRect);
			DomSerializationHelper.WriteRectangle2D(archive, viewRect);
			DomSerializationHelper.WriteSize2D(archive, renderSize);
			DomSerializationHelper.WriteZoomLevel(archive, zoomLevel);
			archive.Write((int)zoomOption);
			DomSerializationHelper.WriteSize2D(archive, this.pagePaddingSize);
		}

		/// <summary>
		/// Changes <see cref="RenderSize"/> property to new value, keeping
		/// <paramref name="middlePoint"/> at the same position inside of
		/// <see cref="ViewRectangle"/> property, as possible while preserving
		/// the rule of the entire <see cref="ViewRectangle"/> being inside of
		/// <see cref="PadAreaRectangle"/>.
		/// </summary>
		/// <remarks>
		/// In order to achieve <see cref="RenderSize"/>, the<see cref="ViewRectangle"/>
		/// size is changed while preserving <paramref name="middlePoint"/>, and <see cref="ZoomLevel"/> is adjusted accordingly to
		/// accommodate the specified size.
		/// 
		/// Also, if the <see cref="ViewRectangle"/> can't fit inside of <see cref="PadAreaRectangle"/> after
		/// this operation, then <see cref="PadAreaRectangle"/> is extended in appropriate direction, so that, if possible,
		/// <paramref name="middlePoint"/> is kept in the middle of the new <see cref="ViewRectangle"/>, otherwise
		/// the offset is adjusted towared that goal.
		/// </remarks>
		/// <param name="size">New value for the render size to use.</param>
		/// <param name="middlePoint">The point to keep in the middle of view area for certain, if possible.</param>
		public void SetRenderSize(Size2D size, Point2D middlePoint)
		{
			if (renderSize != size)
			{
				if (size.Width.IsEmpty || size.Height.IsEmpty)
				{
					throw new ArgumentException("Render size must have non-zero values for its width and height", "size");
				}

				// Raise PropertyChanging event for RenderSize property
				RaisePropertyChangingEvent("RenderSize");

				// Backup old values, to allow recovery in case of exceptions.
				Size2D originalSize = renderSize;

				// Change RenderSize
				renderSize = size;

				// Adjust to keep the point at the same position
				bool viewRectangleChanged = false;
				bool padAreaRectangleChanged = false;

				// Prepare zoom level values and adjust zoom level.
				ZoomLevel originalZoomLevel = ZoomLevel;
				// The zoom option is left as it is. In a fit mode the zoom is refitted to the new
				// size, and in Constant mode the view size changes instead.
				bool zoomLevelChanged = AdjustZoomLevel();

				// Change ViewRectangle to match actual render size and zoom level.
				try
				{
					// middlePoint is kept at the centre where possible. Otherwise the view is
					// shifted toward it by the rules in CalculateViewRectangle.
					Rectangle2D newViewRectangle = CalculateViewRectangle(middlePoint);
					if (viewRect != newViewRectangle)
					{
						RaisePropertyChangingEvent("ViewRectangle");
						viewRect = newViewRectangle;
						viewRectangleChanged = true;

						// Adjust PadAreaRectangle to completely fit it.
						padAreaRectangleChanged = AdjustPadAreaRectangle();
					}
				}
				catch
				{
					// The zoom is restored only if it changed.
					if (zoomLevelChanged)
					{
						// This is the backed-up zoom.
						zoomLevel = originalZoomLevel;
						RaisePropertyChangedEvent("ZoomLevel");
					}
					// Restore previous values and re-throw exception.
					renderSize = originalSize;
					// Listeners receive PropertyChanged for the restored render size, matching the
					// PropertyChanging raised earlier.
					RaisePropertyChangedEvent("RenderSize");
					throw;
				}

				// Raise PropertyChanged events
				if (padAreaRectangleChanged)
				{
					RaisePropertyChangedEvent("PadAreaRectangle");
				}
				if (viewRectangleChanged)
				{
					RaisePropertyChangedEvent("ViewRectangle");
				}
				if (zoomLevelChanged)
				{
					RaisePropertyChangedEvent("ZoomLevel");
				}
				// Raise PropertyChanged for RenderSize property
				RaisePropertyChangedEvent("RenderSize");
			}
		}

        /// <summary>
        /// Changes <see cref="RenderSize"/> property to new value.
        /// </summary>
        /// <param name="size">New value for the render size to use.</param>
        /// <param name="zoomOption">The zoom option to use.</param>
        public void SetRenderSize(Size2D size, PageZoomOption zoomOption)
        {
            // The method runs when either the render size or the zoom option differs.
            // PropertyChanging is raised only for the ones that differ.
            if (renderSize != size || this.zoomOption != zoomOption)
            {
                if (size.Width.IsEmpty || size.Height.IsEmpty)
                {
                    throw new ArgumentException("Render size must have non-zero values for its width and height", "size");
                }

                bool renderSizeChanged = false, zoomOptionChanged = false;
                // Raise PropertyChanging event for RenderSize property
                if (renderSize != size)
                {
                    RaisePropertyChangingEvent("RenderSize");
                    renderSizeChanged = true;
                }
                if (this.zoomOption != zoomOption)
                {
                    RaisePropertyChangingEvent("ZoomOption");
                    zoomOptionChanged = true;
                }

                // Backup old values, to allow recovery in case of exceptions.
                Size2D originalSize = renderSize;

                // Change RenderSize
                renderSize = size;
                // The new option must be in place before AdjustZoomLevel, which chooses the fit
                // from ZoomOption.
                PageZoomOption originalZoomOption = this.zoomOption;
                this.zoomOption = zoomOption;

                // Prepare zoom level values and adjust zoom level.
                ZoomLevel originalZoomLevel = ZoomLevel;
                bool zoomLevelChanged = AdjustZoomLevel();

                // Adjust to keep the point at the same position
                bool viewRectangleChanged = false;
                bool padAreaRectangleChanged = false;

                // Change ViewRectangle to match actual render size and zoom level.
                if (zoomLevelChanged || renderSizeChanged)
                {
                    try
                    {
                        Rectangle2D newViewRectangle = CalculateViewRectangle();
                        if (viewRect != newViewRectangle)
                        {
                            RaisePropertyChangingEvent("ViewRectangle");
                            viewRect = newViewRectangle;
                            viewRectangleChanged = true;

                            // Adjust PadAreaRectangle to completely fit it.
                            padAreaRectangleChanged = AdjustPadAreaRectangle();
                        }
                    }
                    catch
                    {
                        // The rollback restores fields in the reverse of the order they were set,
                        // and raises PropertyChanged for each one restored.
                        if (zoomLevelChanged)
                        {
                            // This is the backed-up zoom.
                            zoomLevel = originalZoomLevel;
                            RaisePropertyChangedEvent("ZoomLevel");
                        }
                        // The option is restored only if it changed.
                        if (zoomOptionChanged)
                        {
                            // This is the backed-up option.
                            this.zoomOption = originalZoomOption;
                            RaisePropertyChangedEvent("ZoomOption");
                        }
                        // The render size is restored only if it changed.
                        if (renderSizeChanged)
                        {
                            // This is the backed-up size.
                            renderSize = originalSize;
                            RaisePropertyChangedEvent("RenderSize");
                        }
                        throw;
                    }
                }

                // Raise PropertyChanged events
                if (padAreaRectangleChanged)
                {
                    // PropertyChanged is raised from the most derived value to the primary one:
                    // pad area, view, zoom, option, render size. The primary value comes last so
                    // listeners see a consistent state.
                    RaisePropertyChangedEvent("PadAreaRectangle");
                }
                if (viewRectangleChanged)
                {
                    RaisePropertyChangedEvent("ViewRectangle");
                }
                if (zoomLevelChanged)
                {
                    RaisePropertyChangedEvent("ZoomLevel");
                }
                if (zoomOptionChanged)
                {
                    RaisePropertyChangedEvent("ZoomOption");
                }
                if (renderSizeChanged)
                {
                    RaisePropertyChangedEvent("RenderSize");
                }
            }
        }

		/// <summary>
		/// Changes <see cref="RenderSize"/> property to new value, while optionally preserving
		/// <see cref="ViewRectangle"/> and adjusting <see cref="ZoomLevel"/> accordingly or
		/// preserving <see cref="ZoomLevel"/> and adjusting <see cref="ViewRectangle"/> accordingly.
		/// </summary>
		/// <remarks>
		/// In either way, the<see cref="ViewRectangle"/> size and center point position
		/// are preserved, while <see cref="ZoomLevel"/> is adjusted accordingly to
		/// accommodate the specified size, or the <see cref="ViewRectangle"/>
		/// is adjusted while <see cref="ZoomLevel"/> is left intact.
		/// 
		/// Also, if the <see cref="ViewRectangle"/> can't fit inside of <see cref="PadAreaRectangle"/> after
		/// this operation, then <see cref="PadAreaRectangle"/> is extended in appropriate direction, so that,
		/// the entire <see cref="ViewRectangle"/> fits again inside of it.
		/// </remarks>
		/// <param name="size">New value for the render size to use.</param>
		/// <param name="lockViewRectangle">Tell whether to lock the view rectangle while changing the render 
		/// size (i.e. <paramref name="lockViewRectangle"/> is true) or to lock the zoom level while changing the
		/// render size (i.e. <paramref name="lockViewRectangle"/> is false).</param>
		public void SetRenderSize(Size2D size, bool lockViewRectangle)
		{
			// Return early if nothing to do.
			if (renderSize == size)
			{
				return;
			}

			// A zero width or height is rejected before any state or event changes.
			if (size.Width.IsEmpty || size.Height.IsEmpty)
			{
				throw new ArgumentException("Render size must have non-zero values for its width and height", "size");
			}

			// Adjust the new render size to keep view rectangle ratio.
			if (lockViewRectangle)
			{
				Scale aViewRatio = new Scale(viewRect.Width, viewRect.Height);
				if (aViewRatio != new Scale(size.Width, size.Height))
				{
					// The longer side of the requested size is kept and the other is derived from
					// the view rectangle's aspect ratio. The render size then matches the view
					// shape, and one zoom value fits both axes.
					if (size.Width > size.Height)
					{
						// The height is derived from the width.
						size.Height = aViewRatio.Invert().OriginalToScaled(size.Width);
					}
					else
					{
						// The width is derived from the height.
						size.Width = aViewRatio.OriginalToScaled(size.Height);
					}
				}
			}

			// Raise PropertyChanging event for RenderSize property
			RaisePropertyChangingEvent("RenderSize");

			// Backup old values, to allow recovery in case of exceptions.
			Size2D originalSize = renderSize;
			// The zoom is backed up before any change, for rollback.
			ZoomLevel originalZoomLevel = zoomLevel;
			bool zoomLevelChanged = false;
			// The option is backed up because locking the view may switch it to Constant.
			PageZoomOption originalZoomOption = zoomOption;
			bool zoomOptionChanged = false;

			// Change RenderSize
			renderSize = size;

			bool viewRectangleChanged = false;
			bool padAreaRectangleChanged = false;

			if (lockViewRectangle)
			{
				// Adjust zoom level to match exactly render size value change.
				try
				{
					// If the new zoom is out of range, CalculateZoomLevel throws and the render
					// size is rolled back.
					ZoomLevel newZoomLevel = CalculateZoomLevel();
					if (zoomLevel != newZoomLevel)
					{
						// Setting an explicit zoom that differs from the current one drops any fit
						// mode. A later owner change will not refit this view.
						if (zoomOption != PageZoomOption.Constant)
						{
							RaisePropertyChangingEvent("ZoomOption");
							zoomOptionChanged = true;
							zoomOption = PageZoomOption.Constant;
						}
						RaisePropertyChangingEvent("ZoomLevel");
						zoomLevelChanged = true;
						zoomLevel = newZoomLevel;
					}
				}
				catch
				{
					// Only the render size has changed at this point, so only it is restored.
					renderSize = originalSize;
					RaisePropertyChangedEvent("RenderSize");
					throw;
				}
			}
			else
			{
				// Prepare zoom level values and adjust zoom level.
				zoomLevelChanged = AdjustZoomLevel();
			}

			// Change ViewRectangle to match actual render size and zoom level.
			try
			{
				Rectangle2D newViewRectangle = CalculateViewRectangle();
				if (viewRect != newViewRectangle)
				{
					RaisePropertyChangingEvent("ViewRectangle");
					viewRect = newViewRectangle;
					viewRectangleChanged = true;

					// Adjust PadAreaRectangle to completely fit it.
					padAreaRectangleChanged = AdjustPadAreaRectangle();
				}
			}
			catch
			{
				// The zoom is restored only if it changed.
				if (zoomLevelChanged)
				{
					// This is the backed-up zoom.
					zoomLevel = originalZoomLevel;
					RaisePropertyChangedEvent("ZoomLevel");
				}
				// The option is restored only if it changed.
				if (zoomOptionChanged)
				{
					// This is the backed-up option.
					zoomOption = originalZoomOption;
					RaisePropertyChangedEvent("ZoomOption");
				}
				// The render size is always restored.
				renderSize = originalSize;
				RaisePropertyChangedEvent("RenderSize");
				throw;
			}

			// Raise PropertyChanged events
			if (padAreaRectangleChanged)
			{
				RaisePropertyChangedEvent("PadAreaRectangle");
			}
			if (viewRectangleChanged)
			{
				RaisePropertyChangedEvent("ViewRectangle");
			}
			if (zoomLevelChanged)
			{
				RaisePropertyChangedEvent("ZoomLevel");
			}
			// The option changes only when lockViewRectangle forced Constant.
			if (zoomOptionChanged)
			{
				RaisePropertyChangedEvent("ZoomOption");
			}
			// Raise PropertyChanged for RenderSize property
			RaisePropertyChangedEvent("RenderSize");
		}

		/// <summary>
		/// Changes <see cref="ViewRectangle"/> property to new value, while optionally preserving
		/// <see cref="RenderSize"/> and adjusting <see cref="ZoomLevel"/> accordingly or
		/// preserving <see cref="ZoomLevel"/> and adjusting <see cref="RenderSize"/> accordingly.
		/// </summary>
		/// <param name="rect">New value for the render size to use.</param>
		/// <param name="lockRenderSize">Tell whether to lock the render size while changing the view rectangle 
		/// (i.e. <paramref name="lockRenderSize"/> is true) or to lock the zoom level while changing the
		/// view rectangle (i.e. <paramref name="lockRenderSize"/> is false).</param>
		public void SetViewRectangle(Rectangle2D rect, bool lockRenderSize)
		{
			// Return early if nothing to do.
			if (viewRect == rect)
			{
				return;
			}

			if (rect.Width.IsEmpty || rect.Height.IsEmpty)
			{
				throw new ArgumentException("View rectangle must have non-zero values for its width and height", "rect");
			}

			// Edges past ±MaxPageBoundsValue are pulled back before the aspect-ratio step.
			if (rect.Left < -MaxPageBoundsValue)
			{
				rect.Left = -MaxPageBoundsValue;
			}

			if (rect.Right > MaxPageBoundsValue)
			{
				// The rectangle is repositioned against the limit on the right.
				rect.Left = MaxPageBoundsValue - rect.Width;
			}

			if (rect.Top < -MaxPageBoundsValue)
			{
				rect.Top = -MaxPageBoundsValue;
			}

			if (rect.Bottom > MaxPageBoundsValue)
			{
				// The rectangle is repositioned against the limit at the bottom.
				rect.Top = MaxPageBoundsValue - rect.Height;
			}

			// Adjust the new view rectangle to keep render size ratio.
			if (lockRenderSize)
			{
				Scale aRenderRatio = new Scale(renderSize.Width, renderSize.Height);
				if (aRenderRatio != new Scale(rect.Width, rect.Height))
				{
					// Calculate what new render rectangle height would be with respect to the
					// new view rectangle width and what new render rectangle width would be with
					// respect to the new view rectangle height.
					MeasurementUnit aNewViewRectWidth = rect.Height;
					MeasurementUnit aNewViewRectHeight = rect.Width;
					MeasurementUnit aNewRenderRectWidth = aRenderRatio.Invert().OriginalToScaled(rect.Width);
					MeasurementUnit aNewRenderRectHeight = aRenderRatio.OriginalToScaled(rect.Height);

					// Check if the new render rectangle height calculated with the width is greater or equal than
					// new view rectangle height.
					if (aNewRenderRectWidth >= aNewViewRectWidth)
					{
						// Replace view rectangle height with new render rectangle height to keep
						// view rectangle center fixed.
						rect.Height = aNewRenderRectWidth;
						// For example, growing the height from 100 to 160 moves the top up by 30.
						rect.Y = rect.Y - (aNewRenderRectWidth - aNewViewRectWidth) / 2;
					}
					else
					{
						// Replace view rectangle width with new render rectangle width to keep
						// view rectangle center fixed.
						rect.Width = aNewRenderRectHeight;
						// Moving left by half the growth keeps the centre fixed.
						rect.X = rect.X - (aNewRenderRectHeight - aNewViewRectHeight) / 2;
					}
				}
			}

			// Raise PropertyChanging event for ViewRectangle property
			RaisePropertyChangingEvent("ViewRectangle");
			// A pure move keeps both zoom and render size. Only the pad area may grow to include
			// the new position.
			bool sizeChanged = viewRect.Size != rect.Size;

			// Backup old values, to allow recovery in case of exceptions.
			Rectangle2D originalRect = viewRect;
			viewRect = rect;
			// The zoom is backed up before any change, for rollback.
			ZoomLevel originalZoomLevel = zoomLevel;
			bool zoomLevelChanged = false;
			// The option is backed up because a size change with a locked render size may switch
			// it to Constant.
			PageZoomOption originalZoomOption = zoomOption;
			bool zoomOptionChanged = false;

			bool renderSizeChanged = false;

			// With a size change and unlocked render size, the zoom stays. The render size is
			// recomputed from the new view size.
			if (sizeChanged)
			{
				if (lockRenderSize)
				{
					// Adjust zoom level to match exactly render size value change.
					try
					{
						// A view size that would need a zoom outside the allowed range throws, and
						// the previous view rectangle is restored.
						ZoomLevel newZoomLevel = CalculateZoomLevel();
						if (zoomLevel != newZoomLevel)
						{
							if (zoomOption != PageZoomOption.Constant)
							{
								RaisePropertyChangingEvent("ZoomOption");
								zoomOptionChanged = true;
								zoomOption = PageZoomOption.Constant;
							}
							RaisePropertyChangingEvent("ZoomLevel");
							zoomLevelChanged = true;
							zoomLevel = newZoomLevel;
						}
					}
					catch
					{
						// The view is restored.
						viewRect = originalRect;
						RaisePropertyChangedEvent("ViewRectangle");
						throw;
					}
				}

				// Change RenderSize to match new ViewRectangle and adjusted zoom level.
				try
				{
					Size2D newRenderSize = CalculateRenderSize();
					if (renderSize != newRenderSize)
					{
						RaisePropertyChangingEvent("RenderSize");
						renderSize = newRenderSize;
						renderSizeChanged = true;
					}
				}
				catch
				{
					// The zoom is restored only if it changed.
					if (zoomLevelChanged)
					{
						// This is the backed-up zoom.
						zoomLevel = originalZoomLevel;
						RaisePropertyChangedEvent("ZoomLevel");
					}
					// The option is restored only if it changed.
					if (zoomOptionChanged)
					{
						// This is the backed-up option.
						zoomOption = originalZoomOption;
						RaisePropertyChangedEvent("ZoomOption");
					}
					// The view is always restored.
					viewRect = originalRect;
					RaisePropertyChangedEvent("ViewRectangle");
					throw;
				}
			}

			// Adjust PadAreaRectangle to completely fit it.
			if (AdjustPadAreaRectangle())
			{
				RaisePropertyChangedEvent("PadAreaRectangle");
			}

			// Raise PropertyChanged events
			if (renderSizeChanged)
			{
				RaisePropertyChangedEvent("RenderSize");
			}
			if (zoomLevelChanged)
			{
				RaisePropertyChangedEvent("ZoomLevel");
			}
			if (zoomOptionChanged)
			{
				RaisePropertyChangedEvent("ZoomOption");
			}
			// ViewRectangle PropertyChanged is raised last, after the dependent render size, zoom
			// and option.
			RaisePropertyChangedEvent("ViewRectangle");
		}

		/// <summary>
		/// Changes the <see cref="ViewRectangle"/> in accordance to new value for <see cref="ZoomLevel"/>, while
		/// optionally preserving <see cref="RenderSize"/> and adjust view accordingly or
		/// preserving <see cref="ZoomLevel"/> and adjusting <see cref="RenderSize"/> accordingly.
		/// </summary>
		/// <param name="zoomLevel">New value for the zoom level to use.</param>
		/// <param name="lockRenderSize">Tell whether to lock the render size while changing the zoom level
		/// (i.e. <paramref name="lockRenderSize"/> is true) or to lock the zoom level while changing the
		/// render size (i.e. <paramref name="lockRenderSize"/> is false).</param>
		public void SetZoomLevel(ZoomLevel zoomLevel, bool lockRenderSize)
		{
			// Return early if nothing to do.
			if (this.zoomLevel == zoomLevel && ZoomOption == PageZoomOption.Constant)
			{
				return;
			}

			// Check range
			if (zoomLevel.Value < MinZoomValue || zoomLevel.Value > MaxZoomValue)
			{
				string[] rangeStrings = new string[] {"Specified zoom level is out of the allowed range ",
					 MinZoomValue.ToString(), "% .. ", MaxZoomValue.ToString(), "%"};
				throw new ArgumentOutOfRangeException("zoomLevel", zoomLevel.Value.ToString(), string.Concat(rangeStrings));
			}

			// Change zoom option to Constant?
			bool zoomOptionChanged = (ZoomOption != PageZoomOption.Constant);
			// The original option is kept so it can be restored on failure.
			PageZoomOption originalZoomOption = zoomOption;

			if (zoomOptionChanged)
			{
				RaisePropertyChangingEvent("ZoomOption");
				zoomOption = PageZoomOption.Constant;
			}

			// PropertyChanging and PropertyChanged for ZoomLevel are always raised past this
			// point, even when the value is the same.
			RaisePropertyChangingEvent("ZoomLevel");

			// Backup old values, to allow recovery in case of exceptions.
			ZoomLevel originalZoomLevel = this.zoomLevel;

			// Change zoom level
			this.zoomLevel = zoomLevel;

			// Adjust view rectangle or render size.
			bool viewRectangeWasChanged = false;
			bool renderSizeWasChanged = false;
			bool padAreaRectangeWasChanged = false;

			// With the render size locked, the view is resized around its current centre.
			// Otherwise the view stays and the render size follows the new zoom, so the pad area
			// needs no adjustment.
			if (lockRenderSize)
			{
				try
				{
					Rectangle2D newViewRect = CalculateViewRectangle();

					if (viewRect != newViewRect)
					{
						RaisePropertyChangingEvent("ViewRectangle");
						viewRect = newViewRect;
						viewRectangeWasChanged = true;

						// Adjust pad area rectangle.
						padAreaRectangeWasChanged = AdjustPadAreaRectangle();
					}
				}
				catch
				{
					// Both the zoom and the option are restored before rethrowing.
					this.zoomLevel = originalZoomLevel;
					// The option is restored unconditionally. When it did not change, this
					// assignment writes back the same value.
					zoomOption = originalZoomOption;
					RaisePropertyChangedEvent("ZoomLevel");
					if (zoomOptionChanged)
					{
						RaisePropertyChangedEvent("ZoomOption");
					}
					throw;
				}
			}
			else
			{
				try
				{
					Size2D newRenderSize = CalculateRenderSize();

					if (renderSize != newRenderSize)
					{
						RaisePropertyChangingEvent("RenderSize");
						renderSize = newRenderSize;
						renderSizeWasChanged = true;
					}
				}
				catch
				{
					// The same rollback applies when the render size cannot be computed.
					this.zoomLevel = originalZoomLevel;
					zoomOption = originalZoomOption;
					RaisePropertyChangedEvent("ZoomLevel");
					if (zoomOptionChanged)
					{
						// Raised only if the option changed.
						RaisePropertyChangedEvent("ZoomOption");
					}
					throw;
				}
			}

			if (padAreaRectangeWasChanged)
			{
				RaisePropertyChangedEvent("PadAreaRectangle");
			}

			if (viewRectangeWasChanged)
			{
				RaisePropertyChangedEvent("ViewRectangle");
			}

			if (renderSizeWasChanged)
			{
				RaisePropertyChangedEvent("RenderSize");
			}

			// ZoomLevel PropertyChanged comes after the view and render size, so listeners read
			// the final geometry.
			RaisePropertyChangedEvent("ZoomLevel");

			if (zoomOptionChanged)
			{
				RaisePropertyChangedEvent("ZoomOption");
			}
		}

        /// <summary>
		/// Changes the <see cref="ViewRectangle"/> in accordance to new value for <see cref="ZoomLevel"/>, while
		/// optionally preserving <see cref="RenderSize"/> and adjust view accordingly or
		/// preserving <see cref="ZoomLevel"/> and adjusting <see cref="RenderSize"/> accordingly.
		/// </summary>
		/// <param name="zoomLevel">New value for the zoom level to use.</param>
		/// <param name="middlePoint">The point to keep in the middle of view area for certain, if possible.</param>
		/// <param name="lockRenderSize">Tell whether to lock the render size while changing the zoom level
		/// (i.e. <paramref name="lockRenderSize"/> is true) or to lock the zoom level while changing the
		/// render size (i.e. <paramref name="lockRenderSize"/> is false).</param>
        public void SetZoomLevel(ZoomLevel zoomLevel, Point2D middlePoint, bool lockRenderSize)
		{
			// Return early if nothing to do.
			if (this.zoomLevel == zoomLevel && ZoomOption == PageZoomOption.Constant)
			{
				return;
			}

			// Check range
			if (zoomLevel.Value < MinZoomValue || zoomLevel.Value > MaxZoomValue)
			{
				string[] rangeStrings = new string[] {"Specified zoom level is out of the allowed range ",
					 MinZoomValue.ToString(), "% .. ", MaxZoomValue.ToString(), "%"};
				throw new ArgumentOutOfRangeException("zoomLevel", zoomLevel.Value.ToString(), string.Concat(rangeStrings));
			}

			// Change zoom option to Constant?
			bool zoomOptionChanged = (ZoomOption != PageZoomOption.Constant);
			// The original option is kept so it can be restored on failure.
			PageZoomOption originalZoomOption = zoomOption;

			if (zoomOptionChanged)
			{
				RaisePropertyChangingEvent("ZoomOption");
				zoomOption = PageZoomOption.Constant;
			}

			RaisePropertyChangingEvent("ZoomLevel");

			// Backup old values, to allow recovery in case of exceptions.
			ZoomLevel originalZoomLevel = this.zoomLevel;

			// Change zoom level
			this.zoomLevel = zoomLevel;

			// Adjust view rectangle or render size in accordance with the middlepoint.
			bool viewRectangeWasChanged = false;
			bool renderSizeWasChanged = false;
			bool padAreaRectangeWasChanged = false;

			if (lockRenderSize)
			{
				try
				{
                    // The view is recentred on middlePoint where alignment and the pad area allow.
                    Rectangle2D newViewRect = CalculateViewRectangle(middlePoint);

					if (viewRect != newViewRect)
					{
						RaisePropertyChangingEvent("ViewRectangle");
						viewRect = newViewRect;
						viewRectangeWasChanged = true;

						// Adjust pad area rectangle.
						padAreaRectangeWasChanged = AdjustPadAreaRectangle();
					}
				}
				catch
				{
					// The same rollback applies as in the other overload.
					this.zoomLevel = originalZoomLevel;
					zoomOption = originalZoomOption;
					RaisePropertyChangedEvent("ZoomLevel");
					if (zoomOptionChanged)
					{
						// Raised only if the option changed.
						RaisePropertyChangedEvent("ZoomOption");
					}
					throw;
				}
			}
			else
			{
				try
				{
					Size2D newRenderSize = CalculateRenderSize();

					if (renderSize != newRenderSize)
					{
						RaisePropertyChangingEvent("RenderSize");
						renderSize = newRenderSize;
						renderSizeWasChanged = true;
					}
				}
				catch
				{
					// The same rollback applies as in the locked branch.
					this.zoomLevel = originalZoomLevel;
					zoomOption = originalZoomOption;
					RaisePropertyChangedEvent("ZoomLevel");
					if (zoomOptionChanged)
					{
						// Raised only if the option changed.
						RaisePropertyChangedEvent("ZoomOption");
					}
					throw;
				}
			}

			if (padAreaRectangeWasChanged)
			{
				RaisePropertyChangedEvent("PadAreaRectangle");
			}

			if (viewRectangeWasChanged)
			{
				RaisePropertyChangedEvent("ViewRectangle");
			}

			if (renderSizeWasChanged)
			{
				RaisePropertyChangedEvent("RenderSize");
			}

			RaisePropertyChangedEvent("ZoomLevel");

			if (zoomOptionChanged)
			{
				RaisePropertyChangedEvent("ZoomOption");
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// This is diagnostic output of the four geometry values.
			return string.Format("Pad area: {0}, View rectangle: {1}, Render rectangle: {2}, Zoom: {3}",
				padAreaRect, viewRect, renderSize, zoomLevel);
		}

		/// <summary>
		/// Unhook the notifications sent from the parent page object.
		/// </summary>
		private void UnhookOwnerEvents()
		{
			if (owner != null)
			{
				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in HookOwnerEvents.
				owner.PropertyChanged -= new PropertyChangedEventHandler(OnOwnerPropertyChanged);
			}
		}

		#endregion Methods

		#region Serialization Properties

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[Description("The deserializing flag for the object.")]
		[Browsable(false)]
		public bool Deserializing
		{
			get
			{
				// While true, no events are raised.
				return deserializing;
			}
			set
			{
				deserializing = value;
			}
		}
		
		#endregion Serialization Properties

		#region Data Properties

		/// <summary>
		/// Gets parent object, to whom this page view belongs.
		/// </summary>
		[Hookable(false)]
		[Browsable(false)]
		[Recordable(false)]
        internal Page Owner
		{
			get
			{
				return owner;
			}
			set
			{
				// null is rejected only on an actual change. The handler is moved from the old
				// owner to the new one.
				if (owner != value)
				{
					// null is checked only on a change.
					if (value == null)
					{
						// null is rejected only on a change.
						throw new ArgumentNullException("Owner");
					}

					// PropertyChanging for Owner is raised before the handler moves.
					RaisePropertyChangingEvent("Owner");

					UnhookOwnerEvents();
					// The owner is swapped between unhooking and hooking.
					owner = value;
					HookOwnerEvents();

					// PropertyChanged for Owner is raised after the handler has moved.
					RaisePropertyChangedEvent("Owner");
				}
			}
		}
		
		/// <summary>
		/// Gets a area on a render device while should be available for drawing the page.
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		[Browsable(false)]
		public Rectangle2D PadAreaRectangle
		{
			get
			{
				// Always contains ViewRectangle after any public setter returns.
				return padAreaRect;
			}
		}

		/// <summary>
		/// Gets <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.Application.PageAlignment"/> property from parent <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.Page"/> object.
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		private ContentAlignment PageAlignment
		{
			get
			{
				if (Owner.Application == null)
				{
					// Without an application, pages are centred.
					return ContentAlignment.MiddleCenter;
				}

				return Owner.Application.PageAlignment;
			}
		}

        /// <summary>
        /// Gets the page bouding rectangle.
        /// </summary>
        [Browsable(false)]
        [Recordable(false)]
        [Hookable(false)]
        public Rectangle2D PageBoundingRectangle
		{
			get
			{
				// These are the bounds as stored, already clamped to ±MaxPageBoundsValue.
				return pageBoundingRect;
			}
			set
			{
                if (pageBoundingRect != value)
                {
                    // Coordinates are clamped to ±MaxPageBoundsValue on each side before being
                    // stored.
                    if (value.Left < -MaxPageBoundsValue)
                    {
                        value.Left = -MaxPageBoundsValue;
                    }
                    if (value.Right > MaxPageBoundsValue)
                    {
                        value.Right = MaxPageBoundsValue;
                    }
                    if (value.Top < -MaxPageBoundsValue)
                    {
                        value.Top = -MaxPageBoundsValue;
                    }
                    if (value.Bottom > MaxPageBoundsValue)
                    {
                        value.Bottom = MaxPageBoundsValue;
                    }
                    RaisePropertyChangingEvent("PageBoundingRectangle");
					pageBoundingRect = value;

					// The padded bounds are computed with the current padding.
					Rectangle2D wholePadAreaRect = Rectangle2D.Inflate(value, pagePaddingSize);
					bool padAreaRectChanged = false;
					// Only the corner that falls outside is extended. The pad area grows to
					// include the padded page bounds but is never shrunk here.
					if (!padAreaRect.Contains(wholePadAreaRect.Location))
					{
						if (!padAreaRectChanged)
						{
							RaisePropertyChangingEvent("PadAreaRectangle");
						}
                        // Only the top-left corner is extended.
                        padAreaRect = Rectangle2D.FromLTRB(wholePadAreaRect.Left, wholePadAreaRect.Top, padAreaRect.Right, padAreaRect.Bottom);
                        padAreaRectChanged = true;
					}

					if (!padAreaRect.Contains(new Point2D(wholePadAreaRect.Right, wholePadAreaRect.Bottom)))
					{
						if (!padAreaRectChanged)
						{
							RaisePropertyChangingEvent("PadAreaRectangle");
						}
                        // Only the bottom-right corner is extended.
                        padAreaRect = Rectangle2D.FromLTRB(padAreaRect.Left, padAreaRect.Top, wholePadAreaRect.Right, wholePadAreaRect.Bottom);
						padAreaRectChanged = true;
					}

					if (padAreaRectChanged)
					{
						RaisePropertyChangedEvent("PadAreaRectangle");
					}

					RaisePropertyChangedEvent("PageBoundingRectangle");
				}
			}
		}

		/// <summary>
        /// Gets or sets the page bounding rectangel padding size.
		/// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [Browsable(false)]
        public Size2D PagePaddingSize
		{
			get
			{
                // This is the padding added on each side of the page bounds.
                return this.pagePaddingSize;
            }
			set
			{
                if (this.pagePaddingSize != value)
                {
                    RaisePropertyChangingEvent("PagePaddingSize");
                    this.pagePaddingSize = value;

                    // The padded bounds are computed with the new padding.
                    Rectangle2D wholePadAreaRect = Rectangle2D.Inflate(this.pageBoundingRect, this.pagePaddingSize);
                    bool padAreaRectChanged = false;
                    // Changing the padding only grows the pad area to the new padded bounds. Use
                    // NormalizePadArea to shrink it.
                    if (!this.padAreaRect.Contains(wholePadAreaRect.Location))
                    {
                        if (!padAreaRectChanged)
                        {
                            RaisePropertyChangingEvent("PadAreaRectangle");
                        }
                        // Only the top-left corner is extended.
                        this.padAreaRect = Rectangle2D.FromLTRB(wholePadAreaRect.Left, wholePadAreaRect.Top, this.padAreaRect.Right, this.padAreaRect.Bottom);
                        padAreaRectChanged = true;
                    }

                    if (!this.padAreaRect.Contains(new Point2D(wholePadAreaRect.Right, wholePadAreaRect.Bottom)))
                    {
                        if (!padAreaRectChanged)
                        {
                            RaisePropertyChangingEvent("PadAreaRectangle");
                        }
                        // Only the bottom-right corner is extended.
                        this.padAreaRect = Rectangle2D.FromLTRB(this.padAreaRect.Left, this.padAreaRect.Top, wholePadAreaRect.Right, wholePadAreaRect.Bottom);
						padAreaRectChanged = true;
                    }

                    if (padAreaRectChanged)
                    {
                        RaisePropertyChangedEvent("PadAreaRectangle");
                    }

                    // PropertyChanged for PagePaddingSize comes after the pad area has been grown.
                    RaisePropertyChangedEvent("PagePaddingSize");
                }
            }
		}

		/// <summary>
		/// Gets <see cref="http://tempuri.org/IxdaLio.DrariRix.Geometry2D.Size2D"/> value to be provided as a rendering context, while
		/// making onscreen updates of this page.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		public Size2D RenderSize
		{
			get
			{
				// This is the render size in zoomed units.
				return renderSize;
			}
		}

		/// <summary>
		/// Gets <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.Application.ViewOffset"/> property from parent <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.Page"/> object.
		/// </summary>
		[Hookable(false)]
		[Browsable(false)]
		[Recordable(false)]
		private Point2D ViewOffset
		{
			get
			{
				if (Owner.Application == null)
				{
					// Without an application, no extra view offset is applied.
					return Point2D.Empty;
				}

				// The offset shifts the aligned page in view coordinates.
				return Owner.Application.ViewOffset;
			}
		}

		/// <summary>
		/// Gets a value of the current view rectange of this page.
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		[Browsable(false)]
		public Rectangle2D ViewRectangle
		{
			get
			{
				// This is the view rectangle in original, unscaled units.
				return viewRect;
			}
		}

		/// <summary>
		/// Gets a value of the zoom level of this page view.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public ZoomLevel ZoomLevel
		{
			get
			{
				// The value is a percentage.
				return zoomLevel;
			}
		}

		/// <summary>
		/// Gets a <see cref="http://tempuri.org/IxdaLio.DrariRix.Domain.PageZoomOption"/> value of the current view rectange of this page.
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		[Browsable(false)]
		public PageZoomOption ZoomOption
		{
			get
			{
				// Determines whether page changes refit the zoom.
				return zoomOption;
			}
		}

		#endregion Data Properties
	}
}
