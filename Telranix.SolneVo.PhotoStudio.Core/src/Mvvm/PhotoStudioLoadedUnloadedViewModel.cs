/*
 * Follows the view service's active view while this view is loaded, and exposes that view's view
 * model, document, artboard and tool manager. It also re-raises property changes from other
 * objects under prefixed names. ViewLoaded subscribes to ActiveViewChanged and ViewUnloaded
 * unsubscribes. Each change of ActiveView detaches listeners through OnUninitialized, then
 * OnInitialized re-raises every proxied name and reattaches them, and finally the derived
 * properties are notified. AddPropertyListeners stores source, property and proxy-name mappings in
 * a shared dictionary that ReceiveWeakEvent reads when a weak PropertyChangedEventManager listener
 * fires.
 */
using System.ComponentModel;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using Telranix.SolneVo.Controls;
using System.Collections.Generic;
using System.Windows;
using System;
// ReSharper disable UnusedType.Global
// ReSharper disable MemberCanBePrivate.Global

namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
    [INotifyPropertyChanged]
    public partial class PhotoStudioLoadedUnloadedViewModel<TDocument, TView, TViewModel>
                : LoadedUnloadedViewModel, IWeakEventListener
        where TDocument : PhotoStudioDocument
        where TView : PhotoStudioView
        where TViewModel : PhotoStudioViewModel
    {
        private readonly IViewService _viewService;
        private TView _activeView;
        /// <summary>
        /// Maps each source to its property names, and each name to the name raised here (prefix
        /// plus name). Entries outlive view switches until RemoveAllPropertyListeners clears them.
        /// </summary>
        private readonly Dictionary<INotifyPropertyChanged, Dictionary<string, string>> _propertyProxies;
        private bool _isInitialized;

        public PhotoStudioLoadedUnloadedViewModel(IViewService viewService)
        {
            _propertyProxies = new Dictionary<INotifyPropertyChanged, Dictionary<string, string>>();
            _viewService = viewService;
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            // Picks up a view that is already active at load time, because the event only reports
            // later changes. An active view of another type gives null.
            ActiveView = _viewService.ActiveView as TView;
            _viewService.ActiveViewChanged += ViewServiceOnActiveViewChanged;
        }

        protected override void ViewUnloaded()
        {
            _viewService.ActiveViewChanged -= ViewServiceOnActiveViewChanged;
            // Setting null runs OnUninitialized, so the weak listeners are detached while the
            // mappings are kept.
            ActiveView = null;
            base.ViewUnloaded();
        }

        private void ViewServiceOnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            ActiveView = _viewService.ActiveView as TView;
        }

        protected virtual void OnActiveViewChanged()
        {
        }

        public TView ActiveView
        {
            get => _activeView;
            set
            {
                // Assigning the view that is already active does nothing.
                if (_activeView != value)
                {
                    if (_activeView != null)
                    {
                        // Overrides still see the outgoing view here, because _activeView is
                        // replaced only afterwards.
                        OnUninitialized();
                    }
                    _activeView = value;
                    if (_activeView != null)
                    {
                        OnInitialized();
                    }
                    // These four properties are computed from ActiveView on every read, so
                    // bindings learn of the switch only through these notifications, raised after
                    // OnInitialized.
                    OnPropertyChanged( nameof(ActiveDocument));
                    OnPropertyChanged( nameof(ActiveViewModel));
                    OnPropertyChanged( nameof(ToolManager));
                    OnPropertyChanged( nameof(Artboard));
                    OnActiveViewChanged();
                }
            }
        }

        /// <summary>
        /// If the view model is not a TViewModel this is null, which in turn makes ActiveDocument
        /// and ToolManager null.
        /// </summary>
        public TViewModel ActiveViewModel => (ActiveView as PhotoStudioView)?.ViewModel as TViewModel;
        public TDocument? ActiveDocument => (ActiveViewModel as PhotoStudioViewModel)?.Document as TDocument;
        /// <summary>
        /// Non-null only when the active view is a SceneView.
        /// </summary>
        public ScrollView? Artboard => (ActiveView as Telranix.SolneVo.DesignSurface.Views.SceneView)?.Artboard;
        public ToolManager? ToolManager => (ActiveViewModel as PhotoStudioViewModel)?.DesignerContext.ToolManager;

        protected void AddPropertyListeners(INotifyPropertyChanged source, string prefix, params string[] propertyNames)
        {
            if (!_propertyProxies.TryGetValue(source, out var proxy))
            {
                proxy = new Dictionary<string, string>();
                _propertyProxies.Add(source, proxy);
            }

            foreach (var name in propertyNames)
            {
                var proxyName = prefix + name;
                // Dictionary.Add throws if the same name is registered twice for one source. For
                // example, prefix "Brush" and name "Size" are raised as "BrushSize".
                proxy.Add(name, proxyName);
                // Raised at once so bindings read the current value.
                OnPropertyChanged(proxyName);
                // The weak listener means the source's event does not keep this object alive.
                PropertyChangedEventManager.AddListener(source, this, name);
            }
        }

        /// <summary>
        /// With raise set to true, each proxy name is notified after its listener is detached, so
        /// bindings re-read it.
        /// </summary>
        protected void RemoveAllPropertyListeners(bool raise = false)
        {
            foreach (var item in _propertyProxies)
            {
                var source = item.Key;
                foreach (var pair in item.Value)
                {
                    var name = pair.Key;
                    PropertyChangedEventManager.RemoveListener(source, this, name);

                    if (!raise)
                    {
                        continue;
                    }

                    var proxyName = pair.Value;
                    OnPropertyChanged(proxyName);
                }
            }
            // Cleared after both loops, since the dictionary cannot change while it is being
            // enumerated.
            _propertyProxies.Clear();
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var propertyName = ((PropertyChangedEventArgs)e).PropertyName;
                // An unknown sender or name, or a null name, falls through to
                // OnReceivePropertyChanged.
                if (_propertyProxies.TryGetValue((INotifyPropertyChanged)sender, out var proxy) &&
                    propertyName != null && proxy.TryGetValue(propertyName, out var proxyName))
                {
                    OnPropertyChanged(proxyName);
                    return true;
                }

                return OnReceivePropertyChanged(sender, propertyName!);
            }
            // Events from any other manager type are not handled.
            return false;
        }

        protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            return false;
        }

        protected virtual void OnUninitialized()
        {
            _isInitialized = false;
            foreach (var item in _propertyProxies)
            {
                foreach (var pair in item.Value)
                {
                    PropertyChangedEventManager.RemoveListener(item.Key, this, pair.Key);
                }
            }
        }

        protected virtual void OnInitialized()
        {
            _isInitialized = true;
            foreach (var item in _propertyProxies)
            {
                foreach (var pair in item.Value)
                {
                    OnPropertyChanged(pair.Value);
                    // Removing before adding leaves one registration per source and name, even if
                    // one was already added while a view was active.
                    PropertyChangedEventManager.RemoveListener(item.Key, this, pair.Key);
                    PropertyChangedEventManager.AddListener(item.Key, this, pair.Key);
                }
            }
        }
    }
}
