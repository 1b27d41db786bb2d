/*
 * Checks the rules the pages rest on, one rule per test, mostly by calling AppHelper and
 * BookmarkManager directly: day cell colours, the choice of text for a feast, markup split into
 * styled spans, yearly and dated notes, RepeaterView templates, the Dimitry Saturday date, and
 * font sizes. Only the colour test drives the screen, through Phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PravCalendar.Controls;
using PravCalendar.Helpers;
using PravCalendar.Host;
using Xamarin.Forms;
using Xunit;

namespace PravCalendar.Tests
{
    /// <summary>
    /// The rules that the pages rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with Phone's reset data
        /// folder and host platform, even one that never uses a Phone.
        /// </summary>
        public RuleTests()
        {
            new Phone();
        }

        [Fact]
        public void CellColoursPutFeastOverSundayOverMemorialOverFastOverFastFree()
        {
            // April 2026 holds Pascha on the 12th, the Sunday after it on the 19th, the 21st, the
            // fast days before Pascha, and fast-free days after it.
            var phone = new Phone().OpenDay(new DateTime(2026, 4, 1));
            Color red = Color.FromHex("#e51400");
            Color orange = Color.FromHex("#ff9900");
            Func<int, int, Color> text = (month, day) => phone.Cell(new DateTime(2026, month, day)).TextColor;

            Assert.Equal(Color.White, text(4, 12));
            Assert.Equal(red, ((Frame)phone.Cell(new DateTime(2026, 4, 12)).Parent).BackgroundColor);
            // 19 April is a Sunday (12+7), so it is red.
            Assert.Equal(red, text(4, 19));
            Assert.Equal(orange, text(4, 21));
            Assert.Equal(Color.Blue, text(4, 1));
            Assert.Equal(Color.Green, text(4, 14));
            Assert.Equal(Color.Black, text(4, 28));

            phone.Tap("[<]");
            // 7 March 2026 is a Saturday in the fast: the orange memorial colour wins over the
            // fast's blue.
            Assert.Equal(orange, text(3, 7));
            // 1 March 2026 is 42 days before Pascha, a Sunday, so its red wins over the fast.
            Assert.Equal(red, text(3, 1));
            phone.Tap("[<]");
            // 22 February 2026 is a Sunday, so red.
            Assert.Equal(red, text(2, 22));
            Assert.Equal(Color.Green, text(2, 17));
        }

        [Fact]
        public void LivesOfIds338And339AreReadFromTheHolidaysIcon()
        {
            // Ids 338 and 339 must give the very same lives text as id 5 for that date and kind,
            // while id 6 gives another.
            string lives = AppHelper.GetTextContentById(5, 5, "07.04.2026");

            Assert.Equal(lives, AppHelper.GetTextContentById(338, 5, "07.04.2026"));
            Assert.Equal(lives, AppHelper.GetTextContentById(339, 5, "07.04.2026"));
            Assert.NotEqual(lives, AppHelper.GetTextContentById(6, 5, "07.04.2026"));
        }

        [Fact]
        public void HolidayMarkupSplitsOnDollarWithBoldAndRedParts()
        {
            var theme = AppHelper.GetThemeInfo();
            // '$' splits the parts. A leading '!' gives bold in the theme's text colour, a leading
            // '^' gives bold red, and no mark gives plain text. The markers are removed from the
            // span text.
            var spans = AppHelper.GetHolidayContentInfo("!Собор$^Праздник$$просто", theme).Spans;

            Assert.Equal(new[] { "Собор", "Праздник", "просто" }, spans.Select(s => s.Text));
            Assert.Equal(FontAttributes.Bold, spans[0].FontAttributes);
            Assert.Equal((Color)theme.TextColor, spans[0].TextColor);
            Assert.Equal(FontAttributes.Bold, spans[1].FontAttributes);
            Assert.Equal(Color.FromHex("#e51400"), spans[1].TextColor);
            Assert.Equal(FontAttributes.None, spans[2].FontAttributes);
            // Null markup gives a text with no spans, not an exception.
            Assert.Empty(AppHelper.GetHolidayContentInfo(null, theme).Spans);
        }

        [Fact]
        public void PrayerMarkupTakesTheFirstCaretBeforeTheAt()
        {
            // Everything before the first '^' becomes one bold span with a space appended; the
            // rest is trimmed. For example, "Молитва^ Отче наш " gives "Молитва " and "Отче наш".
            var bold = AppHelper.GetPrayerContentInfo("Молитва^ Отче наш ", Color.Black, 18).Spans;
            // '@' makes the part before it italic. Here the second span keeps its leading space
            // and loses the trailing one.
            var italic = AppHelper.GetPrayerContentInfo("Глас 1@ Текст ", Color.Black, 18).Spans;
            // When both marks occur, '^' is used and the '@' stays in the bold text, giving "а@б "
            // and "в".
            var both = AppHelper.GetPrayerContentInfo("а@б^в", Color.Black, 18).Spans;

            Assert.Equal(new[] { "Молитва ", "Отче наш" }, bold.Select(s => s.Text));
            Assert.Equal(FontAttributes.Bold, bold[0].FontAttributes);
            Assert.Equal(new[] { "Глас 1", " Текст" }, italic.Select(s => s.Text));
            Assert.Equal(FontAttributes.Italic, italic[0].FontAttributes);
            Assert.Equal(new[] { "а@б ", "в" }, both.Select(s => s.Text));
            Assert.Empty(AppHelper.GetPrayerContentInfo("", Color.Black, 18).Spans);
        }

        [Fact]
        public void YearlyNotesShowInEveryYearAndDatedOnesInTheirYearOnly()
        {
            var manager = new BookmarkManager();
            var notes = new Dictionary<string, string> { { "05.04", "каждый год" }, { "06.04.2026", "один раз" } };

            // The yearless key "05.04" shows in any year; "06.04.2026" shows only in 2026.
            Assert.Equal(new[] { new DateTime(2027, 4, 5) }, manager.GetBookmarkDatesByMonth(notes, 4, 2027, false).Select(d => d.StartDate));
            Assert.Equal(new[] { new DateTime(2026, 4, 5), new DateTime(2026, 4, 6) }, manager.GetBookmarkDatesByMonth(notes, 4, 2026, false).Select(d => d.StartDate).OrderBy(d => d));
            // An empty dictionary gives null, not an empty list.
            Assert.Null(manager.GetBookmarkDatesByMonth(new Dictionary<string, string>(), 4, 2026, false));

            // The second save replaces the first note for the month, long text included, so
            // reading back gives exactly the saved dictionary.
            manager.SaveBookmarksData(new Dictionary<string, string> { { "05.04", new string('x', 500) } }, 4);
            manager.SaveBookmarksData(notes, 4);
            Assert.Equal(notes, manager.GetBookmarksByMonth(4));
            Assert.Empty(manager.GetBookmarksByMonth(5));
        }

        [Fact]
        public void RepeaterViewTakesEachItemsTemplateAndSurvivesANullSource()
        {
            var selector = new ItemSelector
            {
                Bold = new DataTemplate(() => new Label { FontAttributes = FontAttributes.Bold }),
                Plain = new DataTemplate(() => new Label())
            };
            // The selector is consulted for each item, so items get different templates from one
            // ItemTemplate.
            var repeater = new RepeaterView { ItemTemplate = selector, ItemsSource = new[] { "^жирный", "простой" } };

            Assert.Equal(new[] { FontAttributes.Bold, FontAttributes.None }, repeater.Children.Select(v => ((Label)v).FontAttributes));

            // Setting null removes all children, and a later source builds them again.
            repeater.ItemsSource = null;
            Assert.Empty(repeater.Children);
            repeater.ItemsSource = new[] { "простой" };
            Assert.Single(repeater.Children);
        }

        /// <summary>
        /// Gives Bold for strings starting with '^' and Plain for every other string.
        /// </summary>
        private class ItemSelector : DataTemplateSelector
        {
            public DataTemplate Bold { get; set; }

            public DataTemplate Plain { get; set; }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => ((string)item).StartsWith("^") ? Bold : Plain;
        }

        [Fact]
        public void DimitrySaturdayIsTheFirstSaturdayFromTheFirstOfNovember()
        {
            // 1 November 2026 is a Sunday, so the answer is the 7th. The 2027 date is a Monday, so
            // the answer is the 6th. In 2025 the 1st is itself a Saturday.
            Assert.Equal(new DateTime(2026, 11, 7), AppHelper.GetDimitryMemoryDay(2026));
            Assert.Equal(new DateTime(2027, 11, 6), AppHelper.GetDimitryMemoryDay(2027));
            Assert.Equal(new DateTime(2025, 11, 1), AppHelper.GetDimitryMemoryDay(2025));
        }

        [Fact]
        public void FontSizeSettingsShareStandardAndMediumAndChurchSlavonicIsLarger()
        {
            // Settings 1 and 2 both give 18, 3 gives 20, and 0 gives 14. The Church Slavonic flag
            // raises size 3 to 28.
            Assert.Equal(18, AppHelper.GetFontSize(1, false));
            Assert.Equal(18, AppHelper.GetFontSize(2, false));
            Assert.Equal(20, AppHelper.GetFontSize(3, false));
            Assert.Equal(28, AppHelper.GetFontSize(3, true));
            Assert.Equal(14, AppHelper.GetFontSize(0, false));
        }
    }
}
