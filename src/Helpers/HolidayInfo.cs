using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    /// <summary>
    /// Holds the text and icon data for a holiday: a title, title content, body content, an icon id
    /// and an icon holiday id.
    /// </summary>
    public class HolidayInfo
    {
        public string Title { get; set; }
        public string TitleContent { get; set; }
        public string Content { get; set; }
        public int IconId { get; set; }
        public int IconHolidayId { get; set; }
    }
}
