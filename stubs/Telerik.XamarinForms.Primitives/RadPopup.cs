// Stand-in for Telerik UI for Xamarin, assembly Telerik.XamarinForms.Primitives: RadPopup.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum PlacementMode
    {
        Center,
        Top,
        Bottom
    }

    /// <summary>
    /// A popup attached to an element with RadPopup.Popup. It keeps its content, IsOpen and Placement
    /// and is parented to the element it is attached to, but it is not drawn.
    /// </summary>
    public class RadPopup : ContentView
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached(
            "Popup", typeof(RadPopup), typeof(RadPopup), null, propertyChanged: OnPopupChanged);

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
            nameof(IsOpen), typeof(bool), typeof(RadPopup), false);

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public PlacementMode Placement { get; set; }

        public static RadPopup GetPopup(BindableObject target)
        {
            return (RadPopup)target.GetValue(PopupProperty);
        }

        public static void SetPopup(BindableObject target, RadPopup value)
        {
            target.SetValue(PopupProperty, value);
        }

        private static void OnPopupChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is RadPopup popup && bindable is Element owner)
            {
                popup.Parent = owner;
            }
        }
    }
}
