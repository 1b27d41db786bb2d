/*
 * Shows a settings screen that loads stored preferences into its controls and saves each change
 * the user makes back to the plugin settings store. The constructor applies the current theme
 * colors and hides one control group on iOS. It then subscribes the notification switch and fills
 * the controls from stored values. Both selector handlers ignore a change whose previous index is
 * -1, meaning a selection made from no selection. Later changes store the index plus one, then
 * refresh the widget or the theme colors.
 */
using System;
using Xamarin.Forms;
using Plugin.Settings;
using PravCalendar.Helpers;
using FFImageLoading;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Common;
using FFImageLoading.Cache;

namespace PravCalendar
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Colors of the active theme, read again after every theme change.
        /// </summary>
        private ThemeInfo _objTheme;
        public SettingsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;

            if (Device.RuntimePlatform == Device.iOS)
            {
                sGroup.IsVisible = false;
            }

            lblWidgetInfo.TextColor = _objTheme.TextColor;
            lblWidgetUpdate.TextColor = _objTheme.TextColor;
            lblNotify.TextColor = _objTheme.TextColor;
            lblClearCache.TextColor = _objTheme.TextColor;
            lblTheme.TextColor = _objTheme.TextColor;
            
            // Subscribed before FillSettings sets IsToggled. If the stored value differs from the
            // switch's starting state, the handler fires and writes the same value back.
            tglNotify.Toggled += TglNotify_Toggled;
            FillSettings();
        }

        private void TglNotify_Toggled(object sender, ToggledEventArgs e)
        {
            // Stored as 1 or 0; FillSettings treats only 1 as on.
            CrossSettings.Current.AddOrUpdateValue("SendNotifies", e.Value ? 1 : 0, null);
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void scDateType_SelectionChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (e.PreviousValue != -1)
            {
                // The stored mode is one-based: index 0 saves 1 and index 1 saves 2.
                CrossSettings.Current.AddOrUpdateValue("WidgetDateMode", scDateType.SelectedIndex + 1, null);

                try
                {
                    // Errors are discarded. If no IWidgetUpdater is registered, Get returns null,
                    // and the resulting exception is caught here.
                    DependencyService.Get<IWidgetUpdater>().UpdateWidget();
                }
                catch { }
            }
        }

        private void FillSettings()
        {
           
                scDateType.ItemsSource = new string[] { "На сегодня", "На завтра" };
           

            // The default of 1 selects index 0. A stored value outside 1 to 2 yields an index
            // outside the two-item list.
            int wdMode = CrossSettings.Current.GetValueOrDefault("WidgetDateMode", 1);
            scDateType.SelectedIndex = wdMode - 1;

            int isSendNotify = CrossSettings.Current.GetValueOrDefault("SendNotifies", 1);
            tglNotify.IsToggled = isSendNotify == 1;

            scTheme.ItemsSource = new string[] { "Светлая", "Темная", "Сепия" };
            // The theme is stored one-based, like the widget mode, and defaults to the Light
            // constant.
            int iTheme = CrossSettings.Current.GetValueOrDefault("CurrentTheme", (int)GlobalConstants.AppThemes.Light);

            scTheme.SelectedIndex = iTheme - 1;
        }
        private async void ClearCache_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Clears every FFImageLoading cache type. Any exception, including one from the
                // alert, is swallowed.
                await ImageService.Instance.InvalidateCacheAsync(CacheType.All);
                await DisplayAlert("Информация", "Кэш изображений очищен", "OK");

            }
            catch
            {
            }
        }

        private void scTheme_SelectionChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (e.PreviousValue != -1)
            {
                CrossSettings.Current.AddOrUpdateValue("CurrentTheme", scTheme.SelectedIndex + 1, null);

                // Each theme index also sets a matching text background setting. An index outside
                // 0 to 2 leaves it unchanged.
                if (scTheme.SelectedIndex == 0)
                {
                    CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard, null);
                }
                if (scTheme.SelectedIndex == 1)
                {
                    CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Black, null);
                }
                if (scTheme.SelectedIndex == 2)
                {
                    CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.White, null);
                }

                // Only this page's grid and labels are recolored here. The flag set below records
                // for other code that the theme changed.
                _objTheme = AppHelper.GetThemeInfo();
                grdPage.BackgroundColor = _objTheme.MainBackgroundColor;

                lblWidgetInfo.TextColor = _objTheme.TextColor;
                lblWidgetUpdate.TextColor = _objTheme.TextColor;
                lblNotify.TextColor = _objTheme.TextColor;
                lblClearCache.TextColor = _objTheme.TextColor;
                lblTheme.TextColor = _objTheme.TextColor;

                AppHelper.isThemeChanged = true;
            }
        }
    }
}
