/*
 * Code-behind for the tabbed page that forwards its appearing, tab-change and badge updates to the
 * TabbarPageViewModel in its BindingContext. Each method does nothing when the context is null or
 * of another type.
 */
using System;
using System.Collections;
using System.Linq;
using SyvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbarPage : TabbedPage
    {
        public TabbarPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The employer names the menu's company picker lists.
        /// </summary>
        public IList Employers => (BindingContext as TabbarPageViewModel)?.Employers;

        protected override void OnAppearing()
        {
            (BindingContext as TabbarPageViewModel)?.OnAppearing();
            base.OnAppearing();
        }

        private void TabbarPage_CurrentPageChanged(object sender, EventArgs e)
        {
            (BindingContext as TabbarPageViewModel)?.PageChangedCommand.Execute(this);
        }

        /// <summary>
        /// Refreshes the tab badges as the tab at selectedIndex opens: the messages badge counts the loaded new messages.
        /// </summary>
        public void UpdateBadge(int selectedIndex)
        {
            // The messages badge shows how many loaded messages have isNew set; for example, two
            // new among five gives "2". Nothing happens while the message list is null.
            if (BindingContext is TabbarPageViewModel viewModel && viewModel.MessageItemsSource != null)
                UpdateMessagesBadge(selectedIndex == 3, viewModel.MessageItemsSource.Count(x => x.isNew).ToString());
        }

        public void UpdateTransactionBadge(string count)
        {
            // The count is set on the view model as given, as a string.
            if (BindingContext is TabbarPageViewModel viewModel)
                viewModel.TranscationBadgeCount = count;
        }

        public void UpdateMessagesBadge(bool isMessagesTabActive, string count)
        {
            if (BindingContext is TabbarPageViewModel viewModel)
                viewModel.MessageBadgeCount = count;
        }
    }
}
