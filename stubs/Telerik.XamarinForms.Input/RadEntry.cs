// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
        public string WatermarkText
        {
            get => Placeholder;
            set => Placeholder = value;
        }

        public BorderStyle BorderStyle { get; set; }
    }

    public class BorderStyle
    {
        public double CornerRadius { get; set; }

        public Color BorderColor { get; set; } = Color.Default;

        public Thickness BorderThickness { get; set; }
    }
}
