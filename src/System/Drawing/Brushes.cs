/*
 * Each property builds a new SolidBrush on every read, so the caller gets a fresh brush it owns
 * and must dispose.
 */
namespace System.Drawing
{
    public class Brushes
    {
        public static Brush White
        {
            get
            {
                return new SolidBrush(Color.White);
            }
        }

        public static Brush Black
        {
            get
            {
                return new SolidBrush(Color.Black);
            }
        }
    }
}
