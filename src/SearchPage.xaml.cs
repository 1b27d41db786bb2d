/*
 * Lets the user pick a year and search that year's holiday events by words, then opens the main
 * page at the date of a tapped result. OnAppearing fills the year picker and selects the current
 * year, and the picker handler keeps _year in step with the choice. The search button uppercases
 * and splits the query, then DoSearch scans the year's event XML and keeps only events where every
 * word is found in some field. Result items are built as formatted content on Android and other
 * platforms, or as plain text on iOS. The extra search dictionary is loaded on the first search
 * and cached in a field.
 */
using PravCalendar.Effects;
using PravCalendar.Helpers;
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace PravCalendar
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchPage : ContentPage
	{
	    private int _year;

        /// <summary>
        /// First year in the picker, so a picker index equals year minus this value; for example,
        /// 2024 selects index 9.
        /// </summary>
        private const int _startYear = 2015;

        /// <summary>
        /// Filled by DoSearch on its first run and reused afterwards, keyed by the event's holiday
        /// number.
        /// </summary>
        private Dictionary<int, string> _dicAllSearchData = null;
        private ThemeInfo _objTheme = null;

        public SearchPage()
		{
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();

            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;

            YearPicker.BackgroundColor = _objTheme.DrawerBackgroundColor;
            YearPicker.TextColor = _objTheme.NotesTextColor;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            var yearFrom = _startYear;
            var yearTo = 2030;

            var items = new List<string>();

            // Resets the search year to the current year each time the page appears, overriding
            // any earlier picker choice.
            _year = DateTime.Now.Year;
            for (var i = yearFrom; i <= yearTo; i++)
            {
                items.Add(i.ToString());
            }

            YearPicker.ItemsSource = items;
            YearPicker.SelectedIndex = (_year - _startYear);

            base.OnAppearing();
        }

        private void YearPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is one of the year strings from OnAppearing, so converting it yields
            // the year itself.
            _year = Convert.ToInt32(YearPicker.SelectedItem);
        }

        private void DoSearch(string[] arrWords)
	    {
	        // Cleared before searching so results from an earlier search are not left showing
	        // during the rebuild.
	        ctlResultsList.ItemsSource = null;

	        var isIOS = (Device.RuntimePlatform == Device.iOS);

	        if (_dicAllSearchData == null)
	        {
	            _dicAllSearchData = AppHelper.GetSearchData();
	        }

	        var lstItems = new List<HolidaySearchInfo>();
            HolidaySearchInfo objHoliday;

            var xDoc = AppHelper.GetHolidayYearData(_year);
            var xEvents = xDoc.Descendants("event");

	        foreach (var xEvent in xEvents)
	        {
	            var flag = false;

                // Each word must occur in at least one field; the first word found in none clears
                // the flag and ends the loop, so several words act as an AND. Date fields are
                // compared without uppercasing, which suits digit words such as "7".
                for (var i = 0; i < arrWords.Length; i++)
	            {
                    if (xEvent.Attribute("date").Value.IndexOf(arrWords[i]) == -1 &&
                        xEvent.Attribute("olddate").Value.IndexOf(arrWords[i]) == -1 &&
                        xEvent.Attribute("title").Value.ToUpper().IndexOf(arrWords[i]) == -1 &&
                        xEvent.Attribute("content").Value.ToUpper().IndexOf(arrWords[i]) == -1 &&
                        xEvent.Attribute("searchfield").Value.ToUpper().IndexOf(arrWords[i]) == -1 &&
                        xEvent.Attribute("titlegreat").Value.ToUpper().IndexOf(arrWords[i]) == -1 &&
                        AppHelper.AllHolidays[Convert.ToInt32(xEvent.Attribute("holiday").Value)][0].ToUpper().IndexOf(arrWords[i]) == -1 &&
                        _dicAllSearchData[Convert.ToInt32(xEvent.Attribute("holiday").Value)].IndexOf(arrWords[i]) == -1)
                    {
                        flag = false;
                        break;
                    }

                    flag = true;
                }

	            if (flag)
	            {
                    // Non-iOS items carry formatted content from GetHolidayContentInfo, while the
                    // iOS branch below builds plain strings instead, turning "$" into a space and
                    // dropping "!" and "^".
                    if (!isIOS)
                    {
                        objHoliday = new HolidaySearchInfo();

                        objHoliday.TitleFormatted = AppHelper.GetHolidayContentInfo($"{xEvent.Attribute("date").Value} ({xEvent.Attribute("olddate").Value} ст.ст.) {xEvent.Attribute("title").Value}", _objTheme);
                        objHoliday.TitleContentFormatted = AppHelper.GetHolidayContentInfo(xEvent.Attribute("content").Value, _objTheme);
                        objHoliday.IsTitleContentExist = (xEvent.Attribute("content").Value != "");
                        objHoliday.ContentFormatted = AppHelper.GetHolidayContentInfo(AppHelper.AllHolidays[Convert.ToInt32(xEvent.Attribute("holiday").Value)][0], _objTheme);

                        objHoliday.IconId = 0;
                    }
                    else
                    {
                        objHoliday = new HolidaySearchInfo();

                        objHoliday.Title = $"{xEvent.Attribute("date").Value} ({xEvent.Attribute("olddate").Value} ст.ст.) {xEvent.Attribute("title").Value}".Replace("$", " ").Replace("!", "").Replace("^", "");
                        objHoliday.TitleContent = xEvent.Attribute("content").Value.Replace("$", " ").Replace("!", "").Replace("^", "");
                        objHoliday.IsTitleContentExist = (xEvent.Attribute("content").Value != "");
                        objHoliday.Content = AppHelper.AllHolidays[Convert.ToInt32(xEvent.Attribute("holiday").Value)][0].Replace("$", " ").Replace("!", "").Replace("^", "");
                        objHoliday.IconId = 0;
                        objHoliday.TextColor = _objTheme.TextColor;
                    }

                    // Combines the selected year with the event's m and d attributes; ItemTapped
                    // later uses this date to open MainPage.
                    objHoliday.Date = new DateTime(
                        _year,
                        Convert.ToInt32(xEvent.Attribute("m").Value),
                        Convert.ToInt32(xEvent.Attribute("d").Value));

                    lstItems.Add(objHoliday);
                }
	        }

	        // The alert is not awaited, and the empty list is still assigned, so the results list
	        // ends up blank.
	        if (lstItems.Count == 0)
	        {
	            DisplayAlert("Поиск", "Ничего не найдено. Попробуйте изменить ключевые слова.", "OK");
	        }
	        
            ctlResultsList.ItemsSource = lstItems;
        }

	    private void btnSearch_Clicked(object sender, EventArgs e)
	    {
            if (string.IsNullOrEmpty(ctlSearchBox.Text) ||
                ctlSearchBox.Text.Trim() == "") return;

            // Uppercasing matches the uppercased fields in DoSearch; for example, "  Рождество
            // Христово " becomes the two words "РОЖДЕСТВО" and "ХРИСТОВО", with the empty entries
            // removed.
            var arrWords = ctlSearchBox.Text.Trim().ToUpper().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (arrWords.Length > 0)
            {
                DoSearch(arrWords);
            }
            else
            {
                ctlResultsList.ItemsSource = null;
            }

            ctlResultsList.Focus();
        }

        private async void ctlResultsList_ItemTapped(object sender, ItemTapEventArgs e)
        {
            // The tapped item is a HolidaySearchInfo from the list built by DoSearch, so the cast
            // holds for non-null items.
            if (e.Item != null)
            {
                var objHoliday = (HolidaySearchInfo)e.Item;
                await Navigation.PushAsync(new MainPage(objHoliday.Date));
            }
        }
    }
}
