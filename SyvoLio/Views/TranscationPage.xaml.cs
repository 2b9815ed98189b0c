/*
 * Code-behind for a XAML view that turns a tap on a transaction item into navigation to that
 * item's detail page.
 */
using SyvoLio.Models;
using SyvoLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TranscationPage : ContentView
    {
        public TranscationPage()
        {
            InitializeComponent();
        }

        private void TransactionItemSelected_Tapped(object sender, EventArgs e)
        {
            // Both casts expect the tap gesture to carry the Transaction as its parameter; any
            // other argument or parameter type throws InvalidCastException.
            TappedEventArgs args = (TappedEventArgs)e;
            Transaction selectedItem = (Transaction)args.Parameter;

            // With any other binding context, the tap is silently ignored.
            if (BindingContext is TabbarPageViewModel notifyingView)
            {
                notifyingView.NavigateToTransactionDetailPage(selectedItem);
            }
        }

    }
}
