/*
 * Wraps Prism's dialog service so that a dialog with a given name cannot be opened again while an
 * earlier one of that name is still open. Each public overload passes its base call as a lambda to
 * a private helper. The helper checks and sets a per-name flag in a static dictionary, and wraps
 * the caller's callback so the flag is cleared once the dialog reports a result. Window setup can
 * make the main window the owner and reactivates the owner when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Core.AttachedProperties;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Telranix.SolneVo.PhotoStudio.Core.Services;

/// <summary>
/// Listing IDialogService again makes the interface map to the new methods below, so calls made
/// through the interface also go through the duplicate check.
/// </summary>
public class ExtendedDialogService : DialogService, IDialogService
{
    private static readonly Dictionary<string, bool> _windowsBeingShown = new Dictionary<string, bool>();

    public ExtendedDialogService(IContainerExtension containerExtension)
        : base(containerExtension)
    {
    }

    public new void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
    {
        Show(name, cb => base.Show(name, parameters, cb), callback);
    }

    public new void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
    {
        Show(name, cb => base.Show(name, parameters, cb, windowName), callback);
    }

    public new void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
    {
        Show(name, cb => base.ShowDialog(name, parameters, cb), callback);
    }

    public new void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
    {
        Show(name, cb => base.ShowDialog(name, parameters, cb, windowName), callback);
    }

    protected override void ConfigureDialogWindowProperties(IDialogWindow window, FrameworkElement dialogContent, IDialogAware viewModel)
    {
        base.ConfigureDialogWindowProperties(window, dialogContent, viewModel);

        if (WindowOwner.GetOwnerType(dialogContent) == OwnerType.Main)
        {
            window.Owner = Application.Current.MainWindow;
        }

        window.Closing += (s, e) =>
        {
            window.Owner?.Activate();
        };
    }

    private void Show(string name, Action<Action<IDialogResult> > showAction, Action<IDialogResult> callback)
    {
        var wrappedCallback = callback;
        // A null or empty name skips tracking, so such dialogs can always open.
        if (!string.IsNullOrEmpty(name))
        {
            // A flag of true means that dialog has not yet returned a result, so this request is
            // dropped and its callback is never invoked.
            if (_windowsBeingShown.TryGetValue(name, out var isShown) && isShown)
            {
                return;
            }

            _windowsBeingShown[name] = true;
            wrappedCallback = result =>
            {
                callback?.Invoke(result);
                _windowsBeingShown[name] = false;
            };
        }

        showAction(wrappedCallback);
    }
}
