/*
 * Shows a themed list of psalms and opens the tapped one in a TextFastPage tagged "psalm". The
 * constructor fetches the theme once, colours the page and list from it, then loads the psalms
 * with that same theme. The back button pops this page off the navigation stack.
 */
using PravCalendar.Helpers;

using System.Collections.Generic;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PsalmsListPage : ContentPage
    {
        #region Private Members

        private List<PrayerInfo> lstPrayers;
        private ThemeInfo _objTheme;

        #endregion 

        #region Constructors

        public PsalmsListPage()
        {
            InitializeComponent();
            // The system navigation bar is hidden, so btnBack_Clicked is this page's way back.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            ctlPsalmsList.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            lstPrayers = AppHelper.GetAllPsalms(_objTheme);
            ctlPsalmsList.ItemsSource = lstPrayers;
        }

        #endregion

        #region Events

        private async void btnBack_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void ctlPsalmsList_ItemTapped(object sender, ItemTapEventArgs e)
        {
            // Taps with no item are ignored; the cast relies on ItemsSource holding only
            // PrayerInfo objects.
            if (e.Item != null)
                await Navigation.PushAsync(new TextFastPage((PrayerInfo)e.Item, "psalm"));
        }

        #endregion
    }
}
