using Xamarin.Forms;

namespace SyvoLio.Utility.CustomControl
{
    /// <summary>
    /// Picker that shows a placeholder text while nothing is selected.
    /// </summary>
    public class CustomPicker : Picker
    {
        /// <summary>
        /// Defaults to null, so no placeholder text shows unless a page sets one.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomPicker), default(string));

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }
    }
}
