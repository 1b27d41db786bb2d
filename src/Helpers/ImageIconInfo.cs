/*
 * Wraps one image URL string so it can serve as a bound item.
 */
using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    public class ImageIconInfo
    {
        public string ImageURL { get; set;}
    }
}
