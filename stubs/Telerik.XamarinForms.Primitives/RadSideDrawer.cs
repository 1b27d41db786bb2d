// Stand-in for Telerik UI for Xamarin, assembly Telerik.XamarinForms.Primitives: RadSideDrawer.
using Telerik.XamarinForms.Primitives.SideDrawer;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives.SideDrawer
{
    public enum SideDrawerLocation
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// Only Push and Reveal exist in this stub; Telerik's enum has further transition types, such
    /// as SlideInOnTop.
    /// </summary>
    public enum SideDrawerTransitionType
    {
        Push,
        Reveal
    }
}

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// A Grid holding the main content and, over it, a host for the drawer content on the DrawerLocation
    /// side, DrawerLength wide (or high). The drawer host is visible only while IsOpen.
    /// </summary>
    public class RadSideDrawer : ContentView
    {
        public static readonly BindableProperty MainContentProperty = Create(nameof(MainContent), typeof(View), null);

        public static readonly BindableProperty DrawerContentProperty = Create(nameof(DrawerContent), typeof(View), null);

        public static readonly BindableProperty IsOpenProperty = Create(nameof(IsOpen), typeof(bool), false);

        public static readonly BindableProperty DrawerLengthProperty = Create(nameof(DrawerLength), typeof(double), 250.0);

        public static readonly BindableProperty DrawerLocationProperty = Create(
            nameof(DrawerLocation), typeof(SideDrawerLocation), SideDrawerLocation.Left);

        private readonly ContentView mainHost = new ContentView();
        private readonly ContentView drawerHost = new ContentView { IsVisible = false };

        public RadSideDrawer()
        {
            Content = new Grid { Children = { mainHost, drawerHost } };
            Update();
        }

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        public View DrawerContent
        {
            get => (View)GetValue(DrawerContentProperty);
            set => SetValue(DrawerContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public double DrawerLength
        {
            get => (double)GetValue(DrawerLengthProperty);
            set => SetValue(DrawerLengthProperty, value);
        }

        public SideDrawerLocation DrawerLocation
        {
            get => (SideDrawerLocation)GetValue(DrawerLocationProperty);
            set => SetValue(DrawerLocationProperty, value);
        }

        /// <summary>Kept only: the drawer is shown over the main content.</summary>
        public SideDrawerTransitionType DrawerTransitionType { get; set; }

        private static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(
                name, type, typeof(RadSideDrawer), defaultValue,
                propertyChanged: (b, o, n) => ((RadSideDrawer)b).Update());
        }

        private void Update()
        {
            mainHost.Content = MainContent;
            drawerHost.Content = DrawerContent;
            SideDrawerLocation side = DrawerLocation;
            bool across = side == SideDrawerLocation.Left || side == SideDrawerLocation.Right;
            drawerHost.WidthRequest = across ? DrawerLength : -1;
            drawerHost.HeightRequest = across ? -1 : DrawerLength;
            drawerHost.HorizontalOptions = side == SideDrawerLocation.Left ? LayoutOptions.Start
                : side == SideDrawerLocation.Right ? LayoutOptions.End : LayoutOptions.Fill;
            drawerHost.VerticalOptions = side == SideDrawerLocation.Top ? LayoutOptions.Start
                : side == SideDrawerLocation.Bottom ? LayoutOptions.End : LayoutOptions.Fill;
            // Opening and closing only switch visibility at once in this stub, while Telerik's
            // drawer slides in and out with an animation.
            drawerHost.IsVisible = IsOpen;
        }
    }
}
