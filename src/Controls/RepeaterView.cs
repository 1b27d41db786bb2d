/*
 * A StackLayout that turns each item of ItemsSource into a child view built from ItemTemplate, or
 * from the template a DataTemplateSelector picks for that item. Each view gets the item as its
 * BindingContext and a tap recognizer that carries the item. Children are rebuilt only when
 * ItemsSource changes, and LoadItemsSource does nothing while ItemTemplate is null, so
 * ItemTemplate must be set before ItemsSource. A tap writes the item into the two-way
 * SelectedItem, then runs Command with CommandParameter, or else SelectedItemCommand with the
 * item.
 */
using System;
using System.Collections;
using System.Windows.Input;

using Xamarin.Forms;

namespace PravCalendar.Controls
{

    public class RepeaterView : StackLayout
    {

        public static readonly BindableProperty CommandProperty
            = BindableProperty.Create("Command", typeof(ICommand), typeof(RepeaterView), null);

        public static readonly BindableProperty CommandParameterProperty
            = BindableProperty.Create("CommandParameter", typeof(object), typeof(RepeaterView), null);

        public static readonly BindableProperty ItemsSourceProperty
            = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RepeaterView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnItemsSourcePropertyChanged);

        public static readonly BindableProperty ItemTemplateProperty
            = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(RepeaterView),
                propertyChanged: OnItemTemplatePropertyChanged);

        /// <summary>
        /// Two-way, so the item a tap writes here flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty
            = BindableProperty.Create("SelectedItem", typeof(object), typeof(RepeaterView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedItemCommandProperty
            = BindableProperty.Create("SelectedItemCommand", typeof(ICommand), typeof(RepeaterView), null);

        /// <summary>
        /// Set while LoadItemsSource rebuilds the children, so a call made during the rebuild
        /// returns at once instead of clearing and refilling the list a second time.
        /// </summary>
        private bool _isChanging;

        public RepeaterView()
        {
            // Item views sit flush against each other; any gap has to come from the item
            // templates.
            Spacing = 0;
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        public ICommand SelectedItemCommand
        {
            get
            {
                return (ICommand)GetValue(SelectedItemCommandProperty);
            }
            set
            {
                SetValue(SelectedItemCommandProperty, value);
            }
        }

        /// <summary>
        /// Runs on every ItemsSource assignment, including null, and rebuilds all children from
        /// scratch.
        /// </summary>
        static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            repeater.LoadItemsSource();
        }

        static void OnItemTemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            repeater.LoadItemTemplate();
        }

        private void LoadItemTemplate()
        {

        }

        private void LoadItemsSource()
        {
            // With no template nothing can be built, so the current children are left as they are.
            if (ItemTemplate == null)
            {
                return;
            }

            if (_isChanging == true)
            {
                return;
            }

            _isChanging = true;

            // Drops every earlier item view, together with its tap recognizer, before the new ones
            // are added.
            this.Children.Clear();

            View view;
            DataTemplate template = ItemTemplate;
            DataTemplateSelector selector = null;

            // DataTemplateSelector derives from DataTemplate, so the one ItemTemplate property can
            // hold either a plain template or a selector.
            if (template is DataTemplateSelector)
            {
                selector = template as DataTemplateSelector;
            }

            // A null or empty ItemsSource just leaves no children; a selector picks each item's
            // template.
            foreach (var item in ItemsSource ?? new object[0])
            {
                var content = (selector != null ? selector.SelectTemplate(item, this) : template).CreateContent();
                // Content from a ViewCell template is unwrapped to its View, so templates written
                // for a ListView also work here; content must be a View or a ViewCell, because the
                // next line sets a property on the result.
                view = content is ViewCell cell ? cell.View : content as View;
                view.BindingContext = item;
                // The item is put in the recognizer's CommandParameter so the tap handler can
                // recover it from TappedEventArgs.Parameter.
                var gestureRecognizer = new TapGestureRecognizer()
                {
                    CommandParameter = item
                };
                gestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                view.GestureRecognizers.Add(gestureRecognizer);
                Children.Add(view);
            }

            _isChanging = false;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            SelectedItem = ((TappedEventArgs)e).Parameter;
            // Command takes precedence and receives CommandParameter, not the tapped item;
            // SelectedItemCommand runs only when Command is null or cannot execute.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            else if (SelectedItemCommand != null && SelectedItemCommand.CanExecute(SelectedItem))
            {
                SelectedItemCommand.Execute(SelectedItem);
            }
        }
    }
}
