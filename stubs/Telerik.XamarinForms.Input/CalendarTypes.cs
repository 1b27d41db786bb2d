// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using System;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public interface IAppointment
    {
        string Title { get; }

        string Detail { get; }

        DateTime StartDate { get; }

        DateTime EndDate { get; }

        bool IsAllDay { get; }

        Color Color { get; }
    }

    public enum AllDayDisplayMode
    {
        Rectangle,
        Text
    }

    // Color.Default means "use the calendar's default colour".
    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;

        public Color TextColor { get; set; } = Color.Default;
    }

    public class CalendarCell
    {
        internal CalendarCell()
        {
        }
    }

    public class CalendarDayCell : CalendarCell
    {
        public DateTime Date { get; internal set; }

        public bool IsFromCurrentMonth { get; internal set; }

        public bool IsSelected { get; internal set; }
    }

    /// <summary>
    /// These values are only stored, and the calendar in this stub never reads them, while Telerik
    /// uses them to draw all-day appointments.
    /// </summary>
    public class CalendarAppointmentsStyle
    {
        public AllDayDisplayMode AllDayShapesDisplayMode { get; set; }

        public Location AllDayIndicatorLocation { get; set; }

        public Thickness AllDayIndicatorPadding { get; set; }

        public double AllDayIndicatorWidth { get; set; }
    }
}
