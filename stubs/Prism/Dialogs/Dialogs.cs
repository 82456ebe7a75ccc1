// Stands in for Prism.Services.Dialogs (Prism Library): IDialogService / DialogService,
// IDialogAware, IDialogParameters / DialogParameters, IDialogResult / DialogResult, ButtonResult,
// IDialogWindow / DialogWindow and the Dialog attached properties.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }

    public interface IDialogParameters : IParameters
    {
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
        public DialogParameters()
        {
        }

        public DialogParameters(string query)
            : base(query)
        {
        }
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult()
        {
        }

        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public IDialogParameters Parameters { get; private set; } = new DialogParameters();

        public ButtonResult Result { get; private set; } = ButtonResult.None;
    }

    /// <summary>The view model of a dialog view.</summary>
    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        string Title { get; }

        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogWindow
    {
        object Content { get; set; }

        Window Owner { get; set; }

        object DataContext { get; set; }

        Style Style { get; set; }

        IDialogResult Result { get; set; }

        event RoutedEventHandler Loaded;

        event EventHandler Closed;

        event CancelEventHandler Closing;

        void Close();

        void Show();

        bool? ShowDialog();
    }

    /// <summary>The default dialog host: a plain window sized to its content, titled by the view model.</summary>
    public class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetBinding(TitleProperty, new Binding(nameof(IDialogAware.Title)));
        }

        public IDialogResult Result { get; set; }
    }

    /// <summary>Attached properties a dialog view sets to style the window that hosts it.</summary>
    public static class Dialog
    {
        public static readonly DependencyProperty WindowStyleProperty =
            DependencyProperty.RegisterAttached("WindowStyle", typeof(Style), typeof(Dialog), new PropertyMetadata(null));

        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.RegisterAttached("WindowStartupLocation", typeof(WindowStartupLocation), typeof(Dialog),
                new UIPropertyMetadata(WindowStartupLocation.CenterOwner, OnWindowStartupLocationChanged));

        public static Style GetWindowStyle(DependencyObject obj) => (Style)obj.GetValue(WindowStyleProperty);

        public static void SetWindowStyle(DependencyObject obj, Style value) => obj.SetValue(WindowStyleProperty, value);

        public static WindowStartupLocation GetWindowStartupLocation(DependencyObject obj) => (WindowStartupLocation)obj.GetValue(WindowStartupLocationProperty);

        public static void SetWindowStartupLocation(DependencyObject obj, WindowStartupLocation value) => obj.SetValue(WindowStartupLocationProperty, value);

        private static void OnWindowStartupLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
                window.WindowStartupLocation = (WindowStartupLocation)e.NewValue;
        }
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);
    }

    /// <summary>
    /// Opens the view registered under a dialog name in a dialog window; its view model
    /// (IDialogAware) gets the parameters, may refuse closing, and closes it by RequestClose,
    /// whose result goes to the callback once the window has closed.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerExtension _containerExtension;

        public DialogService(IContainerExtension containerExtension)
        {
            _containerExtension = containerExtension;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => ShowDialogInternal(name, parameters, callback, false, null);

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
            => ShowDialogInternal(name, parameters, callback, false, windowName);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => ShowDialogInternal(name, parameters, callback, true, null);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
            => ShowDialogInternal(name, parameters, callback, true, windowName);

        private void ShowDialogInternal(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool isModal, string windowName)
        {
            parameters ??= new DialogParameters();
            IDialogWindow window = CreateDialogWindow(windowName);
            ConfigureDialogWindowEvents(window, callback);
            ConfigureDialogWindowContent(name, window, parameters);
            ShowDialogWindow(window, isModal);
        }

        protected virtual void ShowDialogWindow(IDialogWindow dialogWindow, bool isModal)
        {
            if (isModal)
                dialogWindow.ShowDialog();
            else
                dialogWindow.Show();
        }

        /// <summary>The window registered as IDialogWindow under <paramref name="name"/>, else a DialogWindow.</summary>
        protected virtual IDialogWindow CreateDialogWindow(string name)
        {
            // If no name is given and no IDialogWindow is registered, this stub creates a new
            // DialogWindow. Prism instead resolves IDialogWindow from the container here, relying
            // on the DialogWindow registration that its application makes by default.
            if (string.IsNullOrWhiteSpace(name))
            {
                return _containerExtension.IsRegistered(typeof(IDialogWindow))
                    ? (IDialogWindow)_containerExtension.Resolve(typeof(IDialogWindow))
                    : new DialogWindow();
            }
            return (IDialogWindow)_containerExtension.Resolve(typeof(IDialogWindow), name);
        }

        protected virtual void ConfigureDialogWindowContent(string dialogName, IDialogWindow window, IDialogParameters parameters)
        {
            // This stub checks the dialog name first and throws InvalidOperationException when no
            // dialog is registered under it. Prism resolves the name directly and leaves the
            // failure for an unknown name to the container.
            if (!_containerExtension.IsRegistered(typeof(object), dialogName))
                throw new InvalidOperationException($"No dialog is registered under the name '{dialogName}'.");
            if (_containerExtension.Resolve(typeof(object), dialogName) is not FrameworkElement dialogContent)
                throw new NullReferenceException("A dialog's content must be a FrameworkElement");
            ViewModelLocator.AutowireIfNeeded(dialogContent);
            if (dialogContent.DataContext is not IDialogAware viewModel)
                throw new NullReferenceException("A dialog's ViewModel must implement the IDialogAware interface");
            ConfigureDialogWindowProperties(window, dialogContent, viewModel);
            viewModel.OnDialogOpened(parameters);
        }

        protected virtual void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, Action<IDialogResult> callback)
        {
            Action<IDialogResult> requestCloseHandler = null;
            requestCloseHandler = result =>
            {
                dialogWindow.Result = result;
                dialogWindow.Close();
            };

            RoutedEventHandler loadedHandler = null;
            loadedHandler = (o, e) =>
            {
                dialogWindow.Loaded -= loadedHandler;
                if (dialogWindow.DataContext is IDialogAware aware)
                    aware.RequestClose += requestCloseHandler;
            };
            dialogWindow.Loaded += loadedHandler;

            CancelEventHandler closingHandler = null;
            closingHandler = (o, e) =>
            {
                if (dialogWindow.DataContext is IDialogAware aware && !aware.CanCloseDialog())
                    e.Cancel = true;
            };
            dialogWindow.Closing += closingHandler;

            EventHandler closedHandler = null;
            closedHandler = (o, e) =>
            {
                dialogWindow.Closed -= closedHandler;
                dialogWindow.Closing -= closingHandler;
                if (dialogWindow.DataContext is IDialogAware aware)
                {
                    aware.RequestClose -= requestCloseHandler;
                    aware.OnDialogClosed();
                }
                dialogWindow.Result ??= new DialogResult();
                callback?.Invoke(dialogWindow.Result);
                dialogWindow.DataContext = null;
                dialogWindow.Content = null;
            };
            dialogWindow.Closed += closedHandler;
        }

        /// <summary>Applies the view's Dialog.WindowStyle, sets content and view model, and owns the window by the active one.</summary>
        protected virtual void ConfigureDialogWindowProperties(IDialogWindow window, FrameworkElement dialogContent, IDialogAware viewModel)
        {
            var windowStyle = Dialog.GetWindowStyle(dialogContent);
            if (windowStyle != null)
                window.Style = windowStyle;
            window.Content = dialogContent;
            window.DataContext = viewModel;
            if (window.Owner == null)
                window.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
        }
    }

    public static class DialogServiceExtensions
    {
        public static void Show(this IDialogService dialogService, string name)
            => dialogService.Show(name, new DialogParameters(), null);

        public static void Show(this IDialogService dialogService, string name, Action<IDialogResult> callback)
            => dialogService.Show(name, new DialogParameters(), callback);

        public static void ShowDialog(this IDialogService dialogService, string name)
            => dialogService.ShowDialog(name, new DialogParameters(), null);

        public static void ShowDialog(this IDialogService dialogService, string name, Action<IDialogResult> callback)
            => dialogService.ShowDialog(name, new DialogParameters(), callback);
    }
}
