/*
 * Holds the display data for one context menu entry: its title, a type string and a text color.
 */
using System;

using DrawingColor= System.Drawing.Color;

namespace PravCalendar.Helpers
{
    public class ContextMenuInfo
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public DrawingColor TextColor { get; set; }
    }
}
