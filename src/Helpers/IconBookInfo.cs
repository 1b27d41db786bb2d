/*
 * Holds the display data for an icon book entry: a title, an integer id and a text color.
 */
using System.Drawing;

namespace PravCalendar.Helpers
{
    public class IconBookInfo
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public System.Drawing.Color TextColor { get; set; }
    }
}
