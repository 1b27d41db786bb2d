/*
 * Renders a day's text or a prayer as a stack of labels, one per paragraph, with a separator line
 * after each section. Each constructor stores its inputs and applies the theme, then calls
 * PageLoaded, which fills the drawer menu (day mode only) and calls BuildPage. Drawer taps and the
 * CS button call BuildPage again with another mode and hash. The font and background handlers save
 * the chosen setting and restyle the existing labels in place. _prayerid decides between day and
 * prayer mode, and _lstReadings and _filenameTropar, filled by BuildAppBar, are read back by the
 * drawer tap handler.
 */
using System;
using Plugin.Settings;
using PravCalendar.Controls;
using PravCalendar.Helpers;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace PravCalendar
{
    public partial class TextPage : ContentPage
    {
        /// <summary>
        /// Set only by the day constructor, so it stays null in prayer mode; PageLoaded and
        /// BuildAppBar check _prayerid before reading it.
        /// </summary>
        private DayInfo _objDateInfo;
        /// <summary>
        /// Zero means day mode, which is the default in the day constructor; any other value is the
        /// prayer shown in mode 4.
        /// </summary>
        private int _prayerid;

        /// <summary>
        /// _id and _origid are passed to GetTextContentById to fetch the mode 1 text.
        /// </summary>
        private int _id;
        private int _origid;

        /// <summary>
        /// Toggled by btnCS_Clicked; it changes the prayer content key, the split delimiters, the
        /// label style and the font size.
        /// </summary>
        private bool _isCS;

        /// <summary>
        /// Filled by BuildAppBar; the drawer tap handler uses it to turn a tapped menu title back
        /// into a reading hash.
        /// </summary>
        private System.Collections.Generic.List<ReadingInfo> _lstReadings;

        /// <summary>
        /// Stays empty when the date has no tropar file, and then the "Тропари дня" menu entry is
        /// left out.
        /// </summary>
        private string _filenameTropar = "";

        private ThemeInfo _objTheme;

        /// <summary>
        /// Day mode: shows the text for objDateInfo, and the drawer offers that date's readings,
        /// tropars and the saints' lives.
        /// </summary>
        public TextPage(int dayIconId, DayInfo objDateInfo, int dayHolidayIconId)
        {
            // Must run first, because the named controls used below are created here.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            grdDrawer.BackgroundColor = _objTheme.DrawerBackgroundColor;
            lvMenu.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            _objDateInfo = objDateInfo;
            _id = dayIconId;
            _origid = dayHolidayIconId;

            btnBack.Clicked += btnBack_Clicked;

            btnMenu.Clicked += btnMenu_Clicked;

            // Called last, since it reads the fields assigned above.
            PageLoaded();
        }

        /// <summary>
        /// Prayer mode: no date and no menu; the CS toggle button appears only when the prayer has
        /// a CS variant.
        /// </summary>
        public TextPage(PrayerInfo objPrayerInfo)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = _objTheme.MainBackgroundColor;
            grdDrawer.BackgroundColor = _objTheme.DrawerBackgroundColor;
            lvMenu.SelectedItemStyle.BackgroundColor = _objTheme.SelectedItemColor;

            _prayerid = objPrayerInfo.Id;

            btnBack.Clicked += btnBack_Clicked;

            btnMenu.IsVisible = false;

            if (objPrayerInfo.IsCS)
            {
                btnCS.IsVisible = true;
            }

            // The drawer is shrunk to length 1 and its content hidden, and btnMenu is hidden
            // above, so no menu can be opened for a prayer.
            drawer.DrawerLocation = Telerik.XamarinForms.Primitives.SideDrawer.SideDrawerLocation.Left;
            drawer.DrawerLength = 1;
            drawer.DrawerContent.IsVisible = false;

            PageLoaded();
        }

        private void PageLoaded()
        {
            // Mode 1 is the day's own text; prayer mode switches to 4.
            int mode = 1;

            if (_prayerid == 0)
            {
                lblTitle.Text = _objDateInfo.DateString;
            }
            else
            {
                lblTitle.Text = "";
                mode = 4;

                PrayerInfo objPrayerInfo = AppHelper.GetPrayerInfoById(_prayerid);
            }

            // Returns at once in prayer mode, so the null _objDateInfo is never read there.
            BuildAppBar();

            BuildPage(mode, "");
        }

        protected override void OnAppearing()
        {
            // The hint appears only once: the flag is stored as 0 before the alert, so later
            // visits skip it. It is never shown for prayers.
            if (CrossSettings.Current.GetValueOrDefault("isShowInfoMessage", 1) == 1 && _prayerid == 0)
            {
                CrossSettings.Current.AddOrUpdateValue("isShowInfoMessage", 0);

                DisplayAlert("Информация", "Для доступа к Евангельским чтениям и тропарям служит значок многоточия в правой верхней части страницы.", "OK");
            }

            // Width is -1 before layout, so this applies only once the page has a real width of at
            // most 320 on iOS, where the title gets a smaller font and the last column is
            // narrowed.
            if (Device.RuntimePlatform == Device.iOS && Width > -1 && Width <= 320 && _prayerid == 0)
            {
                lblTitle.FontSize = 16;
                colLast.Width = 10;
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Mode - 1о/2ч/3т/4с
        /// </summary>
        private void BuildPage(int mode, string hash)
        {
            // strDelim and strStart are prefixed to the "$" section and "#" paragraph separators;
            // they stay empty except for CS prayers.
            string strText = "";
            string strDelim = "";
            string strStart = "";

            int theme = 0;
            int fonttheme = 0;

            // A theme value outside these three leaves the scroll viewer's background as it was.
            theme = CrossSettings.Current.GetValueOrDefault("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard);
            if (theme == (int)GlobalConstants.TextBackgroundThemes.Standard)
            {
                ctlScrollViewer.BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];
            }
            else if (theme == (int)GlobalConstants.TextBackgroundThemes.White)
            {
                ctlScrollViewer.BackgroundColor = (Color)Application.Current.Resources["PaperBackgroundColor"];
            }
            else if (theme == (int)GlobalConstants.TextBackgroundThemes.Black)
            {
                ctlScrollViewer.BackgroundColor = Color.FromHex("#121212");
            }

            fonttheme = CrossSettings.Current.GetValueOrDefault("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Medium);

            ColorTypeConverter _objConverter = new ColorTypeConverter();

            if (mode == 1)
            {
                strText = AppHelper.GetTextContentById(_id, _origid, _objDateInfo.DateString);
            }
            else if (mode == 2)
            {
                // The first character of the hash picks the collection, and the full hash is the
                // key within it; for example, "a12" looks up GetTextReadings("a")["a12"]. An empty
                // hash would make Substring throw, so callers pass only non-empty hashes.
                strText = AppHelper.GetTextReadings(hash.Substring(0, 1))[hash];
            }
            else if (mode == 3)
            {
                strText = AppHelper.GetTextTropars(hash.Substring(0, 1))[hash];
            }
            else if (mode == 4)
            {
                // The content key is the prayer id with "_cs" appended for the CS variant, for
                // example 12 becomes "12_cs".
                strText = AppHelper.GetPrayerContentById(_prayerid + (_isCS ? "_cs" : ""));
                strStart = _isCS ? "\r\n" : "";
                // In CS, paragraphs are split on "\r\n#", and for prayers 38 and 12 sections are
                // also split on "\r\n$".
                strDelim = _isCS && (_prayerid == 38 || _prayerid == 12) ? "\r\n" : "";
            }

            Color _objLineColor = (Color)_objConverter.ConvertFromInvariantString("#01636A");

            // RemoveEmptyEntries drops the empty piece that a leading marker produces. For
            // example, "$A#B$C" gives sections "A#B" and "C", and "A#B" then gives paragraphs "A"
            // and "B".
            string[] arrSections = strText.Split(new string[] { strDelim + "$" }, StringSplitOptions.RemoveEmptyEntries);

            // Cleared so that a rebuild replaces the content instead of appending to it.
            ctlPanel.Children.Clear();

            for (int j = 0; j < arrSections.Length; j++)
            {
                string[] arrPara = arrSections[j].Split(new string[] { strStart + "#" }, StringSplitOptions.RemoveEmptyEntries);
                
                for (int i = 0; i < arrPara.Length; i++)
                {
                    // The first paragraph of the page gets no top margin, the first paragraph of
                    // each later section gets 2, and all others get 8.
                    int topmargin = 8;
                    if (j == 0 && i == 0)
                        topmargin = 0;
                    if (j > 0 && i == 0)
                        topmargin = 2;

                    LineSpacingLabel _lblContent = new LineSpacingLabel();
                    _lblContent.LineSpacing = 1.2;
                    _lblContent.LineBreakMode = LineBreakMode.WordWrap;
                    _lblContent.Margin = new Thickness(2, topmargin, 0, 7);
                    if (_isCS)
                    {
                        _lblContent.Style = (Style)Application.Current.Resources["CSBodyLabelStyle"];
                        // The markers are stripped in CS, so CS paragraphs always take the
                        // plain-text branch below.
                        arrPara[i] = arrPara[i].Replace("^", "").Replace("@", "");
                    }
                    _lblContent.TextColor = AppHelper.GetTextColor(theme);
                    _lblContent.FontSize = AppHelper.GetFontSize(fonttheme, _isCS);


                    FormattedString _fstr = new FormattedString();
                    // Text before the first "^" becomes a bold heading and the rest a normal span;
                    // for example, "Title^ body" gives bold "Title " and then "body". "^" wins if
                    // "@" is also present, and tropars (mode 3) get a line break between the two
                    // spans.
                    if (arrPara[i].IndexOf("^") != -1)
                    {
                        _fstr.Spans.Add(new Span { Text = arrPara[i].Substring(0, arrPara[i].IndexOf("^")) + " ", FontAttributes = FontAttributes.Bold, FontSize = AppHelper.GetFontSize(fonttheme, _isCS), ForegroundColor = AppHelper.GetTextColor(theme) });
                        if (mode == 3)
                        {
                            _fstr.Spans.Add(new Span { Text = "\r\n" });
                        }
                        _fstr.Spans.Add(new Span { Text = arrPara[i].Substring(arrPara[i].IndexOf("^") + 1).Trim(), FontSize = AppHelper.GetFontSize(fonttheme, _isCS), ForegroundColor = AppHelper.GetTextColor(theme) });
                        _lblContent.FormattedText = _fstr;
                    }
                    else if (arrPara[i].IndexOf("@") != -1)
                    {
                        // Text before the first "@" is italic. Only the remainder is trimmed, and
                        // only at its end, so leading spaces in the italic part stay.
                        _fstr.Spans.Add(new Span { Text = arrPara[i].Substring(0, arrPara[i].IndexOf("@")), FontAttributes = FontAttributes.Italic, FontSize = AppHelper.GetFontSize(fonttheme, _isCS), ForegroundColor = AppHelper.GetTextColor(theme) });
                        _fstr.Spans.Add(new Span { Text = arrPara[i].Substring(arrPara[i].IndexOf("@") + 1).TrimEnd(), FontSize = AppHelper.GetFontSize(fonttheme, _isCS), ForegroundColor = AppHelper.GetTextColor(theme) });
                        _lblContent.FormattedText = _fstr;
                    }
                    else
                    {
                        // Spans and the label both get their font size and colour set explicitly,
                        // which is why the theme handlers below update both.
                        _lblContent.Text = arrPara[i].Trim();
                    }

                    ctlPanel.Children.Add(_lblContent);
                }

                // Added after every section, including the last one.
                BoxView _objLine = new BoxView();
                _objLine.HeightRequest = 1;
                _objLine.Color = _objLineColor;
                _objLine.Margin = new Thickness(0, 8, 0, 0);
                ctlPanel.Children.Add(_objLine);
            }
        }

        

        #region App Bar

        private void BuildAppBar()
        {
            if (_prayerid > 0) return;

            // DateString is read as day.month.year and rebuilt as year-month-day before parsing;
            // for example, "07.01.2020" becomes "2020-01-07". A string with fewer than three
            // dot-separated parts throws here.
            string[] arr = _objDateInfo.DateString.Split('.');
            DateTime dt = Convert.ToDateTime(arr[2] + "-" + arr[1] + "-" + arr[0]);
            
            _lstReadings = AppHelper.GetReadingsInfoByDate(dt.Year, dt.Month, dt.Day);

            System.Collections.Generic.List<ContextMenuInfo> lstMenu = new System.Collections.Generic.List<ContextMenuInfo>();
            foreach (ReadingInfo info in _lstReadings)
            {
                // The shorter of the two titles is shown, and Title2 is used when they are equally
                // long. This text is what GetReadingHashByTitle later matches against.
                string title = info.Title2.Length > info.Title.Length ? info.Title : info.Title2;
                lstMenu.Add(new ContextMenuInfo() { Title = title, Type = "Чтения", TextColor = _objTheme.DrawerTextColor });
            }

            _filenameTropar = AppHelper.GetTroparInfoByDate(dt.Year, dt.Month, dt.Day);
            if (_filenameTropar != "")
            {
                lstMenu.Add(new ContextMenuInfo() { Title = "Тропари дня", Type = "Тропари", TextColor = _objTheme.DrawerTextColor });
            }
                        
            // Always present; choosing it returns to the mode 1 day text.
            lstMenu.Add(new ContextMenuInfo() { Title = "Жития святых", Type = "Жития", TextColor = _objTheme.DrawerTextColor });
            lvMenu.ItemsSource = lstMenu;
        }

        private void btnMenu_Clicked(object sender, EventArgs e)
        {
            drawer.IsOpen = !drawer.IsOpen;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        #endregion

        #region Drawer Menu

        private void lvMenu_ItemTapped(object sender, ItemTapEventArgs e)
        {
            if (e.Item != null)
            {
                ContextMenuInfo info = (ContextMenuInfo)e.Item;

                try
                {
                    // Scrolls to the top before the content is replaced; the call is not awaited,
                    // and anything thrown at the call is ignored.
                    ctlScrollViewer.ScrollToAsync(0, 0, false);
                }
                catch
                {

                }

                if (info.Type == "Чтения")
                {
                    // An empty hash means no reading matched the title, and the page is left as it
                    // is.
                    string hash = AppHelper.GetReadingHashByTitle(_lstReadings, info.Title);
                    if (hash != "")
                    {
                        BuildPage(2, hash);
                    }
                }
                else if (info.Type == "Тропари")
                {
                    if (_filenameTropar != "")
                    {
                        BuildPage(3, _filenameTropar);
                    }
                }
                else if (info.Type == "Жития")
                {
                    BuildPage(1, "");
                }

                // The drawer closes after every tap, even one that changed nothing.
                drawer.IsOpen = false;
            }
        }

        #endregion

        #region CS Button

        private void btnCS_Clicked(object sender, EventArgs e)
        {
            // Flips between the normal and CS text of the same prayer.
            if (!_isCS)
            {
                _isCS = true;
            }
            else
            {
                _isCS = false;
            }

            try
            {
                ctlScrollViewer.ScrollToAsync(0, 0, false);
            }
            catch
            {
                
            }

            // Always mode 4, because the CS button is shown only in prayer mode.
            BuildPage(4, "");
        }

        #endregion

        #region Theme

        private async void Font_Tapped(object sender, EventArgs e)
        {
            // isIn becomes true only when one of the three sizes is picked; cancelling returns
            // another value, and then nothing is saved or restyled.
            bool isIn = false;
            var result = await DisplayActionSheet("Размер шрифта", "Закрыть", null, new string[] { "Стандартный", "Средний", "Крупный" });
            if (result == "Стандартный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Normal);
                isIn = true;
            }
            else if (result == "Средний")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Medium);
                isIn = true;
            }
            else if (result == "Крупный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Large);
                isIn = true;
            }

            if (isIn)
            {
                // Read back from the stored setting and applied to the existing labels without
                // rebuilding the page.
                int fontSize = AppHelper.GetFontSize(CrossSettings.Current.GetValueOrDefault("TextFontSizeTheme", (int)GlobalConstants.TextFontSettings.Medium), _isCS);

                foreach (View v in ctlPanel.Children)
                {
                    if (v is LineSpacingLabel)
                    {
                        LineSpacingLabel txt = (LineSpacingLabel)v;
                        txt.FontSize = fontSize;

                        // Spans were given their own FontSize in BuildPage, so changing only the
                        // label's size would leave formatted text unchanged.
                        if (txt.FormattedText != null)
                        {
                            foreach (Span span in txt.FormattedText.Spans)
                            {
                                span.FontSize = fontSize;
                            }
                        }

                    }
                }
            }
        }

        private async void Brightness_Tapped(object sender, EventArgs e)
        {
            bool isIn = false;

            // "Сепия" maps to the White setting and the paper background, the same mapping
            // BuildPage uses when reading the setting.
            var result = await DisplayActionSheet("Фон", "Закрыть", null, new string[] { "Светлый", "Сепия", "Темный" });

            if (result == "Светлый")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard);
                isIn = true;

                ctlScrollViewer.BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];
            }
            else if (result == "Сепия")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.White);
                isIn = true;

                ctlScrollViewer.BackgroundColor = (Color)Application.Current.Resources["PaperBackgroundColor"];
            }
            else if (result == "Темный")
            {
                CrossSettings.Current.AddOrUpdateValue("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Black);
                isIn = true;

                ctlScrollViewer.BackgroundColor = Color.FromHex("#121212");
            }

            if (isIn)
            {
                // Recomputed from the saved theme; spans need their ForegroundColor updated too,
                // because BuildPage set it on each span.
                Color clrText = AppHelper.GetTextColor(CrossSettings.Current.GetValueOrDefault("TextBackgroundTheme", (int)GlobalConstants.TextBackgroundThemes.Standard));

                foreach (View v in ctlPanel.Children)
                {
                    if (v is LineSpacingLabel)
                    {
                        LineSpacingLabel txt = (LineSpacingLabel)v;
                        txt.TextColor = clrText;

                        if (txt.FormattedText != null)
                        {
                            foreach (Span span in txt.FormattedText.Spans)
                            {
                                span.ForegroundColor = clrText;
                            }
                        }

                    }
                }
            }
        }

        #endregion

    }
}
