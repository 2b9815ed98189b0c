/*
 * Builds the item template for the attachment list, where each row's reupload and open commands
 * reach the page's view model through attachmentCollectionView.
 */
#pragma warning disable RCS1213 // Remove unused member declaration.
namespace SyvoLio.Views
{
    using SyvoLio.Controls;
    using Xamarin.Forms;

    public partial class ClaimReviewPage : ContentPage
    {
        private DataTemplate CreateAttachmentItemTemplate()
        {
            // The factory runs once per realized row, so each row gets its own DocumentItem.
            return new DataTemplate(() =>
            {
                var documentItem = new DocumentItem();

                // The source is the collection view, whose BindingContext holds the commands; the
                // row's own context is only the attachment.
                documentItem.SetBinding(DocumentItem.RefreshCommandProperty,
                    new Binding("BindingContext.AttachmentReUploadCommand", source: attachmentCollectionView));
                // "." passes that attachment as the command parameter.
                documentItem.SetBinding(DocumentItem.RefreshCommandParameterProperty, new Binding("."));
                documentItem.SetBinding(DocumentItem.CommandProperty,
                    new Binding("BindingContext.AttachmentCommand", source: attachmentCollectionView));
                documentItem.SetBinding(DocumentItem.CommandParameterProperty, new Binding("."));

                return documentItem;
            });
        }
    }
}
