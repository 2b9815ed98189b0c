/*
 * Forwards taps on a Plan item to the TabbarPageViewModel in the binding context, which handles
 * navigation to the details page.
 */
using SyvoLio.Models;
using SyvoLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    public partial class HomePage : ContentView
    {
        public HomePage()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {

            // The cast requires that only a TapGestureRecognizer raises this handler, or it throws
            // InvalidCastException.
            Xamarin.Forms.TappedEventArgs values = (TappedEventArgs)e;
            var parameter = values.Parameter;

            // Taps without a Plan parameter, or with another binding context, do nothing.
            if (parameter is Plan)
            {
                if (this.BindingContext is TabbarPageViewModel viewModel)
                {
                    viewModel.NavigateToHomeDetailsPage(parameter as Plan);
                }
            }
        }
    }
}
