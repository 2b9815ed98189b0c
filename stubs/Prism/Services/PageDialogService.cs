// Stand-in for Prism.Services.IPageDialogService and IDependencyService (Prism.Forms): alerts and action sheets shown on
// the main page through Xamarin.Forms' Page.DisplayAlert / DisplayActionSheet, and Xamarin.Forms' DependencyService.
using System.Threading.Tasks;
using Prism.AppModel;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    public class PageDialogService : IPageDialogService
    {
        private readonly IApplicationProvider _applicationProvider;

        public PageDialogService(IApplicationProvider applicationProvider)
        {
            _applicationProvider = applicationProvider;
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            _applicationProvider.MainPage.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            _applicationProvider.MainPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            _applicationProvider.MainPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }

    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }

    // Internal: the app calls Xamarin.Forms.DependencyService by its short name beside `using Prism.Services;`.
    internal class DependencyService : IDependencyService
    {
        public T Get<T>() where T : class => Xamarin.Forms.DependencyService.Get<T>();
    }
}
