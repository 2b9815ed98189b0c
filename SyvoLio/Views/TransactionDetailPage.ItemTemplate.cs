/*
 * Builds the row template for a transaction list: each cell is a two-column grid showing the claim
 * line id and payment plan name stacked on the left and the paid amount on the right, all
 * data-bound by property name. Styles come from FindStyle, which checks the page's resources
 * before the application's.
 */
using SyvoLio.Models;
using SyvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    public partial class TransactionDetailPage : ContentPage
    {
        private DataTemplate CreateTransactionItemTemplate()
        {
            // The factory lambda runs once per cell, so every cell gets its own grid and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"),
                    HeightRequest = 45d,
                    RowSpacing = 0d,
                    Margin = new Thickness(0d, 3d)
                };
                // Paths are resolved against each cell's BindingContext at runtime, so the row
                // colour comes from the bound item.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "gridBackgroundColor");

                var claimLineLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = FindStyle("PaymentBoldFontStyle"),
                    Margin = new Thickness(20d, 0d, 0d, 0d)
                };
                claimLineLabel.SetBinding(Label.TextProperty, "claimLineId");
                grid.Children.Add(claimLineLabel);

                var planLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(20d, 0d, 0d, 0d),
                    Style = FindStyle("PaymentBoldFontStyle")
                };
                // Row 1 has no explicit RowDefinition, so the grid adds it to stack the plan name
                // under the claim line.
                Grid.SetRow(planLabel, 1);
                planLabel.SetBinding(Label.TextProperty, "paymentPlanName");
                grid.Children.Add(planLabel);

                var amountLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = FindStyle("PaymentBoldFontStyle")
                };
                Grid.SetColumn(amountLabel, 1);
                // Spanning both rows vertically centres the amount against the two left-hand
                // lines.
                Grid.SetRowSpan(amountLabel, 2);
                amountLabel.SetBinding(Label.TextProperty, "claimPaidAmountDisplay");
                grid.Children.Add(amountLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// A page-level style overrides an application style with the same key.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // A key missing here makes the indexer throw, and a non-Style value fails the cast.
            return (Style)Application.Current.Resources[key];
        }
    }
}
