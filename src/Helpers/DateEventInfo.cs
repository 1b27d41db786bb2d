/*
 * Implements Telerik's IAppointment so the calendar can show it. BookmarkManager fills it with
 * same-day start and end dates, SeaGreen color, a caller-chosen IsAllDay and IsEventAllDay set to
 * true.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace PravCalendar.Helpers
{
    public class DateEventInfo : IAppointment
    {
        public string Detail { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime StartDate { get; set; }
        public string Title { get; set; }
        public bool IsAllDay { get; set; }
        public bool IsEventAllDay { get; set; }
        public Color Color { get; set; }
    }
}
