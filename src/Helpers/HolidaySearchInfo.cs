/*
 * Extends HolidayInfo with the concrete date of a search hit, a text color and formatted strings
 * for the title, title content and content.
 */
using System;
using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    public class HolidaySearchInfo : HolidayInfo
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Lets the display know whether the holiday has a title content part to show.
        /// </summary>
        public bool IsTitleContentExist { get; set; }
        public FormattedString TitleFormatted { get; set; }
        public FormattedString TitleContentFormatted { get; set; }
        public FormattedString ContentFormatted { get; set; }
        public System.Drawing.Color TextColor { get; set; }
    }
}
