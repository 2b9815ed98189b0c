/*
 * Turns an account detail value into display text by its runtime type: null becomes empty, numbers
 * go through FormatAmount, dates use a fixed MM/dd/yyyy pattern, and anything else uses its own
 * ToString. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using SyvoLio.Resources;
using Xamarin.Forms;

namespace SyvoLio.Converters
{
    /// <summary>
    /// Shows an account detail value by its type: amounts as dollars (negative ones in brackets), dates as MM/dd/yyyy, anything else as text.
    /// </summary>
    public class TypeCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case decimal amount:
                    return FormatAmount(amount);
                // The explicit double or float to decimal cast throws OverflowException for NaN,
                // infinity or values beyond decimal's range.
                case double amount:
                    return FormatAmount((decimal)amount);
                case float amount:
                    return FormatAmount((decimal)amount);
                case int amount:
                    return FormatAmount(amount);
                case long amount:
                    return FormatAmount(amount);
                case DateTime date:
                    // The invariant culture keeps '/' as the separator whatever the device
                    // culture.
                    return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Example: -1234.567 becomes 1234.57 after Abs and Round, is formatted with the current
        /// culture's N pattern, prefixed by the dollar symbol resource, then wrapped in brackets
        /// because the input was negative.
        /// </summary>
        static string FormatAmount(decimal amount)
        {
            var text = AppResources.Dollar_symbol + string.Format("{0:N}", Math.Round(Math.Abs(amount), 2));
            return amount < 0 ? "(" + text + ")" : text;
        }
    }
}
