// Stands in for Prism.Mvvm.ViewModelLocator and ViewModelLocationProvider (Prism Library):
// finds a view's view model by registration or by the Views -> ViewModels naming convention
// and creates it through the container.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
                new PropertyMetadata(null, AutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
                return;
            if ((bool?)e.NewValue == true)
                ViewModelLocationProvider.AutoWireViewModelChanged(d, Bind);
        }

        private static void Bind(object view, object viewModel)
        {
            if (view is FrameworkElement element)
                element.DataContext = viewModel;
        }

        /// <summary>
        /// Wires a view created by navigation or by the dialog service: only when the view has
        /// no DataContext and has not set AutoWireViewModel itself.
        /// </summary>
        internal static void AutowireIfNeeded(object view)
        {
            if (view is FrameworkElement element && element.DataContext == null && GetAutoWireViewModel(element) == null)
                SetAutoWireViewModel(element, true);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Func<object>> _factories = new Dictionary<string, Func<object>>();
        private static readonly Dictionary<string, Type> _typeFactories = new Dictionary<string, Type>();

        /// <summary>
        /// The default factory resolves through ContainerLocator.Container when one is set, and
        /// otherwise uses Activator.CreateInstance. Prism's own default is Activator.CreateInstance
        /// alone.
        /// </summary>
        private static Func<Type, object> _defaultViewModelFactory = CreateViewModel;
        private static Func<object, Type, object> _defaultViewModelFactoryWithViewParameter;
        private static Func<Type, Type> _defaultViewTypeToViewModelTypeResolver = DefaultViewTypeToViewModelType;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory) => _defaultViewModelFactory = viewModelFactory;

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory) => _defaultViewModelFactoryWithViewParameter = viewModelFactory;

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> resolver) => _defaultViewTypeToViewModelTypeResolver = resolver;

        public static void Register(string viewTypeName, Type viewModelType) => _typeFactories[viewTypeName] = viewModelType;

        public static void Register(string viewTypeName, Func<object> factory) => _factories[viewTypeName] = factory;

        public static void Register<T, VM>() => Register(typeof(T).ToString(), typeof(VM));

        public static void Register<T>(Func<object> factory) => Register(typeof(T).ToString(), factory);

        /// <summary>Finds the view model for <paramref name="view"/> and hands it to <paramref name="setDataContextCallback"/>.</summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            string key = view.GetType().ToString();
            object viewModel = null;
            // A registered factory's result is used even when it is null, so the callback then
            // gets null. Prism falls back to type lookup when the factory gives null.
            if (_factories.TryGetValue(key, out var factory))
            {
                viewModel = factory();
            }
            else
            {
                if (!_typeFactories.TryGetValue(key, out var viewModelType))
                    viewModelType = _defaultViewTypeToViewModelTypeResolver(view.GetType());
                if (viewModelType == null)
                    return;
                viewModel = _defaultViewModelFactoryWithViewParameter != null
                    ? _defaultViewModelFactoryWithViewParameter(view, viewModelType)
                    : _defaultViewModelFactory(viewModelType);
            }
            setDataContextCallback(view, viewModel);
        }

        private static object CreateViewModel(Type viewModelType)
        {
            var container = ContainerLocator.Container;
            return container != null ? container.Resolve(viewModelType) : Activator.CreateInstance(viewModelType);
        }

        /// <summary>X.Views.FooView -> X.ViewModels.FooViewModel; X.Views.Foo -> X.ViewModels.FooViewModel; same assembly.</summary>
        private static Type DefaultViewTypeToViewModelType(Type viewType)
        {
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}{1}, {2}", viewName, suffix, viewType.Assembly.FullName);
            return Type.GetType(viewModelName);
        }
    }
}
