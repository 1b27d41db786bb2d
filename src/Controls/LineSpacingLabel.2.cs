using Xamarin.Forms;

namespace PravCalendar.Controls
{
    public class LineSpacingLabel : Label
    {
        public LineSpacingLabel():base()
        {
        }
        /// <summary>
        /// Plain CLR property, not bindable, so a later change raises no change notification.
        /// </summary>
        public double LineSpacing { get; set; }
    }

}
