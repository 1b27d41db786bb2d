/*
 * Shows a themed list of prayers with the navigation bar hidden, and opens a tapped prayer in a
 * detail page. The constructor reads the theme once, colors the page and the selected item from
 * it, and binds the prayer list built with that same theme. A tap chooses one of two detail pages
 * by the prayer's Id.
 */
using PravCalendar.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrayersListPage : ContentPage
    {
        List<PrayerInfo> lstPrayers;
        ThemeInfo _objTheme;

        public PrayersListPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // The same theme object also builds the prayer list below, so colors and items stay
            // consistent.
            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            ctlPrayersList.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            lstPrayers = AppHelper.GetAllPrayers(_objTheme);
            ctlPrayersList.ItemsSource = lstPrayers;
        }
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void ctlPrayersList_ItemTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            // A tap that carries no item does nothing.
            if (e.Item != null)
            {
                int prayerId = (e.Item as PrayerInfo).Id;
                // Ids 25 to 32 and 34, 35, 36, 39, 40, 41 open TextFastPage with an empty second
                // argument; any other Id, such as 33 or 37, opens TextPage.
                if ((prayerId >= 25 && prayerId <= 32) || (prayerId == 34 || prayerId == 35 || prayerId == 36 || prayerId == 39 || prayerId == 40 || prayerId == 41))
                    await Navigation.PushAsync(new TextFastPage(e.Item as PrayerInfo, ""));
                else
                    await Navigation.PushAsync(new TextPage(e.Item as PrayerInfo));
            }
        }
    }
}
