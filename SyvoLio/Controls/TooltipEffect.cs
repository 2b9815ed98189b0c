/*
 * Declares attached bindable properties describing a tooltip beside any view: whether it has one,
 * its text, its two colors and the side it appears on. Values are set on a view in markup or code
 * and read back through the static getters, which cast the stored object to the property's type.
 * Only HasTooltip has a setter here.
 */
using Xamarin.Forms;

namespace SyvoLio.Controls
{
    public enum TooltipPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Attached properties of the tooltip shown beside a view (the "what should my receipt include" hint).
    /// </summary>
    public static class TooltipEffect
    {
        /// <summary>
        /// Defaults to false, so a view shows no tooltip unless this is set.
        /// </summary>
        public static readonly BindableProperty HasTooltipProperty =
            BindableProperty.CreateAttached("HasTooltip", typeof(bool), typeof(TooltipEffect), false);

        /// <summary>
        /// Defaults to null, so a view that sets no text returns null from GetText.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.CreateAttached("Text", typeof(string), typeof(TooltipEffect), default(string));

        /// <summary>
        /// Both colors default to default(Color), which is what the getters return for a view that
        /// sets neither.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(TooltipEffect), default(Color));

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(TooltipEffect), default(Color));

        /// <summary>
        /// A view that sets no side gets Bottom.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.CreateAttached("Position", typeof(TooltipPosition), typeof(TooltipEffect), TooltipPosition.Bottom);

        /// <summary>
        /// The getters take any BindableObject and cast the stored value, so they assume it was
        /// stored with the matching type.
        /// </summary>
        public static bool GetHasTooltip(BindableObject view) => (bool)view.GetValue(HasTooltipProperty);

        public static void SetHasTooltip(BindableObject view, bool value) => view.SetValue(HasTooltipProperty, value);

        public static string GetText(BindableObject view) => (string)view.GetValue(TextProperty);

        public static Color GetTextColor(BindableObject view) => (Color)view.GetValue(TextColorProperty);

        public static Color GetBackgroundColor(BindableObject view) => (Color)view.GetValue(BackgroundColorProperty);

        public static TooltipPosition GetPosition(BindableObject view) => (TooltipPosition)view.GetValue(PositionProperty);
    }
}
