/*
 * A popup page that sets the item template for its detail list after loading its XAML, and keeps a
 * shared static flag raised while the popup is shown.
 */
using SyvoLio.Utility;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace SyvoLio.Views.Popup
{
    public partial class RGPopupPage : PopupPage
    {
        public RGPopupPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates detailStack.
            BindableLayout.SetItemTemplate(detailStack, CreateDetailTemplate());
        }
        protected override void OnAppearing()
        {
            ExtensionUtility.isPopupOpen = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This clears the flag set in OnAppearing.
            ExtensionUtility.isPopupOpen = false;
            base.OnDisappearing();
        }
    }
}
