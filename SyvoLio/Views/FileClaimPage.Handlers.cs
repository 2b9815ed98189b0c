/*
 * Event handlers for a claim-filing form. When the user taps next, the handler runs every field
 * check, marks each failing field with a red border and a message, and moves on through the
 * TabbarPageViewModel only if all checks pass. The form's state is that view model, taken from
 * BindingContext, plus the text of dateValidationMsg. The next handler writes the server's date
 * error into that text, and the two date handlers read it before hiding the plan-year frame.
 * Attachment taps are routed by file type to the view model's delete, open or add commands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SyvoLio.Controls;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Utility;
using SyvoLio.Utility.CustomControl;
using SyvoLio.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileClaimPage : ContentView
    {
        /// <summary>
        /// Each provider row gets a ViewCell holding a white StackLayout with one label bound to
        /// the path "name", so bound items must expose a member with exactly that lowercase name.
        /// </summary>
        private static DataTemplate CreateProviderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(2, 4, 2, 0),
                    FontSize = 13,
                    TextColor = Color.Black
                };
                nameLabel.SetBinding(Label.TextProperty, "name");

                var itemLayout = new StackLayout
                {
                    BackgroundColor = Color.White
                };
                itemLayout.Children.Add(nameLabel);

                return new ViewCell { View = itemLayout };
            });
        }

        /// <summary>
        /// Checks plan, expense, amount, provider, dates, the server-side service date, payment and
        /// attachments in that order, then calls NavigateToNext only when nothing failed.
        /// </summary>
        private async void NextBtn_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (TooltipEffect.GetHasTooltip(attachmentInfoIcon))
                {
                    // Workaround for determining when to hide vs. show tooltip
                    // since the tap events for DataTemplate item don't seem to consistently
                    // get fired when you are trying to cause the tap to hide the tooltip
                    TooltipEffect.SetHasTooltip(attachmentInfoIcon, false);
                    TooltipEffect.SetHasTooltip(attachmentInfoIcon, true);
                }

                // Checks only ever set this to false and none of them returns early, so one tap
                // flags every invalid field at once instead of stopping at the first.
                bool isValid = true;

                ClearValidationFields();
                if (planPicker.SelectedIndex < 0)
                {
                    frm_Plans.BorderColor = Color.Red;
                    lbl_AccountValidation.IsVisible = true;

                    isValid = false;
                }

                // The expense picker is required only while claimLbl is visible; when the claim
                // section is hidden, an empty selection passes.
                if (expensePicker.SelectedIndex < 0 && claimLbl.IsVisible)
                {
                    lbl_ClaimValidation.IsVisible = true;
                    frm_claim.BorderColor = Color.Red;

                    isValid = false;
                }

                if (string.IsNullOrEmpty(amountEntry.Text))
                {
                    lbl_AmountValidation.IsVisible = true;
                    frm_Amount.BorderColor = Color.Red;

                    isValid = false;
                }

                if (!string.IsNullOrEmpty(amountEntry.Text))
                {

                    // The amount is rounded to two places before the range checks, so
                    // "1000000.004" becomes 1000000.00 and passes the upper limit. Text that
                    // Convert.ToDecimal cannot parse throws, and the outer catch ends the tap
                    // without navigating.
                    decimal amtConversion = Math.Round(Convert.ToDecimal(amount), 2);
                    //check if values are greater than $1,000,000
                    if (!amount.Contains('.') && amount.Length >= 7 && amtConversion > 1000000m)
                    {
                        lbl_AmountValidation.IsVisible = true;
                        lbl_AmountValidation.Text = "Please enter a value less than or equal to $1,000,000";
                        frm_Amount.BorderColor = Color.Red;
                        isValid = false;
                    }
                    //check cents
                    if (amount.Contains('.') && amount.Length >= 7 && amtConversion > 1000000m)
                    {
                        lbl_AmountValidation.IsVisible = true;
                        lbl_AmountValidation.Text = "Please enter a value less than or equal to $1,000,000";
                        frm_Amount.BorderColor = Color.Red;
                        isValid = false;
                    }
                    //check less than 1 or 0.01
                    if (amtConversion < 0.01m)
                    {
                        lbl_AmountValidation.IsVisible = true;
                        lbl_AmountValidation.Text = "Please enter a value greater than or equal to $.01";
                        frm_Amount.BorderColor = Color.Red;
                        isValid = false;
                    }
                    // These exact-text matches set the same minimum-value message and red border
                    // as the rounded check above.
                    if ((amount.Contains('.') && amount.Equals(".00")) || (amount.Equals("00")) || (amount.Equals("0")))
                    {
                        lbl_AmountValidation.IsVisible = true;
                        lbl_AmountValidation.Text = "Please enter a value greater than or equal to $.01";
                        frm_Amount.BorderColor = Color.Red;
                        isValid = false;
                    }
                }

                if(string.IsNullOrEmpty(providerEntry.Text))
                {
                    lbl_ProviderValidation.IsVisible = true;
                    frm_Provider.BorderColor = Color.Red;

                    isValid = false;
                }

                // A positive result means the from date falls after the to date. Equal dates
                // compare as 0 and are allowed.
                int compValue = DateTime.Compare(fromDate.Date, toDate.Date);

                if (compValue > 0)
                {
                    frm_fromDate.BorderColor = frm_toDate.BorderColor = Color.Red;
                    lbl_DateValidation.IsVisible = true;
                    isValid = false;
                }


                if (BindingContext is TabbarPageViewModel vm)
                {
                    // The view model's service date check is awaited even if earlier checks
                    // failed. A null result counts as no error.
                    var serviceDateCheck =  await vm.ExecuteNextCommand();


                    if (serviceDateCheck != null && serviceDateCheck.hasError)
                    {
                        frm_fromDate.BorderColor = frm_toDate.BorderColor = Color.Red;
                        // The server's errorMessage goes into dateValidationMsg, and the plan-year
                        // frame stays visible. The date handlers below hide that frame only while
                        // this text is blank.
                        frm_planYear.IsVisible = true;
                        isValid = false;
                        dateValidationMsg.Text = serviceDateCheck.errorMessage;
                    }
                }

                // A payment method is required only when the view model reports IsPaymentVisible.
                if (BindingContext is TabbarPageViewModel vm1 && vm1.IsPaymentVisible && paymentPicker.SelectedIndex < 0)
                {
                    frm_payment.BorderColor = Color.Red;
                    lbl_PaymentValidation.IsVisible = true;
                    isValid = false;
                }

                if (BindingContext is TabbarPageViewModel vm2)
                {
                    // At least one attachment must be in AttachmentList. The PancakeView border
                    // turns red to mark the attachment area.
                    if (vm2.AttachmentList.Count <= 0)
                    {
                        pancake_Attachment.Border.Color = Color.Red;
                        lbl_AttachmentValidation.IsVisible = true;
                        isValid = false;
                    }
                }




                // Navigation happens only after every check above, including the awaited service
                // date check, has left isValid true. The provider suggestion list is hidden first
                // so it does not stay over the next step.
                if (isValid && BindingContext is TabbarPageViewModel)
                {
                    //Hide Provider List View
                    providerListView.IsVisible = false;
                    lbl_AttachmentValidation.IsVisible = false;
                    (BindingContext as TabbarPageViewModel).NavigateToNext();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the checks or the view model call is written to the console and
                // reported to App Center, and the page stays where it is.
                System.Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
        private void amountEntry_TextChanged(object sender, EventArgs e)
        {
        }

        private void providerEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        private void providerListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Picking a new date hides the plan-year frame only when no server date message is held in
        /// dateValidationMsg. If that text is set, the frame stays until the text is cleared.
        /// </summary>
        private void fromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(dateValidationMsg.Text))
            {
                frm_planYear.IsVisible = false;
            }
            
        }
        private void toDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(dateValidationMsg.Text))
            {
                frm_planYear.IsVisible = false;
            }

        }

        /// <summary>
        /// The sender here is the AttachmentData item itself, not a view, so the tapped control
        /// must raise the event with its item as sender.
        /// </summary>
        private async void RepeaterView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (sender is AttachmentData attachmentItem)
                {
                    switch (attachmentItem.Type)
                    {
                        // For existing-file types (AttachmentIcon, Camera, Pdf, Png, Jpg), a blank
                        // ExternalId leads to removal and a set ExternalId leads to opening
                        // through AttachmentCommand.
                        case FileType.AttachmentIcon:
                            if (string.IsNullOrWhiteSpace(attachmentItem.ExternalId))
                                await RemoveAttachment(attachmentItem);
                            else
                                await DoOpen(attachmentItem);
                            break;
                        // TakePhoto and Attachment both run the view model's add-attachment flow.
                        // Other types fall to default and do nothing.
                        case FileType.TakePhoto:
                            await TakePhoto();
                            break;
                        case FileType.Camera:
                            if (string.IsNullOrWhiteSpace(attachmentItem.ExternalId))
                                await RemoveAttachment(attachmentItem);
                            else
                                await DoOpen(attachmentItem);
                            break;
                        case FileType.Pdf:
                            if (string.IsNullOrWhiteSpace(attachmentItem.ExternalId))
                                await RemoveAttachment(attachmentItem);
                            else
                                await DoOpen(attachmentItem);
                            break;
                        case FileType.Png:
                            if (string.IsNullOrWhiteSpace(attachmentItem.ExternalId))
                                await RemoveAttachment(attachmentItem);
                            else
                                await DoOpen(attachmentItem);
                            break;
                        case FileType.Jpg:
                            if (string.IsNullOrWhiteSpace(attachmentItem.ExternalId))
                                await RemoveAttachment(attachmentItem);
                            else
                                await DoOpen(attachmentItem);
                            break;
                        case FileType.Attachment:
                            await AttachFile(attachmentItem);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the attachment commands are reported to App Center only, with no
                // console output.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// The command is executed and an already-completed Task is returned, so callers can await
        /// every branch the same way. Without a TabbarPageViewModel context nothing runs.
        /// </summary>
        private Task RemoveAttachment(AttachmentData attachment)
        {
            (BindingContext as TabbarPageViewModel)?.AttachmentDeleteCommand.Execute(attachment);
            return Task.CompletedTask;
        }

        private Task DoOpen(AttachmentData attachment)
        {
            (BindingContext as TabbarPageViewModel)?.AttachmentCommand.Execute(attachment);
            return Task.CompletedTask;
        }

        private Task TakePhoto()
        {
            // The null-coalescing fallback hands back a completed Task when BindingContext is not
            // the view model, so the await in the caller never receives null.
            return (BindingContext as TabbarPageViewModel)?.ExecuteAddAttachmentCommand() ?? Task.CompletedTask;
        }

        private Task AttachFile(AttachmentData attachment)
        {
            // This starts the same add-attachment flow as TakePhoto.
            return (BindingContext as TabbarPageViewModel)?.ExecuteAddAttachmentCommand() ?? Task.CompletedTask;
        }

        private async void RemoveAttachmentLbl_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The property pattern matches only a Label whose BindingContext is an
                // AttachmentData. Taps from any other sender do nothing.
                if (sender is Label { BindingContext: AttachmentData data })
                {
                    await RemoveAttachment(data);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
