using Xamarin.Forms;

namespace SyvoLio.Utility.CustomControl
{
    /// <summary>
    /// Date picker that knows whether the user confirmed a date (OK) or cancelled the dialog.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// Defaults to false, so a new picker counts as having no date set.
        /// </summary>
        public static readonly BindableProperty IsDateSetProperty =
            BindableProperty.Create(nameof(IsDateSet), typeof(bool), typeof(CustomDatePicker), false);

        public bool IsDateSet
        {
            get { return (bool)GetValue(IsDateSetProperty); }
            set { SetValue(IsDateSetProperty, value); }
        }
    }
}
