/*
 * Sets up a page that reviews either a claim or documentation for an existing transaction. The
 * view model comes from BindingContext. ShowSubmitDocumentationUI switches the visible sections
 * and titles depending on whether a transaction is passed in. In documentation mode it fills
 * benefitsLists from the view model's TransactionDetail, then calls BenefitsUIMethod, which turns
 * each entry into a pair of labels placed in grids.
 */
using System;
using System.Collections.Generic;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.ViewModels;
using Microsoft.AppCenter.Crashes;
using Newtonsoft;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace SyvoLio.Views
{
    public partial class ClaimReviewPage : ContentPage
    {
        /// <summary>
        /// Shared between the two methods: it is rebuilt for each documentation view and then read
        /// by BenefitsUIMethod, so it must be filled before that method runs.
        /// </summary>
        private List<BenefitsList> benefitsLists;
        
        public ClaimReviewPage()
        {
            InitializeComponent();
            // Keeps iOS content inside the safe area.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }

        public void ShowSubmitDocumentationUI(Transaction transactionDetail = null)
        {
            var obj = this.BindingContext as ClaimReviewPageViewModel;

            // The argument only selects the mode; the values shown are read from the view model's
            // TransactionDetail.
            if(transactionDetail != null)
            {
                // A fresh list gets at most two entries, repaid amount first and then provider, so
                // a second call does not append to old entries.
                benefitsLists = new List<BenefitsList>();
                labelPageTitle.Text = AppResources.Submit_Documentation;
                labelHeaderTitle.Text = AppResources.Review_Your_Documentation;
                stackLayoutTerms.IsVisible = false;
                stackLayoutClaimView.IsVisible = false;
                stackLayoutSubmitDocumentView.IsVisible = true;
                if (obj.TransactionDetail?.repaidAmount is { } repayamount)
                {
                    // The repaid amount is converted to decimal and formatted by the view model,
                    // with "0" shown when formatting returns null.
                    var paidamount = Convert.ToDecimal(obj.TransactionDetail.repaidAmount);
                    var repayment = new BenefitsList
                    {
                        Name = AppResources.Repaid_Amount,
                        Amount = obj.GetAmount(paidamount) ?? "0"
                    };
                    benefitsLists.Add(repayment);
                }
                if (!string.IsNullOrEmpty(obj.TransactionDetail?.provider))
                {
                    var repayment = new BenefitsList
                    {
                        Name = AppResources.Provider,
                        Amount = obj.TransactionDetail?.provider ?? "0"
                    };
                    benefitsLists.Add(repayment);
                }
                
                BenefitsUIMethod();
            }
            else
            {
                stackLayoutTerms.IsVisible = true;
                labelPageTitle.Text = AppResources.Submit_a_claim;
                labelHeaderTitle.Text = AppResources.Review_Your_Claim_Details;
                // With no selected expense, the provider label and its value move to column 0.
                if (obj.SelectedExpense == null)
                {
                    Grid.SetColumn(labelProvider, 0);
                    Grid.SetColumn(labelProviderVal, 0);
                }
            }
        }

        public void BenefitsUIMethod()
        {
            try
            {
                for (var i = 0; i < benefitsLists.Count; i++)
                {
                    var benefitNameLabel = new Label() { Text = benefitsLists[i].Name };
                    benefitNameLabel.Style = (Style) Application.Current.Resources["TransLabelFontStyle"];

                    var benefitsamountLabel = new Label()
                    {
                        Text = benefitsLists[i].Amount
                    };
                    benefitsamountLabel.Style = (Style) Application.Current.Resources["MediumFontStyle"];
                    // Entries 0 and 1 go into columns 0 and 1 of providerGrid, names in row 0 and
                    // amounts in row 1; entry 2 would go to repayGrid column 0 and entry 3 to
                    // column 1.
                    if (i < 2)
                    {
                        providerGrid.IsVisible = true;
                        providerGrid.Children.Add(benefitNameLabel, i, 0);
                        providerGrid.Children.Add(benefitsamountLabel, i, 1);
                    }
                    else
                    {
                        repayGrid.IsVisible = true;
                        repayGrid.Children.Add(benefitNameLabel, i % 2, 0);
                        repayGrid.Children.Add(benefitsamountLabel, i % 2, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are written to the console and reported to App Center together with
                // their inner exception.
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
            
        }
    }
}
