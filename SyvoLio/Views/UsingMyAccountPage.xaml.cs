/*
 * Xamarin.Forms page that sets a shared static flag in ExtensionUtility to true when it appears
 * and back to false when it disappears, and keeps its iOS content inside the safe area.
 */
using SyvoLio.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsingMyAccountPage : ContentPage
    {
        public UsingMyAccountPage()
        {
            InitializeComponent();
            // Stops iOS notches and system bars from covering the page content.
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnAppearing()
        {
            ExtensionUtility.isMasterPageOpened = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Reset here so the flag does not stay true after the page leaves the screen.
            ExtensionUtility.isMasterPageOpened = false;
            base.OnDisappearing();
        }
    }
}
