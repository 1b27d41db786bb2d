/*
 * Routing effect for list views that resolves to the platform effect registered under
 * "PravCalendar.ListViewSizeToContentEffect".
 */
using Xamarin.Forms;

namespace PravCalendar.Effects
{
    public class ListViewSizeToContentEffect : RoutingEffect
    {
        public ListViewSizeToContentEffect() : base("PravCalendar.ListViewSizeToContentEffect")
        {
        }
    }
}
