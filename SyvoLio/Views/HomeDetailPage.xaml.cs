/*
 * Code-behind for a home detail page that opts into the iOS safe area, moves the app's tab bar to
 * its third tab when transactions are tapped, and shows a list of strings as stacked message
 * cards. The tap handler acts only when the binding context is a HomeDetailPageViewModel and the
 * main page chain is MasterPage, then NavigationPage, then TabbarPage. Otherwise the tap does
 * nothing. Both handlers catch exceptions, write the stack trace to the console and report the
 * error through App Center Crashes instead of rethrowing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeDetailPage : ContentPage
    {

        public HomeDetailPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnAppearing()
        {
        }

        protected override void OnDisappearing()
        {

        }

        private void Transactions_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.BindingContext is ViewModels.HomeDetailPageViewModel vm && Application.Current.MainPage is MasterPage mp && mp.Detail is NavigationPage navPage && navPage.RootPage is TabbarPage objTabbar)
                {
                    // Index 2 selects the third tab, so Children needs at least three pages. With
                    // fewer, the indexer throws and the catch below reports it.
                    objTabbar.CurrentPage = objTabbar.Children[2];
                    objTabbar.SelectedItem = objTabbar.Children[2];
                    vm.NavigateToTransaction();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        public void MessageViewMethod(List<string> msglist)
        {
            try
            {
                // Each string becomes one Frame wrapping a Label, appended to whatever
                // msgListStack already holds. An empty list adds no cards but still attaches the
                // stack and grid. A null list throws at Count and is reported.
                for (int i = 0; i < msglist.Count; i++)
                {
                    var frame = new Frame
                    {
                        HasShadow = false,
                        BackgroundColor = Color.FromHex("#F0F0F0"),
                        CornerRadius = 5,
                        Margin = new Thickness(10, 2, 10, 5),
                        Padding = new Thickness(7, 5, 7, 5)
                    };
                    var label = new Label
                    {
                        Text = msglist[i],
                        FontSize = 12,
                        TextColor = Color.FromHex("#333333")
                    };
                    // On any other platform the font family is left unset and the default font
                    // applies.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        label.FontFamily = "Adelle_Reg.ttf";
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        label.FontFamily = "Adelle_Reg.ttf#xxx";
                    }
                    frame.Content = label;
                    msgListStack.Children.Add(frame);
                }
                maingrid.Children.Add(msgListStack);
                scroll.Content = maingrid;
                On<iOS>().SetUseSafeArea(true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
            }
        }
    }
}
