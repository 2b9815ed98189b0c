/*
 * Builds the template for popup detail rows: each item becomes a grid holding one label whose text
 * shows the item's bound Header in bold, a " : " separator, then its bound Value. Colors and fonts
 * come from a lookup that checks the page's resources before the application's.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml.Diagnostics;

namespace SyvoLio.Views.Popup
{
    public partial class RGPopupPage : PopupPage
    {
        private DataTemplate CreateDetailTemplate()
        {
            // The factory runs each time the template is applied, so every item gets its own grid,
            // spans and bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5, 10, 5, 5)
                };
                // Three auto-width columns are defined, but only the label is added, and it lands
                // in column 0 by default.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var headerSpan = new Span
                {
                    TextColor = (Color)FindStaticResource("AppTextColor"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    FontFamily = (string)FindStaticResource("SemiBold")
                };
                headerSpan.SetBinding(Span.TextProperty, "Header");

                var separatorSpan = new Span
                {
                    Text = " : ",
                    TextColor = (Color)FindStaticResource("AppTextColor"),
                    FontSize = 12,
                    FontFamily = (string)FindStaticResource("SemiBold")
                };

                var valueSpan = new Span
                {
                    TextColor = (Color)FindStaticResource("AppTextColor"),
                    FontSize = 12,
                    FontFamily = (string)FindStaticResource("Regular")
                };
                valueSpan.SetBinding(Span.TextProperty, "Value");

                // Span order here is the display order: header, separator, value.
                var formattedText = new FormattedString();
                formattedText.Spans.Add(headerSpan);
                formattedText.Spans.Add(separatorSpan);
                formattedText.Spans.Add(valueSpan);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Start,
                    FormattedText = formattedText
                };

                grid.Children.Add(label);
                return grid;
            });
        }

        /// <summary>
        /// A page-level resource wins over an application-level one with the same key; if neither
        /// has the key, the application dictionary's indexer throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
