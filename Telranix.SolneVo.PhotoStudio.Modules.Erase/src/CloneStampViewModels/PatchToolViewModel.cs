/*
 * Backs the patch tool's options panel. When its view loads, it makes the patch tool the active
 * tool, takes that tool's PatchToolBehavior, copies IsSource and CombineMode from it, and then
 * listens for active-tool changes. Setting either property passes a changed value on to the
 * attached behavior. On unload it stops listening, drops the behavior, and switches to DummyTool
 * if the patch tool is still active.
 */
using CloneStampViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase;
using CommunityToolkit.Mvvm.ComponentModel;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.Imaging;
using System.ComponentModel;

namespace CloneStampViewModels
{
    [INotifyPropertyChanged]
    internal partial class PatchToolViewModel : LoadedUnloadedViewModel
    {
        private readonly ToolManager _toolManager;

        private PatchToolBehavior _patchToolBehavior;

        private string _blurSelectionLabel;

        private bool _isSource;

        private SelectionCombineMode _combineMode;

        public string BlurSelectionLabel
        {
            get
            {
                return _blurSelectionLabel;
            }
            set
            {
                this.SetProperty(ref _blurSelectionLabel, value, "BlurSelectionLabel");
            }
        }

        public bool IsSource
        {
            get
            {
                return _isSource;
            }
            set
            {
                // SetProperty returns true only when the value really changed, so the behavior is
                // written only then; with no behavior attached the value stays in the view model
                // alone.
                if (this.SetProperty(ref _isSource, value, "IsSource") && _patchToolBehavior != null)
                {
                    _patchToolBehavior.IsSource = value;
                }
            }
        }

        public SelectionCombineMode CombineMode
        {
            get
            {
                return _combineMode;
            }
            set
            {
                if (this.SetProperty(ref _combineMode, value, "CombineMode") && _patchToolBehavior != null)
                {
                    _patchToolBehavior.CombineMode = value;
                }
            }
        }

        public PatchToolViewModel(ToolManager toolManager)
            : base()
        {
            _toolManager = toolManager;
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            _toolManager.ActiveTool = _toolManager.FindTool(typeof(PatchTool));
            // If the active tool is not a PatchTool, or its DataContext is not a
            // PatchToolBehavior, the field becomes null and both properties keep their current
            // values.
            _patchToolBehavior = (_toolManager.ActiveTool as PatchTool)?.DataContext as PatchToolBehavior;
            SyncFromBehavior();
            // The handler is attached after the first sync, so that sync runs once here and again
            // on each later tool change.
            _toolManager.ActiveToolChanged += new ToolEventHandler(OnActiveToolChanged);
        }

        private void OnActiveToolChanged(object sender, ToolEventArgs e)
        {
            // A switch to any other tool nulls the field, so later IsSource or CombineMode edits
            // reach no behavior until the patch tool is active again.
            _patchToolBehavior = (_toolManager.ActiveTool as PatchTool)?.DataContext as PatchToolBehavior;
            SyncFromBehavior();
        }

        private void SyncFromBehavior()
        {
            if (_patchToolBehavior != null)
            {
                // Going through the setters raises change notifications for the view; they also
                // write the same value back to the behavior, which leaves it unchanged.
                IsSource = _patchToolBehavior.IsSource;
                CombineMode = _patchToolBehavior.CombineMode;
            }
        }

        protected override void ViewUnloaded()
        {
            base.ViewUnloaded();
            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            _toolManager.ActiveToolChanged -= new ToolEventHandler(OnActiveToolChanged);
            _patchToolBehavior = null;
            // The tool is switched only if the patch tool is still active, so a tool chosen
            // elsewhere is left alone.
            if (_toolManager.ActiveTool == _toolManager.FindTool(typeof(PatchTool)))
            {
                _toolManager.ActiveTool = _toolManager.FindTool(typeof(DummyTool));
            }
        }
    }
}
