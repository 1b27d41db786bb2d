/*
 * Drives the app end to end through Phone, with one test per user job. Each test builds a fresh
 * Phone, which wipes notes and settings. It then taps and types by the text the rendered page
 * shows, and asserts on that text, on the current page type, on alerts, and on stored settings or
 * notes. Dialog answers are queued in Phone.Answers before the tap that raises them; with an empty
 * queue, a dialog takes its last button. Many expected strings come from AppHelper and
 * BookmarkManager, so these tests check that pages show what those helpers produce. Tests share
 * static state such as IconServer.Offline and run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Settings;
using PravCalendar.Controls;
using PravCalendar.Helpers;
using Xamarin.Forms;
using Xunit;

namespace PravCalendar.Tests
{
    /// <summary>
    /// One test a job of the app, driven as a person drives it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Indexed by month minus one, so month 4 gives "Апрель". The main page heading is expected
        /// as name, space, year.
        /// </summary>
        private static readonly string[] MonthNames =
        {
            "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь",
            "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь"
        };

        /// <summary>
        /// 12 April 2026, a Sunday, used by several tests as a day with a feast and an icon.
        /// </summary>
        private static readonly DateTime Pascha = new DateTime(2026, 4, 12);

        /// <summary>
        /// Turns app markup into the plain text the page shows. It does this through the same span
        /// builder and current theme the app uses, so page text can be matched against it.
        /// </summary>
        private static string Plain(string markup) => AppHelper.GetHolidayContentInfo(markup, AppHelper.GetThemeInfo()).ToString();

        /// <summary>
        /// First opens the side drawer through its menu image, then taps the menu entry with the
        /// given title.
        /// </summary>
        private static Phone OpenMenuItem(string title) => new Phone().Tap("(image SideDrawer_Menu)").Tap(title);

        [Fact]
        public void StartShowsTodayWithItsDetailsAndNote()
        {
            DateTime today = DateTime.Today;
            // The note is saved before App starts, so the start page already has it. Its key is
            // "dd.MM" with no year, which makes it a yearly note.
            var phone = new Phone(() => new BookmarkManager().SaveBookmarksData(new Dictionary<string, string> { { today.ToString("dd.MM"), "Купить свечи" } }, today.Month));
            DayInfo day = AppHelper.GetDaysInfo(today.Year, today.Month, today.Day)[today];

            string page = phone.Page;
            Assert.Contains(MonthNames[today.Month - 1] + " " + today.Year, page);
            // The old-style date is 13 days earlier, for example 12.04.2026 and 30.03.2026.
            // TrimEnd covers an empty title, which would leave a trailing space.
            Assert.Contains(today.ToString("dd.MM.yyyy") + " (" + today.AddDays(-13).ToString("dd.MM.yyyy") + (" ст.ст.) " + Plain(day.Title)).TrimEnd(), page);
            Assert.Contains(Plain(day.Content), page);
            Assert.Contains(Plain(AppHelper.AllHolidays[day.HolidayId][0]), page);
            Assert.Contains("Купить свечи", page);
            // A day cell with a note ends in " •".
            Assert.EndsWith(" •", phone.Cell(today).FormattedText.ToString());
        }

        [Fact]
        public void PickingADayShowsThatDay()
        {
            var phone = new Phone();
            // Uses the 1st of the month, or the 2nd when today is the 1st, so the tapped day
            // always differs from the day already shown.
            DateTime day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day == 1 ? 2 : 1);

            Label cell = phone.Cell(day);
            // Screen.Tap takes an element number. Here that number is one more than the cell's
            // position in Shown, so numbers count from 1.
            phone.Screen.Tap(phone.Screen.Shown.ToList().IndexOf(cell) + 1);

            Assert.Contains(day.ToString("dd.MM.yyyy") + " (" + day.AddDays(-13).ToString("dd.MM.yyyy") + " ст.ст.)", phone.Page);
        }

        [Fact]
        public void NextAndPreviousMonthShowThatMonthsColoursAndNotes()
        {
            var phone = new Phone(() => new BookmarkManager().SaveBookmarksData(new Dictionary<string, string> { { "12.04.2026", "Пасха" } }, 4));
            // Opens March 2026, then steps forward one month with the next-month button.
            phone.OpenDay(new DateTime(2026, 3, 20)).Tap("[>]");

            Assert.Contains("Апрель 2026", phone.Page);
            // Pascha is drawn in white; RuleTests checks the red frame behind it.
            Assert.Equal(Color.White, phone.Cell(Pascha).TextColor);
            // The cell text is the day number, plus " •" because of the note saved before start.
            Assert.Equal("12 •", phone.Cell(Pascha).FormattedText.ToString());

            // Two steps back from April reach February.
            phone.Tap("[<]").Tap("[<]");
            Assert.Contains("Февраль 2026", phone.Page);
            Assert.Equal(Color.Blue, phone.Cell(new DateTime(2026, 2, 24)).TextColor);
        }

        [Fact]
        public void EyeShowsTheDaysIconOrTheNoConnectionMessage()
        {
            var phone = new Phone().OpenDay(Pascha);
            // Set before the tap, so the icon request gets 404 and the page shows the
            // no-connection image and message.
            IconServer.Offline = true;
            phone.Tap("(image eye)");

            Assert.IsType<IconDayPage>(phone.Current);
            Assert.Contains("(image noconnection)", phone.Page);
            Assert.Contains("Невозможно загрузить изображение", phone.Page);
            Assert.DoesNotContain("Воскресение Христово", phone.Page);

            // Reset here so the second visit loads the icon. Later tests also rely on the server
            // being online.
            IconServer.Offline = false;
            phone.Back().Tap("(image eye)");
            Assert.Contains("Воскресение Христово", phone.Page);
            // The shown image source ends in ".jpg", the path that IconServer answered with 200.
            Assert.Contains(".jpg)", phone.Page);
            Assert.DoesNotContain("Невозможно загрузить изображение", phone.Page);
        }

        [Fact]
        public void BookShowsLivesReadingsAndHymnsAndRestylesTheText()
        {
            // The book button raises an information alert first. With no queued answer, it takes
            // the last button.
            var phone = new Phone().OpenDay(Pascha).Tap("(image book)");

            Assert.Contains("Информация", phone.Alerts.Single());
            // Compares only the first 10 characters, which is enough to show the right text is on
            // the page.
            Assert.Contains(AppHelper.GetTextContentById(1, 1, "12.04.2026").Substring(0, 10), phone.Page);

            phone.Tap("[btnMenu]");
            Assert.Contains("Ин. 20:19-31", phone.Page);
            Assert.Contains("Жития святых", phone.Page);
            phone.Tap("Ин. 20:19-31");
            Assert.Contains(AppHelper.GetTextReadings("b")["b8"].Substring(0, 10), phone.Page);
            phone.Tap("[btnMenu]").Tap("Тропари дня");
            // A hymn entry holds its title and text separated by '^'. Part 1 is the text shown.
            Assert.Contains(AppHelper.GetTextTropars("t")["t1"].Split('^')[1].Trim().Substring(0, 10), phone.Page);

            // Queued in the order the dialogs open: font size first, then background theme.
            phone.Answers.Enqueue("Крупный");
            phone.Answers.Enqueue("Темный");
            phone.Tap("(image font)").Tap("(image sun)");
            var text = phone.Shown<LineSpacingLabel>().Last();
            // "Крупный" gives size 20, the value GetFontSize(3, false) returns in RuleTests.
            Assert.Equal(20, text.FontSize);
            Assert.Equal((Color)Application.Current.Resources["LightTextColor"], text.TextColor);
            // The dark background is set on the label's grandparent, not on the label itself.
            Assert.Equal(Color.FromHex("#121212"), ((VisualElement)text.Parent.Parent).BackgroundColor);
        }

        [Fact]
        public void NoteIsWrittenChangedAndRemoved()
        {
            var day = new DateTime(2026, 4, 10);
            // The note page's heading writes the day out in words.
            var phone = new Phone().OpenDay(day).Tap("[btnBookmark]");
            Assert.Contains("10 апреля 2026 г.", phone.Page);

            // Entries are found by their placeholder text, and choices and buttons by their
            // bracketed labels. "Каждый год" saves under the yearless key "10.04", as the last
            // assert shows.
            phone.Type("{Текст заметки}", "Позвонить маме").Tap("[Каждый год]").Tap("[Сохранить]");
            Assert.IsType<MainPage>(phone.Current);
            Assert.Contains("Позвонить маме", phone.Page);
            Assert.Equal("10 •", phone.Cell(day).FormattedText.ToString());
            Assert.Equal("Позвонить маме", new BookmarkManager().GetBookmarksByMonth(4)["10.04"]);

            phone.Tap("[btnBookmark]").Tap("[Только эту дату]").Tap("[Сохранить]");
            // Choosing "only this date" moves the note to the dated key "10.04.2026"; the yearly
            // key is gone.
            Assert.Equal(new[] { "10.04.2026" }, new BookmarkManager().GetBookmarksByMonth(4).Keys);

            // Saving empty text deletes the note. The cell then loses its marker: its
            // FormattedText becomes null.
            phone.Tap("[btnBookmark]").Type("{Позвонить маме}", "").Tap("[Сохранить]");
            Assert.DoesNotContain("Позвонить маме", phone.Page);
            Assert.Null(phone.Cell(day).FormattedText);
            Assert.Empty(new BookmarkManager().GetBookmarksByMonth(4));
        }

        [Fact]
        public void MenuOpensClosesAndEachItemOpensItsPage()
        {
            // The same image opens the drawer, and tapping it again closes it.
            var phone = new Phone().Tap("(image SideDrawer_Menu)");
            Assert.Contains("О приложении", phone.Page);
            phone.Tap("(image SideDrawer_Menu)");
            Assert.DoesNotContain("О приложении", phone.Page);

            var pages = new Dictionary<string, Type>
            {
                { "Праздники и посты", typeof(GreatHolidayPage) },
                { "Общий список икон", typeof(IconsListPage) },
                { "Поиск", typeof(SearchPage) },
                { "Молитвослов", typeof(PrayersListPage) },
                { "Псалтирь", typeof(PsalmsListPage) },
                { "Настройки", typeof(SettingsPage) },
                { "О приложении", typeof(AboutPage) }
            };
            foreach (var item in pages)
            {
                // The drawer is opened again on each pass. After Back, the title must be gone,
                // which shows the drawer closed when navigating.
                phone.Tap("(image SideDrawer_Menu)").Tap(item.Key);
                Assert.IsType(item.Value, phone.Current);
                phone.Back();
                Assert.DoesNotContain(item.Key, phone.Page);
            }
        }

        [Fact]
        public void FeastsAndFastsListTheYearAndOpenTheCalendar()
        {
            var phone = OpenMenuItem("Праздники и посты");
            // The list shows the current year. Expected values exist for 2026 and otherwise for
            // 2027, so in any other year these asserts fail.
            bool is2026 = DateTime.Today.Year == 2026;

            string page = phone.Page;
            // Find returns element numbers, so "Пасха" must be the element right after its date.
            Assert.Equal(phone.Find(is2026 ? "12 апр" : "2 мая") + 1, phone.Find("Пасха"));
            Assert.Contains(is2026 ? "23 февраля - 11 апреля" : "15 марта - 1 мая", page);
            // Nine days after Pascha: 12+9 gives 21 April, and 2 May + 9 gives 11 May. The "\n"
            // makes the date the end of its line.
            Assert.Contains(is2026 ? "21 апреля\n" : "11 мая\n", page);
            Assert.Contains("28 ноября - 6 января", page);
            // Pascha and the six days after it.
            Assert.Contains(is2026 ? "12 апреля - 18 апреля" : "2 мая - 8 мая", page);

            phone.Tap("Пасха");
            Assert.IsType<MainPage>(phone.Current);
            Assert.Contains(is2026 ? "12.04.2026 (30.03.2026 ст.ст.)" : "02.05.2027 (19.04.2027 ст.ст.)", phone.Page);
        }

        [Fact]
        public void IconsAreSortedFilteredAndLeadToTheirDays()
        {
            var phone = OpenMenuItem("Общий список икон");
            var titles = phone.Shown<Label>().Select(l => l.Text).ToList();
            // Titles must already be in the order OrderBy gives them, which uses the current
            // culture's string comparison.
            Assert.Equal(titles.OrderBy(t => t), titles);
            Assert.Contains("Николай Чудотворец", titles);

            // "{}" matches the empty search entry exactly. Filtering on "нико" leaves a single
            // icon.
            phone.Type("{}", "нико");
            Assert.Equal(new[] { "Николай Чудотворец" }, phone.Shown<Label>().Select(l => l.Text));

            phone.Tap("Николай Чудотворец");
            Assert.IsType<IconDayPage>(phone.Current);
            // With 13 days difference, 19.12 in the new style matches 06.12 in the old style, as
            // asserted below.
            string day = "19.12." + DateTime.Today.Year;
            // This answers the date dialog that the date image opens; the chosen day then shows in
            // the confirmation alert.
            phone.Answers.Enqueue(day);
            phone.Tap("(image date)");
            Assert.Contains(day, phone.Alerts.Single());
            Assert.IsType<MainPage>(phone.Current);
            Assert.Contains(day + " (06.12." + DateTime.Today.Year + " ст.ст.)", phone.Page);
        }

        [Fact]
        public void SearchFindsDaysHoldingEveryWord()
        {
            var phone = OpenMenuItem("Поиск");
            // The year entry starts at the current year.
            Assert.Contains("<Год: " + DateTime.Today.Year + ">", phone.Page);

            // Both words must occur in a day for it to be found. Pascha 2027 falls on 2 May.
            phone.Type("<Год", "2027").Type("{Ключевые слова}", "пасха воскресение").Tap("[btnSearch]");
            Assert.Contains("02.05.2027 (19.04.2027 ст.ст.) Пасха", phone.Page);
            Assert.Empty(phone.Alerts);

            // "троица" does not occur with "пасха" in any day, so the search alerts and clears the
            // old result.
            phone.Type("{пасха", "пасха троица").Tap("[btnSearch]");
            Assert.Contains("Ничего не найдено", phone.Alerts.Single());
            Assert.DoesNotContain("02.05.2027", phone.Page);

            // The new "пасха" search finds Pascha again without an alert. A blank query adds no
            // alert and keeps the list, so the only alert is still the earlier one.
            phone.Type("{пасха", "пасха").Tap("[btnSearch]").Type("{пасха", "   ").Tap("[btnSearch]");
            Assert.Single(phone.Alerts);
            phone.Tap("02.05.2027");
            Assert.IsType<MainPage>(phone.Current);
            Assert.Contains("Май 2027", phone.Page);
            Assert.Contains("02.05.2027 (19.04.2027 ст.ст.) Пасха", phone.Page);
        }

        [Fact]
        public void PrayersOpenWithSectionsChurchSlavonicAndFontSize()
        {
            var phone = OpenMenuItem("Молитвослов").Tap("Молитвы утренние");
            Assert.IsType<TextFastPage>(phone.Current);
            Assert.Contains("Начало молитв Восстав", phone.Page);

            phone.Tap("[btnMenu]").Tap("Трисвятое");
            // The section menu scrolls or jumps so that the first shown label starts with the
            // chosen section.
            Assert.StartsWith("Трисвятое", phone.Shown<Label>().First().FormattedText.ToString());

            phone.Answers.Enqueue("Крупный");
            phone.Tap("(image font)");
            Assert.Equal(20, phone.Shown<LineSpacingLabel>().First().FontSize);

            // Church Slavonic changes the spelling and raises the size from 20 to 28, as
            // GetFontSize(3, true) gives.
            phone.Tap("[Ц]");
            Assert.Contains("Начало молитвъ", phone.Page);
            Assert.Equal(28, phone.Shown<LineSpacingLabel>().First().FontSize);

            phone.Back().Tap("Молитвы перед началом");
            // This prayer opens in TextPage rather than TextFastPage.
            Assert.IsType<TextPage>(phone.Current);
            Assert.Contains("Перед началом дела Благослови, Господи", phone.Page);
        }

        [Fact]
        public void PsalmsOpenTheirText()
        {
            var phone = OpenMenuItem("Псалтирь").Tap("Псалом 22");

            Assert.IsType<TextFastPage>(phone.Current);
            Assert.Contains("Господь — Пастырь мой", phone.Page);
        }

        [Fact]
        public void SettingsAreSavedAndTheCalendarTakesTheTheme()
        {
            var phone = OpenMenuItem("Настройки");
            string cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ImageCache");
            // The cache folder is created so that the clear action can be seen to delete it.
            Directory.CreateDirectory(cache);

            // "На завтра" stores WidgetDateMode 2 and asks the widget to update. The switch stores
            // SendNotifies 0. "Сепия" stores TextBackgroundTheme 2.
            phone.Tap("[На завтра]").Tap("(switch on)").Tap("[Сепия]");
            Assert.Equal(2, CrossSettings.Current.GetValueOrDefault("WidgetDateMode", 0));
            Assert.Contains("Widget: asked to update", phone.Output.ToString());
            Assert.Equal(0, CrossSettings.Current.GetValueOrDefault("SendNotifies", 1));
            Assert.Equal(2, CrossSettings.Current.GetValueOrDefault("TextBackgroundTheme", 0));

            // Choosing the dark app theme also switches the text background to 3.
            phone.Tap("[Темная]");
            Assert.Equal(2, CrossSettings.Current.GetValueOrDefault("CurrentTheme", 0));
            Assert.Equal(3, CrossSettings.Current.GetValueOrDefault("TextBackgroundTheme", 0));

            phone.Tap("Очистить кэш изображений");
            Assert.Contains("Кэш изображений очищен", phone.Alerts.Single());
            Assert.False(Directory.Exists(cache));

            phone.Back();
            // Going back to the calendar shows the dark background, #121212.
            Assert.Equal(Color.FromHex("#121212"), ((ContentPage)phone.Current).Content.BackgroundColor);
        }

        [Fact]
        public void AboutShowsTheApp()
        {
            var phone = OpenMenuItem("О приложении");

            Assert.IsType<AboutPage>(phone.Current);
            Assert.Contains("Православный церковный календарь", phone.Page);
        }
    }
}
