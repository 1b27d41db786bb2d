/*
 * Describes an icon by its title, its image URL and the title of its book.
 */
namespace PravCalendar.Helpers
{
    public class IconInfo
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string BookTitle { get; set; }
    }
}
