/*
 * Shows a required field's label with a red asterisk: each non-null Text assignment is cached in
 * labelText and rebuilt into a two-span FormattedText, and a change of AsteriskPosition rebuilds
 * those spans from the cached text.
 */
using Xamarin.Forms;

namespace SyvoLio.Controls
{
    public enum AsteriskPosition
    {
        Left,
        Right
    }

    /// <summary>
    /// Label of a required field: its text with a red asterisk on the chosen side.
    /// </summary>
    public class RequiredLabel : Label
    {
        /// <summary>
        /// Defaults to Right; the change callback rebuilds the spans so the asterisk moves even
        /// after the text is already set.
        /// </summary>
        public static readonly BindableProperty AsteriskPositionProperty =
            BindableProperty.Create(nameof(AsteriskPosition), typeof(AsteriskPosition), typeof(RequiredLabel), AsteriskPosition.Right,
                propertyChanged: (bindable, oldValue, newValue) => ((RequiredLabel)bindable).UpdateFormattedText());

        public AsteriskPosition AsteriskPosition
        {
            get { return (AsteriskPosition)GetValue(AsteriskPositionProperty); }
            set { SetValue(AsteriskPositionProperty, value); }
        }

        /// <summary>
        /// Last non-null Text, kept so the spans can be rebuilt when only the asterisk side
        /// changes.
        /// </summary>
        string labelText;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Text changes that carry no text are skipped, so the cached text and the built spans
            // survive them.
            if (propertyName == TextProperty.PropertyName && Text != null)
            {
                labelText = Text;
                UpdateFormattedText();
            }
        }

        void UpdateFormattedText()
        {
            // Nothing to build until a Text has arrived; setting AsteriskPosition first is
            // harmless, since the first Text assignment builds the spans.
            if (labelText == null)
                return;

            var text = new Span { Text = labelText };
            // The space sits between asterisk and text on either side: Left gives "* Name", Right
            // gives "Name *".
            var asterisk = new Span { Text = AsteriskPosition == AsteriskPosition.Left ? "* " : " *", TextColor = Color.Red };
            var formattedText = new FormattedString();
            formattedText.Spans.Add(AsteriskPosition == AsteriskPosition.Left ? asterisk : text);
            formattedText.Spans.Add(AsteriskPosition == AsteriskPosition.Left ? text : asterisk);
            FormattedText = formattedText;
        }
    }
}
