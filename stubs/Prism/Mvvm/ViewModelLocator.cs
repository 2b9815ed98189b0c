// Stand-in for Prism.Mvvm.ViewModelLocator (Prism.Forms) and Prism.Mvvm.ViewModelLocationProvider (Prism.Core):
// prism:ViewModelLocator.AutowireViewModel="True" gives a view its view model, made through the container.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// This stub declares the property as a bool with a default of false, so
        /// GetAutowireViewModel gives false for a view where it was never set. Prism.Forms declares
        /// it as bool? with a default of null, and its getter gives null in that case.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        // Set by PrismApplicationBase: resolves the view model through the container.
        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory) => _defaultViewModelFactory = viewModelFactory;

        public static void Register(Type viewType, Type viewModelType) => _viewModels[viewType] = viewModelType;

        // A registered view model first; else by convention: X.Views.YPage -> X.ViewModels.YPageViewModel in the view's assembly.
        // Nothing happens when neither exists.
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            if (!_viewModels.TryGetValue(viewType, out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                viewModelType = viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
            }
            if (viewModelType != null)
                setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
        }
    }
}
