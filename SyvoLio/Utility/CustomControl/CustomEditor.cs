/*
 * Editor that adds two bool bindable properties, HasRoundedCorner and IsExpandable, so XAML styles
 * and bindings can set them; both default to false, and the class itself only stores them.
 */
using Xamarin.Forms;

namespace SyvoLio.Utility.CustomControl
{
    /// <summary>
    /// Message editor with rounded corners that grows with its text.
    /// </summary>
    public class CustomEditor : Editor
    {
        /// <summary>
        /// Created with BindableProperty.Create, so the value takes part in binding and styling;
        /// the getter casts the stored object back to bool.
        /// </summary>
        public static readonly BindableProperty HasRoundedCornerProperty =
            BindableProperty.Create(nameof(HasRoundedCorner), typeof(bool), typeof(CustomEditor), false);

        public bool HasRoundedCorner
        {
            get { return (bool)GetValue(HasRoundedCornerProperty); }
            set { SetValue(HasRoundedCornerProperty, value); }
        }

        public static readonly BindableProperty IsExpandableProperty =
            BindableProperty.Create(nameof(IsExpandable), typeof(bool), typeof(CustomEditor), false);

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }
    }
}
