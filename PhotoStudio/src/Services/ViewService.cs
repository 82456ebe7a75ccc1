/*
 * Keeps the list of open views and which one is active, and raises events as views open, close and
 * change. OpenView adds and initializes a view, announces it and makes it active. CloseView first
 * clears the active slot if it is closing that view, then removes, announces and disposes it, and
 * can also close its document through the document service. Setting ActiveView runs a fixed
 * sequence: the Changing event, the old view's Deactivating then Deactivated, the store, the new
 * view's Activated, then the Changed event.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Documents;

namespace Telranix.SolneVo.PhotoStudio.Shell.Services
{
    /// <summary>
    /// The open views of the editor. ActiveView is the view of the module's artboard; the modules'
    /// view models follow it through ActiveViewChanged. ActiveView2 is the second slot callers may set.
    /// </summary>
    public class ViewService : IViewService
    {
        /// <summary>
        /// Private list type that lets the service expose its own List as IViewCollection; Views
        /// returns this same instance, not a copy.
        /// </summary>
        private sealed class ViewList : List<IView>, IViewCollection
        {
        }

        private readonly ViewList _views = new ViewList();
        private readonly IDocumentService _documentService;
        private IView _activeView;

        public ViewService(IDocumentService documentService)
        {
            _documentService = documentService;
        }

        public event ViewChangedEventHandler ActiveViewChanged;
        public event ViewChangedEventHandler ActiveViewChanging;
        public event ViewEventHandler ViewClosed;
        public event ViewEventHandler ViewOpened;

        public IViewCollection Views => _views;

        public IView ActiveView2 { get; set; }

        public IView ActiveView
        {
            get => _activeView;
            set
            {
                // Setting the view that is already active, null over null included, raises no
                // events and makes no activation calls.
                if (_activeView == value)
                {
                    return;
                }
                var old = _activeView;
                ActiveViewChanging?.Invoke(this, new ViewChangedEventArgs(old, value));
                old?.Deactivating();
                old?.Deactivated();
                _activeView = value;
                _activeView?.Activated();
                ActiveViewChanged?.Invoke(this, new ViewChangedEventArgs(old, value));
            }
        }

        public void OpenView(IView view)
        {
            _views.Add(view);
            view.Initialize();
            ViewOpened?.Invoke(this, new ViewEventArgs(view));
            ActiveView = view;
        }

        public void CloseView(IView view, bool closeDocument)
        {
            if (ActiveView == view)
            {
                // Going through the setter gives the closing view its Deactivating and Deactivated
                // calls, and listeners see the active view become null before ViewClosed is
                // raised.
                ActiveView = null;
            }
            _views.Remove(view);
            ViewClosed?.Invoke(this, new ViewEventArgs(view));
            // The document is read while the view is still undisposed; when closeDocument is false
            // or the view is not an IDocumentView, it is null and no document is closed.
            var document = closeDocument ? (view as IDocumentView)?.Document : null;
            // The view is disposed first: disposing it still reads its document.
            view.Dispose();
            if (document != null)
            {
                _documentService.CloseDocument(document);
            }
        }
    }
}
