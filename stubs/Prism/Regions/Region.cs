// Stands in for Prism.Regions IRegion / Region / IViewsCollection / IRegionCollection and the
// region navigation service (Prism Library).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    internal sealed class ViewsCollection : ReadOnlyObservableCollection<object>, IViewsCollection
    {
        public ViewsCollection(ObservableCollection<object> list)
            : base(list)
        {
        }
    }

    public interface IRegion : INavigateAsync
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        object Context { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void RemoveAll();

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);
    }

    /// <summary>
    /// A named place views are shown in. A single-active region (a ContentControl host) shows
    /// one view at a time; otherwise every added view is active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> _activeViews = new ObservableCollection<object>();
        private readonly Dictionary<object, string> _viewNames = new Dictionary<object, string>();
        private IRegionNavigationService _navigationService;

        /// <summary>
        /// The parameterless constructor makes a single-active region. Prism's Region base class
        /// leaves other views active on Activate; only its SingleActiveRegion deactivates them.
        /// </summary>
        public Region()
            : this(true)
        {
        }

        public Region(bool isSingleActive)
        {
            IsSingleActive = isSingleActive;
            Views = new ViewsCollection(_views);
            ActiveViews = new ViewsCollection(_activeViews);
        }

        public bool IsSingleActive { get; }

        public string Name { get; set; }

        public IViewsCollection Views { get; }

        public IViewsCollection ActiveViews { get; }

        public object Context { get; set; }

        public IRegionManager RegionManager { get; set; }

        public IRegionNavigationService NavigationService
        {
            get
            {
                if (_navigationService == null)
                {
                    // A missing service is created directly as a RegionNavigationService. Prism
                    // resolves IRegionNavigationService from the container, so a registration of
                    // that interface is not used here.
                    var service = new RegionNavigationService();
                    service.Region = this;
                    _navigationService = service;
                }
                return _navigationService;
            }
            set => _navigationService = value;
        }

        public IRegionManager Add(object view) => Add(view, null);

        public IRegionManager Add(object view, string viewName)
        {
            // Only duplicate names are checked, so the same view instance can be added twice here.
            // Prism throws InvalidOperationException for that.
            if (viewName != null && _viewNames.ContainsValue(viewName))
                throw new InvalidOperationException($"A view named '{viewName}' is already in region '{Name}'.");
            _views.Add(view);
            if (viewName != null)
                _viewNames[view] = viewName;
            if (!IsSingleActive || _activeViews.Count == 0)
                Activate(view);
            return RegionManager;
        }

        public void Remove(object view)
        {
            // A view that is not in the region is ignored by Remove and Deactivate here. Prism
            // throws ArgumentException in both cases.
            Deactivate(view);
            _views.Remove(view);
            _viewNames.Remove(view);
        }

        public void RemoveAll()
        {
            foreach (var view in _views.ToList())
                Remove(view);
        }

        public void Activate(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));
            if (_activeViews.Contains(view))
                return;
            if (IsSingleActive)
            {
                foreach (var active in _activeViews.ToList())
                    _activeViews.Remove(active);
            }
            _activeViews.Add(view);
        }

        public void Deactivate(object view)
        {
            _activeViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            return _viewNames.FirstOrDefault(p => p.Value == viewName).Key;
        }

        internal string GetViewName(object view) => _viewNames.TryGetValue(view, out var name) ? name : null;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
            => NavigationService.RequestNavigate(target, navigationCallback);

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters)
            => NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        void Add(string regionName, IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>
    /// Navigates its region: reuses a view that matches the target and accepts it
    /// (INavigationAware.IsNavigationTarget), else creates the view registered for navigation
    /// under that name; calls OnNavigatedFrom on the views left and OnNavigatedTo on the view shown.
    /// </summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        public RegionNavigationService()
        {
            Journal = new RegionNavigationJournal { NavigationTarget = this };
        }

        public IRegion Region { get; set; }

        public IRegionNavigationJournal Journal { get; }

        public event EventHandler<RegionNavigationEventArgs> Navigating;

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
            => RequestNavigate(target, navigationCallback, null);

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters)
        {
            // A null callback becomes a no-op here. Prism throws ArgumentNullException for it.
            navigationCallback ??= _ => { };
            NavigationContext context = null;
            try
            {
                context = new NavigationContext(this, target, navigationParameters);
                Navigating?.Invoke(this, new RegionNavigationEventArgs(context));

                foreach (var active in Region.ActiveViews.ToList())
                    ForEachAware(active, aware => aware.OnNavigatedFrom(context));

                object view = LoadContent(context);
                Region.Activate(view);
                // Every navigation is kept in history here. Prism asks an IJournalAware view or
                // view model whether to keep it.
                Journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = target, Parameters = context.Parameters }, true);
                ForEachAware(view, aware => aware.OnNavigatedTo(context));

                Navigated?.Invoke(this, new RegionNavigationEventArgs(context));
                navigationCallback(new NavigationResult(context, true));
            }
            catch (Exception e)
            {
                context ??= new NavigationContext(this, target);
                NavigationFailed?.Invoke(this, new RegionNavigationFailedEventArgs(context, e));
                navigationCallback(new NavigationResult(context, e));
            }
        }

        private object LoadContent(NavigationContext context)
        {
            string name = NavigationContext.GetTargetName(context.Uri);
            NavigationRegistry.TryGetType(name, out var registeredType);
            var region = Region as Region;

            foreach (var view in Region.Views.ToList())
            {
                bool matches = view.GetType().Name == name || view.GetType().FullName == name
                    || (registeredType != null && registeredType.IsInstanceOfType(view))
                    || region?.GetViewName(view) == name;
                if (!matches)
                    continue;
                bool accepts = true;
                // The view and its DataContext are both asked even after the first refuses,
                // because &= does not short-circuit. Prism stops once the view refuses.
                ForEachAware(view, aware => accepts &= aware.IsNavigationTarget(context));
                if (accepts)
                    return view;
            }

            var container = ContainerLocator.Container;
            if (container == null || !ContainerLocator.Current.IsRegistered(typeof(object), name))
                throw new InvalidOperationException($"No view is registered for navigation under the name '{name}'.");
            object newView = container.Resolve(typeof(object), name);
            ViewModelLocator.AutowireIfNeeded(newView);
            Region.Add(newView);
            return newView;
        }

        /// <summary>Runs <paramref name="action"/> on the view and then on its DataContext, where each is INavigationAware.</summary>
        internal static void ForEachAware(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware viewAware)
                action(viewAware);
            if (view is FrameworkElement element && element.DataContext is INavigationAware modelAware && !ReferenceEquals(modelAware, view))
                action(modelAware);
        }
    }

    /// <summary>Names registered with RegisterForNavigation and the view types behind them.</summary>
    internal static class NavigationRegistry
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static void Register(string name, Type viewType) => _types[name] = viewType;

        public static bool TryGetType(string name, out Type viewType) => _types.TryGetValue(name, out viewType);
    }
}
