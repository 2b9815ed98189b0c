/*
 * Backs a statement list page. The constructor fills StatementItemsSource from GetLists, which
 * returns five fixed StatementList entries holding month names from March 2020 to September 2020.
 * The back command uses the base class reset, which replaces the master page's Detail with a new
 * tab page and selects the stored tab.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Services;
using SyvoLio.Utility;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using SyvoLio.Resources;

namespace SyvoLio.ViewModels
{
    public class ViewStatementPageViewModel : ViewModelBase
    {
        readonly IUserDialogs userDialogs;

        private List<StatementList> statementItemsSource;
        public List<StatementList> StatementItemsSource
        {
            get { return statementItemsSource; }
            set { SetProperty(ref statementItemsSource, value); }
        }
        private DelegateCommand backCommand;
        /// <summary>
        /// Built on first access; rather than popping the navigation stack, it rebuilds the tab
        /// page.
        /// </summary>
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(ExecuteCommonBackCommandForHamburgerMenus));

        public ViewStatementPageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs, IPageDialogService pageDialogService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
            // Assigned through the property so the view receives a change notification; the list
            // is built once for each view model.
            StatementItemsSource = GetLists();
        }

        private async Task ExecuteBackCommand()
        {
            await NavigationService.GoBackAsync();
        }

        public List<StatementList> GetLists()
        {
            // Creates a new list on each call, and the view receives the entries in the order
            // shown.
            return new List<StatementList>()
            {
                new StatementList { StatementMonth = "March 2020"},
                new StatementList { StatementMonth = "June 2020" },
                new StatementList { StatementMonth = "July 2020" },
                new StatementList { StatementMonth = "August 2020" },
                new StatementList { StatementMonth = "September 2020" },
            };
        }

    }

    /// <summary>
    /// Sample class for the demonstrating for the statement list.
    /// </summary>
    public class StatementList
    {
        public string StatementMonth { get; set; }
    }
}
