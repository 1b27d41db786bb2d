using Xamarin.Forms;
using PravCalendar.Common;
using Telerik.XamarinForms.Input;
using System.Xml.Serialization;
using Telerik.XamarinForms.DataControls;
using FFImageLoading;
using Plugin.Settings;

namespace PravCalendar
{
    public partial class GreatHolidayPage : ContentPage
    {
        /// <summary>
        /// Builds one list row for a feast: date in a fixed 100-unit left column, title filling the
        /// rest, and a separator line across both columns on a second row. Each call returns a new
        /// cell, so it can serve as a per-item template.
        /// </summary>
        private ViewCell CreateGreatHolidayCell()
        {
            var grid = new Grid { Margin = new Thickness(0, 3, 0, 3) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lblDate = new Label();
            lblDate.SetBinding(Label.TextProperty, "HolidayDate");
            lblDate.SetDynamicResource(VisualElement.StyleProperty, "BodyLabelStyle");
            // Date colour binds to "TextColor" while the title binds to "ColorValue", so the two
            // labels can be coloured independently by the bound item.
            lblDate.SetBinding(Label.TextColorProperty, "TextColor");
            lblDate.HorizontalTextAlignment = TextAlignment.Start;
            lblDate.VerticalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lblDate, 0);
            lblDate.Margin = new Thickness(0, 0, 0, 0);
            grid.Children.Add(lblDate);

            var lblTitle = new Label();
            lblTitle.SetBinding(Label.TextProperty, "Title");
            lblTitle.SetDynamicResource(VisualElement.StyleProperty, "BodyLabelStyle");
            lblTitle.SetBinding(Label.TextColorProperty, "ColorValue");
            // Word wrap lets long feast names grow the first row, which is sized Star.
            lblTitle.LineBreakMode = LineBreakMode.WordWrap;
            lblTitle.HorizontalTextAlignment = TextAlignment.Start;
            lblTitle.VerticalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lblTitle, 1);
            grid.Children.Add(lblTitle);

            var separator = new BoxView
            {
                Color = Color.FromRgb(0, 114, 123),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 13, 0, 0)
            };
            // Row 1 is Auto-sized, so its height is the 1-unit line plus its 13-unit top margin.
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }
    }
}
