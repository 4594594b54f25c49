using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLio.DrariRix {
    /// <summary>
    /// Simple Image Button class.
    /// </summary>
    [DefaultEvent("Click")]
    [DefaultProperty("Text")]
    [Description(
        "Simple Image Button class.")]
    [ToolboxItem(true)]
    public class SimpleImageButton :
        Button {
        #region Private class members
        /// <summary>
        /// The current button state.
        /// </summary>
        [Description(
            "The current button state.")]
        private ButtonState buttonState;
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description(
            "Constructor.")]
        public SimpleImageButton() {
            // The control paints itself entirely in OnPaint. Double buffering avoids flicker, and
            // ResizeRedraw repaints the whole button after a resize.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // The default size is 30 by 20 pixels, which leaves a 26 by 16 image area after the
            // 2-pixel inset in OnPaint.
            Width = 30;
            Height = 20;
            FlatStyle = FlatStyle.Popup;
        }
        #endregion

        #region Event handling methods
        /// <summary>
        /// Handle the KeyDown event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the KeyDown event for this control.")]
        protected override void OnKeyDown(
            KeyEventArgs e) {
            base.OnKeyDown(e);
            // Only Space shows the key-pressed look. Any other key clears it, so the look never
            // sticks after a different key is pressed.
            if (e.KeyCode == Keys.Space) {            
                DownByKey = true;
            }
            else {
                DownByKey = false;
            }
        }

        /// <summary>
        /// Handle the KeyUp event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the KeyUp event for this control.")]
        protected override void OnKeyUp(
            KeyEventArgs e) {
            base.OnKeyUp(e);
            // Releasing any key clears the key-pressed look.
            DownByKey = false;
        }

        /// <summary>
        /// Handle the MouseDown event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the MouseDown event for this control.")]
        protected override void OnMouseDown(
            MouseEventArgs e) {
            base.OnMouseDown(e);
            // Only the left button counts as a press. Right or middle clicks do not change the
            // pressed look.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
                Down = true;
            }
        }

        /// <summary>
        /// Handle the MouseEnter event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the MouseEnter event for this control.")]
        protected override void OnMouseEnter(
            EventArgs e) {
            base.OnMouseEnter(e);
            Hot = true;
        }

        /// <summary>
        /// Handle the MouseLeave event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the MouseLeave event for this control.")]
        protected override void OnMouseLeave(
            EventArgs e) {
            base.OnMouseLeave(e);
            Hot = false;
        }

        /// <summary>
        /// Handle the MouseMove event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the MouseMove event for this control.")]
        protected override void OnMouseMove(
            MouseEventArgs e) {
            base.OnMouseMove(e);
            // While the left button is held, the hot look follows whether the pointer is still
            // inside. The raised border therefore disappears when the user drags out and returns
            // when the pointer comes back in.
            if (Down) {
                Point point = new Point(e.X, e.Y);
                // The client rectangle normally starts at 0,0, so this offset usually leaves the
                // point unchanged.
                point.Offset(
                    ClientRectangle.Left, 
                    ClientRectangle.Top);
                Hot = ClientRectangle.Contains(point);
            }
        }

        /// <summary>
        /// Handle the MouseUp event for this control.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when handling the event.
        /// </param>
        [Description(
            "Handle the MouseUp event for this control.")]
        protected override void OnMouseUp(
            MouseEventArgs e) {
            base.OnMouseUp(e);
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
                Down = false;
            }
        }

        /// <summary>
        /// Handle the Paint event.
        /// </summary>
        /// <param name="e">
        /// The event arguments to use when processing the event.
        /// </param>
        [Description(
            "Handle the Paint event.")]
        protected override void OnPaint(
            PaintEventArgs e) {
            // Clear the background on the rectangle.
            e.Graphics.Clear(BackColor);
            // All drawing is relative to the client area.
            Rectangle rectangle = ClientRectangle;
            // Paint the image into the button, offsetting it when pressed.
            if (Image != null) {
                // The image is inset by 2 pixels on each side. For example, a 30 by 20 button
                // draws it into a 26 by 16 area at 2,2.
                Rectangle imageRectangle = rectangle;
                imageRectangle.Inflate(-2, -2);
                if (Enabled) {
                    // A mouse press or a Space press nudges the image 1 pixel down and right to
                    // suggest that it was pushed in.
                    if (Down || DownByKey) {
                        imageRectangle.Offset(1, 1);
                    }
                    // Draw a normal image.
                    e.Graphics.DrawImage(Image, imageRectangle);
                }
                else {
                    // Draw a disabled image.
                    ControlPaint.DrawImageDisabled(
                        e.Graphics, 
                        Image, 
                        imageRectangle.X, 
                        imageRectangle.Y, 
                        BackColor);
                }
            }
            // Paint the 3D effect when hot.
            if (Hot && 
                Enabled) {
                // A light top and left edge with a dark bottom and right edge gives a raised look.
                // It is drawn only when the button is both hot and enabled.
                using (Pen topLeftPen = new Pen(
                    SystemBrushes.ControlLightLight, 1.0f)) {
                    e.Graphics.DrawLine(
                        topLeftPen,
                        rectangle.Left,
                        rectangle.Top,
                        rectangle.Right - 2,
                        rectangle.Top);
                    e.Graphics.DrawLine(
                        topLeftPen,
                        rectangle.Left,
                        rectangle.Top,
                        rectangle.Left,
                        rectangle.Bottom - 2);
                }
                // The darker pen draws the bottom and right edges, on the last pixel row and
                // column of the client area.
                using (Pen bottomRightPen = new Pen(
                    SystemBrushes.ControlDarkDark, 1.0f)) {
                    e.Graphics.DrawLine(
                        bottomRightPen,
                        rectangle.Right - 1,
                        rectangle.Bottom - 1,
                        rectangle.Left - 1,
                        rectangle.Bottom - 1);
                    e.Graphics.DrawLine(
                        bottomRightPen,
                        rectangle.Right - 1,
                        rectangle.Bottom - 1,
                        rectangle.Right - 1,
                        rectangle.Top - 1);
                }
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The down state of the button.
        /// </summary>
        [Browsable(false)]
        [Description(
            "The down state of the button.")]
        [ReadOnly(true)]
        public Boolean Down {
            get {
                return (buttonState & ButtonState.Down) == 
                    ButtonState.Down;
            }
            set {
                // The setter invalidates only when the bit actually changes, so repeated mouse
                // events do not cause redundant repaints.
                if (value && !Down) {
                    buttonState |= ButtonState.Down;
                    Invalidate();
                }
                else if (!value && Down) {
                    buttonState &= ~ButtonState.Down;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The down by key state of the button.
        /// </summary>
        [Browsable(false)]
        [Description(
            "The down by key state of the button.")]
        [ReadOnly(true)]
        public Boolean DownByKey {
            get {
                return (buttonState & ButtonState.DownByKey) == 
                    ButtonState.DownByKey;
            }
            set {
                // This only triggers a repaint when the value changes. The state lives in the same
                // flag field as Down and Hot.
                if (value && !DownByKey) {
                    buttonState |= ButtonState.DownByKey;
                    Invalidate();
                }
                else if (!value && DownByKey) {
                    buttonState &= ~ButtonState.DownByKey;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The hot state of the button.
        /// </summary>
        [Browsable(false)]
        [Description(
            "The hot state of the button.")]
        [ReadOnly(true)]
        public Boolean Hot {
            get {
                return (buttonState & ButtonState.Hot) == 
                    ButtonState.Hot;
            }
            set {
                // This only triggers a repaint when the value changes, which matters because
                // OnMouseMove sets it on every move while pressed.
                if (value && !Hot) {
                    buttonState |= ButtonState.Hot;
                    Invalidate();
                }
                else if (!value && Hot) {
                    buttonState &= ~ButtonState.Hot;
                    Invalidate();
                }
            }
        }
        #endregion

        #region Protected types
        /// <summary>
        /// The button state enumeration.
        /// </summary>
        [Flags]
        [Description(
            "The button state enumeration.")]
        protected enum ButtonState {
            /// <summary>
            /// Denotes the button is down.
            /// </summary>
            Down = 1,

            /// <summary>
            /// Denotes the button is hot.
            /// </summary>
            Hot = 2,

            /// <summary>
            /// Denotes the button is down by key.
            /// </summary>
            DownByKey = 4,
        }
        #endregion
    }
}
