// Stand-in for Prism.AppModel (Prism.Forms): the application's property store, its main page, and page appearing callbacks.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.AppModel
{
    public interface IApplicationStore
    {
        IDictionary<string, object> Properties { get; }
        Task SavePropertiesAsync();
    }

    // The same dictionary as Application.Current.Properties, saved the same way.
    public class ApplicationStore : IApplicationStore
    {
        public IDictionary<string, object> Properties => Application.Current.Properties;

        public Task SavePropertiesAsync() => Application.Current.SavePropertiesAsync();
    }

    public interface IApplicationProvider
    {
        Page MainPage { get; set; }
    }

    public class ApplicationProvider : IApplicationProvider
    {
        public Page MainPage
        {
            get => Application.Current.MainPage;
            set => Application.Current.MainPage = value;
        }
    }

    // Called from Page.Appearing / Page.Disappearing of a page reached by navigation, on the page and its view model.
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
