/*
 * Plain serializable holder classes with public fields for a point, a size, a rectangle given by
 * its four edges, a font description and a calendar date and time; only RECT has behavior.
 */
using System;

namespace Galvefen.OldDefine
{
    [Serializable]
    public class POINT
    {
        public int x;
        public int y;
    }
    [Serializable]
    public class SIZE
    {
        public int cx;
        public int cy;
    }
    [Serializable]
    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
        /// <summary>
        /// Copies edges rather than size, since Rectangle.Right is X plus Width and Bottom is Y
        /// plus Height: a rectangle at (10, 20) sized 30 by 40 gives left 10, top 20, right 40,
        /// bottom 60.
        /// </summary>
        public void Set(System.Drawing.Rectangle r)
        {
            left = r.Left;
            top = r.Top;
            right = r.Right;
            bottom = r.Bottom;
        }
    };
    [Serializable]
    public class LOGFONT
    {
        public string lfFaceName;
        public float lfHeight;
        public System.Drawing.FontStyle style;
    }
    /// <summary>
    /// using time structure
    /// </summary>
    [Serializable]
    public class datetime
    {
        public int da_year;        // (year)
        public int da_mon;          // (1-12)
        public int da_day;          // (1-31)
        public int ti_hour;         //  (0-23)
        public int ti_min;          //  (0-59)
        public int ti_sec;          //  (0-59)
    }
}
