/*
 * Turns the arguments of a list's ItemTapped event into the tapped item, so a binding receives the
 * item itself; only one-way conversion works.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuanoBex.Converters
{
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ItemTappedEventArgs itemTappedEventArgs = value as ItemTappedEventArgs;
            // Null or any other type throws instead of yielding null.
            if (!(value is ItemTappedEventArgs))
            {
                throw new ArgumentException("Expected ItemTappedEventArgs as value", "value");
            }

            return itemTappedEventArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
