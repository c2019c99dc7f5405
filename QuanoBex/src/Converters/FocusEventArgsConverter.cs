using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuanoBex.Converters
{
    /// <summary>
    /// Converts a focus event of an entry into the entry's text for command binding.
    /// </summary>
    public class FocusEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ((value as FocusEventArgs)?.VisualElement as Entry)?.Text;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
