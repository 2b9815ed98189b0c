/*
 * A Xamarin.Forms page that loads its layout from XAML and sets the shared static
 * ExtensionUtility.isMasterPageOpened flag while it is shown.
 */
using SyvoLio.Models;
using SyvoLio.Utility;
using SyvoLio.Utility.CustomControl;
using SyvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static SyvoLio.Utility.Helpers;
using SyvoLio.Services;
using Prism.Navigation;

namespace SyvoLio.Views
{
    public partial class ViewStatementPage : ContentPage
    {
        public ViewStatementPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            ExtensionUtility.isMasterPageOpened = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Clearing the flag here pairs with OnAppearing, so it stays true only while this page
            // is visible.
            ExtensionUtility.isMasterPageOpened = false;
            base.OnDisappearing();
        }
    }
}
