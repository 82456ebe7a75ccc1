// Stands in for Prism.Regions.IRegionManager / RegionManager (Prism Library): the region
// registry, the RegionName and RegionManager attached properties that turn a WPF
// ContentControl (or ItemsControl) into a region, view registration and navigation requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    /// <summary>
    /// Turns a WPF host with a RegionName into a region and keeps each region manager's regions,
    /// registered views and waiting navigations. Setting RegionName tries to create the region at
    /// once. A host that cannot reach a region manager yet is kept on a weak-referenced pending
    /// list. That list is retried when the host loads, when any RegionManager property changes, and
    /// before each navigation request. Adding a region to a collection sets the region's manager
    /// and calls OnRegionAdded. OnRegionAdded adds the views registered for that name, then runs
    /// the latest navigation waiting for it.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();

        IRegionManager AddToRegion(string regionName, object view);

        IRegionManager AddToRegion(string regionName, string targetName);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        IRegionManager RegisterViewWithRegion(string regionName, string targetName);

        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters);

        void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters);

        void RequestNavigate(string regionName, Uri target, INavigationParameters navigationParameters);

        void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters);
    }

    public class RegionManager : IRegionManager
    {
        #region Attached properties

        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionManagerChanged));

        private static readonly DependencyProperty ObservedRegionProperty =
            DependencyProperty.RegisterAttached("ObservedRegion", typeof(IRegion), typeof(RegionManager), new PropertyMetadata(null));

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        // Hosts whose RegionName is set but whose region manager could not be found yet.
        private static readonly List<WeakReference<DependencyObject>> _pendingHosts = new List<WeakReference<DependencyObject>>();

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d) || e.NewValue == null || d.GetValue(ObservedRegionProperty) != null)
                return;
            if (!TryCreateRegion(d))
            {
                _pendingHosts.Add(new WeakReference<DependencyObject>(d));
                if (d is FrameworkElement element)
                    element.Loaded += OnPendingHostLoaded;
            }
        }

        private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateRegions();
        }

        private static void OnPendingHostLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= OnPendingHostLoaded;
            UpdateRegions();
        }

        /// <summary>Creates the regions of every waiting host that can now reach a region manager.</summary>
        public static void UpdateRegions()
        {
            foreach (var reference in _pendingHosts.ToList())
            {
                if (!reference.TryGetTarget(out var host) || host.GetValue(ObservedRegionProperty) != null || TryCreateRegion(host))
                    _pendingHosts.Remove(reference);
            }
        }

        /// <summary>
        /// The host's region manager is the nearest one set on it or an ancestor; a loaded host
        /// with none uses the container's IRegionManager.
        /// </summary>
        private static bool TryCreateRegion(DependencyObject host)
        {
            string name = GetRegionName(host);
            IRegionManager manager = FindRegionManager(host);
            if (manager == null && host is FrameworkElement { IsLoaded: true })
            {
                var container = ContainerLocator.Current;
                if (container != null && container.IsRegistered(typeof(IRegionManager)))
                    manager = (IRegionManager)container.Resolve(typeof(IRegionManager));
            }
            if (manager == null)
                return false;

            Region region;
            switch (host)
            {
                // The three host cases adopt a ContentControl, Selector or ItemsControl without
                // checking whether it already has content or items. Prism's region adapters throw
                // InvalidOperationException in that case.
                case ContentControl contentControl:
                    region = new Region(true) { Name = name };
                    ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged +=
                        (s, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
                    break;
                case Selector selector:
                    region = new Region(true) { Name = name };
                    selector.ItemsSource = region.Views;
                    ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged +=
                        (s, e) => selector.SelectedItem = region.ActiveViews.FirstOrDefault();
                    break;
                case ItemsControl itemsControl:
                    region = new Region(false) { Name = name };
                    itemsControl.ItemsSource = region.ActiveViews;
                    break;
                default:
                    throw new NotSupportedException($"Region '{name}': a {host.GetType().Name} cannot host a region.");
            }
            host.SetValue(ObservedRegionProperty, region);
            if (manager.Regions.ContainsRegionWithName(name))
                manager.Regions.Remove(name);
            manager.Regions.Add(region);
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject d)
        {
            while (d != null)
            {
                if (d.GetValue(RegionManagerProperty) is IRegionManager manager)
                    return manager;
                d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);
            }
            return null;
        }

        #endregion

        private readonly RegionCollection _regions;
        private readonly Dictionary<string, List<Func<object>>> _registeredContent = new Dictionary<string, List<Func<object>>>();
        // A request for a region that does not exist yet waits for it; the latest request wins.
        private readonly Dictionary<string, Action<IRegion>> _pendingNavigations = new Dictionary<string, Action<IRegion>>();

        public RegionManager()
        {
            _regions = new RegionCollection(this);
        }

        public IRegionCollection Regions => _regions;

        public IRegionManager CreateRegionManager() => new RegionManager();

        public IRegionManager AddToRegion(string regionName, object view)
        {
            if (!Regions.ContainsRegionWithName(regionName))
                throw new ArgumentException($"The region manager does not contain the region '{regionName}'.", nameof(regionName));
            Regions[regionName].Add(view);
            return this;
        }

        public IRegionManager AddToRegion(string regionName, string targetName)
        {
            return AddToRegion(regionName, CreateView(targetName));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            return RegisterViewWithRegion(regionName, () => CreateView(viewType));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, string targetName)
        {
            return RegisterViewWithRegion(regionName, () => CreateView(targetName));
        }

        /// <summary>The content is added to the region now if it exists, and to every region of that name created later.</summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (!_registeredContent.TryGetValue(regionName, out var list))
                _registeredContent[regionName] = list = new List<Func<object>>();
            list.Add(getContentDelegate);
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].Add(getContentDelegate());
            return this;
        }

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
            => RequestNavigate(regionName, source, navigationCallback, null);

        public void RequestNavigate(string regionName, Uri source)
            => RequestNavigate(regionName, source, null, null);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
            => RequestNavigate(regionName, ToUri(source), navigationCallback, null);

        public void RequestNavigate(string regionName, string source)
            => RequestNavigate(regionName, ToUri(source), null, null);

        public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters)
            => RequestNavigate(regionName, ToUri(target), navigationCallback, navigationParameters);

        public void RequestNavigate(string regionName, Uri target, INavigationParameters navigationParameters)
            => RequestNavigate(regionName, target, null, navigationParameters);

        public void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters)
            => RequestNavigate(regionName, ToUri(target), null, navigationParameters);

        /// <summary>
        /// A null callback is accepted here. If no region has that name, the request is kept and
        /// runs when such a region is added. Prism throws ArgumentNullException for a null
        /// callback, and for a missing region it reports a failed NavigationResult to the callback
        /// at once.
        /// </summary>
        public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters)
        {
            UpdateRegions();
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].RequestNavigate(target, navigationCallback, navigationParameters);
            else
                _pendingNavigations[regionName] = region => region.RequestNavigate(target, navigationCallback, navigationParameters);
        }

        /// <summary>Fills a region just added with its registered views, then runs the navigation waiting for it.</summary>
        internal void OnRegionAdded(IRegion region)
        {
            if (_registeredContent.TryGetValue(region.Name, out var list))
            {
                foreach (var getContent in list)
                    region.Add(getContent());
            }
            if (_pendingNavigations.TryGetValue(region.Name, out var navigate))
            {
                _pendingNavigations.Remove(region.Name);
                navigate(region);
            }
        }

        private static Uri ToUri(string source) => new Uri(source, UriKind.RelativeOrAbsolute);

        private static object CreateView(Type viewType)
        {
            var container = ContainerLocator.Container;
            object view = container != null ? container.Resolve(viewType) : Activator.CreateInstance(viewType);
            ViewModelLocator.AutowireIfNeeded(view);
            return view;
        }

        private static object CreateView(string targetName)
        {
            object view = ContainerLocator.Container.Resolve(typeof(object), targetName);
            ViewModelLocator.AutowireIfNeeded(view);
            return view;
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager _owner;
            private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner)
            {
                _owner = owner;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    if (!_regions.TryGetValue(regionName, out var region))
                        throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
                    return region;
                }
            }

            public void Add(IRegion region) => Add(region.Name, region);

            public void Add(string regionName, IRegion region)
            {
                if (_regions.ContainsKey(regionName))
                    throw new ArgumentException($"Region with the given name is already registered: {regionName}");
                region.Name ??= regionName;
                _regions.Add(regionName, region);
                region.RegionManager = _owner;
                _owner.OnRegionAdded(region);
            }

            public bool Remove(string regionName)
            {
                if (!_regions.TryGetValue(regionName, out var region))
                    return false;
                _regions.Remove(regionName);
                region.RegionManager = null;
                return true;
            }

            public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

            public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public static class RegionManagerExtensions
    {
        public static IRegionManager RegisterViewWithRegion<T>(this IRegionManager regionManager, string regionName)
            => regionManager.RegisterViewWithRegion(regionName, typeof(T));

        public static void RequestNavigate(this IRegionManager regionManager, string regionName, string target, Action<NavigationResult> navigationCallback, params (string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach (var (key, value) in parameters)
                navigationParameters.Add(key, value);
            regionManager.RequestNavigate(regionName, target, navigationCallback, navigationParameters);
        }
    }
}
