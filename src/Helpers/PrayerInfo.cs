using System.Drawing;

namespace PravCalendar.Helpers
{
    /// <summary>
    /// Holds the display data for a prayer list entry: a title, an integer id, an IsCS flag and a
    /// text color.
    /// </summary>
    public class PrayerInfo
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public bool IsCS { get; set; }
        public System.Drawing.Color TextColor { get; set; }
    }
}
