/*
 * Provides Loaded and Unloaded commands that a view can bind to, so subclasses run their
 * ViewLoaded and ViewUnloaded overrides.
 */
using Prism.Commands;

namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
    public abstract class LoadedUnloadedViewModel
    {
        private DelegateCommand _viewLoadedDelegateCommand;
        /// <summary>
        /// Created on first read; every later read returns that same instance.
        /// </summary>
        public DelegateCommand ViewLoadedCommand =>
            _viewLoadedDelegateCommand ?? (_viewLoadedDelegateCommand = new DelegateCommand(ViewLoaded));

        private DelegateCommand _viewUnloadedDelegateCommand;
        public DelegateCommand ViewUnloadedCommand =>
            _viewUnloadedDelegateCommand ?? (_viewUnloadedDelegateCommand = new DelegateCommand(ViewUnloaded));

        protected virtual void ViewLoaded()
        {
        }

        protected virtual void ViewUnloaded()
        {
        }
    }
}
