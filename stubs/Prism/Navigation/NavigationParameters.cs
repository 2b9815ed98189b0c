// Stand-in for Prism.Navigation's parameters, result and page-callback interfaces (Prism.Forms).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query) : base(query)
        {
        }

        // Set by the navigation service for the page being navigated to or back to.
        internal NavigationMode Mode { get; set; } = NavigationMode.New;
    }

    public enum NavigationMode
    {
        Back,
        New
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>
        /// Parameters that are not this stub's NavigationParameters give New here; Prism's
        /// extension reads the mode from the parameters' internal store and throws when none is
        /// set.
        /// </summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) => (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }
}
