/*
 * Builds a themed list page of one year's church feasts, fasts, memorial Saturdays and special
 * weeks, and opens the day view for a tapped entry. The constructor reads the theme, installs a
 * code-built cell template and fills the list from GetHolidays for the current year. GetHolidays
 * gathers dates from AppHelper and passes each range through AddHoliday, which turns it into a
 * display row. A tap parses the row's FullDate back into a DateTime and pushes MainPage for that
 * day.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using PravCalendar.Helpers;
using Telerik.XamarinForms.Input;
using System.Xml.Serialization;
using Telerik.XamarinForms.DataControls;
using FFImageLoading;
using Plugin.Settings;
using Telerik.XamarinForms.DataControls.ListView;

namespace PravCalendar
{
    public partial class GreatHolidayPage : ContentPage
    {
        private ThemeInfo _objTheme;

        public GreatHolidayPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The theme must be loaded before GetHolidays runs, because GetHolidays and AddHoliday
            // read _objTheme for every row's colours.
            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            ctlHolidaysList.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            ctlHolidaysList.ItemTemplate = new DataTemplate(CreateGreatHolidayCell);
            // Only the current year is shown, fixed at construction time.
            ctlHolidaysList.ItemsSource = GetHolidays(DateTime.Now.Year);
        }

        /// <summary>
        /// The year's great feasts, fasts, memorial Saturdays and fast-free weeks, each coloured as
        /// the calendar colours such a day.
        /// </summary>
        private List<GreatHolidayInfo> GetHolidays(int year)
        {
            var cvt = new ColorTypeConverter();
            var lstHolidays = new List<GreatHolidayInfo>();

            // Items from AppHelper are recoloured in place rather than copied. Their date and
            // title fields are used as returned.
            foreach (GreatHolidayInfo info in AppHelper.GetGreatHolidaysByYear(year))
            {
                info.TextColor = _objTheme.TextColor;
                info.ColorValue = (Color)cvt.ConvertFromInvariantString("#e51400");
                lstHolidays.Add(info);
            }

            // The rows are not sorted: feasts come first, then the fasts, memorial Saturdays and
            // weeks, in the order added here. Each indexer throws if AppHelper omits a key.
            Dictionary<string, DateTime> dicPosts = AppHelper.GetPostsByYear(year);
            AddHoliday(lstHolidays, "Великий пост", dicPosts["GreatPostBegin"], dicPosts["GreatPostEnd"], _objTheme.PostColor);
            AddHoliday(lstHolidays, "Петров пост", dicPosts["PiterPostBegin"], new DateTime(year, 7, 11), _objTheme.PostColor);
            AddHoliday(lstHolidays, "Успенский пост", new DateTime(year, 8, 14), new DateTime(year, 8, 27), _objTheme.PostColor);
            // This fast crosses the new year, so its end is 6 January of year + 1. For 2024 the
            // row reads from 28 November 2024 to 6 January 2025.
            AddHoliday(lstHolidays, "Рождественский пост", new DateTime(year, 11, 28), new DateTime(year + 1, 1, 6), _objTheme.PostColor);

            Color clrMemory = _objTheme.Id == (int)GlobalConstants.AppThemes.Brown ? Color.FromHex("#FF7802") : (Color)cvt.ConvertFromInvariantString("#ff9900");
            Dictionary<string, DateTime> dicMemory = AppHelper.GetMemoryDatesByYear(year);
            string[] memoryTitles =
            {
                "Вселенская родительская (мясопустная) суббота",
                "Суббота 2-й седмицы Великого поста",
                "Суббота 3-й седмицы Великого поста",
                "Суббота 4-й седмицы Великого поста",
                "Радоница",
                "Троицкая родительская суббота",
                "Дмитриевская родительская суббота"
            };
            for (int i = 0; i < memoryTitles.Length; i++)
            {
                // Titles map by position to keys Memory1 to Memory7, so the array order must match
                // AppHelper's numbering. A null end makes a single-day row.
                AddHoliday(lstHolidays, memoryTitles[i], dicMemory["Memory" + (i + 1)], null, clrMemory);
            }

            Dictionary<string, DateTime> dicSedms = AppHelper.GetSedmByYear(year);
            string[] sedmTitles = { "Седмица мытаря и фарисея", "Масленица", "Светлая седмица", "Троицкая седмица" };
            for (int i = 0; i < sedmTitles.Length; i++)
            {
                // For i = 0 the keys are "Sedm1Begin" and "Sedm1End". Every week is coloured
                // Color.Green whatever the theme.
                AddHoliday(lstHolidays, sedmTitles[i], dicSedms["Sedm" + (i + 1) + "Begin"], dicSedms["Sedm" + (i + 1) + "End"], Color.Green);
            }

            return lstHolidays;
        }

        /// <summary>
        /// HolidayDate is the display text, with the end date appended after " - " only when dtEnd
        /// has a value. FullDate keeps just the start date. For 18 March 2024 it is "2024-3-18".
        /// </summary>
        private void AddHoliday(List<GreatHolidayInfo> lstHolidays, string title, DateTime dtBegin, DateTime? dtEnd, Color clrValue)
        {
            lstHolidays.Add(new GreatHolidayInfo
            {
                HolidayDate = AppHelper.FormatLongDateString(dtBegin) + (dtEnd.HasValue ? " - " + AppHelper.FormatLongDateString(dtEnd.Value) : ""),
                Title = title,
                FullDate = dtBegin.ToString("yyyy-M-d"),
                TextColor = _objTheme.TextColor,
                ColorValue = clrValue
            });
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Tapping a range row opens its first day, since FullDate stores only dtBegin.
        /// </summary>
        private async void ctlHolidaysList_ItemTapped(object sender, ItemTapEventArgs e)
        {
            if (e.Item != null)
            {
                await Navigation.PushAsync(new MainPage(Convert.ToDateTime(((GreatHolidayInfo)e.Item).FullDate)));
            }
        }

        /// <summary>
        /// The returned cell has a fixed 100-unit date column beside a wrapping title column, with
        /// a separator line spanning both columns in a second row. The binding paths must match
        /// GreatHolidayInfo property names. The date text takes the theme TextColor, and the title
        /// takes the row's own ColorValue.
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
            lblTitle.LineBreakMode = LineBreakMode.WordWrap;
            lblTitle.HorizontalTextAlignment = TextAlignment.Start;
            lblTitle.VerticalTextAlignment = TextAlignment.Start;
            Grid.SetColumn(lblTitle, 1);
            grid.Children.Add(lblTitle);

            // The separator colour is fixed and does not follow the theme.
            var separator = new BoxView
            {
                Color = Color.FromRgb(0, 114, 123),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 13, 0, 0)
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }
    }
}
