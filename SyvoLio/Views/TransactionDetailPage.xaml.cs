/*
 * Builds the transaction detail screen: the constructor loads the XAML layout, gives the payment
 * list a template created in code and keeps the page within the iOS safe area. BenefitsUIMethod
 * turns a list of benefit name and amount pairs into a two-column block, with one grid row for
 * every two benefits. It stacks those grids in amountstack, places amountstack in benefitsStack
 * and then adds benefitsStack to mainstack. Any exception while building is reported to App Center
 * Crashes and not passed on to the caller.
 */
using System;
namespace SyvoLio.Views
{
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using SyvoLio.ViewModels;
    using Newtonsoft.Json;
    using Plugin.DeviceInfo;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Rg.Plugins.Popup.Extensions;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using IdentityModel.OidcClient;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.PlatformConfiguration;

    public partial class TransactionDetailPage : ContentPage
    {
        public TransactionDetailPage()
        {
            InitializeComponent();
            // paymentList is created by InitializeComponent, so the template can only be assigned
            // after that call.
            paymentList.ItemTemplate = CreateTransactionItemTemplate();
            // Sets the iOS safe-area option for this page; it uses the iOS platform-specific API.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);
            
        }
        private void TransactionDetailItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Shows each benefit's Name above its Amount, in bold, placing the benefits in pairs side
        /// by side with the same text colour and size.
        /// </summary>
        public void BenefitsUIMethod(List<BenefitsList> benefitsLists)
        {
            try
            {

                // The loop moves two items per pass: the for step adds one and the body adds
                // another. With 5 items, the passes start at indexes 0, 2 and 4, which gives three
                // grids, and the last grid has only a left cell.
                for (int i = 0; i < benefitsLists.Count; i++)
                {
                    // Each grid is one row 45 units high, split in the ratio 5.5 to 4.5 between
                    // the left and right benefit.
                    Grid amountGrid = new Grid
                    {
                        RowSpacing = 10,
                        ColumnSpacing = 30,
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(45)
                            }
                        },
                        ColumnDefinitions =
                        {
                             new ColumnDefinition{Width=new GridLength(5.5,GridUnitType.Star)},
                             new ColumnDefinition{Width=new GridLength(4.5,GridUnitType.Star)}
                        }


                    };
                    
                    StackLayout firststack = new StackLayout
                    {
                        Spacing = 2,
                        Margin = new Thickness(20, 5, 35, 5)
                    };
                    Label amount = new Label
                    {

                        Text = benefitsLists[i].Name,
                        TextColor = Color.FromHex("#333333"),
                        FontSize = 12,

                    };
                    // The Android font family string is the file name followed by '#' and a family
                    // suffix, while the iOS one is the file name alone. On any other platform the
                    // label keeps its default font.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        amount.FontFamily = "Adelle_Reg.ttf";
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        amount.FontFamily = "Adelle_Reg.ttf#xxx";
                    }
                    Label paidAmount = new Label
                    {
                        Text = benefitsLists[i].Amount,
                        TextColor = Color.FromHex("#333333"),


                        FontSize = 12,
                        FontAttributes = FontAttributes.Bold
                    };
                    if (Device.RuntimePlatform == "iOS")
                    {
                        paidAmount.FontFamily = "Adelle_Bold.ttf";
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        paidAmount.FontFamily = "Adelle_Bold.ttf#xxx";
                    }
                    firststack.Children.Add(amount);
                    firststack.Children.Add(paidAmount);

                    amountGrid.Children.Add(firststack, 0, 0);

                    // Moves to the partner item for the right column; the loop's own increment
                    // then skips past it.
                    i = i + 1;
                    // This check handles an odd count: the final unpaired item gets only the left
                    // cell.
                    if (i < benefitsLists.Count)
                    {
                        StackLayout secondstack = new StackLayout
                        {
                            Spacing=2,
                            Margin = new Thickness(5, 5, 20, 5)
                        };
                        Label amount1 = new Label
                        {
                            Text = benefitsLists[i].Name,
                            FontSize = 12,
                            TextColor = Color.FromHex("#333333")

                        };

                        if (Device.RuntimePlatform == "iOS")
                        {
                            amount1.FontFamily = "Adelle_Reg.ttf";
                        }
                        else if (Device.RuntimePlatform == "Android")
                        {
                            amount1.FontFamily = "Adelle_Reg.ttf#xxx";
                        }
                        Label paidAmount1 = new Label
                        {
                            Text = benefitsLists[i].Amount,
                            FontSize = 12,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.FromHex("#333333")
                        };

                        if (Device.RuntimePlatform == "iOS")
                        {
                            paidAmount1.FontFamily = "Adelle_Bold.ttf";
                        }
                        else if (Device.RuntimePlatform == "Android")
                        {
                            paidAmount1.FontFamily = "Adelle_Bold.ttf#xxx";
                        }
                        secondstack.Children.Add(amount1);
                        secondstack.Children.Add(paidAmount1);
                        amountGrid.Children.Add(secondstack, 1, 0);
                    }
                    // One grid is added per pair, in list order, so the benefits read left to
                    // right and then top to bottom.
                    amountstack.Children.Add(amountGrid);

                }
                // This runs even for an empty list, so the empty amountstack is still attached to
                // benefitsStack and mainstack.
                benefitsStack.Children.Add(amountstack);
                 
                mainstack.Children.Add(benefitsStack);
            }
            catch (Exception ex)
            {
                // The exception and its inner exception are both sent to App Center, and the stack
                // trace goes to the console. A null list, for example, fails at Count and ends up
                // here.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                Console.WriteLine(ex.StackTrace);
            }

        }
    }
}
