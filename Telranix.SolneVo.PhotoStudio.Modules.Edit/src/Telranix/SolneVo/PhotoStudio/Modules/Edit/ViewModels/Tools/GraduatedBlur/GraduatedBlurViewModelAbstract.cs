/*
 * Keeps a panel's graduated (tilt-shift) blur and brush settings in step with the
 * TiltShiftBehavior of the active TiltShiftTool. The behavior is looked up again when the view
 * loads, when the active view changes and whenever a SimpleEvent is published, and its current
 * values are copied in multiplied by 100. Setting a property afterwards writes the value divided
 * by 100 back to the behavior. While a behavior is attached, its own MidPoint changes are mirrored
 * into Midpoint.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;
using EditViewModels;
using Prism.Events;
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels.Tools.GraduatedBlur
{
    /// <summary>
    /// Base class for graduated blur view models.
    /// </summary>
    [INotifyPropertyChanged]
    public abstract partial class GraduatedBlurViewModelAbstract : LoadedUnloadedViewModel
    {
        private readonly IViewService _viewService;
        private readonly ToolManager _toolManager;
        /// <summary>
        /// Null whenever the active tool is not a TiltShiftTool or its DataContext is not a
        /// TiltShiftBehavior; every setter then only updates its own field.
        /// </summary>
        protected TiltShiftBehavior?                _tiltShiftBehavior;

        protected GraduatedBlurViewModelAbstract(IViewService viewService, ToolManager toolManager, IEventAggregator eventAggregator)
        {
            _viewService = viewService;
            _toolManager = toolManager;
            // Re-reads the active tool each time a SimpleEvent is published, whether or not the
            // view is loaded.
            eventAggregator.GetEvent<SimpleEvent>().Subscribe(OnIntentPanelRequest);
        }

        /// <summary>
        /// The numeric backing fields hold panel values on a 0 to 100 scale; the behavior stores
        /// the same settings as fractions.
        /// </summary>
        private double midpoint;

        private double     feather;

        private double     blur;

        private double     blurBrightness;

        private bool       isErase;

        private double     brushSize;

        private double     hardness;

        private double     opacity;

        private double     flow;

        public double Midpoint
        {
            get => midpoint;
            set
            {
                // SetProperty returns true only when the value changed, so an equal value is
                // neither raised nor pushed; for example, setting 50 gives the behavior a MidPoint
                // of 0.5.
                if (SetProperty(ref midpoint, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.MidPoint = value / 100.0;
                }
            }
        }

        public double Feather
        {
            get => feather;
            set
            {
                if (SetProperty(ref feather, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.Feather = value / 100.0;
                }
            }
        }

        public double Blur
        {
            get => blur;
            set
            {
                if (SetProperty(ref blur, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BlurRadius = value / 100.0;
                }
            }
        }

        public double BlurBrightness
        {
            get => blurBrightness;
            set
            {
                if (SetProperty(ref blurBrightness, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BokehBrightness = value / 100.0;
                }
            }
        }

        public bool IsErase
        {
            get => isErase;
            set
            {
                if (SetProperty(ref isErase, value) && _tiltShiftBehavior is not null)
                {
                    // Passed through unscaled, unlike the numeric settings.
                    _tiltShiftBehavior.IsErase = value;
                }
            }
        }

        public double BrushSize
        {
            get => brushSize;
            set
            {
                if (SetProperty(ref brushSize, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BrushSize = value / 100.0;
                }
            }
        }

        public double Hardness
        {
            get => hardness;
            set
            {
                if (SetProperty(ref hardness, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BrushHardness = value / 100.0;
                }
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                if (SetProperty(ref opacity, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BrushOpacity = value / 100.0;
                }
            }
        }

        public double Flow
        {
            get => flow;
            set
            {
                if (SetProperty(ref flow, value) && _tiltShiftBehavior is not null)
                {
                    _tiltShiftBehavior.BrushFlow = value / 100.0;
                }
            }
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            _viewService.ActiveViewChanged += OnActiveViewChanged;
            // Syncs at once so the panel shows the current behavior's values without waiting for a
            // view change.
            OnIntentPanelRequest();
        }

        protected override void ViewUnloaded()
        {
            base.ViewUnloaded();
            _viewService.ActiveViewChanged -= OnActiveViewChanged;
            if (_tiltShiftBehavior is not null)
            {
                // Only the behavior handler is detached here; the field still holds the behavior,
                // so the next lookup detaches from it again before replacing it.
                _tiltShiftBehavior.PropertyChanged -= PropertyChanged_TiltShiftBehavior;
            }
        }

        private void PropertyChanged_TiltShiftBehavior(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only MidPoint is mirrored back from the behavior; its other values are picked up
            // only at the next lookup. Assigning Midpoint runs its setter, which writes the value
            // back to the behavior.
            if (e.PropertyName is nameof(_tiltShiftBehavior.MidPoint))
            {
                Midpoint = _tiltShiftBehavior!.MidPoint * 100;
            }
        }

        private void OnActiveViewChanged(object? sender, ViewChangedEventArgs e)
        {
            // A different view may have a different active tool, so the behavior is looked up
            // afresh.
            OnIntentPanelRequest();
        }

        private void OnIntentPanelRequest()
        {
            if (_tiltShiftBehavior is not null)
            {
                // Detaches from the previous behavior before replacing it so its MidPoint changes
                // no longer reach this panel.
                _tiltShiftBehavior.PropertyChanged -= PropertyChanged_TiltShiftBehavior;
            }

            // Either cast gives null if the active tool is another tool type or its DataContext is
            // not a TiltShiftBehavior.
            _tiltShiftBehavior = (_toolManager.ActiveTool as TiltShiftTool)?.DataContext as TiltShiftBehavior;

            if (_tiltShiftBehavior is not null)
            {
                // Attached before the assignments below. Each assignment goes through its setter,
                // so a value that differs from the cached field is written straight back to the
                // behavior; for example, BlurRadius 0.25 sets Blur to 25 and writes 0.25 back.
                _tiltShiftBehavior.PropertyChanged += PropertyChanged_TiltShiftBehavior;
                Midpoint = _tiltShiftBehavior.MidPoint * 100;
                Feather = _tiltShiftBehavior.Feather * 100;
                Blur = _tiltShiftBehavior.BlurRadius * 100;
                BlurBrightness = _tiltShiftBehavior.BokehBrightness * 100;
                IsErase = _tiltShiftBehavior.IsErase;
                BrushSize = _tiltShiftBehavior.BrushSize * 100;
                Hardness = _tiltShiftBehavior.BrushHardness * 100;
                Opacity = _tiltShiftBehavior.BrushOpacity * 100;
                Flow = _tiltShiftBehavior.BrushFlow * 100;
            }
        }
    }
}
