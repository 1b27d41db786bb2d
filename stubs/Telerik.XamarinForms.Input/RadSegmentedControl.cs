// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using System;
using System.Collections;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    // One Button per item in a single-row Grid; clicking a segment selects it.
    public class RadSegmentedControl : ContentView
    {
        private readonly Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
        private IEnumerable itemsSource;
        private int selectedIndex = -1;
        private Color textColor = Color.Default;
        private Color backgroundColor = Color.Default;
        private Color selectedTextColor = Color.Default;
        private Color selectedBackgroundColor = Color.Default;

        public RadSegmentedControl()
        {
            Content = grid;
        }

        public event EventHandler<ValueChangedEventArgs<int>> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Rebuild();
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value == selectedIndex)
                {
                    return;
                }

                int previous = selectedIndex;
                selectedIndex = value;
                Paint();
                SelectionChanged?.Invoke(this, new ValueChangedEventArgs<int>(previous, value));
            }
        }

        public Color SegmentTextColor { get => textColor; set => Paint(ref textColor, value); }

        public Color SegmentBackgroundColor { get => backgroundColor; set => Paint(ref backgroundColor, value); }

        public Color SelectedSegmentTextColor { get => selectedTextColor; set => Paint(ref selectedTextColor, value); }

        public Color SelectedSegmentBackgroundColor { get => selectedBackgroundColor; set => Paint(ref selectedBackgroundColor, value); }

        private void Rebuild()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            int count = 0;
            foreach (object item in itemsSource ?? new object[0])
            {
                int index = count++;
                // Every item becomes text through ToString, so an ImageSource item shows as text
                // here, while Telerik's RadSegmentedControl draws image items as pictures.
                var button = new Button { Text = item?.ToString(), CornerRadius = 0, BorderWidth = 1 };
                button.Clicked += (sender, e) => SelectedIndex = index;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(button, index, 0);
            }

            Paint();
        }

        private void Paint(ref Color field, Color value)
        {
            field = value;
            Paint();
        }

        private void Paint()
        {
            for (int i = 0; i < grid.Children.Count; i++)
            {
                var button = (Button)grid.Children[i];
                bool selected = i == selectedIndex;
                button.TextColor = selected ? selectedTextColor : textColor;
                button.BackgroundColor = selected ? selectedBackgroundColor : backgroundColor;
                button.BorderColor = selectedBackgroundColor;
            }
        }
    }
}
