// Stand-in for Telerik UI for Xamarin, assembly Telerik.XamarinForms.DataControls: the ListView helper types.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public enum BorderLocation
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        All
    }

    /// <summary>How rows look; RadListView applies BackgroundColor (the border values are kept only).</summary>
    public class ListViewItemStyle
    {
        public double BorderWidth { get; set; }

        public BorderLocation BorderLocation { get; set; } = BorderLocation.All;

        public Color BorderColor { get; set; } = Color.Default;

        public Color BackgroundColor { get; set; } = Color.Default;
    }

    /// <summary>Rows stacked vertically; ItemLength above 0 is the height of every row.</summary>
    public class ListViewLinearLayout
    {
        public double ItemLength { get; set; } = -1;
    }

    /// <summary>The cell of RadListView.ItemTemplate: its View is the row.</summary>
    [ContentProperty(nameof(View))]
    public class ListViewTemplateCell : ViewCell
    {
    }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
