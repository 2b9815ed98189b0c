// Stand-in for Prism.Services.Dialogs (Prism.Forms 7.2): a registered view shown as a dialog over the app, with its
// IDialogAware view model. There is no screen: the open dialogs are kept in DialogService.OpenDialogs.
using System;
using System.Collections.Generic;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        Exception Exception { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public Exception Exception { get; set; }
        public IDialogParameters Parameters { get; set; }
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        event Action<IDialogParameters> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static void ShowDialog(this IDialogService dialogService, string name, IDialogParameters parameters) =>
            dialogService.ShowDialog(name, parameters, null);
    }

    public class DialogService : IDialogService
    {
        // The dialogs shown now, oldest first; each view's BindingContext is its IDialogAware view model.
        public static readonly List<View> OpenDialogs = new List<View>();

        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        // Shows the view registered under `name` (RegisterDialog); the view model's RequestClose closes it, when
        // CanCloseDialog allows, and hands its parameters to `callback`.
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            try
            {
                var view = (View)_container.Resolve(typeof(object), name);
                // This stub turns on auto-wiring only when the view has no BindingContext yet.
                // Prism.Forms instead checks whether AutowireViewModel is still unset, so a view
                // that already carries a BindingContext can behave differently in the two.
                if (view.BindingContext == null)
                    ViewModelLocator.SetAutowireViewModel(view, true);
                if (!(view.BindingContext is IDialogAware dialogAware))
                    throw new ArgumentException($"The view model of dialog '{name}' does not implement IDialogAware.");

                Action<IDialogParameters> requestClose = null;
                requestClose = closeParameters =>
                {
                    if (!dialogAware.CanCloseDialog())
                        return;
                    dialogAware.RequestClose -= requestClose;
                    OpenDialogs.Remove(view);
                    dialogAware.OnDialogClosed();
                    callback?.Invoke(new DialogResult { Parameters = closeParameters ?? new DialogParameters() });
                };
                dialogAware.RequestClose += requestClose;
                dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
                OpenDialogs.Add(view);
            }
            catch (Exception ex)
            {
                callback?.Invoke(new DialogResult { Exception = ex });
            }
        }
    }
}
