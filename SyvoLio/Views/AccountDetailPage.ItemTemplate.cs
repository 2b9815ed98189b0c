/*
 * Builds this page's item template: each bound item becomes a padded PancakeView card around one
 * label, styled through dynamic resource keys.
 */
using SyvoLio.Resources;
using SyvoLio.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailPage : ContentPage
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs for each view created, so every item gets its own card and label.
            return new DataTemplate(() =>
            {
                var card = new PancakeView
                {
                    Padding = new Thickness(10)
                };
                card.SetDynamicResource(VisualElement.StyleProperty, "pancakeViewStyle");
                var label = new Label();
                // An empty Binding targets the whole binding context, so the label shows the item
                // itself as text.
                label.SetBinding(Label.TextProperty, new Binding());
                label.SetDynamicResource(VisualElement.StyleProperty, "TransLabelFontStyle");
                card.Content = label;
                return card;
            });
        }
    }
}
