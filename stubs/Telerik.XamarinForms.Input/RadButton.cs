// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadButton : Button
    {
        public new ImageSource Image
        {
            get => ImageSource;
            set => ImageSource = value;
        }

        public new int BorderRadius
        {
            get => CornerRadius;
            set => CornerRadius = value;
        }
    }
}
