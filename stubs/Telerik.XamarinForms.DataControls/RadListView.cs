// Stand-in for Telerik UI for Xamarin, assembly Telerik.XamarinForms.DataControls: RadListView.
using System;
using System.Collections;
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// A list of rows made from ItemTemplate, one per item, stacked in a StackLayout in a ScrollView.
    /// Each row is the template cell's View with the item as BindingContext and a TapGestureRecognizer.
    /// </summary>
    public class RadListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null, propertyChanged: OnRowsChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null, propertyChanged: OnRowsChanged);

        public static readonly BindableProperty LayoutDefinitionProperty = BindableProperty.Create(
            nameof(LayoutDefinition), typeof(ListViewLinearLayout), typeof(RadListView), null,
            propertyChanged: OnRowsChanged, defaultValueCreator: b => new ListViewLinearLayout());

        /// <summary>
        /// ItemStyle, SelectedItemStyle and PressedItemStyle have no change callback here, so
        /// replacing one leaves existing rows unchanged until ItemsSource, ItemTemplate or
        /// LayoutDefinition changes, whereas Telerik's RadListView restyles its items.
        /// </summary>
        public static readonly BindableProperty ItemStyleProperty = CreateStyleProperty(nameof(ItemStyle));

        public static readonly BindableProperty SelectedItemStyleProperty = CreateStyleProperty(nameof(SelectedItemStyle));

        /// <summary>
        /// PressedItemStyle is never read in this stub, so a pressed row looks like any other,
        /// while Telerik's RadListView applies this style to a row while it is pressed.
        /// </summary>
        public static readonly BindableProperty PressedItemStyleProperty = CreateStyleProperty(nameof(PressedItemStyle));

        private readonly ScrollView scroller = new ScrollView();
        private readonly StackLayout panel = new StackLayout { Spacing = 0 };
        private readonly List<KeyValuePair<object, View>> rows = new List<KeyValuePair<object, View>>();
        private View selectedRow;

        public RadListView()
        {
            scroller.Content = panel;
            Content = scroller;
        }

        public event EventHandler<ItemTapEventArgs> ItemTapped;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ListViewLinearLayout LayoutDefinition
        {
            get => (ListViewLinearLayout)GetValue(LayoutDefinitionProperty);
            set => SetValue(LayoutDefinitionProperty, value);
        }

        public ListViewItemStyle ItemStyle
        {
            get => (ListViewItemStyle)GetValue(ItemStyleProperty);
            set => SetValue(ItemStyleProperty, value);
        }

        public ListViewItemStyle SelectedItemStyle
        {
            get => (ListViewItemStyle)GetValue(SelectedItemStyleProperty);
            set => SetValue(SelectedItemStyleProperty, value);
        }

        public ListViewItemStyle PressedItemStyle
        {
            get => (ListViewItemStyle)GetValue(PressedItemStyleProperty);
            set => SetValue(PressedItemStyleProperty, value);
        }

        /// <summary>Scrolls so that the row of the item is at the top; null scrolls to the start.</summary>
        public void ScrollItemIntoView(object item)
        {
            if (item == null)
            {
                _ = scroller.ScrollToAsync(0, 0, false);
                return;
            }

            foreach (KeyValuePair<object, View> row in rows)
            {
                if (Equals(row.Key, item))
                {
                    _ = scroller.ScrollToAsync(row.Value, ScrollToPosition.Start, false);
                    return;
                }
            }
        }

        private static BindableProperty CreateStyleProperty(string name)
        {
            return BindableProperty.Create(
                name, typeof(ListViewItemStyle), typeof(RadListView), null,
                defaultValueCreator: b => new ListViewItemStyle());
        }

        private static void OnRowsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RadListView)bindable).BuildRows();
        }

        private void BuildRows()
        {
            rows.Clear();
            selectedRow = null;
            panel.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            // Items are read once, when one of the properties above changes: adding to or removing
            // from an ObservableCollection afterwards leaves the rows as they are here, whereas
            // Telerik's RadListView follows collection changes.
            foreach (object item in ItemsSource)
            {
                View row = CreateRow(item);
                if (row != null)
                {
                    rows.Add(new KeyValuePair<object, View>(item, row));
                    panel.Children.Add(row);
                }
            }
        }

        private View CreateRow(object item)
        {
            object content = ItemTemplate.CreateContent();
            View row = content as View;
            if (content is ViewCell cell)
            {
                row = cell.View;
                cell.View = null;
            }

            if (row == null)
            {
                return null;
            }

            row.BindingContext = item;
            if (ItemStyle != null && ItemStyle.BackgroundColor != Color.Default)
            {
                row.BackgroundColor = ItemStyle.BackgroundColor;
            }

            if (LayoutDefinition != null && LayoutDefinition.ItemLength > 0)
            {
                row.HeightRequest = LayoutDefinition.ItemLength;
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OnRowTapped(row, item);
            row.GestureRecognizers.Add(tap);
            return row;
        }

        private void OnRowTapped(View row, object item)
        {
            if (selectedRow != null && ItemStyle != null)
            {
                selectedRow.BackgroundColor = ItemStyle.BackgroundColor;
            }

            selectedRow = row;
            if (SelectedItemStyle != null)
            {
                row.BackgroundColor = SelectedItemStyle.BackgroundColor;
            }

            ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
        }
    }
}
