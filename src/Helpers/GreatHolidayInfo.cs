/*
 * Holds the display data for a great holiday: a holiday date string, a title, a full date string
 * and two System.Drawing colors.
 */
namespace PravCalendar.Helpers
{
    public class GreatHolidayInfo
    {
        public string HolidayDate { get; set; }
        public string Title { get; set; }
        public string FullDate { get; set; }
        public System.Drawing.Color TextColor { get; set; }
        public System.Drawing.Color ColorValue { get; set; }
    }
}
