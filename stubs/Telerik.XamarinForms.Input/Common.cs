// Stand-in for Telerik UI for Xamarin (Telerik.XamarinForms.Input), built from plain Xamarin.Forms views.
using System;

namespace Telerik.XamarinForms.Common
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        internal ValueChangedEventArgs(T previousValue, T newValue)
        {
            PreviousValue = previousValue;
            NewValue = newValue;
        }

        public T PreviousValue { get; }

        public T NewValue { get; }
    }

    public enum DisplayMode
    {
        Show,
        Hide
    }

    public enum Location
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
