/*
 * Code-behind for a document submission page: it flags a missing attachment from the bound view
 * model's list, turns the info icon's tooltip off and back on before each tap action and when the
 * page disappears, and fills two grids with benefit labels. The next-button tap runs ClosePopup
 * and then ValidateAttachment.
 */
using System;
using SyvoLio.Controls;
using SyvoLio.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;

namespace SyvoLio.Views
{
    public partial class SubmitDocumentPage : ContentPage
    {
        public SubmitDocumentPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        private void AddAttachment_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
        }

        private void NextBtn_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
            ValidateAttachment();
        }

        public void ValidateAttachment()
        {
            // With any other binding context the message and border keep their current state.
            if (BindingContext is SubmitDocumentViewModel submitDocumentModel)
            {
                // Reset to the neutral state first so an earlier error clears once attachments
                // exist.
                validate_msg.IsVisible = false;
                pancake_Attachment.Border.Color = Color.FromHex("cccccc");
                // A null list makes the lifted comparison false, so no error shows; an empty list
                // (Count 0) turns the border red and shows the message.
                if (submitDocumentModel.AttachmentList?.Count <= 0)
                {
                    pancake_Attachment.Border.Color = Color.Red;
                    validate_msg.IsVisible = true;
                }
            }
        }

        private void Handle_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
        }

        protected override void OnDisappearing()
        {
            ClosePopup();
            base.OnDisappearing();
        }

        public void ClosePopup()
        {
            // The tooltip is cycled only when the icon has one attached.
            if (TooltipEffect.GetHasTooltip(attachmentInfoIcon))
            {
                TooltipEffect.SetHasTooltip(attachmentInfoIcon, false);
                TooltipEffect.SetHasTooltip(attachmentInfoIcon, true);
            }
        }

        public void BenefitsUIMethod(System.Collections.Generic.List<BenefitsList> benefitsLists)
        {
            try
            {
                for (var i = 0; i < benefitsLists.Count; i++)
                {
                    var name = new Label { Text = benefitsLists[i].Name, Style = (Style)Application.Current.Resources["TransLabelFontStyle"] };
                    var amount = new Label { Text = benefitsLists[i].Amount, Style = (Style)Application.Current.Resources["MediumFontStyle"] };

                    // Items 0 and 1 go to providerGrid columns 0 and 1; later items go to
                    // repayGrid column i % 2 (i=2 gives 0, i=3 gives 1), with names in row 0 and
                    // amounts in row 1.
                    if (i < 2)
                    {
                        providerGrid.Children.Add(name, i, 0);
                        providerGrid.Children.Add(amount, i, 1);
                    }
                    else
                    {
                        repayGrid.Children.Add(name, i % 2, 0);
                        repayGrid.Children.Add(amount, i % 2, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null list or a missing style key ends the loop here; the exception and its
                // inner exception are reported to App Center.
                System.Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
    }
}
