using System;
using System.Globalization;
using Xamarin.Forms;

namespace SyvoLio.Converters
{
    /// <summary>
    /// "true" when the value holds text, "false" when it is null or blank (the spacer rows of the account details).
    /// </summary>
    public class NullValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the strings "true" and "false", not bools. Whitespace-only text counts as
            // empty.
            return string.IsNullOrWhiteSpace(value?.ToString()) ? "false" : "true";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: ConvertBack always throws.
            throw new NotSupportedException();
        }
    }
}
