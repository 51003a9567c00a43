/*
 * A frame of one pixel with its Text as a caption at the top left, painted with the brushes of
 * System.Drawing.Brushes, which are new on every read and disposed here.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galvefen.Control
{
    public class GroupBox : System.Windows.Forms.Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Brush back = Brushes.White)
            using (Brush fore = Brushes.Black)
            using (Pen pen = new Pen(fore))
            {
                SizeF caption = e.Graphics.MeasureString(Text, Font);
                int top = (int)caption.Height / 2;
                e.Graphics.DrawRectangle(pen, 0, top, Width - 1, Height - 1 - top);
                e.Graphics.FillRectangle(back, 6, 0, caption.Width, caption.Height);
                e.Graphics.DrawString(Text, Font, fore, 6, 0);
            }
        }
    }
}
