// Stand-in for Prism.Ioc (Prism.Core + Prism.Forms): the container abstraction the app registers its types through.
using System;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        void Register(Type from, Type to);
        void Register(Type from, Type to, string name);
        void RegisterInstance(Type type, object instance);
        void RegisterSingleton(Type from, Type to);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class IContainerRegistryExtensions
    {
        public static void Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static void Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static void RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);

        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static void RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        // A page reached by name ("LoginPage" or the given name) through INavigationService.NavigateAsync.
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            name = name ?? typeof(TView).Name;
            registry.Register(typeof(object), typeof(TView), name);
            PageNavigationService.Pages[name] = typeof(TView);
        }

        // As above, with the view model it gets instead of the Views -> ViewModels naming convention.
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            registry.RegisterForNavigation<TView>(name);
        }

        // A view shown by IDialogService.ShowDialog(name, ...).
        public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null) => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            registry.RegisterDialog<TView>(name);
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }
}
