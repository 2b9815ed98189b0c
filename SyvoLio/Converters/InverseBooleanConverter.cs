using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyvoLio.Converters
{
    /// <summary>
    /// Binds to the opposite of a boolean (e.g. a button enabled while not logging in).
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-bool value counts as false and gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack negates the same way, so a two-way binding round-trips.
            return !(value is bool flag && flag);
        }
    }
}
