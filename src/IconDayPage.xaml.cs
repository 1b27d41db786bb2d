/*
 * Shows one icon's title and its image, loaded from a remote address built from the icon id and
 * cached; a popup covers the page until the image loader reports success or error. When the page
 * is opened from a list, a date button appears. Tapping it reads this year's embedded event XML,
 * collects the dates of events linked to the icon, and offers them in an action sheet. Picking one
 * opens the main page on that day.
 */
using PravCalendar.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconDayPage : ContentPage
    {
        /// <summary>
        /// Icon id used in the image address and matched against the icon ids of events and
        /// holidays.
        /// </summary>
        int _IconId;
        IconInfo _objIconInfo;
        bool _isFromList;
        ThemeInfo _objTheme;

        public IconDayPage(int dayIconId, bool isFromList)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();

            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;

            lblTitle.TextColor = _objTheme.TextColor;

            _isFromList = isFromList;

            if (_isFromList==true)
            {
                btnDate.IsVisible = true;
            }

            _IconId = dayIconId;

            btnBack.Clicked += btnBack_Clicked;

            // Requested size for the loaded image; the error handler shrinks the view to 64x64.
            ImageIcon.HeightRequest = 1280;
            ImageIcon.WidthRequest = 1024;
            ImageIcon.DownsampleToViewSize = true;

            RetrieveImageIcon();
        }

        void RetrieveImageIcon()
        {
            // Opened before loading starts and closed by the success and error handlers.
            popup.IsOpen = true;

            _objIconInfo = AppHelper.GetIconInfoById(_IconId);

            ImageIcon.CacheDuration = TimeSpan.FromDays(30);
            ImageIcon.BindingContext = new ImageIconInfo() { ImageURL = "http://icons.example/pravcalendar2/" + _IconId + ".jpg" };

            lblTitle.Text = _objIconInfo.Title;

            lblError.IsVisible = false;
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        void ImageIcon_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            lblTitle.IsVisible = true;
            popup.IsOpen = false;
        }

        void ImageIcon_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            ImageIcon.WidthRequest = 64;
            ImageIcon.HeightRequest = 64;

            lblError.IsVisible = true;
            popup.IsOpen = false;
        }

        async void TapDate_Tapped(object sender, EventArgs e)
        {
            AppHelper.ReadAllHolidays();

            Assembly assembly = typeof(MainPage).GetTypeInfo().Assembly;
            // Only the current year's resource file is read.
            string path = AppHelper.GetResourceName() + "db." + DateTime.Now.Year + ".xml";

            XDocument xdoc;
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                xdoc = XDocument.Load(stream);
            }

            List<string> lstDates = new List<string>();

            foreach (XElement el in xdoc.Descendants("event"))
            {
                bool isIcon = false;

                // An event matches when its icon attribute equals the id. Otherwise its holiday
                // attribute indexes AllHolidays, whose entry at position 1 is compared, so
                // ReadAllHolidays must run first.
                if ((el.Attribute("icon").Value != "") && (Convert.ToInt32(el.Attribute("icon").Value) == _IconId))
                {
                    isIcon = true;
                }
                else
                {
                    if (Convert.ToInt32(AppHelper.AllHolidays[Convert.ToInt32(el.Attribute("holiday").Value)][1]) == _IconId)
                    {
                        isIcon = true;
                    }
                }

                if (isIcon==true)
                {
                    // Month and day attributes with the current year, e.g. m=3, d=5 gives "05.03."
                    // followed by the year.
                    DateTime dt = new DateTime(DateTime.Now.Year, Convert.ToInt32(el.Attribute("m").Value), Convert.ToInt32(el.Attribute("d").Value));

                    lstDates.Add(dt.ToString("dd.MM.yyyy"));
                }
            }

            if (lstDates.Count>0)
            {
                string action = await DisplayActionSheet("Даты с упоминанием иконы в календаре", "Закрыть", null, lstDates.ToArray());

                if (action!=null)
                {
                    // Closing the sheet returns "Закрыть", which has no dot, so only a date choice
                    // passes this check.
                    if ((action != "") && (action.IndexOf(".") != -1))
                    {
                        string[] lst = action.Split('.');

                        // The dd.MM.yyyy parts are rejoined as yyyy-MM-dd for parsing.
                        DateTime dtSelected = Convert.ToDateTime(lst[2] + "-" + lst[1] + "-" + lst[0]);

                        await Navigation.PushAsync(new MainPage(dtSelected));
                    }
                }
            }
        }
    }
}
