/*
 * Lets the user paint trimap labels (255 foreground, 0 background, 128 unknown) into the view
 * model's Trimap bitmap with a round pencil stamp. A button press starts a stroke only when the
 * view model isn't busy: it snapshots mask tiles lazily, stamps points produced by BrushBuilder,
 * and drags append more points. Drag end or click end runs FinishEditing, which turns the saved
 * tiles into an undo unit and bumps the trimap version. _desiredLabel holds the user's chosen
 * label while Label is the one in use. Shift/Alt override Label temporarily under the
 * isChangeBasedOnKeysOrStateHandled guard, so they never overwrite the choice.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.UndoUnits;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;

public class TrimapBehavior : SkyReplacementToolBehavior
{
    /// <summary>
    /// Union of every stamped rectangle in the current stroke; a new list is made on each press.
    /// </summary>
    protected DirtyList _dirtyList;

    /// <summary>
    /// Tile copy of the mask holding the pixels from before the stroke; created at press time,
    /// disposed in FinishEditing.
    /// </summary>
    private TileCopyBitmap trimapCopy;

    protected BrushBuilder _brushBuilder;

    private PointCollection pathRelativeToBitmap;

    /// <summary>
    /// Cached stamp image, rebuilt only when the zoomed brush size changes and disposed at stroke
    /// end.
    /// </summary>
    private IppImage pencil;

    /// <summary>
    /// End point of the last stroke, used by Ctrl-click to continue from it; cleared whenever the
    /// brush size or the chosen label changes.
    /// </summary>
    private Point? lastPath;

    private readonly int defaultBrushSize;

    private BeforeAfterDisplayMode oldDisplayMode;

    private bool _isProcessing;

    public const byte ForegroundLabel = 255;

    public const byte BackgroundLabel = 0;

    public const byte UnknownLabel = 128;

    private bool drawLineMode;

    /// <summary>
    /// Static, so the counter is shared by every instance and rises once per committed stroke.
    /// </summary>
    private static int version;

    private int _brushSize;

    private bool isChangeBasedOnKeysOrStateHandled;

    protected byte _desiredLabel;

    private byte _label;

    public int DefaultBrushSize => defaultBrushSize;

    public TrimapBehavior(ToolBehaviorContext toolContext)
        : base(toolContext)
    {
        _brushBuilder = new BrushBuilder(256);
        _brushSize = 100;
        _desiredLabel = 128;
        _label = 128;
        // Shorter image side divided by 16, clamped to 30..500; for 6000x4000 that is 4000>>4 =
        // 250, for 400x300 it is 18, raised to 30.
        defaultBrushSize = Math.Max(30, Math.Min(500, Math.Min(ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight) >> 4));
        _brushBuilder = new BrushBuilder(DefaultBrushSize);
    }

    /// <summary>
    /// Saves the before/after display mode and forces After; OnDetach restores it. The system
    /// cursor is hidden unless processing (see OnQueryCursor).
    /// </summary>
    protected override void OnAttach()
    {
        base.OnAttach();
        ActiveView.IsTrimapAdornerVisible = true;
        IsProcessing = ActiveViewModel.IsProcessing;
        ActiveViewModel.PropertyChanged += OnViewModelPropertyChanged;
        Artboard.Cursor = Cursors.None;
        oldDisplayMode = ActiveView.BeforeAfterDisplayMode;
        ActiveView.BeforeAfterDisplayMode = BeforeAfterDisplayMode.After;
    }

    public bool IsProcessing
    {
        get
        {
            return _isProcessing;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _isProcessing, value, "IsProcessing"))
            {
                // Refreshes the cursor so OnQueryCursor's switch between None and Wait shows at
                // once.
                Mouse.UpdateCursor();
            }
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        IsProcessing = ActiveViewModel.IsProcessing;
    }

    protected override void OnDetach()
    {
        Artboard.Cursor = null;
        ActiveViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        ActiveView.IsTrimapAdornerVisible = false;
        base.OnDetach();
        ActiveView.BeforeAfterDisplayMode = oldDisplayMode;
    }

    public WriteableBitmap Mask => ActiveViewModel.Trimap;

    private void CreatePencilImage(int size)
    {
        if (pencil == null || pencil.Width != size)
        {
            pencil?.Dispose();
            pencil = BrushBuilder.CreatePencilImage(size, 255);
        }
    }

    /// <summary>
    /// Without Ctrl, Shift+Alt gives unknown, Shift alone foreground, and Alt alone background;
    /// with Ctrl held, or with no modifier, the current Label is returned.
    /// </summary>
    private byte CurrentLabel()
    {
        bool isShiftDown = IsShiftDown;
        bool isAltDown = IsAltDown;
        if (!IsControlDown)
        {
            if (isShiftDown && isAltDown)
            {
                return 128;
            }
            if (isShiftDown)
            {
                return 255;
            }
            if (isAltDown)
            {
                return 0;
            }
        }
        return Label;
    }

    protected override bool OnButtonDown(Point position)
    {
        // A busy view model disables the whole stroke, since drag and end handlers also check this
        // flag.
        drawLineMode = !ActiveViewModel.IsBusy;
        if (drawLineMode)
        {
            // The guard keeps a modifier-chosen label from becoming _desiredLabel.
            isChangeBasedOnKeysOrStateHandled = true;
            Label = CurrentLabel();
            isChangeBasedOnKeysOrStateHandled = false;
            ActiveViewModel.IsDrawing = true;
            if (trimapCopy == null)
            {
                trimapCopy = new TileCopyBitmap(Mask, 256, 256);
            }
            _dirtyList = new DirtyList(DirtyListMethod.SmartUnion);
            _brushBuilder.BrushSize = ZoomedBrushSize;
            // With Ctrl and a remembered end point, the brush builder's path is not restarted;
            // Append returns the points up to the new position and they are stamped. An empty list
            // stamps nothing.
            if (IsControlDown && lastPath.HasValue)
            {
                System.Collections.Generic.List<Point> arg = _brushBuilder.Append(position);
                if (arg.Count > 0)
                {
                    Fill(PointExtensions.AsInt32Points(arg));
                }
            }
            else
            {
                _brushBuilder.Begin(position);
                Fill(position.AsInt32Point());
            }
        }
        return base.OnButtonDown(position);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
    {
        if (drawLineMode)
        {
            System.Collections.Generic.List<Point> arg = _brushBuilder.Append(dragCurrentPosition);
            if (arg.Count > 0)
            {
                Fill(PointExtensions.AsInt32Points(arg));
            }
        }
        return true;
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        if (drawLineMode)
        {
            lastPath = dragEndPosition;
            FinishEditing();
            // If the stroke used a modifier label, this assignment changes Label, and the setter
            // then also clears lastPath, so a later Ctrl-click does not join to this stroke.
            Label = _desiredLabel;
        }
        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point position, int clickCount)
    {
        if (drawLineMode)
        {
            lastPath = position;
            FinishEditing();
            Label = _desiredLabel;
        }
        return base.OnClickEnd(position, clickCount);
    }

    private void Fill(Int32Point p)
    {
        Fill(new System.Collections.Generic.List<Int32Point>(new Int32Point[1] { p }));
    }

    /// <summary>
    /// The mask is locked lazily, on the first stamp that touches it, and unlocked once after the
    /// loop.
    /// </summary>
    private void Fill(System.Collections.Generic.List<Int32Point> points)
    {
        ActiveView.GetBrushOutlineAdorner()?.AddPoints(points, ZoomedBrushSize);
        bool isLocked = false;
        byte label = Label;
        Int32Point srcPoint = default(Int32Point);
        foreach (Int32Point point in points)
        {
            CreatePencilImage(ZoomedBrushSize);
            int width = pencil.Width;
            int halfWidth = width >> 1;
            // Square stamp centred on the point; for width 101, halfWidth = 50 so the square spans
            // x-50..x+50.
            Int32Rect stampRect = new Int32Rect(point.X - halfWidth, point.Y - halfWidth, width, width);
            // GetDrawData adjusts stampRect against the mask bounds and yields srcPoint, the
            // matching offset into the pencil image. Nothing is written unless it returns true.
            if (BoundsHelper.GetDrawData(ref stampRect, Mask.Bounds(), out srcPoint))
            {
                // Tiles are copied from the mask before the Set below overwrites them, so the copy
                // keeps pre-stroke pixels for undo.
                trimapCopy.EnsureTiles(stampRect, initFromSource: true);
                if (!isLocked)
                {
                    isLocked = true;
                    Mask.Lock();
                }
                // The IPP masked set writes the label only where the pencil pixel is nonzero,
                // giving a round stamp inside the square.
                IPP.Set_8u_C1MR(label, Mask.BackBufferAt(stampRect.X, stampRect.Y), Mask.BackBufferStride, stampRect.OffsetTo(0, 0), pencil[srcPoint.X, srcPoint.Y], pencil.Stride);
                Mask.AddDirtyRect(stampRect);
                // AddDirtyRect on the bitmap refreshes the display; the dirty list gathers the
                // stroke area for undo.
                _dirtyList.AddDirtyRect(stampRect);
            }
        }
        if (isLocked)
        {
            Mask.Unlock();
        }
    }

    private void FinishEditing()
    {
        ActiveView.GetBrushOutlineAdorner()?.ClearPoints();
        pencil?.Dispose();
        pencil = null;
        Int32Rect dirtyRect = _dirtyList.GetDirtyRect();
        if (dirtyRect.HasArea)
        {
            EnsureEditTransaction("Trimap");
            Int32Rect area = dirtyRect;
            // Copies any tiles inside the union that no stamp touched; those pixels are still
            // unchanged, so the undo unit covers the whole rectangle.
            trimapCopy.EnsureTiles(area, initFromSource: true);
            base.EditTransaction.AddUndoUnit(new MaskChangedUndoUnit(ActiveViewModel, area, trimapCopy, area.X, area.Y, false, false));
            // Records the old TrimapVersion and a new value from the shared counter, so undoing
            // also restores the version.
            base.EditTransaction.AddUndoUnit(new Telranix.SolneVo.PhotoStudio.Core.Undo.PropertyChangeUndoUnit(Settings.Trimap, "TrimapVersion", Settings.Trimap.TrimapVersion, ++version));
            CommitEditTransaction();
            ActiveViewModel.ClearSkyMaskOutlines();
        }
        // Runs even when nothing was painted, so the copy is always dropped and IsDrawing reset.
        trimapCopy?.Dispose();
        trimapCopy = null;
        ActiveViewModel.IsDrawing = false;
    }

    public int BrushSize
    {
        get
        {
            return _brushSize;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _brushSize, value, "BrushSize"))
            {
                RaisePropertyChanged("ZoomedBrushSize");
                lastPath = null;
            }
        }
    }

    public byte Label
    {
        get
        {
            return _label;
        }
        set
        {
            // Only unguarded changes, from the user or keys F/B/U, update _desiredLabel and drop
            // the Ctrl-continuation point.
            if (SetAndRaisePropertyChanged(ref _label, value, "Label") && !isChangeBasedOnKeysOrStateHandled)
            {
                isChangeBasedOnKeysOrStateHandled = true;
                _desiredLabel = value;
                isChangeBasedOnKeysOrStateHandled = false;
                lastPath = null;
            }
        }
    }

    protected override void OnZoomChanged()
    {
        RaisePropertyChanged("ZoomedBrushSize");
        base.OnZoomChanged();
    }

    /// <summary>
    /// BrushSize divided by the zoom, which is never taken below 1, rounded and at least 1: 100 at
    /// zoom 2 gives 50, at zoom 0.5 stays 100, at zoom 300 rounds to 0 and becomes 1.
    /// </summary>
    public int ZoomedBrushSize => Math.Max(1, (int)Math.Round((double)BrushSize / Math.Max(1.0, base.ZoomFactor)));

    protected override Cursor OnQueryCursor(Point position)
    {
        if (!IsProcessing)
        {
            return Cursors.None;
        }
        return Cursors.Wait;
    }

    /// <summary>
    /// With no button and no Ctrl, every key event, press or release, is handled here: F/B/U change
    /// the chosen label, then the modifier state sets a temporary label. When no modifier is held,
    /// the chosen label is restored.
    /// </summary>
    protected override bool OnKey(Key key, bool isDown)
    {
        if (!base.IsButtonDown && !base.IsControlDown)
        {
            if (key == Key.F)
            {
                Label = 255;
            }
            else if (key == Key.B)
            {
                Label = 0;
            }
            else if (key == Key.U)
            {
                Label = 128;
            }
            if (base.IsShiftDown && base.IsAltDown)
            {
                isChangeBasedOnKeysOrStateHandled = true;
                Label = 128;
                isChangeBasedOnKeysOrStateHandled = false;
            }
            else if (base.IsShiftDown)
            {
                isChangeBasedOnKeysOrStateHandled = true;
                Label = 255;
                isChangeBasedOnKeysOrStateHandled = false;
            }
            else if (base.IsAltDown)
            {
                isChangeBasedOnKeysOrStateHandled = true;
                Label = 0;
                isChangeBasedOnKeysOrStateHandled = false;
            }
            else
            {
                isChangeBasedOnKeysOrStateHandled = true;
                Label = _desiredLabel;
                isChangeBasedOnKeysOrStateHandled = false;
            }
            return true;
        }
        return base.OnKey(key, isDown);
    }

    protected override bool OnMouseWheel(Point position, int delta)
    {
        if (base.IsControlDown)
        {
            // Ctrl+wheel steps by 5 within 1..500; 498 goes to 500. At a limit, the event falls
            // through to the base handler.
            if (delta > 0 && BrushSize < 500)
            {
                BrushSize = Math.Min(BrushSize + 5, 500);
                return true;
            }
            if (delta < 0 && BrushSize > 1)
            {
                BrushSize = Math.Max(BrushSize - 5, 1);
                return true;
            }
        }
        return base.OnMouseWheel(position, delta);
    }
}
