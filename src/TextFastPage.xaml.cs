/*
 * Shows one prayer or psalm text as a list of sections, with a drawer menu of the sections that
 * have titles, and can switch between the regular text and its CS variant. BuildPage does all of
 * the work: it reads the background and font-size settings, loads the text by id, splits it into
 * sections on "$" and paragraphs on "\r\n#", takes each title from the text before "^", and fills
 * the list and the menu. Each handler changes a setting or a field, resets the list's ItemsSource
 * and then calls BuildPage again. BuildPage appends to lstContent, so a handler must empty or
 * replace it first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Plugin.Settings;
using PravCalendar.Helpers;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace PravCalendar
{
    public partial class TextFastPage : ContentPage
    {
        private int _id;
        private string _type = "";
        private bool _isCS;
        /// <summary>
        /// All sections of the text, in order; BuildPage adds to it without clearing it.
        /// </summary>
        private ObservableCollection<PrayerContentInfo> lstContent = new ObservableCollection<PrayerContentInfo>();
        /// <summary>
        /// Only the tapped menu section and the ones after it, shown in place of the full list when
        /// objMenuSelectedInfo is set.
        /// </summary>
        private ObservableCollection<PrayerContentInfo> lstFilterContent = new ObservableCollection<PrayerContentInfo>();
        /// <summary>
        /// Set only by an iOS menu tap; when it is set, BuildPage starts the shown list at the
        /// section whose index equals its Id.
        /// </summary>
        private PrayerContentInfo objMenuSelectedInfo;
        private ThemeInfo _objTheme;

        public TextFastPage(PrayerInfo objPrayerInfo, string type)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _id = objPrayerInfo.Id;
            _type = type;

            // The CS toggle button is shown only when the prayer has a CS variant.
            if (objPrayerInfo.IsCS)
            {
                btnCS.IsVisible = true;
            }
            else
            {
                btnCS.IsVisible = false;
            }

            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            grdDrawer.BackgroundColor = _objTheme.DrawerBackgroundColor;
            lvMenu.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            // Runs after _objTheme is loaded, because BuildPage reads the drawer text color from
            // it.
            BuildPage();
        }

        protected override void OnAppearing()
        {
            // The hint shows once: the default of 1 triggers it on first appearance, and the flag
            // is set to 0 before the alert so it never shows again.
            if (CrossSettings.Current.GetValueOrDefault("isShowInfoMessage2", 1) == 1)
            {
                CrossSettings.Current.AddOrUpdateValue("isShowInfoMessage2", 0);
                DisplayAlert("Информация", "Для доступа к оглавлению и быстрому переходу к нужному разделу служит значок многоточия в правой верхней части страницы.", "OK");
            }

            base.OnAppearing();
        }

        private void BuildPage()
        {
            string content = "";
            string sectionPrefix = "";
            bool isIOS = Device.RuntimePlatform == Device.iOS;

            lstFilterContent = new ObservableCollection<PrayerContentInfo>();

            // For example, id 12 in CS mode looks up "12_cs"; the "psalm" type picks the psalm
            // lookup, and any other type the prayer lookup.
            string contentId = _id.ToString() + (_isCS ? "_cs" : "");
            if (_type == "psalm")
            {
                content = AppHelper.GetPsalmContentById(contentId);
            }
            else
            {
                content = AppHelper.GetPrayerContentById(contentId);
            }

            // A stored value that matches none of the three themes leaves the list background as
            // it was.
            int backgroundTheme = CrossSettings.Current.GetValueOrDefault("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard);
            if (backgroundTheme == (int)GlobalConstants.TextBackgroundThemes.Standard)
            {
                ctlContentList.BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];
            }
            else if (backgroundTheme == (int)GlobalConstants.TextBackgroundThemes.White)
            {
                ctlContentList.BackgroundColor = (Color)Application.Current.Resources["PaperBackgroundColor"];
            }
            else if (backgroundTheme == (int)GlobalConstants.TextBackgroundThemes.Black)
            {
                ctlContentList.BackgroundColor = Color.FromHex("#121212");
            }

            int fontSizeTheme = CrossSettings.Current.GetValueOrDefault("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Medium);
            Color textColor = AppHelper.GetTextColor(backgroundTheme);
            // The font size depends on the CS mode as well as on the size setting.
            int fontSize = AppHelper.GetFontSize(fontSizeTheme, _isCS);
            Style csBodyStyle = (Style)Application.Current.Resources["CSBodyLabelStyle"];
            Style bodyStyle = (Style)Application.Current.Resources["BodyLabelStyle"];

            if (_isCS)
            {
                // For these ids in CS mode, the line break before "$" is part of the section
                // separator, so it is dropped along with the marker.
                if (_id == 34 || _id == 35 || _id == 36 || _id == 39 || _id == 40 || _id >= 1002)
                {
                    sectionPrefix = "\r\n";
                }
            }

            // Empty pieces are removed; for example, "$A^x$B" gives the two sections "A^x" and
            // "B".
            string[] sections = content.Split(new[] { sectionPrefix + "$" }, StringSplitOptions.RemoveEmptyEntries);

            for (int index = 0; index < sections.Length; index++)
            {
                string title = "";
                string[] paragraphs = sections[index].Split(new[] { "\r\n#" }, StringSplitOptions.RemoveEmptyEntries);

                // Only a section containing "^" has a title; a section without one gets an empty
                // title and is left out of the menu.
                if (sections[index].IndexOf("^") != -1)
                {
                    title = sections[index].Substring(0, sections[index].IndexOf("^"));

                    // These long instruction lines are replaced with short headings, each starting
                    // with a line break.
                    if (title.Trim() == "Знаменуй себя крестом и говори молитву Честному Кресту")
                    {
                        title = "\r\nМолитва Честному Кресту";
                    }
                    if (title.Trim() == "Приходя же причаститься, произноси мысленно эти стихи Метафраста:")
                    {
                        title = "\r\nСтихи Симеона Метафраста";
                    }
                    if (title.Trim() == "Приходsй же причасти1тисz, глаг0ли въ себЁ настоsщыz стіхи2 метафрaста:")
                    {
                        title = "\r\nСтіхи2 сmмеHна метафрaста";
                    }
                }

                var items = new List<PrayerContentItem>();
                foreach (string paragraph in paragraphs)
                {
                    // The CS text and iOS get plain text with the "^" and "@" markers stripped, so
                    // the title words stay in the first paragraph; other platforms pass the raw
                    // paragraph to AppHelper to build formatted text.
                    if (_isCS)
                    {
                        items.Add(new PrayerContentItem
                        {
                            Content = paragraph.Replace("^", "").Replace("@", ""),
                            StyleContent = csBodyStyle,
                            ColorContent = textColor,
                            FontSizeContent = fontSize
                        });
                    }
                    else if (isIOS)
                    {
                        items.Add(new PrayerContentItem
                        {
                            Content = paragraph.Replace("^", "").Replace("@", ""),
                            ColorContent = textColor,
                            FontSizeContent = fontSize
                        });
                    }
                    else
                    {
                        items.Add(new PrayerContentItem
                        {
                            ContentFormatted = AppHelper.GetPrayerContentInfo(paragraph, textColor, fontSize),
                            ColorContent = textColor,
                            FontSizeContent = fontSize
                        });
                    }
                }

                // Id is the section's position in the text, which the filter below and the menu
                // jump both compare against.
                lstContent.Add(new PrayerContentInfo
                {
                    Title = title,
                    Id = index,
                    StyleTitle = _isCS ? csBodyStyle : bodyStyle,
                    lstPrayerContent = items,
                    TextColor = _objTheme.DrawerTextColor
                });

                // Keeps the tapped section and every later one; these copies get no TextColor.
                if (objMenuSelectedInfo != null && index >= objMenuSelectedInfo.Id)
                {
                    lstFilterContent.Add(new PrayerContentInfo
                    {
                        Title = title,
                        Id = index,
                        StyleTitle = _isCS ? csBodyStyle : bodyStyle,
                        lstPrayerContent = items
                    });
                }
            }

            if (objMenuSelectedInfo != null)
            {
                lvMenu.ItemsSource = null;
                ctlContentList.ItemsSource = lstFilterContent;
            }
            else
            {
                ctlContentList.ItemsSource = lstContent;
            }

            // Menu entries are the same objects as in lstContent, so on platforms other than iOS,
            // ScrollItemIntoView finds the tapped entry in the shown list.
            var menuItems = new ObservableCollection<PrayerContentInfo>();
            foreach (PrayerContentInfo info in lstContent)
            {
                if (info.Title != "")
                {
                    menuItems.Add(info);
                }
            }
            lvMenu.ItemsSource = menuItems;
        }

        private void btnCS_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Switching text variant also clears any menu jump, so the new text is shown from
                // its start; lstContent is replaced because BuildPage appends to it.
                _isCS = !_isCS;

                ctlContentList.ItemsSource = null;
                lvMenu.ItemsSource = null;
                objMenuSelectedInfo = null;
                lstContent = new ObservableCollection<PrayerContentInfo>();
                BuildPage();
            }
            catch (Exception)
            {
            }
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            drawer.IsOpen = !drawer.IsOpen;
        }

        private async void Brightness_Tapped(object sender, EventArgs e)
        {
            bool isChanged = false;
            // Closing the sheet returns the cancel text or null, neither of which matches an
            // option, so nothing is rebuilt.
            string choice = await DisplayActionSheet("Фон", "Закрыть", null, "Светлый", "Сепия", "Темный");

            if (choice == "Светлый")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard);
                isChanged = true;
            }
            else if (choice == "Сепия")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.White);
                isChanged = true;
            }
            else if (choice == "Темный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Black);
                isChanged = true;
            }

            if (isChanged)
            {
                ctlContentList.ItemsSource = null;
                // objMenuSelectedInfo is kept, so after an iOS menu jump the rebuilt list still
                // starts at that section.
                lstContent.Clear();
                BuildPage();
            }
        }

        private async void Font_Tapped(object sender, EventArgs e)
        {
            bool isChanged = false;
            string choice = await DisplayActionSheet("Размер шрифта", "Закрыть", null, "Стандартный", "Средний", "Крупный");

            if (choice == "Стандартный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Normal);
                isChanged = true;
            }
            else if (choice == "Средний")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Medium);
                isChanged = true;
            }
            else if (choice == "Крупный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Large);
                isChanged = true;
            }

            // As with the background, only a real choice saves a setting and rebuilds the page.
            if (isChanged)
            {
                ctlContentList.ItemsSource = null;
                lstContent.Clear();
                BuildPage();
            }
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// On iOS the list is rebuilt to start at the tapped section; other platforms keep the full
        /// list and scroll to the tapped entry.
        /// </summary>
        private void lvMenu_ItemTapped(object sender, ItemTapEventArgs e)
        {
            if (e.Item != null)
            {
                var selectedInfo = (PrayerContentInfo)e.Item;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    objMenuSelectedInfo = (PrayerContentInfo)selectedInfo.Clone();
                    ctlContentList.ItemsSource = null;
                    ctlContentList.ScrollItemIntoView(null);
                    lstContent = new ObservableCollection<PrayerContentInfo>();
                    BuildPage();
                }
                else
                {
                    ctlContentList.ScrollItemIntoView(selectedInfo);
                }

                // The drawer closes after any tap on an item, whichever path was taken.
                drawer.IsOpen = false;
            }
        }
    }
}
