/*
 * Holds the display data for a reading entry: two title strings and a file name.
 */
namespace PravCalendar.Helpers
{
    public class ReadingInfo
    {
        public string Title { get; set; }

        public string Title2 { get; set; }

        public string FileName { get; set; }

    }
}
