/*
 * Runs an interactive crop session on the edit design surface, in which the user can resize, move,
 * rotate and straighten a crop rectangle, pick an aspect ratio or change orientation before the
 * result is written back to the document. OnAttach opens the session by loading the saved crop
 * settings into a CropHelper2 held in cropHelper and disabling undo. OnDetach closes it by writing
 * any changed values in one settings transaction unless _isCanceled is set. Between the two,
 * pointer, key and property input all go through cropHelper, and its PropertyChanged events are
 * forwarded as this behavior's own Angle, CropRect and Constrained notifications.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.Imaging.Properties;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using EditViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RotateFlipType = System.Drawing.RotateFlipType;
using Rational = System.Rational;
using RenderOptions = Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.RenderOptions;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;

/// <summary>
/// The public properties wrap cropHelper, so they may only be used between Begin and End, while
/// cropHelper is set.
/// </summary>
public class CropBehavior : EditToolBehavior
{
    /// <summary>
    /// Hit-test layout of the crop handles, described in unit coordinates that HitTest maps onto
    /// the current crop rectangle.
    /// </summary>
    private HandleHelper _handleHelper;
    internal CropHelper2? cropHelper;
    /// <summary>
    /// Handle chosen on button down, which decides whether OnDrag moves, rotates or resizes.
    /// </summary>
    private CropHelper.CropHandle _dragHandle;

    private bool _isCanceled;
    private double _angle;
    private Rect _cropRect;
    private bool _cropConstrained;
    /// <summary>
    /// Orientation at session start; _orientation is the working value that RotateFlip edits and
    /// End compares against the document.
    /// </summary>
    private RotateFlipType _initialOrientation;
    private RotateFlipType _orientation;

    private readonly RelayCommand _okCommand;
    private readonly RelayCommand _cancelCommand;
    private readonly ObservableCollection<AspectRatioViewModel> _aspectRatios;
    private AspectRatioViewModel _selectedCropRatio;
    public CropBehavior(ToolBehaviorContext toolContext) : base(toolContext)
    {
        _aspectRatios = new ObservableCollection<AspectRatioViewModel>();
        _handleHelper = new HandleHelper();
        // Positions run from 0 to 1 across the crop rectangle, and each vector points outward from
        // it; corners are points, sides are lines, and the interior is an area handle.
        _handleHelper.AddPointHandle(CropHelper.CropHandle.TopLeft, new Point(0.0, 0.0), new Vector(-1.0, -1.0), 0.0, 11.0);
        _handleHelper.AddPointHandle(CropHelper.CropHandle.TopRight, new Point(1.0, 0.0), new Vector(1.0, -1.0), 0.0, 11.0);
        _handleHelper.AddPointHandle(CropHelper.CropHandle.BottomLeft, new Point(0.0, 1.0), new Vector(-1.0, 1.0), 0.0, 11.0);
        _handleHelper.AddPointHandle(CropHelper.CropHandle.BottomRight, new Point(1.0, 1.0), new Vector(1.0, 1.0), 0.0, 11.0);
        _handleHelper.AddLineHandle(CropHelper.CropHandle.Top, new Point(0.0, 0.0), new Point(1.0, 0.0), new Vector(0.0, -1.0), 0.0, 11.0);
        _handleHelper.AddLineHandle(CropHelper.CropHandle.Left, new Point(0.0, 0.0), new Point(0.0, 1.0), new Vector(-1.0, 0.0), 0.0, 11.0);
        _handleHelper.AddLineHandle(CropHelper.CropHandle.Right, new Point(1.0, 0.0), new Point(1.0, 1.0), new Vector(1.0, 0.0), 0.0, 11.0);
        _handleHelper.AddLineHandle(CropHelper.CropHandle.Bottom, new Point(0.0, 1.0), new Point(1.0, 1.0), new Vector(0.0, 1.0), 0.0, 11.0);
        _handleHelper.AddAreaHandle(CropHelper.CropHandle.InsideRect, new Rect(0.0, 0.0, 1.0, 1.0));
        // The OK command is disabled while CanOk is false.
        _okCommand = new RelayCommand(Ok, CanOk);
        _cancelCommand = new RelayCommand(Cancel);
    }

    protected override bool UseQueryCursor => false;

    public RelayCommand OKCommand => _okCommand;

    public RelayCommand CancelCommand => _cancelCommand;

        /// <summary>
        /// Only switches the active tool; the crop itself is written by End, which OnDetach runs,
        /// and that code reads _isCanceled to choose between commit and discard.
        /// </summary>
        private void Ok()
    {
        ActiveViewModel.DesignerContext.ToolManager.ActiveTool = ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<PanTool>().First();
    }

    private void Cancel()
    {
        // Must be set before the tool switch so that End skips writing settings.
        _isCanceled = true;
        ActiveViewModel.DesignerContext.ToolManager.ActiveTool = ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<PanTool>().First();
    }

    /// <summary>
    /// Requires at least one pixel on each side; a 0.6 pixel wide crop, for example, disables OK
    /// and the Return key.
    /// </summary>
    private bool CanOk()
    {
        return CropRect.Width >= 1.0 && CropRect.Height >= 1.0;
    }

    private CropSettings Settings => RenderSettings.Crop;

    /// <summary>
    /// Each read builds a new read-only wrapper over the same live collection, so later additions
    /// still show through it.
    /// </summary>
    public ReadOnlyObservableCollection<AspectRatioViewModel> AspectRatios => new ReadOnlyObservableCollection<AspectRatioViewModel>(_aspectRatios);

    public bool IsTurned => RotateFlipHelper.IsTurned(RotateFlip);

    /// <summary>
    /// Builds the "Original" ratio entry from the image's pixel size, oriented to match the current
    /// crop instead of the image. For a 4000×3000 image and a 900×1600 crop, 900/1600 is 0.5625, so
    /// the crop is portrait and the entry becomes 3000:4000; a turned orientation flips that
    /// choice.
    /// </summary>
    private void AddOriginal()
    {
        Rational originalRatio;
        // Width and height are rounded and held at a minimum of 1 so the ratio never has a zero
        // term.
        Rational cropRatio = new Rational((int)Math.Max(1.0, Math.Round(CropRect.Width)), (int)Math.Max(1.0, Math.Round(CropRect.Height)));
        cropRatio.Simplify();

        bool isPortrait = cropRatio.ToDouble() < 1d;

        if (IsTurned)
        {
            isPortrait = !isPortrait;
        }


        if (isPortrait)
        {
            originalRatio = new Rational(Math.Min(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight), Math.Max(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight));
        }
        else
        {
            originalRatio = new Rational(Math.Max(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight), Math.Min(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight));
        }

        AspectRatioViewModel current = new AspectRatioViewModel(new AppCropRatio(StringTable.CropRatio_Original, originalRatio))
        {
            ToolTip = StringTable.CropRatio_Original_Desc
        };
        // An existing Original entry is replaced in place, which keeps its position in the list
        // when Reset calls this again after an orientation change.
        AspectRatioViewModel aspectRatioViewModel = _aspectRatios.FirstOrDefault((AspectRatioViewModel r) => r.IsOriginal);
        if (aspectRatioViewModel != null)
        {
            int index = _aspectRatios.IndexOf(aspectRatioViewModel);
            _aspectRatios[index] = current;
        }
        else
        {
            _aspectRatios.Add(current);
        }
    }

    /// <summary>
    /// Fills the ratio list and selects the entry that matches the saved crop. The first fill
    /// leaves Original at index 0 and Unconstrained at index 1, which the fallback selection below
    /// depends on.
    /// </summary>
    private void AddAspectRatios()
    {
        // Crop size in whole pixels reduced to lowest terms; a 1500×1000 crop gives 3:2, which
        // selects the 3:2 entry.
        Rational referenceUser = new Rational((int)Math.Max(1.0, Math.Round(CropRect.Width)), (int)Math.Max(1.0, Math.Round(CropRect.Height)));
        referenceUser.Simplify();

        AddOriginal();

        _aspectRatios.Add(new AspectRatioViewModel(new CropRatio())
        {
            ToolTip = StringTable.CropRatio_Unconstrained_Desc
        });
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(1, 1))));
        // Portrait ratios come first, then landscape ones, and the two entries that share a print
        // size carry the same suffix, chosen by whether the region uses metric units.
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(2, 3)))
        {
            Suffix = RegionInfo.CurrentRegion.IsMetric ? "(10 × 15)" : "(4x6)"
        });
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(3, 4))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(4, 5))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(5, 7))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(9, 16))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(10, 16))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(1, 1))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(3, 2)))
        {
            Suffix = RegionInfo.CurrentRegion.IsMetric ? "(10 × 15)" : "(4x6)"
        });
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(4, 3))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(5, 4))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(7, 5))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(16, 9))));
        _aspectRatios.Add(new AspectRatioViewModel(new AppCropRatio(new Rational(16, 10))));

        // If the saved crop is unconstrained, or no entry accepts its ratio, index 1
        // (Unconstrained) is chosen. The field is set directly so that the setter's Constrain step
        // does not reshape the saved rectangle, which is why the change is raised by hand.
        _selectedCropRatio = (Settings.Constrained ? (_aspectRatios.FirstOrDefault((AspectRatioViewModel r) => r.HasAspect(referenceUser)) ?? _aspectRatios[1]) : _aspectRatios[1]);
        Constrained = !_selectedCropRatio.IsUnconstrained;
        RaisePropertyChanged("SelectedCropRatio");
    }

    public AspectRatioViewModel SelectedCropRatio
    {
        get
        {
            return _selectedCropRatio;
        }
        set
        {
            // Work happens only on a real change; picking the entry that is already selected does
            // nothing.
            if (SetAndRaisePropertyChanged(ref _selectedCropRatio, value, "SelectedCropRatio"))
            {
                if (value.IsUnconstrained)
                {
                    Constrained = false;
                }
                else
                {
                    // A constrained ratio refits the crop rectangle at once and turns constraint
                    // on in cropHelper.
                    Constrain(SelectedCropRatio);
                }
            }
        }
    }

    /// <summary>
    /// Fits the ratio to the oriented original size, then fits that size into the image rectangle
    /// and passes the result through ConstrainCropRect with the current crop angle. Both fits
    /// receive the outside flag.
    /// </summary>
    private void Constrain(AspectRatioViewModel ratio, bool outside = false)
    {
        Size constrainedSize = ratio.Model.Constrain(new Size(ActiveViewModel.OriginalPixelWidthWithOrientation, ActiveViewModel.OriginalPixelHeightWithOrientation), outside);
        // When turned, the fitted size is swapped so it matches the unturned coordinates that
        // cropHelper uses.
        if (IsTurned)
        {
            constrainedSize = new Size(constrainedSize.Height, constrainedSize.Width);
        }
        cropHelper.CropRect = cropHelper.ConstrainCropRect(cropHelper.ImageRect.Constrain(constrainedSize, outside), cropHelper.CropAngle, true);
        cropHelper.Constrained = true;
    }

    private Telranix.SolneVo.Imaging.BitmapSources.IppMemoryBitmap? _cropImage;

    public Telranix.SolneVo.Imaging.BitmapSources.IppMemoryBitmap? CropImage
    {
        get => _cropImage;
        set
        {
            SetAndRaisePropertyChanged(ref _cropImage, value, "CropImage");
        }
    }

    /// <summary>
    /// Frees the bitmap only when it is a CustomBitmap, then clears the property so bound views
    /// release it.
    /// </summary>
    public void DisposeCropImage()
    {
        (CropImage as CustomBitmap)?.Dispose();
        CropImage = null;
    }

    /// <summary>
    /// Renders the crop preview at crop intent from the renderer's crop image and scale, with the
    /// current edit settings. With no renderer it returns after disposing, which leaves CropImage
    /// null.
    /// </summary>
    public void ComputeCropImage()
    {
        DisposeCropImage();
        EditSettings settings = ActiveDocument.Settings;
        RenderingEngine renderer = ActiveViewModel.renderer;
        if (renderer == null)
        {
            return;
        }
        RenderOptions options = new RenderOptions(renderer.ImagePyramid.Width, renderer.ImagePyramid.Height)
        {
            DrawWatermark = ActiveViewModel.IsWatermarkVisible,
            RenderIntent = RenderIntent.Crop
        };
        BitmapSource renderChain = RenderingEngine.BuildRenderChain(renderer.CropImage, renderer.CropImageScale, settings, options);
        // Every bitmap in the chain is frozen before wrapping, which WPF requires for a bitmap
        // that is used off the thread that created it.
        renderChain.GetHierarchy(true).ForEach(delegate (BitmapSource im)
        {
            im.Freeze();
        });
        CropImage = new IppMemoryBitmap(new TileCachedBitmap(renderChain));
    }






    private void Begin()
    {
        // Snapshot of the settings at session start.
        _angle = Settings.Angle;
        _cropRect = Settings.CropRect;
        _cropConstrained = Settings.Constrained;
        _initialOrientation = _orientation = ActiveDocument.Settings.Orientation.RotateFlip;
        _isCanceled = false;
        // Saved crop rectangles are normalized to 0–1, so they are scaled to pixels here. For
        // example, (0.1, 0.2, 0.5, 0.5) on a 4000×3000 image becomes (400, 600, 2000, 1500).
        Rect constraintRect = Settings.CropRect;
        constraintRect.Scale(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight);
        cropHelper = new CropHelper2(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight, Settings.Angle, constraintRect, Settings.Constrained, RotateFlipHelper.ToExifOrientation(_orientation));
        cropHelper.PropertyChanged += ImageHelper_PropertyChanged;
        // Must follow the creation of cropHelper, because the ratio code reads CropRect through
        // it.
        AddAspectRatios();
        ComputeCropImage();
        bool isTurned = RotateFlipHelper.IsTurned(_orientation);
        // A turned orientation swaps the layout's width and height.
        ActiveView.CropLayoutWidth = (isTurned ? ActiveViewModel.OriginalPixelHeight : ActiveViewModel.OriginalPixelWidth);
        ActiveView.CropLayoutHeight = (isTurned ? ActiveViewModel.OriginalPixelWidth : ActiveViewModel.OriginalPixelHeight);
        ActiveView.IsCropAdornerVisible = true;
        ActiveView.IsWatermarkAdornerEnabled = false;
        // Undo stays off for the whole session; End turns it back on before it commits, so the
        // commit is recorded as a single step.
        ActiveDocument.UndoService.IsEnabled = false;
    }

    /// <summary>
    /// Forwards cropHelper's property names to the names this behavior exposes; CropAngle maps to
    /// Angle and is also passed to the angle listener.
    /// </summary>
    private void ImageHelper_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e!.PropertyName == "CropAngle")
        {
            RaisePropertyChanged("Angle");
            _angleListener?.Invoke(Angle);
        }
        else if (e.PropertyName == "CropRect")
        {
            RaisePropertyChanged("CropRect");
        }
        else if (e.PropertyName == "Constrained")
        {
            RaisePropertyChanged("Constrained");
        }
    }

    private void End()
    {
        ActiveDocument.UndoService.IsEnabled = true;
        cropHelper.PropertyChanged -= ImageHelper_PropertyChanged;
        // On cancel nothing is written, and the document keeps the values it had at Begin.
        if (!_isCanceled)
        {
            Rect rect = cropHelper.CropRect;
            // Converts back to normalized 0–1 coordinates, the inverse of the scaling in Begin.
            rect.Scale(1.0 / (double)cropHelper.PixelWidth, 1.0 / (double)cropHelper.PixelHeight);
            // The settings transaction opens only when the angle, rectangle, constraint or
            // orientation actually changed, so a session with no change creates no edit.
            if (cropHelper.CropAngle != Settings.Angle || rect != Settings.CropRect || cropHelper.Constrained != Settings.Constrained || _orientation != ActiveDocument.Settings.Orientation.RotateFlip)
            {
                ActiveDocument.BeginSettingsChanges("CropChanged");
                Settings.Angle = cropHelper.CropAngle;
                Settings.CropRect = rect;
                Settings.Constrained = cropHelper.Constrained;
                ActiveDocument.Settings.Orientation.RotateFlip = _orientation;
                ActiveDocument.EndSettingsChanges();
            }
        }
        ActiveView.ExitFromCropMode(_isCanceled);
        // Runs after ExitFromCropMode, so the preview bitmap is released only once the view has
        // left crop mode.
        DisposeCropImage();
    }

    /// <summary>
    /// Rebuilds cropHelper for a new orientation. The constructor arguments are read through the
    /// Angle, CropRect and Constrained properties before the assignment, so they come from the old
    /// helper, whose handler is removed first.
    /// </summary>
    private void Reset()
    {
        cropHelper.PropertyChanged -= ImageHelper_PropertyChanged;
        cropHelper = new CropHelper2(ActiveViewModel.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight, Angle, CropRect, Constrained, RotateFlipHelper.ToExifOrientation(RotateFlip));
        cropHelper.PropertyChanged += ImageHelper_PropertyChanged;
        bool isTurned = RotateFlipHelper.IsTurned(RotateFlip);
        double cropLayoutWidth = ActiveView.CropLayoutWidth;
        double cropLayoutHeight = ActiveView.CropLayoutHeight;
        ActiveView.CropLayoutWidth = (isTurned ? ActiveViewModel.OriginalPixelHeight : ActiveViewModel.OriginalPixelWidth);
        ActiveView.CropLayoutHeight = (isTurned ? ActiveViewModel.OriginalPixelWidth : ActiveViewModel.OriginalPixelHeight);
        // Only a real change in layout size refits the artboard. A 180 degree turn keeps both
        // sides, so it skips this.
        if (cropLayoutWidth != ActiveView.CropLayoutWidth || cropLayoutHeight != ActiveView.CropLayoutHeight)
        {
            ActiveView.FitArtboardAfterDelay(32.0, DispatcherPriority.Render);
        }
        RaisePropertyChanged("RotateFlip");
        // Refreshes the Original entry, because its portrait or landscape choice depends on
        // IsTurned.
        AddOriginal();
    }

    protected override void OnAttach()
    {
        base.OnAttach();
        Begin();
    }

    protected override void OnDetach()
    {
        base.OnDetach();
        End();
    }

    protected override bool OnButtonDown(Point pointerPosition)
    {
        // While straightening, a press only starts the guide line at the pointer and skips the
        // base handling.
        if (IsStraightening)
        {
            DragStartPosition = (DragCurrentPosition = pointerPosition);
            return true;
        }
        _dragHandle = CropHelper.CropHandle.None;
        // The pointer is mapped back through the inverse orientation matrix so it can be tested
        // against handles laid out on the unrotated crop rectangle; the zoom factor is passed
        // along with it.
        object hit = _handleHelper.HitTest(cropHelper.OrientationInverseMatrix.Transform(pointerPosition), cropHelper.CropRect, Matrix.Identity, ActiveView.Artboard.DpiAwareZoomFactor);
        if (hit != null && hit is CropHelper.CropHandle)
        {
            Telranix.SolneVo.Imaging.Crop.CropHelper.CropHandle cropHandle = (_dragHandle = (CropHelper.CropHandle)hit);
            if (cropHandle == CropHelper.CropHandle.InsideRect)
            {
                cropHelper.BeginDragging();
                Artboard.Cursor = ToolCursors.Grabbing;
            }
            else
            {
                cropHelper.BeginDragging();
            }
        }
        else if (hit == null)
        {
            _dragHandle = CropHelper.CropHandle.OutsideRect;
            cropHelper.BeginDragging();
        }
        return base.OnButtonDown(pointerPosition);
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        if (IsStraightening)
        {
            // Applies the angle implied by the line drawn from the drag's start to its end, then
            // leaves straightening mode.
            cropHelper.Straighten(dragStartPosition, dragEndPosition);
            IsStraightening = false;
        }
        // The guard matters because straightening and rotation drags may not have begun a helper
        // drag.
        if (cropHelper.IsDragging)
        {
            cropHelper.EndDragging();
        }
        // The cursor is refreshed because the handle under the pointer may have changed during the
        // drag.
        Artboard.Cursor = GetCursor(dragEndPosition);
        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    /// <summary>
    /// A click without a drag leaves straightening mode without straightening anything, and closes
    /// any helper drag that OnButtonDown opened.
    /// </summary>
    protected override bool OnClickEnd(Point pointerPosition, int clickCount)
    {
        if (IsStraightening)
        {
            IsStraightening = false;
        }
        if (cropHelper.IsDragging)
        {
            cropHelper.EndDragging();
        }
        Artboard.Cursor = GetCursor(pointerPosition);
        return base.OnClickEnd(pointerPosition, clickCount);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
    {
        // In straightening mode the drag only updates the guide line's end points.
        if (IsStraightening)
        {
            DragStartPosition = dragStartPosition;
            DragCurrentPosition = dragCurrentPosition;
            return true;
        }
        // Moves and rotations use both drag points; every other handle resizes from the side or
        // corner it names.
        if (_dragHandle == CropHelper.CropHandle.InsideRect)
        {
            cropHelper.Move(dragStartPosition, dragCurrentPosition);
        }
        else if (_dragHandle == CropHelper.CropHandle.OutsideRect)
        {
            cropHelper.Rotate(dragStartPosition, dragCurrentPosition);
        }
        else
        {
            cropHelper.Resize(_dragHandle, dragStartPosition, dragCurrentPosition);
        }
        return true;
    }

    /// <summary>
    /// Return acts like OK only when CanOk holds; Escape acts like Cancel. Both keys still go to
    /// the base handler.
    /// </summary>
    protected override bool OnKey(Key key, bool isDown)
    {
        switch (key)
        {
            case Key.Return:
                if (CanOk())
                {
                    ActiveViewModel.DesignerContext.ToolManager.ActiveTool = ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<PanTool>().First();
                }
                break;
            case Key.Escape:
                _isCanceled = true;
                ActiveViewModel.DesignerContext.ToolManager.ActiveTool = ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<PanTool>().First();
                break;
        }
        return base.OnKey(key, isDown);
    }

    protected override bool OnHoverExit()
    {
        Artboard.Cursor = null;
        return base.OnHoverExit();
    }

    /// <summary>
    /// Chooses a cursor with the same hit test as OnButtonDown: a level cursor while straightening,
    /// grab inside the rectangle, a resize arrow on a handle and a rotation cursor outside it.
    /// </summary>
    public Cursor? GetCursor(Point pointerPosition)
    {
        if (IsStraightening)
        {
            return ToolCursors.Level;
        }
        object hit = _handleHelper.HitTest(cropHelper.OrientationInverseMatrix.Transform(pointerPosition), cropHelper.CropRect, Matrix.Identity, ActiveView.Artboard.DpiAwareZoomFactor);
        if (hit != null && hit is CropHelper.CropHandle)
        {
            CropHelper.CropHandle cropHandle = (CropHelper.CropHandle)hit;
            if (cropHandle == CropHelper.CropHandle.InsideRect)
            {
                return ToolCursors.Grab;
            }
            Vector cursor = new Vector(0.0, 0.0);
            switch (cropHandle)
            {
                case CropHelper.CropHandle.TopLeft:
                    cursor = new Vector(-1.0, -1.0);
                    break;
                case CropHelper.CropHandle.Top:
                    cursor = new Vector(0.0, -1.0);
                    break;
                case CropHelper.CropHandle.TopRight:
                    cursor = new Vector(1.0, -1.0);
                    break;
                case CropHelper.CropHandle.Left:
                    cursor = new Vector(-1.0, 0.0);
                    break;
                case CropHelper.CropHandle.Right:
                    cursor = new Vector(1.0, 0.0);
                    break;
                case CropHelper.CropHandle.BottomLeft:
                    cursor = new Vector(-1.0, 1.0);
                    break;
                case CropHelper.CropHandle.Bottom:
                    cursor = new Vector(0.0, 1.0);
                    break;
                case CropHelper.CropHandle.BottomRight:
                    cursor = new Vector(1.0, 1.0);
                    break;
            }
            // The outward direction of the handle is taken through the orientation matrix so that
            // the resize arrow matches the handle as it appears on screen.
            cursor = cropHelper.OrientationMatrix.Transform(cursor);
            return ToolCursors.GetSize(cursor);
        }
        // Outside the rectangle, the rotation cursor is chosen from the vector between the crop
        // center, in screen orientation, and the pointer.
        return ToolCursors.GetRotation(pointerPosition - cropHelper.OrientationMatrix.Transform(cropHelper.CropRect.Center()));
    }

    protected override bool OnHover(Point pointerPosition)
    {
        Artboard.Cursor = GetCursor(pointerPosition);
        return true;
    }

    public Rect CropRect
    {
        get
        {
            return cropHelper.CropRect;
        }
        set
        {
            cropHelper.CropRect = value;
        }
    }

    /// <summary>
    /// The setter ignores a value equal to the current angle. While the angle slider is held, the
    /// helper drag that IsDraggingAngle opened is reused; otherwise each change is wrapped in its
    /// own helper drag, and it is dropped if a pointer drag is already open.
    /// </summary>
    public double Angle
    {
        get
        {
            return cropHelper.CropAngle;
        }
        set
        {
            if (cropHelper.CropAngle != value)
            {
                if (IsDraggingAngle)
                {
                    cropHelper.Rotate(value);
                }
                else if (!cropHelper.IsDragging)
                {
                    cropHelper.BeginDragging();
                    cropHelper.Rotate(value);
                    cropHelper.EndDragging();
                }
            }
        }
    }


    /// <summary>
    /// Single callback for angle changes; setting it replaces any earlier one, and null clears it.
    /// </summary>
    private Action<double>? _angleListener;

    public void SetAngleChangedListener(Action<double>? listener)
    {
        _angleListener = listener;
    }

    public bool Constrained
    {
        get
        {
            return cropHelper.Constrained;
        }
        set
        {
            cropHelper.Constrained = value;
        }
    }

    public RotateFlipType RotateFlip
    {
        get
        {
            return _orientation;
        }
        set
        {
            // A real orientation change rebuilds the helper through Reset; setting the same value
            // does nothing.
            if (SetAndRaisePropertyChanged(ref _orientation, value, "RotateFlip"))
            {
                Reset();
            }
        }
    }

    private bool _isDraggingAngle;

    /// <summary>
    /// Opens a helper drag when the angle slider is grabbed and closes it on release, so that all
    /// the Angle changes in between form one drag.
    /// </summary>
    public bool IsDraggingAngle
    {
        get => _isDraggingAngle;
        set
        {
            if (SetAndRaisePropertyChanged(ref _isDraggingAngle, value, "IsDraggingAngle"))
            {
                if (value)
                {
                    cropHelper.BeginDragging();
                }
                else
                {
                    cropHelper.EndDragging();
                }
            }
        }
    }

    private bool _isStraightening;

    public bool IsStraightening
    {
        get => _isStraightening;
        set
        {
            // Any change in mode clears the guide line points, so a new straighten starts without
            // a line.
            if (SetAndRaisePropertyChanged(ref _isStraightening, value, "IsStraightening"))
            {
                DragStartPosition = (DragCurrentPosition = null);
            }
        }
    }

    /// <summary>
    /// Start of the straighten guide line, or null when there is no line.
    /// </summary>
    private Point? _dragStartPosition;

    public Point? DragStartPosition
    {
        get => _dragStartPosition;
        set
        {
            SetAndRaisePropertyChanged(ref _dragStartPosition, value, "DragStartPosition");
        }
    }

    /// <summary>
    /// Current end of the straighten guide line, updated on each drag while straightening.
    /// </summary>
    private Point? _dragCurrentPosition;

    public Point? DragCurrentPosition
    {
        get => _dragCurrentPosition;
        set
        {
            SetAndRaisePropertyChanged(ref _dragCurrentPosition, value, "DragCurrentPosition");
        }
    }
}
