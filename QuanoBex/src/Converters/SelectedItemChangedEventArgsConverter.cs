/*
 * Turns the arguments of a list's selection-changed event into the newly selected item for a
 * binding; only one-way conversion works, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuanoBex.Converters
{
    public class SelectedItemChangedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SelectedItemChangedEventArgs selectedItemChangedEventArgs = value as SelectedItemChangedEventArgs;
            // Null or any other type throws instead of yielding null.
            if (!(value is SelectedItemChangedEventArgs))
            {
                throw new ArgumentException("Expected SelectedItemChangedEventArgs as value", "value");
            }

            return selectedItemChangedEventArgs.SelectedItem;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
