/*
 * Runs the main calendar page. It styles a calendar control, a side drawer and the detail labels
 * from the current theme, then loads data for the displayed month: day info, main fasts, notes and
 * one memorial date. The calendar calls a per-platform callback for each cell, and that callback
 * colours the day from this data. Changing the displayed month reloads the month through
 * FillCalendar. Selecting a day fills the labels and the note through FillDetailsView, which loads
 * a month first if none is cached. The month dictionaries and _dtCurrentDate are shared by the
 * event handlers, the cell callbacks and the tap handlers, which push other pages and pass the
 * current date or the day's icon ids.
 */
namespace PravCalendar
{
    using System;
    using System.Collections.Generic;

    using PravCalendar.Controls;
    using PravCalendar.Helpers;

    using Telerik.XamarinForms.Primitives;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Day data for the month of the calendar's DisplayDate, keyed by date and filled by
        /// FillCalendar. It stays null until the first fill, and FillDetailsView and
        /// EvaluateCellStyle test for that null.
        /// </summary>
        private Dictionary<DateTime, DayInfo> _dicCurrentMonthData = null;

        /// <summary>
        /// Month data used only by the iOS cell callback. It is replaced whenever a drawn cell's
        /// date is missing from it, so it follows whichever month the calendar is drawing,
        /// independent of FillCalendar.
        /// </summary>
        private Dictionary<DateTime, DayInfo> _dicColorizedMonthData = null;

        /// <summary>
        /// Keys matched as prefixes of a day's Content to give it the fast colour. It is reloaded
        /// by every FillCalendar call.
        /// </summary>
        private Dictionary<string, string> _dicMainPosts = null;

        /// <summary>
        /// Notes for the month held in _monthBookmark. FillDetailsView looks them up by "dd.MM" and
        /// "dd.MM.yyyy" strings.
        /// </summary>
        private Dictionary<string, string> _dicBookmarksData = null;

        /// <summary>
        /// Month number (1–12) that _dicBookmarksData was loaded for. FillDetailsView compares it
        /// with the selected day's month to decide whether the cached notes apply.
        /// </summary>
        private int _monthBookmark = 0;

        /// <summary>
        /// Day whose details are shown. It starts as today with the time dropped, and selection and
        /// month changes overwrite it.
        /// </summary>
        private DateTime _dtCurrentDate = DateTime.Now.Date;

        /// <summary>
        /// Memorial day for the displayed year, recalculated in FillCalendar. A cell on this exact
        /// date gets the memorial colouring in both cell callbacks.
        /// </summary>
        private DateTime _dtDimMemoryDay = default;

        /// <summary>
        /// Set true when a day is selected, and false when the selection is cleared or the
        /// displayed month changes.
        /// </summary>
        private bool _isDisplayIcon = true;

        /// <summary>
        /// Icon id of the first holiday result for the shown day. IconDayPage and TextPage receive
        /// it.
        /// </summary>
        private int _dayIconId = 0;

        /// <summary>
        /// Holiday icon id from the same first result. It is passed to TextPage as its third
        /// argument.
        /// </summary>
        private int _dayHolidayIconId = 0;

        /// <summary>
        /// Theme colours from AppHelper. MainPage_Appearing rereads them when the theme-changed
        /// flag is set.
        /// </summary>
        private ThemeInfo _objTheme = null;

        public MainPage()
        {
            // Creates the named XAML controls used below, so it must run before anything touches
            // them.
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The theme is read before the colour assignments and before InitControls, which
            // colours the menu items from it.
            this._objTheme = AppHelper.GetThemeInfo();

            this.lvMenu.ItemTapped += this.LvMenu_ItemTapped;

            this.ctlCalendar.DisplayDateChanged += this.CtlCalendar_DisplayDateChanged;
            // Attached before InitControls, whose SelectedDate assignment for today raises this
            // event and so fills the details on startup.
            this.ctlCalendar.SelectionChanged += this.CtlCalendar_SelectionChanged;
            this.ctlCalendar.NativeControlLoaded += this.CtlCalendar_NativeControlLoaded;

            this.pageMain.BackgroundColor = this._objTheme.MainBackgroundColor;
            this.ctlCalendar.DayNameCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.MainBackgroundColor,
                TextColor = this._objTheme.MainTextColor
            };

            this.ctlCalendar.TitleCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.MainBackgroundColor,
                TextColor = this._objTheme.MainTextColor
            };

            this.ctlCalendar.OtherMonthCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.OtherMonthBackgroundColor,
                TextColor = this._objTheme.OtherMonthTextColor
            };

            // On iOS the grid lines also get an explicit display mode and a width of 1; other
            // platforms set only the colour.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
                this.ctlCalendar.GridLinesDisplayMode = Telerik.XamarinForms.Common.DisplayMode.Show;
                this.ctlCalendar.GridLinesWidth = 1.0;
            }
            else
            {
                this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
            }

            this.lblBookmarkContent.TextColor = this._objTheme.NotesTextColor;

            this.grdDrawer.BackgroundColor = this._objTheme.DrawerBackgroundColor;

            this.lvMenu.SelectedItemStyle.BackgroundColor = this._objTheme.SelectedItemColor;

            this.Appearing += this.MainPage_Appearing;

            // The calendar asks this delegate for each cell's style. The iOS variant loads its own
            // month data instead of relying on _dicCurrentMonthData.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyleIOS;
            }
            else
            {
                this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyle;
            }

            AppHelper.ReadAllHolidays();

            // Builds the menu, sets the date range, loads the displayed month and selects today if
            // it is the current date.
            this.InitControls();
        }

        /// <summary>
        /// Runs each time the page appears. If another page set AppHelper.isThemeChanged, it
        /// reapplies the same theme assignments as the constructors. It then rebuilds the menu and
        /// month through InitControls and refills the details, whose formatted text was built with
        /// the previous theme's colours.
        /// </summary>
        private void MainPage_Appearing(object sender, EventArgs e)
        {
            if (AppHelper.isThemeChanged == true)
            {
                // The flag is cleared first, so the restyle runs once per theme change rather than
                // on every appearance.
                AppHelper.isThemeChanged = false;

                this._objTheme = AppHelper.GetThemeInfo();

                this.pageMain.BackgroundColor = this._objTheme.MainBackgroundColor;
                this.ctlCalendar.DayNameCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
                {
                    BackgroundColor = this._objTheme.MainBackgroundColor,
                    TextColor = this._objTheme.MainTextColor
                };

                this.ctlCalendar.TitleCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
                {
                    BackgroundColor = this._objTheme.MainBackgroundColor,
                    TextColor = this._objTheme.MainTextColor
                };

                this.ctlCalendar.OtherMonthCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
                {
                    BackgroundColor = this._objTheme.OtherMonthBackgroundColor,
                    TextColor = this._objTheme.OtherMonthTextColor
                };

                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
                    this.ctlCalendar.GridLinesDisplayMode = Telerik.XamarinForms.Common.DisplayMode.Show;
                    this.ctlCalendar.GridLinesWidth = 1.0;
                }
                else
                {
                    this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
                }

                this.lblBookmarkContent.TextColor = this._objTheme.NotesTextColor;

                this.grdDrawer.BackgroundColor = this._objTheme.DrawerBackgroundColor;

                this.lvMenu.SelectedItemStyle.BackgroundColor = this._objTheme.SelectedItemColor;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyleIOS;
                }
                else
                {
                    this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyle;
                }

                this.InitControls();
                // FillDetailsView rebuilds the formatted label text with the new theme passed to
                // GetHolidayContentInfo.
                this.FillDetailsView();
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Assigning null raises SelectionChanged with null, which only clears
                // _isDisplayIcon. Restoring the saved date raises it again and reruns
                // FillDetailsView for that day. If nothing was selected, both assignments are
                // null.
                DateTime? dtSelectedDate = this.ctlCalendar.SelectedDate;
                this.ctlCalendar.SelectedDate = null;
                this.ctlCalendar.SelectedDate = dtSelectedDate;

                // Small iPhone devices - SE / 4S
                if (this.Width > -1 && this.Width <= 320)
                {
                    this.lblCaption.FontSize = 15;
                }
            }
        }

        /// <summary>
        /// Opens on a given date rather than today. The selection handlers are attached before
        /// SelectedDate and DisplayDate are assigned, so those assignments can already fill the
        /// details and reload the month. InitControls then selects the date again only if it equals
        /// today.
        /// </summary>
        public MainPage(DateTime dtSearchDate)
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this._objTheme = AppHelper.GetThemeInfo();
            // Stored before the calendar assignments so InitControls' today check and any later
            // lookups start from this date. The time part is kept as passed.
            this._dtCurrentDate = dtSearchDate;

            this.lvMenu.ItemTapped += this.LvMenu_ItemTapped;

            this.ctlCalendar.DisplayDateChanged += this.CtlCalendar_DisplayDateChanged;
            this.ctlCalendar.SelectionChanged += this.CtlCalendar_SelectionChanged;
            // With _dicCurrentMonthData still null, a SelectionChanged raised here makes
            // FillDetailsView call FillCalendar first. That loads the month of the calendar's
            // DisplayDate, before DisplayDate is moved on the next line.
            this.ctlCalendar.SelectedDate = this._dtCurrentDate;
            // If this changes the displayed month, DisplayDateChanged reloads month data and notes
            // for it.
            this.ctlCalendar.DisplayDate = this._dtCurrentDate;

            this.ctlCalendar.NativeControlLoaded += this.CtlCalendar_NativeControlLoaded;

            this.pageMain.BackgroundColor = this._objTheme.MainBackgroundColor;
            this.ctlCalendar.DayNameCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.MainBackgroundColor,
                TextColor = this._objTheme.MainTextColor
            };

            this.ctlCalendar.TitleCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.MainBackgroundColor,
                TextColor = this._objTheme.MainTextColor
            };

            this.ctlCalendar.OtherMonthCellStyle = new Telerik.XamarinForms.Input.CalendarCellStyle()
            {
                BackgroundColor = this._objTheme.OtherMonthBackgroundColor,
                TextColor = this._objTheme.OtherMonthTextColor
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
                this.ctlCalendar.GridLinesDisplayMode = Telerik.XamarinForms.Common.DisplayMode.Show;
                this.ctlCalendar.GridLinesWidth = 1.0;
            }
            else
            {
                this.ctlCalendar.GridLinesColor = this._objTheme.GridLinesColor;
            }

            this.lblBookmarkContent.TextColor = this._objTheme.NotesTextColor;

            this.grdDrawer.BackgroundColor = this._objTheme.DrawerBackgroundColor;

            this.lvMenu.SelectedItemStyle.BackgroundColor = this._objTheme.SelectedItemColor;

            this.Appearing += this.MainPage_Appearing;

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyleIOS;
            }
            else
            {
                this.ctlCalendar.SetStyleForCell = this.EvaluateCellStyle;
            }

            AppHelper.ReadAllHolidays();

            this.InitControls();
        }

        /// <summary>
        /// Closes the drawer, then pushes the page whose title matches the tapped item. The
        /// compared strings must equal those InitControls puts in the menu; an item with any other
        /// title only closes the drawer.
        /// </summary>
        private async void LvMenu_ItemTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            if (e.Item != null)
            {
                this.drawer.IsOpen = false;

                if (((MenuItemInfo)e.Item).Title == "Праздники и посты")
                {
                    await this.Navigation.PushAsync(new GreatHolidayPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "Общий список икон")
                {
                    await this.Navigation.PushAsync(new IconsListPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "Поиск")
                {
                    await this.Navigation.PushAsync(new SearchPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "Молитвослов")
                {
                    await this.Navigation.PushAsync(new PrayersListPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "Псалтирь")
                {
                    await this.Navigation.PushAsync(new PsalmsListPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "Настройки")
                {
                    await this.Navigation.PushAsync(new SettingsPage());
                }
                else if (((MenuItemInfo)e.Item).Title == "О приложении")
                {
                    await this.Navigation.PushAsync(new AboutPage());
                }
            }
        }

        private void CtlCalendar_SelectionChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> e)
        {
            // NewValue is null when the selection is cleared, including the iOS null-then-restore
            // step. The details are left as they were.
            if (e.NewValue == null)
            {
                this._isDisplayIcon = false;
                return;
            }

            // The time part is dropped so the date matches the month dictionary keys and the note
            // key strings.
            this._dtCurrentDate = ((DateTime)e.NewValue).Date;
            this.FillDetailsView();
            this._isDisplayIcon = true;
        }

        /// <summary>
        /// Shows title, subtitle, content and note for _dtCurrentDate. Only the first element
        /// returned by GetHolidayDetails is used, for both icon ids and all three labels.
        /// </summary>
        private void FillDetailsView()
        {
            // Lazy load for a selection that arrives before any month load. FillCalendar loads the
            // month of the calendar's DisplayDate, which is not necessarily the month of
            // _dtCurrentDate.
            if (this._dicCurrentMonthData == null)
            {
                this.FillCalendar();
            }

            var lstHolidayResults = AppHelper.GetHolidayDetails(this._dtCurrentDate, this._dicCurrentMonthData);
            this._dayIconId = lstHolidayResults[0].IconId;
            this._dayHolidayIconId = lstHolidayResults[0].IconHolidayId;

            this.lblTitle.FormattedText = AppHelper.GetHolidayContentInfo(lstHolidayResults[0].Title, this._objTheme);
            this.lblTitleContent.FormattedText = AppHelper.GetHolidayContentInfo(lstHolidayResults[0].TitleContent, this._objTheme);

            // An empty subtitle hides its label so it takes no space in the details layout.
            if (this.lblTitleContent.FormattedText.ToString() == "")
            {
                this.lblTitleContent.IsVisible = false;
            }
            else
            {
                this.lblTitleContent.IsVisible = true;
            }

            this.lblContent.FormattedText = AppHelper.GetHolidayContentInfo(lstHolidayResults[0].Content, this._objTheme);

            // Cleared first so a day with no note, or a lookup that throws, shows no note left
            // over from the previous day.
            this.lblBookmarkContent.Text = "";
            try
            {
                Dictionary<string, string> dicBookmarksData = this._dicBookmarksData;

                // The cached notes cover only _monthBookmark. A selected day from another month,
                // such as an adjacent-month cell, reads that month's notes into the local variable
                // and leaves the cache untouched.
                if (this._monthBookmark != this._dtCurrentDate.Month)
                {
                    BookmarkManager bManager = new BookmarkManager();
                    dicBookmarksData = bManager.GetBookmarksByMonth(this._dtCurrentDate.Month);
                }

                if (dicBookmarksData != null && dicBookmarksData.Count > 0)
                {
                    string sBookmark = "";

                    // The yearly key is tried before the dated one. For the fifth of March,
                    // "05.03" is looked up before "05.03" followed by the year, so a yearly note
                    // is shown instead of a dated note on the same day.
                    if (dicBookmarksData.TryGetValue(this._dtCurrentDate.ToString("dd.MM"), out sBookmark))
                    {
                        this.lblBookmarkContent.Text = sBookmark;
                    }
                    else if (dicBookmarksData.TryGetValue(this._dtCurrentDate.ToString("dd.MM.yyyy"), out sBookmark))
                    {
                        this.lblBookmarkContent.Text = sBookmark;
                    }
                }
            }
            catch
            {

            }

            // Resets the details scroll to the top without animation, so each newly shown day
            // starts from its beginning.
            try
            {
                this.svDetails.ScrollToAsync(0, 0, false);
            }
            catch
            {

            }
        }

        private void CtlCalendar_NativeControlLoaded(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles month navigation. _dtCurrentDate moves to the new display date and FillCalendar
        /// reloads notes, day data, fasts and the memorial day for that month. The labels are not
        /// refilled here, except through the iOS reselect below, which sets _dtCurrentDate back to
        /// the selected day and reruns FillDetailsView.
        /// </summary>
        private void CtlCalendar_DisplayDateChanged(object sender, Telerik.XamarinForms.Common.ValueChangedEventArgs<object> e)
        {
            this._dtCurrentDate = ((DateTime)e.NewValue).Date;

            this.FillCalendar();

            if (Device.RuntimePlatform == Device.iOS)
            {
                DateTime? dtSelectedDate = this.ctlCalendar.SelectedDate;
                this.ctlCalendar.SelectedDate = null;
                this.ctlCalendar.SelectedDate = dtSelectedDate;
            }

            try
            {
                this.svDetails.ScrollToAsync(0, 0, false);
            }
            catch
            {

            }

            // Set after the iOS reselect, which would otherwise have left it true.
            this._isDisplayIcon = false;
        }

        /// <summary>
        /// Non-iOS cell colouring. Only current-month day cells found in _dicCurrentMonthData get a
        /// style; every other cell returns null. The rules run in order and a later match
        /// overwrites the text colour. For example, a great feast on a Sunday first gets the Sunday
        /// text colour, then white text on a coloured background from IsGreat.
        /// </summary>
        private Telerik.XamarinForms.Input.CalendarCellStyle EvaluateCellStyle(Telerik.XamarinForms.Input.CalendarCell cell)
        {
            Telerik.XamarinForms.Input.CalendarCellStyle result = new Telerik.XamarinForms.Input.CalendarCellStyle();
            var cvt = new ColorTypeConverter();
            bool isStyleSet = false;
            // While _dicCurrentMonthData is null, before the first month load, every cell returns
            // null.
            if (cell is Telerik.XamarinForms.Input.CalendarDayCell dateCell && dateCell.IsFromCurrentMonth && this._dicCurrentMonthData != null)
            {
                if (this._dicCurrentMonthData.ContainsKey(dateCell.Date))
                {
                    var item = this._dicCurrentMonthData[dateCell.Date];

                    // Only the second phrase is compared lower-cased; the first must match its
                    // exact case.
                    if (item.Content.Contains("Святки, поста нет") || item.Content.ToLower().Contains("сплошная седмица"))
                    {
                        // Sundays skip the green text here; the Sunday rule below sets their
                        // colour.
                        if (dateCell.Date.DayOfWeek != DayOfWeek.Sunday)
                        {
                            result.TextColor = Color.Green;
                            result.BackgroundColor = this._objTheme.MainBackgroundColor;
                            isStyleSet = true;
                        }
                    }

                    // _dicMainPosts is loaded in the same FillCalendar call as
                    // _dicCurrentMonthData. Only the first key that prefixes the content applies,
                    // because of the break.
                    foreach (var mpItem in this._dicMainPosts)
                    {
                        if (item.Content.StartsWith(mpItem.Key))
                        {
                            result.BackgroundColor = this._objTheme.MainBackgroundColor;
                            result.TextColor = this._objTheme.PostColor;
                            isStyleSet = true;
                            break;
                        }
                    }

                    // Memorial days match on listed title or content phrases, or on the date
                    // computed into _dtDimMemoryDay for the displayed year.
                    if (item.Title.Contains("Вселенская родительская") ||
                        item.Content.Contains("Великий пост. Суббота Родительская.") ||
                        item.Title.Contains("Радоница, поминовение усопших") ||
                        item.Title.Contains("Троицкая родительская суббота") ||
                        dateCell.Date == this._dtDimMemoryDay)
                    {
                        // The sepia theme uses a different orange from the other themes.
                        result.TextColor = this._objTheme.Id == (int)GlobalConstants.AppThemes.Brown ?
                                        Color.FromHex("#FF7802") : (Color)cvt.ConvertFromInvariantString("#ff9900");
                        result.BackgroundColor = this._objTheme.MainBackgroundColor;
                        isStyleSet = true;
                    }

                    if (dateCell.Date.DayOfWeek == DayOfWeek.Sunday)
                    {
                        result.TextColor = (Color)cvt.ConvertFromInvariantString("#e51400");
                        result.BackgroundColor = this._objTheme.MainBackgroundColor;
                        isStyleSet = true;
                    }

                    // Checked last, so a great feast overrides every earlier rule and sets both
                    // text and background.
                    if (item.IsGreat)
                    {
                        result.TextColor = Color.White;
                        result.BackgroundColor = (Color)cvt.ConvertFromInvariantString("#e51400");
                        isStyleSet = true;
                    }

                    // A day that is in the data but matches no rule gets the theme's plain colours
                    // instead of null.
                    if (isStyleSet == true)
                    {
                        return result;
                    }

                    return new Telerik.XamarinForms.Input.CalendarCellStyle()
                    {
                        BackgroundColor = this._objTheme.MainBackgroundColor,
                        TextColor = this._objTheme.MainTextColor
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// This is the iOS version of the same precedence. It differs in three ways: it loads its
        /// own month data on demand, the light theme leaves the background unset, and it never
        /// returns null.
        /// </summary>
        private Telerik.XamarinForms.Input.CalendarCellStyle EvaluateCellStyleIOS(Telerik.XamarinForms.Input.CalendarCell cell)
        {
            Telerik.XamarinForms.Input.CalendarCellStyle result = new Telerik.XamarinForms.Input.CalendarCellStyle();
            var cvt = new ColorTypeConverter();
            bool isStyleSet = false;
            if (cell is Telerik.XamarinForms.Input.CalendarDayCell dateCell && dateCell.IsFromCurrentMonth)
            {
                // The month to load comes from the cell's own date, so a missing date reloads that
                // month. When the calendar moves from March to April, the first April cell drawn
                // misses and loads April, and the rest of the April cells are then found.
                if (this._dicColorizedMonthData == null || !this._dicColorizedMonthData.ContainsKey(dateCell.Date))
                {
                    this._dicColorizedMonthData = AppHelper.GetDaysInfo(dateCell.Date.Year, dateCell.Date.Month);
                }

                var item = this._dicColorizedMonthData[dateCell.Date];

                if (item.Content.Contains("Святки, поста нет") || item.Content.ToLower().Contains("сплошная седмица"))
                {
                    if (dateCell.Date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        // With the light theme the background is left unset in every rule, so the
                        // native cell background and selection stay visible.
                        if (this._objTheme.Id != (int)GlobalConstants.AppThemes.Light)
                        {
                            result.BackgroundColor = this._objTheme.MainBackgroundColor;
                        }

                        result.TextColor = Color.Green;
                        isStyleSet = true;
                    }
                }

                // _dicMainPosts still comes from FillCalendar, not from this method's own month
                // load.
                foreach (var mpItem in this._dicMainPosts)
                {
                    if (item.Content.StartsWith(mpItem.Key))
                    {
                        if (this._objTheme.Id != (int)GlobalConstants.AppThemes.Light)
                        {
                            result.BackgroundColor = this._objTheme.MainBackgroundColor;
                        }

                        result.TextColor = this._objTheme.PostColor;
                        isStyleSet = true;
                        break;
                    }
                }

                if (item.Title.Contains("Вселенская родительская") ||
                    item.Content.Contains("Великий пост. Суббота Родительская.") ||
                    item.Title.Contains("Радоница, поминовение усопших") ||
                    item.Title.Contains("Троицкая родительская суббота") ||
                    dateCell.Date == this._dtDimMemoryDay)
                {
                    if (this._objTheme.Id != (int)GlobalConstants.AppThemes.Light)
                    {
                        result.BackgroundColor = this._objTheme.MainBackgroundColor;
                    }

                    // Same memorial colour choice as EvaluateCellStyle: the Brown theme id selects
                    // one value, all others the converted string.
                    result.TextColor = this._objTheme.Id == (int)GlobalConstants.AppThemes.Brown ?
                                    Color.FromHex("#FF7802") : (Color)cvt.ConvertFromInvariantString("#ff9900");
                    isStyleSet = true;
                }

                if (dateCell.Date.DayOfWeek == DayOfWeek.Sunday)
                {
                    if (this._objTheme.Id != (int)GlobalConstants.AppThemes.Light)
                    {
                        result.BackgroundColor = this._objTheme.MainBackgroundColor;
                    }

                    result.TextColor = (Color)cvt.ConvertFromInvariantString("#e51400");
                    isStyleSet = true;
                }

                // IsGreat keeps its background even when the cell is selected, because the
                // transparent selected-day case below is an else branch of it.
                if (item.IsGreat)
                {
                    result.TextColor = Color.White;
                    result.BackgroundColor = (Color)cvt.ConvertFromInvariantString("#e51400");
                    isStyleSet = true;
                }
                else if (dateCell.IsSelected && this._objTheme.Id == (int)GlobalConstants.AppThemes.Light)
                {
                    result.BackgroundColor = Color.Transparent;
                    isStyleSet = true;
                }

                if (isStyleSet == true)
                {
                    return result;
                }

                // With the light theme an unmatched day falls through to an empty style.
                if (this._objTheme.Id != (int)GlobalConstants.AppThemes.Light)
                {
                    return new Telerik.XamarinForms.Input.CalendarCellStyle()
                    {
                        BackgroundColor = this._objTheme.MainBackgroundColor,
                        TextColor = this._objTheme.MainTextColor
                    };
                }
            }
            else if (cell is Telerik.XamarinForms.Input.CalendarDayCell selectedCell && selectedCell.IsSelected)
            {
                return new Telerik.XamarinForms.Input.CalendarCellStyle();
            }

            return new Telerik.XamarinForms.Input.CalendarCellStyle();
        }

        private void InitControls()
        {
            // These titles are the exact strings LvMenu_ItemTapped compares, so changing one here
            // needs the same change there.
            this.lvMenu.ItemsSource = new List<MenuItemInfo>
            {
                new MenuItemInfo() { Title = "Праздники и посты", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "Общий список икон", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "Поиск", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "Молитвослов", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "Псалтирь", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "Настройки", TextColor = this._objTheme.DrawerTextColor },
                new MenuItemInfo() { Title = "О приложении", TextColor = this._objTheme.DrawerTextColor }
            };

            // Navigation is bounded to the start of 2011 through the end of 2030, set before the
            // first month load.
            this.ctlCalendar.MinDate = new DateTime(2011, 1, 1);
            this.ctlCalendar.MaxDate = new DateTime(2030, 12, 31);

            this.FillCalendar();

            // Only today is selected here; the date-taking constructor has already assigned its
            // own date. Selecting raises SelectionChanged, which fills the details.
            if (this._dtCurrentDate == DateTime.Now.Date)
            {
                this.ctlCalendar.SelectedDate = this._dtCurrentDate;
            }
        }

        /// <summary>
        /// Loads everything for the month of the calendar's DisplayDate, not _dtCurrentDate.
        /// _dicBookmarksData and _monthBookmark are set together so FillDetailsView's cache check
        /// stays consistent.
        /// </summary>
        private void FillCalendar()
        {
            // Taking the bookmarks
            BookmarkManager bookmarkManager = new BookmarkManager();
            this._dicBookmarksData = bookmarkManager.GetBookmarksByMonth(this.ctlCalendar.DisplayDate.Month);
            this._monthBookmark = this.ctlCalendar.DisplayDate.Month;

            this._dicCurrentMonthData = AppHelper.GetDaysInfo(this.ctlCalendar.DisplayDate.Year, this.ctlCalendar.DisplayDate.Month);
            // The memorial date depends only on the year and is recomputed on each month load,
            // including within the same year.
            this._dicMainPosts = AppHelper.GetMainPosts();
            this._dtDimMemoryDay = AppHelper.GetDimitryMemoryDay(this.ctlCalendar.DisplayDate.Year);

            // Note markers: null when the month has no notes, which clears those of a note removed.
            this.ctlCalendar.AppointmentsSource = bookmarkManager.GetBookmarkDatesByMonth(this._dicBookmarksData, this.ctlCalendar.DisplayDate.Month, this.ctlCalendar.DisplayDate.Year, Device.RuntimePlatform == Device.iOS);
            // The appointment indicator style is assigned only on iOS and only when the month has
            // notes. It is not reset afterwards.
            if (this._dicBookmarksData != null && this._dicBookmarksData.Count > 0)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.ctlCalendar.AppointmentsStyle = new Telerik.XamarinForms.Input.CalendarAppointmentsStyle()
                    {
                        AllDayShapesDisplayMode = Telerik.XamarinForms.Input.AllDayDisplayMode.Rectangle,
                        AllDayIndicatorLocation = Telerik.XamarinForms.Common.Location.Top,
                        AllDayIndicatorPadding = new Thickness(9, 2),
                        AllDayIndicatorWidth = 3
                    };
                }
            }
        }

        private void OnMenu_Tapped(object sender, EventArgs e)
        {
            // Toggles the drawer. Menu taps close it themselves in LvMenu_ItemTapped.
            this.drawer.IsOpen = !this.drawer.IsOpen;
        }

        private async void IconPage_Tapped(object sender, EventArgs e)
        {
            // Uses the icon id stored by the last FillDetailsView call.
            await this.Navigation.PushAsync(new IconDayPage(this._dayIconId, false));
        }

        private async void ReadingsPage_Tapped(object sender, EventArgs e)
        {
            DayInfo dayInfo;
            // The cached month holds the day when _dtCurrentDate lies in the displayed month.
            // Otherwise a single-day GetDaysInfo call is made and its result is indexed by the
            // same date.
            if (this._dicCurrentMonthData.ContainsKey(this._dtCurrentDate))
            {
                dayInfo = this._dicCurrentMonthData[this._dtCurrentDate];
            }
            else
            {
                var lstResult = AppHelper.GetDaysInfo(this._dtCurrentDate.Year, this._dtCurrentDate.Month, this._dtCurrentDate.Day);

                dayInfo = lstResult[this._dtCurrentDate];
            }

            await this.Navigation.PushAsync(new TextPage(this._dayIconId, dayInfo, this._dayHolidayIconId));
        }

        private async void btnBookmark_Clicked(object sender, EventArgs e)
        {
            // The notes page gets the current day. On return, the notes shown here are refreshed
            // only by a later selection or month load.
            await this.Navigation.PushAsync(new BookmarkPage(this._dtCurrentDate));
        }
    }
}
