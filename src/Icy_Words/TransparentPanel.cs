using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    /// <summary>
    /// A panel with no background of its own: what lies behind it shows through
    /// </summary>
    public class TransparentPanel : Panel
    {
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Draws the form's background and the controls under the panel where a background
            // would go
            if (Parent == null)
                return;

            e.Graphics.TranslateTransform(-Left, -Top);
            InvokePaintBackground(Parent, e);
            e.Graphics.ResetTransform();

            for (int i = Parent.Controls.Count - 1; i > Parent.Controls.GetChildIndex(this); i--)
            {
                Control below = Parent.Controls[i];
                if (below.Visible && below.Bounds.IntersectsWith(Bounds))
                {
                    using (Bitmap image = new Bitmap(below.Width, below.Height))
                    {
                        below.DrawToBitmap(image, new Rectangle(0, 0, below.Width, below.Height));
                        e.Graphics.DrawImage(image, below.Left - Left, below.Top - Top);
                    }
                }
            }
        }
    }
}
