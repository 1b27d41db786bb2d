/*
 * Shows a themed, title-sorted list of icons, narrows it as the search text changes, and opens the
 * tapped icon's day page. The constructor reads the theme before FillList because loading the
 * icons takes that theme. FilterIcons then works from the list that FillList stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PravCalendar.Helpers;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconsListPage : ContentPage
    {
        /// <summary>
        /// Full sorted list, kept as the source that every filter starts from.
        /// </summary>
        List<IconBookInfo> lstIcons = new List<IconBookInfo>();
        ThemeInfo _objTheme;

        public IconsListPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            ctlIconsList.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;
            if (Device.RuntimePlatform == Device.iOS)
            {
                txtSearch.BackgroundColor = Color.FromHex("#00727B");
                txtSearch.TextColor = Color.Black;
                txtSearch.CancelButtonColor = Color.White;
            }

            FillList();
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        void FillList()
        {
            lstIcons = AppHelper.GetAllIcons(_objTheme);
            // Sorting once here keeps filtered results in title order, because Where preserves
            // order.
            lstIcons = lstIcons.OrderBy(obj => obj.Title).ToList();
            ctlIconsList.ItemsSource = lstIcons;
        }

        public void FilterIcons(string filter)
        {
            try
            {
                // Empty or whitespace-only text restores the full list.
                if (string.IsNullOrWhiteSpace(filter) || string.IsNullOrEmpty(filter))
                {
                    ctlIconsList.ItemsSource = lstIcons;
                }
                else
                {
                    // The caller lowercases the filter and titles are lowercased here, so matching
                    // is case-insensitive, e.g. "mar" matches "Mary".
                    ctlIconsList.ItemsSource = lstIcons.Where(icon => icon.Title.ToLower().Contains(filter));
                }
            }
            catch (Exception)
            {

            }
        }

        void txtSearch_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Null text is treated as empty, which shows every icon.
            if (e.NewTextValue != null)
            {
                FilterIcons(e.NewTextValue.ToLower());
            }
            else
            {
                FilterIcons("");
            }
        }

        async void ctlIconsList_ItemTapped(System.Object sender, ItemTapEventArgs e)
        {
            // The tapped item is cast to IconBookInfo so that its Id can be passed on.
            await Navigation.PushAsync(new IconDayPage(((IconBookInfo)e.Item).Id, true));
        }
    }
}
