using System;
using System.Collections.Generic;
using PravCalendar.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PravCalendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkPage : ContentPage
    {
        private DateTime _dtDate;

        /// <summary>
        /// The key the note was read under: "dd.MM" (every year) or "dd.MM.yyyy" (this date only).
        /// </summary>
        private string _loadedKey;

        public BookmarkPage(DateTime date)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            ThemeInfo objTheme = AppHelper.GetThemeInfo();
            grdPage.BackgroundColor = objTheme.MainBackgroundColor;
            lblDate.TextColor = objTheme.TextColor;
            txtNote.TextColor = objTheme.EditorNotesTextColor;

            _dtDate = date;
            lblDate.Text = AppHelper.GetFormattedDate(date);

            // The yearly note is read first, as MainPage shows it first.
            Dictionary<string, string> dicBookmarksData = new BookmarkManager().GetBookmarksByMonth(date.Month);
            scRepeat.ItemsSource = new string[] { "Каждый год", "Только эту дату" };
            if (dicBookmarksData.TryGetValue(date.ToString("dd.MM"), out string sBookmark))
            {
                _loadedKey = date.ToString("dd.MM");
                scRepeat.SelectedIndex = 0;
            }
            else if (dicBookmarksData.TryGetValue(date.ToString("dd.MM.yyyy"), out sBookmark))
            {
                _loadedKey = date.ToString("dd.MM.yyyy");
                scRepeat.SelectedIndex = 1;
            }
            else
            {
                scRepeat.SelectedIndex = 1;
            }

            txtNote.Text = sBookmark;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Writes the note under the chosen key, or removes it when it is empty, and has the
        /// calendar re-read its notes when it appears again.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            BookmarkManager bManager = new BookmarkManager();
            Dictionary<string, string> dicBookmarksData = bManager.GetBookmarksByMonth(_dtDate.Month);
            if (_loadedKey != null)
            {
                dicBookmarksData.Remove(_loadedKey);
            }

            string sNote = (txtNote.Text ?? "").Trim();
            if (sNote != "")
            {
                dicBookmarksData[_dtDate.ToString(scRepeat.SelectedIndex == 0 ? "dd.MM" : "dd.MM.yyyy")] = sNote;
            }

            bManager.SaveBookmarksData(dicBookmarksData, _dtDate.Month);
            AppHelper.isThemeChanged = true;

            await Navigation.PopAsync();
        }
    }
}
