/*
 * Routing effect that resolves to the platform effect registered under the id
 * "PravCalendar.ButtonBorderEffect".
 */
using Xamarin.Forms;


namespace PravCalendar.Effects
{
    public class ButtonBorderEffect : RoutingEffect
    {
        public ButtonBorderEffect() : base("PravCalendar.ButtonBorderEffect")
        {
        }

    }
}
