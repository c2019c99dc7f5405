using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuanoBex.Converters
{
    /// <summary>
    /// Hands the view model's carousel items to the carousel one to one, so their positions match
    /// the position indicator's.
    /// </summary>
    public class TipCarouselViewItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
