/*
 * Holds one color theme, identified by Id. It groups System.Drawing colors for the main calendar
 * area, other-month cells, grid lines and posts, the drawer, selected items, the thumb, note text,
 * note editor text and tabs.
 */
using System.Drawing;

namespace PravCalendar.Helpers
{
    /// <summary>
    /// Uses System.Drawing.Color, not Xamarin.Forms.Color, for every property. Consumers in
    /// Xamarin.Forms need to convert these values before using them in views.
    /// </summary>
    public class ThemeInfo
    {
        public int Id { get; set; }
        public Color MainBackgroundColor { get; set; }
        public Color MainTextColor { get; set; }
        /// <summary>
        /// These two colors apply to cells of days from adjacent months, which are styled apart
        /// from the main background and text colors.
        /// </summary>
        public Color OtherMonthBackgroundColor { get; set; }
        public Color OtherMonthTextColor { get; set; }
        public Color GridLinesColor { get; set; }
        public Color PostColor { get; set; }
        public Color TextColor { get; set; }
        public Color NotesTextColor { get; set; }
        public Color DrawerBackgroundColor { get; set; }
        public Color DrawerTextColor { get; set; }
        public Color SelectedItemColor { get; set; }
        public Color ThumbColor { get; set; }
        public Color EditorNotesTextColor { get; set; }
        public Color TabColor { get; set; }
    }
}
