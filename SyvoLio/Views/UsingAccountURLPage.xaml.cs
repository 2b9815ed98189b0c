/*
 * Records its own name in the shared ExtensionUtility.currentPageName while shown and clears it on
 * disappearing, so other code can tell this page is in front.
 */
using SyvoLio.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsingAccountURLPage : ContentPage
    {
        public UsingAccountURLPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            ExtensionUtility.currentPageName = nameof(UsingAccountURLPage);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ExtensionUtility.currentPageName = null;
            base.OnDisappearing();
        }
    }
}
