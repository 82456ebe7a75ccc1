// Stands in for Prism.Regions navigation types (Prism Library): NavigationParameters,
// INavigationAware, NavigationContext, NavigationResult, INavigateAsync, the journal and
// IRegionNavigationService.
using System;
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Regions
{
    public interface INavigationParameters : IParameters
    {
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
            : base(query)
        {
        }
    }

    /// <summary>Implemented by a view or its view model to take part in region navigation.</summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>One navigation request: the target Uri, its parameters (query included) and the service doing it.</summary>
    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
            : this(navigationService, uri, null)
        {
        }

        public NavigationContext(IRegionNavigationService navigationService, Uri uri, INavigationParameters navigationParameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            // Parameters passed in are added whenever they are non-null. Prism's NavigationContext
            // drops them and keeps an empty set when the Uri, the service or its Region is null.
            Parameters = new NavigationParameters(uri == null ? null : GetQuery(uri));
            if (navigationParameters != null)
            {
                foreach (var pair in navigationParameters)
                    Parameters.Add(pair.Key, pair.Value);
            }
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }

        internal static string GetQuery(Uri uri)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            return q < 0 ? null : text.Substring(q + 1);
        }

        /// <summary>The view name: the Uri without query and surrounding slashes.</summary>
        internal static string GetTargetName(Uri uri)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            if (q >= 0)
                text = text.Substring(0, q);
            return text.Trim('/');
        }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public Exception Error { get; }

        public NavigationContext Context { get; }

        public bool? Result { get; }
    }

    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters);
    }

    public class RegionNavigationEventArgs : EventArgs
    {
        /// <summary>
        /// A null context is accepted here, and Uri then gives null. Prism throws
        /// ArgumentNullException for a null context.
        /// </summary>
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext;
        }

        public NavigationContext NavigationContext { get; }

        public Uri Uri => NavigationContext?.Uri;
    }

    public class RegionNavigationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// A null context is accepted here, as in RegionNavigationEventArgs. Prism throws
        /// ArgumentNullException for it.
        /// </summary>
        public RegionNavigationFailedEventArgs(NavigationContext navigationContext, Exception error)
        {
            NavigationContext = navigationContext;
            Error = error;
        }

        public NavigationContext NavigationContext { get; }

        public Exception Error { get; }

        public Uri Uri => NavigationContext?.Uri;
    }

    public interface IRegionNavigationService : INavigateAsync
    {
        IRegion Region { get; set; }

        IRegionNavigationJournal Journal { get; }

        event EventHandler<RegionNavigationEventArgs> Navigating;

        event EventHandler<RegionNavigationEventArgs> Navigated;

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;
    }

    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; set; }

        INavigationParameters Parameters { get; set; }
    }

    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }

        public INavigationParameters Parameters { get; set; }

        public override string ToString() => Uri?.ToString() ?? base.ToString();
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        IRegionNavigationJournalEntry CurrentEntry { get; }

        INavigateAsync NavigationTarget { get; set; }

        void GoBack();

        void GoForward();

        void RecordNavigation(IRegionNavigationJournalEntry entry, bool persistInHistory);

        void Clear();
    }

    /// <summary>Back/forward history of one region; going back or forward navigates the region again.</summary>
    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly Stack<IRegionNavigationJournalEntry> _backStack = new Stack<IRegionNavigationJournalEntry>();
        private readonly Stack<IRegionNavigationJournalEntry> _forwardStack = new Stack<IRegionNavigationJournalEntry>();
        private bool _isNavigatingInternal;
        private bool _persistCurrent;

        public INavigateAsync NavigationTarget { get; set; }

        public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        public bool CanGoBack => _backStack.Count > 0;

        public bool CanGoForward => _forwardStack.Count > 0;

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            var entry = _backStack.Peek();
            InternalNavigate(entry, result =>
            {
                if (result == true)
                {
                    if (CurrentEntry != null && _persistCurrent)
                        _forwardStack.Push(CurrentEntry);
                    _backStack.Pop();
                    CurrentEntry = entry;
                    _persistCurrent = true;
                }
            });
        }

        public void GoForward()
        {
            if (!CanGoForward)
                return;
            var entry = _forwardStack.Peek();
            InternalNavigate(entry, result =>
            {
                if (result == true)
                {
                    if (CurrentEntry != null && _persistCurrent)
                        _backStack.Push(CurrentEntry);
                    _forwardStack.Pop();
                    CurrentEntry = entry;
                    _persistCurrent = true;
                }
            });
        }

        public void RecordNavigation(IRegionNavigationJournalEntry entry, bool persistInHistory)
        {
            if (_isNavigatingInternal)
                return;
            if (CurrentEntry != null && _persistCurrent)
                _backStack.Push(CurrentEntry);
            _forwardStack.Clear();
            CurrentEntry = entry;
            _persistCurrent = persistInHistory;
        }

        public void Clear()
        {
            CurrentEntry = null;
            _backStack.Clear();
            _forwardStack.Clear();
        }

        private void InternalNavigate(IRegionNavigationJournalEntry entry, Action<bool?> callback)
        {
            _isNavigatingInternal = true;
            try
            {
                NavigationTarget.RequestNavigate(entry.Uri, nr => callback(nr.Result), entry.Parameters);
            }
            finally
            {
                _isNavigatingInternal = false;
            }
        }
    }
}
