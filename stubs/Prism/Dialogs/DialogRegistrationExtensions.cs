// Stands in for Prism's RegisterDialog / RegisterDialogWindow extensions (Prism Library): a dialog
// view registered under a name (default: its type name), optionally with its view model.
using System;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static class DialogRegistrationExtensions
    {
        public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry containerRegistry, string name = null)
            => containerRegistry.Register(typeof(object), typeof(TView), string.IsNullOrWhiteSpace(name) ? typeof(TView).Name : name);

        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
            where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            return containerRegistry.RegisterDialog<TView>(name);
        }

        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry) where TWindow : IDialogWindow
            => containerRegistry.Register(typeof(IDialogWindow), typeof(TWindow));

        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry, string name) where TWindow : IDialogWindow
            => containerRegistry.Register(typeof(IDialogWindow), typeof(TWindow), name);
    }
}
