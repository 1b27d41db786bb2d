/*
 * Routing effect that Xamarin.Forms resolves to the platform effect registered under the id
 * "PravCalendar.BorderEffect".
 */
using Xamarin.Forms;

namespace PravCalendar.Effects
{
    public class BorderEffect : RoutingEffect
    {
        public BorderEffect() : base("PravCalendar.BorderEffect")
        {
        }
    }
}
