/*
 * Stores the data for one calendar day: its date strings, holiday id, icon id, title, content,
 * search text and a separate title for great holidays.
 */
using Telerik.XamarinForms.Input;

namespace PravCalendar.Helpers
{
    public class DayInfo
    {
        /// <summary>
        /// Copies each argument unchanged into the matching property, in the same order as the
        /// parameters. It does no validation, so null strings and any integer ids are accepted as
        /// given.
        /// </summary>
        public DayInfo(string _DateString, string _OldDateString, int _HolidayId, bool _IsGreat, int _IconId, string _Title, string _Content
                       , string _SearchValue, string _TitleGreat)
        {
            DateString = _DateString;
            OldDateString = _OldDateString;
            HolidayId = _HolidayId;
            IsGreat = _IsGreat;
            IconId = _IconId;
            Title = _Title;
            Content = _Content;
            SearchValue = _SearchValue;
            TitleGreat = _TitleGreat;
        }
        public string DateString { get; set; }
        public string OldDateString { get; set; }
        public int HolidayId { get; set; }
        public bool IsGreat { get; set; }
        public int IconId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string SearchValue { get; set; }
        public string TitleGreat { get; set; }
    }
}
