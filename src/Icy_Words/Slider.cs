/*
 * Draws a horizontal slider itself and turns left-button presses and drags into a Value clamped
 * between Minimum and Maximum. Painting and the mouse share one mapping over a track Width minus
 * ThumbSize pixels long: ThumbLeft turns Value into the thumb's left edge, and SetValueFromMouse
 * inverts it with the pointer at the thumb's middle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    /// <summary>
    /// A volume slider: a click or a drag moves the thumb and sets Value
    /// </summary>
    public class Slider : Control
    {
        private int minimum = 0;
        private int maximum = 100;
        private int value = 0;
        private int thumbSize = 8;

        public event EventHandler ValueChanged;

        public Slider()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Allowed only because SupportsTransparentBackColor is set above; without that style
            // WinForms throws on a transparent BackColor.
            BackColor = Color.Transparent;
            Size = new Size(125, 20);
        }

        public int ThumbSize
        {
            get { return thumbSize; }
            set
            {
                thumbSize = value;
                Invalidate();
            }
        }

        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                Invalidate();
            }
        }

        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting Value always raises ValueChanged, also from code
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                // When Minimum is above Maximum the outer Math.Max wins, so Value becomes Minimum.
                this.value = Math.Max(minimum, Math.Min(maximum, value));
                Invalidate();

                if (WelnoRix.Debug.Enabled)
                    WelnoRix.Debug.Update("Slider", "Value_set", this.value.ToString(), true);

                // Fires even when the clamped value is unchanged, so a drag past the end keeps
                // raising it with Maximum.
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        private int ThumbLeft
        {
            get
            {
                if (maximum <= minimum)
                    return 0;
                // Width 125, ThumbSize 8, range 0 to 100 and Value 50 give 50 × 117 / 100 = 58 in
                // integer division, so the thumb spans pixels 58 to 66.
                return (value - minimum) * (Width - thumbSize) / (maximum - minimum);
            }
        }

        /// <summary>
        /// On that slider, pointer x 62 gives (62 − 4) × 100 / 117 = 49.6, rounded to 50; a pointer
        /// left of x 4 gives a negative value that Value clamps to Minimum.
        /// </summary>
        private void SetValueFromMouse(int x)
        {
            int track = Width - thumbSize;
            if (track <= 0)
                return;

            // The thumb's middle follows the pointer
            Value = minimum + (int)Math.Round((double)(x - thumbSize / 2) * (maximum - minimum) / track);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
                SetValueFromMouse(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The press captures the mouse, so moves keep arriving after the pointer leaves the
            // control mid-drag; moves without the left button held are ignored.
            if (e.Button == MouseButtons.Left)
                SetValueFromMouse(e.X);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int middle = Height / 2;

            using (Pen trackPen = new Pen(Color.White, 2))
            {
                // The track runs from ThumbSize/2 to Width − ThumbSize/2, the span the thumb's
                // middle can cover.
                e.Graphics.DrawLine(trackPen, thumbSize / 2, middle, Width - thumbSize / 2, middle);
            }

            Rectangle thumb = new Rectangle(ThumbLeft, 2, thumbSize, Height - 4);
            e.Graphics.FillRectangle(Brushes.LightBlue, thumb);
            e.Graphics.DrawRectangle(Pens.White, thumb);
        }
    }
}
