using SyvoLio.Utility;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views.Popup
{
    public partial class RGPopupPage : PopupPage
    {
        public RGPopupPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            ExtensionUtility.isPopupOpen = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ExtensionUtility.isPopupOpen = false;
            base.OnDisappearing();
        }
    }
}
