/*
 * Shows a page with its navigation bar hidden, colours its background and three labels from the
 * theme that AppHelper gives, and pops back to the previous page when btnBack is clicked.
 */
using System;
using PravCalendar.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            ThemeInfo objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = objTheme.MainBackgroundColor;
            lblName.TextColor = objTheme.TextColor;
            lblAbout.TextColor = objTheme.TextColor;
            lblDates.TextColor = objTheme.TextColor;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
