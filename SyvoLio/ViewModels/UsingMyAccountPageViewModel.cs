/*
 * Backs a page that shows up to four account buttons and opens a web page for whichever one is
 * tapped. The constructor reads the shared ExtensionUtility.usingMyAccount flags once and copies
 * them into four bindable visibility properties, so later changes to that object do not reach a
 * view model that already exists. Each tap command navigates to UsingAccountURLPage and passes one
 * entry of USING_ACCOUNT_LINKS under the key myaccounturl, chosen by a fixed index per button. The
 * close command hands off to the base class, which rebuilds the tab page instead of popping the
 * navigation stack.
 */
using System;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Services;
using SyvoLio.Utility;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using static SyvoLio.Utility.Constants;
using Xamarin.Essentials;

namespace SyvoLio.ViewModels
{
    public class UsingMyAccountPageViewModel : ViewModelBase
    {
        readonly IUserDialogs userDialogs;
        private readonly ILogger logger;
        bool isFSAVisible;
        /// <summary>
        /// Bound to the FSA button; SetProperty raises a change notification only when the new
        /// value differs from the stored one.
        /// </summary>
        public bool IsFSAVisible
        {
            get { return isFSAVisible; }
            set { SetProperty(ref isFSAVisible, value); }
        }
        bool isCAVisible;
        public bool IsCAVisible
        {
            get { return isCAVisible; }
            set { SetProperty(ref isCAVisible, value); }
        }

        bool isHRAVisible;
        public bool IsHRAVisible
        {
            get { return isHRAVisible; }
            set { SetProperty(ref isHRAVisible, value); }
        }

        bool isHSAVisible;
        public bool IsHSAVisible
        {
            get { return isHSAVisible; }
            set { SetProperty(ref isHSAVisible, value); }
        }

        private DelegateCommand usingFSACommand;
        /// <summary>
        /// Built on first access and then reused, so every binding sees the same command instance;
        /// the async lambda is not awaited by the command itself.
        /// </summary>
        public DelegateCommand UsingFSACommand => usingFSACommand ?? (usingFSACommand = new DelegateCommand(async () => await ExecuteUsingFSACommand()));

        private DelegateCommand usingHSACommand;
        public DelegateCommand UsingHSACommand => usingHSACommand ?? (usingHSACommand = new DelegateCommand(async () => await ExecuteUsingHSACommand()));

        private DelegateCommand usingCACommand;
        public DelegateCommand UsingCACommand => usingCACommand ?? (usingCACommand = new DelegateCommand(async () => await ExecuteUsingCACommand()));

        private DelegateCommand usingHRACommand;
        public DelegateCommand UsingHRACommand => usingHRACommand ?? (usingHRACommand = new DelegateCommand(async () => await ExecuteUsingHRACommand()));

        private DelegateCommand closeCommand;
        /// <summary>
        /// Uses the base reset to the tab page, which selects the tab stored in
        /// ExtensionUtility.tabbarIndex.
        /// </summary>
        public DelegateCommand CloseCommand => closeCommand ?? (closeCommand = new DelegateCommand(ExecuteCommonBackCommandForHamburgerMenus));

        public UsingMyAccountPageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs, ILogger logger, IPageDialogService pageDialogService) : base(navigationService, restService,pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
            this.logger = logger;
            ShowButtonBasedOnCondition();
        }

        private void ShowButtonBasedOnCondition()
        {
            // When usingMyAccount is null, all four buttons stay hidden; the CA flag is taken from
            // showCommuteEase.
            IsFSAVisible = ExtensionUtility.usingMyAccount?.showFsa ?? false;
            IsCAVisible = ExtensionUtility.usingMyAccount?.showCommuteEase ?? false;
            IsHRAVisible = ExtensionUtility.usingMyAccount?.showHra ?? false;
            IsHSAVisible = ExtensionUtility.usingMyAccount?.showHsa ?? false;
        }

        private async Task ExecuteUsingFSACommand()
        {
            var navigationParam = new NavigationParameters();
            // Index 0 of USING_ACCOUNT_LINKS goes with FSA, and the other commands use 1 for CA, 2
            // for HRA and 3 for HSA, so the array must keep that order and hold at least four
            // entries.
            navigationParam.Add("myaccounturl", USING_ACCOUNT_LINKS[0]);
            await NavigationService.NavigateAsync("UsingAccountURLPage", navigationParam);
        }

        private async Task ExecuteUsingCACommand()
        {
            var navigationParam = new NavigationParameters();
            // CA uses index 1, which pairs with the showCommuteEase visibility flag.
            navigationParam.Add("myaccounturl", USING_ACCOUNT_LINKS[1]);
            await NavigationService.NavigateAsync("UsingAccountURLPage", navigationParam);
        }

        private async Task ExecuteUsingHRACommand()
        {
            var navigationParam = new NavigationParameters();
            navigationParam.Add("myaccounturl", USING_ACCOUNT_LINKS[2]);
            await NavigationService.NavigateAsync("UsingAccountURLPage", navigationParam);
        }

        private async Task ExecuteUsingHSACommand()
        {
            var navigationParam = new NavigationParameters();
            // HSA takes the last of the four indexes, 3, even though its command is declared
            // second.
            navigationParam.Add("myaccounturl", USING_ACCOUNT_LINKS[3]);
            await NavigationService.NavigateAsync("UsingAccountURLPage", navigationParam);
        }
    }
}
