/*
 * Builds the view for each attachment in the claim page's list. Its tap and cancel actions go to
 * commands on the list's binding context, and each passes along the attachment item itself.
 */
using SyvoLio.Controls;
using SyvoLio.Services;
using SyvoLio.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileClaimPage : ContentView
    {
        private object CreateAttachmentItem()
        {
            var item = new DocumentItem();
            // Binding through attachmentCollectionView makes the path resolve on the page's view
            // model instead of the item's own data context.
            item.SetBinding(DocumentItem.CommandProperty, new Binding("BindingContext.AttachmentCommand", source: attachmentCollectionView));
            item.SetBinding(DocumentItem.CommandParameterProperty, new Binding("."));
            item.SetBinding(DocumentItem.CancelCommandProperty, new Binding("BindingContext.AttachmentDeleteCommand", source: attachmentCollectionView));
            item.SetBinding(DocumentItem.CancelCommandParameterProperty, new Binding("."));
            return item;
        }
    }
}
