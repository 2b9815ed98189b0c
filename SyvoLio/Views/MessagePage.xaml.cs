/*
 * Handles taps on messages in this view by taking the tapped Message from the gesture parameter
 * and passing it to the TabbarPageViewModel binding context for navigation to its detail page.
 */
using System;
using SyvoLio.Models;
using SyvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : ContentView
    {
        public MessagePage()
        {
            InitializeComponent();
        }

        void MessageItemSelected(System.Object sender, System.EventArgs e)
        {
            var tappedEvent = e as TappedEventArgs;
            var message = tappedEvent.Parameter as Message;

            // If the binding context is any other type, the tap is ignored.
            var vm = BindingContext as TabbarPageViewModel;
            if (vm != null)
                vm.NavigateToMessageDetailPage(message);
        }

    }
}
