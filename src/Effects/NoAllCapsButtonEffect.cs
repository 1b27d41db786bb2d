/*
 * Routing effect for buttons that resolves to the platform effect registered under
 * "PravCalendar.NoAllCapsButtonEffect".
 */
using Xamarin.Forms;

namespace PravCalendar.Effects
{
    public class NoAllCapsButtonEffect : RoutingEffect
    {
        public NoAllCapsButtonEffect() : base("PravCalendar.NoAllCapsButtonEffect")
        {
        }
    }
}
