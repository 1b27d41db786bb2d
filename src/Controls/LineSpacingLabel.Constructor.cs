/*
 * Declares the parameterless constructor of a partial Label subclass, which just calls the base
 * constructor.
 */
using Xamarin.Forms;

namespace PravCalendar.Controls
{
    public partial class LineSpacingLabel : Label
    {
        public LineSpacingLabel():base()
        {
        }
    }

}
