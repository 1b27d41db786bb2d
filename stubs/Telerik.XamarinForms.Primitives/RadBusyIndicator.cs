// Stand-in for Telerik UI for Xamarin, assembly Telerik.XamarinForms.Primitives: RadBusyIndicator.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum AnimationType
    {
        Animation1,
        Animation2,
        Animation3,
        Animation4
    }

    /// <summary>
    /// Shows Content when not busy; while IsBusy it applies BusyContentTemplate (or a StackLayout of
    /// AnimationContent and BusyContent). AnimationContent is by default an ActivityIndicator.
    /// </summary>
    public class RadBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = Create(nameof(IsBusy), typeof(bool), false);

        public static readonly BindableProperty BusyContentProperty = Create(nameof(BusyContent), typeof(object), null);

        public static readonly BindableProperty BusyContentTemplateProperty = Create(
            nameof(BusyContentTemplate), typeof(ControlTemplate), null);

        public static readonly BindableProperty AnimationContentProperty = Create(nameof(AnimationContent), typeof(object), null);

        public static readonly BindableProperty AnimationContentColorProperty = Create(
            nameof(AnimationContentColor), typeof(Color), Color.Default);

        public static readonly BindableProperty AnimationContentWidthRequestProperty = Create(
            nameof(AnimationContentWidthRequest), typeof(double), -1.0);

        public static readonly BindableProperty AnimationContentHeightRequestProperty = Create(
            nameof(AnimationContentHeightRequest), typeof(double), -1.0);

        private static readonly ControlTemplate IdleTemplate = new ControlTemplate(() => new ContentPresenter());

        private static readonly ControlTemplate DefaultBusyTemplate = new ControlTemplate(
            () => new StackLayout { Children = { Presenter(nameof(AnimationContent)), Presenter(nameof(BusyContent)) } });

        public RadBusyIndicator()
        {
            var indicator = new ActivityIndicator { BindingContext = this };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(IsBusy));
            indicator.SetBinding(ActivityIndicator.ColorProperty, nameof(AnimationContentColor));
            indicator.SetBinding(WidthRequestProperty, nameof(AnimationContentWidthRequest));
            indicator.SetBinding(HeightRequestProperty, nameof(AnimationContentHeightRequest));
            AnimationContent = indicator;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        public ControlTemplate BusyContentTemplate
        {
            get => (ControlTemplate)GetValue(BusyContentTemplateProperty);
            set => SetValue(BusyContentTemplateProperty, value);
        }

        public object AnimationContent
        {
            get => GetValue(AnimationContentProperty);
            set => SetValue(AnimationContentProperty, value);
        }

        /// <summary>Kept only: the animation is always the ActivityIndicator.</summary>
        public AnimationType AnimationType { get; set; }

        public Color AnimationContentColor
        {
            get => (Color)GetValue(AnimationContentColorProperty);
            set => SetValue(AnimationContentColorProperty, value);
        }

        public double AnimationContentWidthRequest
        {
            get => (double)GetValue(AnimationContentWidthRequestProperty);
            set => SetValue(AnimationContentWidthRequestProperty, value);
        }

        public double AnimationContentHeightRequest
        {
            get => (double)GetValue(AnimationContentHeightRequestProperty);
            set => SetValue(AnimationContentHeightRequestProperty, value);
        }

        private static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(RadBusyIndicator), defaultValue, propertyChanged: (b, o, n) =>
            {
                var self = (RadBusyIndicator)b;
                self.ControlTemplate = self.IsBusy ? self.BusyContentTemplate ?? DefaultBusyTemplate : IdleTemplate;
            });
        }

        private static ContentPresenter Presenter(string property)
        {
            var presenter = new ContentPresenter { HorizontalOptions = LayoutOptions.Center };
            var binding = new Binding(property, source: RelativeBindingSource.TemplatedParent);
            presenter.SetBinding(ContentPresenter.ContentProperty, binding);
            return presenter;
        }
    }
}
