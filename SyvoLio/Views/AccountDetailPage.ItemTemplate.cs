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
            return new DataTemplate(() =>
            {
                var view_0 = new PancakeView
                {
                    Padding = new Thickness(10)
                };
                view_0.SetDynamicResource(VisualElement.StyleProperty, "pancakeViewStyle");
                var view = new Label();
                view.SetBinding(Label.TextProperty, new Binding());
                view.SetDynamicResource(VisualElement.StyleProperty, "TransLabelFontStyle");
                view_0.Content = view;
                return view_0;
            });
        }
    }
}
