// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    // A StackLayout of: title (Button "<", Label, Button ">"), day names (Grid of 7 Labels), and a
    // 6x7 Grid of day cells, each a Frame holding a Label, with a TapGestureRecognizer on the Frame.
    public class RadCalendar : ContentView
    {
        private static readonly string[] MonthNames =
        {
            "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь",
            "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь"
        };

        private static readonly string[] DayNames = { "Пн", "Вт", "Ср", "Чт", "Пт", "Сб", "Вс" };
        private static readonly Color SelectionColor = Color.FromRgb(0, 120, 215);

        private readonly StackLayout titleRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly Grid namesRow = new Grid { ColumnSpacing = 0 };
        private readonly Grid cellsGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        private readonly Label title = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly Button previous;
        private readonly Button next;
        private readonly Frame[] cells = new Frame[42];
        private readonly DateTime[] dates = new DateTime[42];
        private DateTime displayDate = DateTime.Today;
        private DateTime? selectedDate;
        private CalendarCellStyle dayNameCellStyle;
        private CalendarCellStyle titleCellStyle;
        private CalendarCellStyle otherMonthCellStyle;
        private Color gridLinesColor = Color.Default;
        private DisplayMode gridLinesDisplayMode = DisplayMode.Show;
        private double gridLinesWidth = 1;
        private DisplayMode dayNamesDisplayMode = DisplayMode.Show;
        private Func<CalendarCell, CalendarCellStyle> setStyleForCell;
        private IEnumerable<IAppointment> appointmentsSource;

        public RadCalendar()
        {
            previous = NavigationButton("<", -1);
            next = NavigationButton(">", 1);
            titleRow.Children.Add(previous);
            titleRow.Children.Add(title);
            titleRow.Children.Add(next);
            for (int i = 0; i < 7; i++)
            {
                namesRow.Children.Add(new Label { Text = DayNames[i], HorizontalTextAlignment = TextAlignment.Center }, i, 0);
            }

            for (int i = 0; i < 42; i++)
            {
                int index = i;
                var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => OnCellTapped(index);
                cells[i] = new Frame { Content = label, Padding = 0, CornerRadius = 0, HasShadow = false };
                cells[i].GestureRecognizers.Add(tap);
                cellsGrid.Children.Add(cells[i], i % 7, i / 7);
            }

            Content = new StackLayout { Spacing = 0, Children = { titleRow, namesRow, cellsGrid } };
            Refresh();
        }

        public event EventHandler<ValueChangedEventArgs<object>> DisplayDateChanged;

        public event EventHandler<ValueChangedEventArgs<object>> SelectionChanged;

        // The cells are ready as soon as the control exists, so there is nothing to report.
        public event EventHandler NativeControlLoaded
        {
            add { }
            remove { }
        }

        public DateTime MinDate { get; set; } = new DateTime(1900, 1, 1);

        public DateTime MaxDate { get; set; } = new DateTime(2100, 12, 31);

        /// <summary>
        /// Kept only: week numbers are never shown in this stub, even with Show, while Telerik's
        /// calendar then adds a column of week numbers.
        /// </summary>
        public DisplayMode WeekNumbersDisplayMode { get; set; } = DisplayMode.Hide;

        public CalendarAppointmentsStyle AppointmentsStyle { get; set; }

        public DateTime DisplayDate
        {
            get => displayDate;
            set
            {
                DateTime old = displayDate;
                displayDate = value;
                if (old.Year != value.Year || old.Month != value.Month)
                {
                    DisplayDateChanged?.Invoke(this, new ValueChangedEventArgs<object>(old, value));
                    Refresh();
                }
            }
        }

        public DateTime? SelectedDate
        {
            get => selectedDate;
            set
            {
                DateTime? old = selectedDate;
                if (old != value)
                {
                    selectedDate = value;
                    SelectionChanged?.Invoke(this, new ValueChangedEventArgs<object>(old, value));
                    Refresh();
                }
            }
        }

        public CalendarCellStyle DayNameCellStyle { get => dayNameCellStyle; set => Update(ref dayNameCellStyle, value); }

        public CalendarCellStyle TitleCellStyle { get => titleCellStyle; set => Update(ref titleCellStyle, value); }

        public CalendarCellStyle OtherMonthCellStyle { get => otherMonthCellStyle; set => Update(ref otherMonthCellStyle, value); }

        public Color GridLinesColor { get => gridLinesColor; set => Update(ref gridLinesColor, value); }

        public DisplayMode GridLinesDisplayMode { get => gridLinesDisplayMode; set => Update(ref gridLinesDisplayMode, value); }

        public double GridLinesWidth { get => gridLinesWidth; set => Update(ref gridLinesWidth, value); }

        public DisplayMode DayNamesDisplayMode { get => dayNamesDisplayMode; set => Update(ref dayNamesDisplayMode, value); }

        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell { get => setStyleForCell; set => Update(ref setStyleForCell, value); }

        public IEnumerable<IAppointment> AppointmentsSource { get => appointmentsSource; set => Update(ref appointmentsSource, value); }

        private static Color Or(Color color, Color fallback) => color.IsDefault ? fallback : color;

        private Button NavigationButton(string text, int months)
        {
            var button = new Button { Text = text, BackgroundColor = Color.Transparent, WidthRequest = 48 };
            button.Clicked += (sender, e) =>
            {
                DateTime first = new DateTime(displayDate.Year, displayDate.Month, 1).AddMonths(months);
                if (first <= MaxDate && first.AddMonths(1) > MinDate)
                {
                    DisplayDate = first;
                }
            };
            return button;
        }

        private void OnCellTapped(int index)
        {
            if (dates[index] >= MinDate.Date && dates[index] <= MaxDate)
            {
                SelectedDate = dates[index];
            }
        }

        private void Update<T>(ref T field, T value)
        {
            field = value;
            Refresh();
        }

        // Draws the displayed month and applies every style.
        private void Refresh()
        {
            var first = new DateTime(displayDate.Year, displayDate.Month, 1);
            DateTime start = first.AddDays(-(((int)first.DayOfWeek + 6) % 7));
            title.Text = MonthNames[first.Month - 1] + " " + first.Year;
            titleRow.BackgroundColor = titleCellStyle?.BackgroundColor ?? Color.Default;
            title.TextColor = previous.TextColor = next.TextColor = titleCellStyle?.TextColor ?? Color.Default;
            namesRow.IsVisible = dayNamesDisplayMode == DisplayMode.Show;
            namesRow.BackgroundColor = dayNameCellStyle?.BackgroundColor ?? Color.Default;
            foreach (Label label in namesRow.Children.OfType<Label>())
            {
                label.TextColor = dayNameCellStyle?.TextColor ?? Color.Default;
            }

            bool lines = gridLinesDisplayMode == DisplayMode.Show;
            cellsGrid.RowSpacing = cellsGrid.ColumnSpacing = lines ? gridLinesWidth : 0;
            cellsGrid.BackgroundColor = lines ? gridLinesColor : Color.Default;
            var markers = new Dictionary<DateTime, Color>();
            // Only an appointment's start day is marked, with a dot in the colour of the first
            // appointment found for that day; Title, Detail, EndDate and IsAllDay are not read,
            // whereas Telerik's calendar shows appointments on every day they span.
            foreach (IAppointment appointment in appointmentsSource ?? Enumerable.Empty<IAppointment>())
            {
                if (appointment != null && !markers.ContainsKey(appointment.StartDate.Date))
                {
                    markers[appointment.StartDate.Date] = appointment.Color;
                }
            }

            for (int i = 0; i < 42; i++)
            {
                DateTime date = dates[i] = start.AddDays(i);
                bool current = date.Month == first.Month;
                bool selected = selectedDate?.Date == date;
                var dayCell = new CalendarDayCell { Date = date, IsFromCurrentMonth = current, IsSelected = selected };
                CalendarCellStyle style = setStyleForCell?.Invoke(dayCell) ?? (current ? null : otherMonthCellStyle);
                var label = (Label)cells[i].Content;
                string day = date.Day.ToString();
                if (markers.TryGetValue(date, out Color color))
                {
                    label.FormattedText = new FormattedString { Spans = { new Span { Text = day }, new Span { Text = " •", TextColor = color } } };
                }
                else
                {
                    label.FormattedText = null;
                    label.Text = day;
                }

                cells[i].BackgroundColor = Or(style?.BackgroundColor ?? Color.Default, Color.White);
                cells[i].BorderColor = selected ? SelectionColor : Color.Default;
                label.TextColor = Or(style?.TextColor ?? Color.Default, current ? Color.Black : Color.Gray);
                label.FontAttributes = selected ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}
