/*
 * Holds the display data for one menu entry: a title and a System.Drawing text color.
 */
using System.Drawing;

namespace PravCalendar.Helpers
{
    public class MenuItemInfo
    {
        public string Title { get; set; }
        public System.Drawing.Color TextColor { get; set; }
    }
}
