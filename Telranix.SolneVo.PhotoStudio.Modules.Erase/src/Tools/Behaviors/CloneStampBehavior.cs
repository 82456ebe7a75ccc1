/*
 * Implements a clone-stamp brush that paints pixels copied from a chosen source point onto the
 * image being edited. A press with Alt held, or while SelectSource is on, only records the source;
 * a later press starts a stroke that fixes the source-to-pointer offset and stamps brush-shaped
 * patches along the pointer path. Each stamp reads from a tiled bitmap built over the image at
 * stroke start, blends through a per-stroke coverage buffer, writes into the live image and
 * records a dirty rectangle. At stroke end the dirty rectangles, merged by DirtyList, become undo
 * units, and the per-stroke buffers are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

/// <summary>
/// Carries the new SelectSource value to SelectSourceChanged handlers.
/// </summary>
public sealed class SelectSourceEventArgs : EventArgs
{
    private readonly bool value;

    public bool Value => value;

    public SelectSourceEventArgs(bool value)
    {
        this.value = value;
    }
}
/// <summary>
/// Stroke state lives in _initialBitmap, _brushAccumulationBitmap and _dirtyList: the button or
/// click handlers create or reset them and CloneEnd consumes and releases them, so stamping only
/// happens between those calls.
/// </summary>
public class CloneStampBehavior : EraseToolBehavior
{
    protected BrushBuilder _brushBuilder;

    protected IppImage _selectionBitmap;

    /// <summary>
    /// Tiled bitmap over the image, created at the first stamp of a stroke; Clone reads source and
    /// destination pixels from it and CloneEnd builds undo units from it.
    /// </summary>
    protected TileCopyBitmap _initialBitmap;

    /// <summary>
    /// Gray32Float coverage buffer the size of the image, starting black; each stamp of the stroke
    /// reads and updates it, and CloneEnd disposes it so the next stroke starts fresh.
    /// </summary>
    protected TileCopyBitmap _brushAccumulationBitmap;

    /// <summary>
    /// Collects every stamped rectangle of the current stroke; replaced at each button-down.
    /// </summary>
    private DirtyList _dirtyList;

    /// <summary>
    /// End point of the previous stroke, used by Control-click to draw a straight segment from it;
    /// cleared when BrushSize changes.
    /// </summary>
    private Point? _lastPosition;

    /// <summary>
    /// The SelectSource value last set from outside OnKey, restored when Alt is released.
    /// </summary>
    private bool _enabledSelectSource;

    /// <summary>
    /// True while OnKey sets SelectSource, so the temporary Alt state does not overwrite
    /// _enabledSelectSource.
    /// </summary>
    private bool _internalSet;

    private readonly int _defaultBrushSize;

    private bool _isCloning;

    private int _brushSize;

    private double _opacity;

    private double _flow;

    private Int32Point? _source;

    /// <summary>
    /// Vector added to each destination position to find its source, so source = destination +
    /// offset.
    /// </summary>
    private Int32Point? _offset;

    private bool _aligned;

    private bool _selectSource;

    private WriteableBitmap _cursorImage;

    public event SelectSourceEventHandler SelectSourceChanged;

    public int DefaultBrushSize => _defaultBrushSize;

    public CloneStampBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
    {
        _brushSize = 100;
        _opacity = 1.0;
        _flow = 1.0;
        // Smallest image side divided by 16, clamped to 30..500: a 4000x3000 image gives 3000 >> 4
        // = 187, a 400x300 image gives 18, raised to 30, and a 12000x9000 image gives 562, cut to
        // 500.
        _defaultBrushSize = System.Math.Max(30, System.Math.Min(500, System.Math.Min(ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight) >> 4));
        _brushBuilder = new BrushBuilder(DefaultBrushSize);
        // Hardness is stored in _brushBuilder, so it can only be set after the builder exists.
        Hardness = 0.5;
    }

    protected override void OnAttach()
    {
        base.OnAttach();
        // Restores the saved settings each time the tool is attached; OnDetach writes the same
        // five values back.
        IsAligned = GetEraserSettings().CloneStamp_IsAligned;
        BrushSize = GetEraserSettings().CloneStamp_BrushSize;
        Hardness = GetEraserSettings().CloneStamp_Hardness;
        Opacity = GetEraserSettings().CloneStamp_Opacity;
        Flow = GetEraserSettings().CloneStamp_Flow;
        base.ActiveView.IsCloneStampAdornerVisible = true;
    }

    protected override void OnDetach()
    {
        GetEraserSettings().CloneStamp_IsAligned = IsAligned;
        GetEraserSettings().CloneStamp_BrushSize = BrushSize;
        GetEraserSettings().CloneStamp_Hardness = Hardness;
        GetEraserSettings().CloneStamp_Opacity = Opacity;
        GetEraserSettings().CloneStamp_Flow = Flow;
        base.ActiveView.IsCloneStampAdornerVisible = false;
        base.OnDetach();
    }

    public bool IsCloning
    {
        get
        {
            return _isCloning;
        }
        set
        {
            // IsDrawing on the view model follows this flag, but only when it actually changes.
            if (SetAndRaisePropertyChanged(ref _isCloning, value, "IsCloning"))
            {
                ActiveViewModel.IsDrawing = value;
            }
        }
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
                UpdateCursorImage();
                RaisePropertyChanged("ZoomedBrushSize");
                // Forgets the previous stroke end, so a Control-click after a size change starts a
                // new stroke rather than joining the old one.
                _lastPosition = null;
            }
        }
    }

    public double HardnessPer
    {
        get
        {
            return Hardness * 100.0;
        }
        set
        {
            // Percentage form for the UI: 50 becomes a hardness of 0.5.
            Hardness = value / 100.0;
            RaisePropertyChanged("HardnessPer");
        }
    }

    public double Hardness
    {
        get
        {
            return _brushBuilder.Hardness;
        }
        set
        {
            if (_brushBuilder.Hardness != value)
            {
                _brushBuilder.Hardness = value;
                UpdateCursorImage();
            }
        }
    }

    public double OpacityPer
    {
        get
        {
            return Opacity * 100.0;
        }
        set
        {
            Opacity = value / 100.0;
            RaisePropertyChanged("OpacityPer");
        }
    }

    /// <summary>
    /// Plain stored values with no change notification; Opacity and Flow are passed as floats to
    /// the stamping kernel on every stamp.
    /// </summary>
    public double Opacity
    {
        get
        {
            return _opacity;
        }
        set
        {
            _opacity = value;
        }
    }

    public double FlowPer
    {
        get
        {
            return Flow * 100.0;
        }
        set
        {
            Flow = value / 100.0;
            RaisePropertyChanged("FlowPer");
        }
    }

    public double Flow
    {
        get
        {
            return _flow;
        }
        set
        {
            _flow = value;
        }
    }

    public BitmapSource SourceBitmap => ActiveViewModel.Image;

    public BitmapSource DestBitmap => ActiveViewModel.Image;

    /// <summary>
    /// Compares what the two getters return, and both read ActiveViewModel.Image.
    /// </summary>
    public bool IsInplace => SourceBitmap == DestBitmap;

    protected override bool OnButtonDown(Point position)
    {
        // Picking a source consumes the press; setting Source also clears Offset, so the next
        // stroke measures a new offset.
        if (base.IsAltDown || SelectSource)
        {
            Source = position.AsInt32Point();
            return true;
        }
        IsCloning = false;
        if (Source.HasValue)
        {
            // Hides the brush pointer image while painting.
            PointerImage = null;
            IsCloning = true;
            if (_initialBitmap == null)
            {
                _initialBitmap = new TileCopyBitmap(SourceBitmap, 256, 256);
            }
            if (_brushAccumulationBitmap == null)
            {
                _brushAccumulationBitmap = new TileCopyBitmap(new ColoredBitmap(ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight, Colors.Black, PixelFormats.Gray32Float), 256, 256);
            }
            // The builder works in the zoomed size, so ZoomedBrushSize sets the stamp size in
            // image pixels.
            _brushBuilder.BrushSize = ZoomedBrushSize;
            // With Control held and a previous stroke end known, the stroke starts there, and the
            // Append below returns the points of the straight segment to the pressed position.
            _brushBuilder.Begin((base.IsControlDown && _lastPosition.HasValue) ? _lastPosition.Value : position);
            if (!Offset.HasValue)
            {
                // Only the first stroke after a new source, or every stroke when not aligned,
                // fixes the offset here: source (100,50) pressed at (300,200) gives (-200,-150),
                // so a stamp at (310,200) samples around (110,50).
                Offset = Source.Value - position.AsInt32Point();
            }
            _dirtyList = new DirtyList();
            if (base.IsControlDown && _lastPosition.HasValue)
            {
                List<Point> segmentPoints = _brushBuilder.Append(position);
                if (segmentPoints.Count > 0)
                {
                    Clone(segmentPoints.AsInt32Points(), Offset.Value);
                }
            }
            else
            {
                Clone(position.AsInt32Point(), Offset.Value);
            }
        }
        else
        {
            // Without a source there is nothing to copy, so the user is told and no stroke starts.
            PSContentDialog dialog = new PSContentDialog();
            dialog.Title = StringTable.Correction_CloneStamp;
            dialog.Header = StringTable.Correction_CloneStamp_CloneSourceUndefined;
            dialog.PrimaryButtonText = Telranix.SolneVo.Controls.Properties.StringTable.OK;
            dialog.Severity = ContentDialogSeverity.Informational;
            dialog.ShowDialog();
        }
        return base.OnButtonDown(position);
    }

    protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
    {
        if (IsCloning)
        {
            // Append returns the stamp points along the path since the last call; an empty list
            // means nothing to stamp yet.
            List<Point> strokePoints = _brushBuilder.Append(dragCurrentPosition);
            if (strokePoints.Count > 0)
            {
                Clone(strokePoints.AsInt32Points(), Offset.Value);
            }
            return true;
        }
        return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
    }

    protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        // Both the drag end and the click end finish the stroke, then keep the end point for a
        // later Control-click.
        CloneEnd();
        _lastPosition = dragEndPosition;
        return base.OnDragEnd(dragStartPosition, dragEndPosition);
    }

    protected override bool OnClickEnd(Point position, int clickCount)
    {
        CloneEnd();
        _lastPosition = position;
        return base.OnClickEnd(position, clickCount);
    }

    protected override bool OnMouseWheel(Point position, int delta)
    {
        if (base.IsControlDown)
        {
            // Control+wheel changes the size in steps of 5 within 1..500: 498 goes to 500, 3 goes
            // to 1.
            if (delta > 0 && BrushSize < 500)
            {
                BrushSize = System.Math.Min(BrushSize + 5, 500);
                return true;
            }
            if (delta < 0 && BrushSize > 1)
            {
                BrushSize = System.Math.Max(BrushSize - 5, 1);
            }
            // The wheel is consumed even at a limit, so it never reaches the base handler while
            // Control is held.
            return true;
        }
        return base.OnMouseWheel(position, delta);
    }

    protected void Clone(Int32Point point, Int32Point offset)
    {
        Clone(new List<Int32Point>(new Int32Point[1] { point }), offset);
    }

    /// <summary>
    /// Stamps one brush square per point and keeps the image locked only while at least one stamp
    /// lands inside it.
    /// </summary>
    protected virtual void Clone(List<Int32Point> points, Int32Point offset)
    {
        Int32Rect bounds = new Int32Rect(0, 0, ActiveViewModel.PixelWidth, ActiveViewModel.PixelHeight);
        IppImage brushImageFloat = _brushBuilder.BrushImageFloat;
        int actualBrushSize = _brushBuilder.ActualBrushSize;
        Int32Rect brushBounds = new Int32Rect(0, 0, actualBrushSize, actualBrushSize);
        bool ensureCoverageTiles = true;
        // With a zero offset the source and destination rectangles coincide, so one EnsureTiles
        // call covers both.
        bool capturesDestination = offset != default(Int32Point);
        bool isLocked = false;
        foreach (Int32Point point in points)
        {
            // The brush square is centred on the point: brush size 40 at (100,100) gives a
            // destination corner of (80,80), and offset (-200,-150) moves the source corner to
            // (-120,-70).
            Int32Point dstRoiOffset = new Int32Point(point.X - actualBrushSize / 2, point.Y - actualBrushSize / 2);
            Int32Point srcRoiOffset = new Int32Point(dstRoiOffset.X + offset.X, dstRoiOffset.Y + offset.Y);
            Int32Point brushRoiOffset = new Int32Point(0, 0);
            int width = actualBrushSize;
            int height = actualBrushSize;
            // CheckBounds clips the source, destination and brush rectangles together against
            // their bounds, moving the brush offset and shrinking width and height; points that
            // leave nothing to draw are skipped.
            if (BoundsHelper.CheckBounds(ref srcRoiOffset, ref dstRoiOffset, ref brushRoiOffset, ref width, ref height, bounds, bounds, brushBounds))
            {
                Int32Rect srcRoiRect = new Int32Rect(srcRoiOffset.X, srcRoiOffset.Y, width, height);
                Int32Rect dstRoiRect = new Int32Rect(dstRoiOffset.X, dstRoiOffset.Y, width, height);
                Int32Rect brushRect = new Int32Rect(brushRoiOffset.X, brushRoiOffset.Y, width, height);
                _initialBitmap.EnsureTiles(srcRoiRect, true);
                if (capturesDestination)
                {
                    // CloneStamp reads the destination pixels from the same tiled bitmap as the
                    // source, so those tiles must be present too.
                    _initialBitmap.EnsureTiles(dstRoiRect, true);
                }
                if (ensureCoverageTiles)
                {
                    _brushAccumulationBitmap.EnsureTiles(dstRoiRect);
                }
                // The image is locked lazily on the first visible stamp and unlocked once after
                // the loop, so an all-clipped stroke never locks it.
                if (!isLocked)
                {
                    isLocked = true;
                    ActiveViewModel.Image.Lock();
                }
                // Pointer into the brush mask at the clipped brush corner, so the kernel reads
                // only the visible part of the mask, stepping by its full stride.
                IntPtr pBrush = brushImageFloat[brushRect.X, brushRect.Y];
                CloneStamp(_initialBitmap, srcRoiRect, ActiveViewModel.Image, dstRoiOffset, new Int32Size(width, height), pBrush, brushImageFloat.Stride);
                // The image dirty rect repaints the view; the DirtyList copy drives undo at stroke
                // end.
                ActiveViewModel.Image.AddDirtyRect(dstRoiRect);
                _dirtyList.AddDirtyRect(dstRoiRect);
            }
        }
        if (isLocked)
        {
            ActiveViewModel.Image.Unlock();
        }
    }

    /// <summary>
    /// Converts the source patch, the destination patch and the coverage patch to float images,
    /// lets the IPP kernel blend them into dstImage, then writes the result into wb's back buffer
    /// in wb's own format.
    /// </summary>
    protected void CloneStamp(BitmapSource srcBitmap, Int32Rect srcRoiRect, WriteableBitmap wb, Int32Point dstRoiOffset, Int32Size dstRoiSize, IntPtr pBrush, int brushStride)
    {
        Int32Rect dstRoiRect = new Int32Rect(dstRoiOffset.X, dstRoiOffset.Y, dstRoiSize.Width, dstRoiSize.Height);
        // Writes into the back buffer directly, so wb must be locked, which Clone does before
        // calling.
        IntPtr pixels = wb.BackBufferAt(dstRoiOffset.X, dstRoiOffset.Y);
        int width = dstRoiSize.Width;
        int height = dstRoiSize.Height;
        IppFormat format = IppFormat.Format32fC4;
        bool isRGB = srcBitmap.Format.IsRGB();
        using IppImage dstImage = new IppImage(width, height, format, default(Int32Thickness), isRGB, "1");
        using (IppImage iSrcImage = IppImage.Create(srcBitmap, srcRoiRect, default(Int32Thickness), IppFormat.Format32fC4))
        using (IppImage coverageImage = IppImage.Create(_brushAccumulationBitmap, dstRoiRect, default(Int32Thickness), IppFormat.Format32fGray))
        {
            // The destination patch comes from srcBitmap, not from wb, so blending is based on the
            // bitmap captured for the stroke rather than on pixels already stamped in this stroke.
            using (IppImage iDstImage = IppImage.Create(srcBitmap, dstRoiRect, default(Int32Thickness), IppFormat.Format32fC4))
            {
                IPP.CloneStamp_32f_C4R((IntPtr)iSrcImage, iSrcImage.Stride, (IntPtr)iDstImage, iDstImage.Stride, (IntPtr)dstImage, dstImage.Stride, dstRoiSize, pBrush, brushStride, (IntPtr)coverageImage, coverageImage.Stride, (float)Opacity, (float)Flow);
            }
            // The updated coverage is written back into the accumulation bitmap at the stamp
            // position only when coverageImage owns its buffer.
            if (coverageImage.OwnsHandle)
            {
                _brushAccumulationBitmap.WritePixels(coverageImage.Bounds, (IntPtr)coverageImage, coverageImage.Stride, dstRoiOffset.X, dstRoiOffset.Y);
            }
        }
        dstImage.ConvertPixels(dstImage.Bounds, pixels, wb.BackBufferStride * dstImage.Height, wb.BackBufferStride, IPP.GetIppFormat(wb.Format), wb.Format.IsRGB());
    }

    /// <summary>
    /// Ends the source-picking mode and a stroke: it turns SelectSource off, resets the offset
    /// unless aligned, records undo for the stamped area and releases the per-stroke bitmaps.
    /// </summary>
    protected virtual void CloneEnd()
    {
        // Set without _internalSet, so this also clears the remembered choice and a source pick
        // lasts for one press.
        SelectSource = false;
        if (!IsAligned)
        {
            // Non-aligned mode measures a fresh offset from Source on every stroke.
            Offset = null;
            UpdateCursorImage();
        }
        List<Int32Rect> dirtyRects = _dirtyList?.GetDirtyRects();
        // A press that picked a source or showed the dialog leaves IsCloning false, so nothing is
        // recorded.
        if (!IsCloning || dirtyRects == null)
        {
            return;
        }
        // If every stamp was clipped away, no transaction is opened, but the buffers are still
        // released.
        if (dirtyRects.Count > 0)
        {
            EnsureEditTransaction(StringTable.UndoUnit_CloneStamp);
            List<SelectableObject> touchedObjects = new List<SelectableObject>();
            foreach (Int32Rect dirtyRect in dirtyRects)
            {
                // Each undo unit takes its earlier pixels from _initialBitmap, so the tiles for
                // the whole dirty rectangle are requested first.
                _initialBitmap.EnsureTiles(dirtyRect, true);
                base.EditTransaction.AddUndoUnit(new ImageChangeUndoUnit(ActiveViewModel, dirtyRect, _initialBitmap, dirtyRect.X, dirtyRect.Y, false));
                // Objects over changed areas are collected so they can be dropped once, in the same
                // undo step, after all rectangles.
                touchedObjects.AddRange(ActiveViewModel.FindObjectsInRect(dirtyRect, touchedObjects));
            }
            ActiveViewModel.RecordSelectionChange(null, touchedObjects);
            CommitEditTransaction();
        }
        _brushAccumulationBitmap?.Dispose();
        _brushAccumulationBitmap = null;
        _initialBitmap?.Dispose();
        _initialBitmap = null;
        IsCloning = false;
    }

    protected override Cursor OnQueryCursor(Point position)
    {
        // The system cursor is hidden while painting and shown as a cross only while picking a
        // source.
        if (!SelectSource)
        {
            return Cursors.None;
        }
        return ToolCursors.Cross;
    }

    public Int32Point? Source
    {
        get
        {
            return _source;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _source, value, "Source"))
            {
                Offset = null;
                RaisePropertyChanged("IsSourceSelected");
                UpdateCursorImage();
            }
        }
    }

    /// <summary>
    /// True once a source point has been set.
    /// </summary>
    public bool IsSourceSelected => Source.HasValue;

    public Int32Point? Offset
    {
        get
        {
            return _offset;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _offset, value, "Offset");
        }
    }

    public bool IsAligned
    {
        get
        {
            return _aligned;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _aligned, value, "IsAligned");
        }
    }

    public bool SelectSource
    {
        get
        {
            return _selectSource;
        }
        set
        {
            // Setting from outside OnKey also updates the remembered value; every change raises
            // SelectSourceChanged.
            if (SetAndRaisePropertyChanged(ref _selectSource, value, "SelectSource"))
            {
                if (!_internalSet)
                {
                    _internalSet = true;
                    _enabledSelectSource = value;
                    _internalSet = false;
                }
                this.SelectSourceChanged?.Invoke(this, new SelectSourceEventArgs(value));
            }
        }
    }

    public WriteableBitmap PointerImage
    {
        get
        {
            return _cursorImage;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _cursorImage, value, "PointerImage");
        }
    }

    /// <summary>
    /// With a source set, builds an empty Bgra32 bitmap the size of the brush's byte image as the
    /// pointer image; without one the pointer image is cleared.
    /// </summary>
    protected void UpdateCursorImage()
    {
        if (Source.HasValue)
        {
            IppMemoryBitmap brushImageByte = _brushBuilder.BrushImageByte;
            WriteableBitmap writeableBitmap = new WriteableBitmap(brushImageByte.PixelWidth, brushImageByte.PixelHeight, 96.0, 96.0, PixelFormats.Bgra32, null);
            PointerImage = writeableBitmap;
        }
        else
        {
            PointerImage = null;
        }
    }

    protected override void OnZoomChanged()
    {
        // Zoom changes the value ZoomedBrushSize returns, so bindings are told to read it again.
        RaisePropertyChanged("ZoomedBrushSize");
        base.OnZoomChanged();
    }

    /// <summary>
    /// BrushSize divided by the zoom, rounded, at least 1: 100 at zoom 4 gives 25, zoom 0.5 counts
    /// as 1 and gives 100, and 1 at zoom 4 rounds to 0 and becomes 1.
    /// </summary>
    public int ZoomedBrushSize => System.Math.Max(1, (int)System.Math.Round((double)BrushSize / System.Math.Max(1.0, ZoomFactor)));

    /// <summary>
    /// While Alt is down any key event turns source picking on and is consumed; otherwise the
    /// remembered choice is restored and the event passes on.
    /// </summary>
    protected override bool OnKey(Key key, bool isDown)
    {
        if (base.IsAltDown)
        {
            _internalSet = true;
            SelectSource = true;
            _internalSet = false;
        }
        else
        {
            _internalSet = true;
            SelectSource = _enabledSelectSource;
            _internalSet = false;
            return false;
        }
        return true;
    }
}
/// <summary>
/// Records rectangles and offers three covers of them: one union of everything, a list that merges
/// neighbours, and the raw list; GetDirtyRects returns the cheapest.
/// </summary>
public class DirtyList
{
    private DirtyListMethod _method;

    /// <summary>
    /// Holds at most one rectangle, the running union of all added rectangles.
    /// </summary>
    private List<Int32Rect> _allUnion;

    /// <summary>
    /// Each new rectangle either grows the last entry or starts a new one.
    /// </summary>
    private List<Int32Rect> _smartUnion;

    private List<Int32Rect> _allRects;

    public DirtyList(DirtyListMethod method = DirtyListMethod.SmartUnion)
    {
        _allUnion = new List<Int32Rect>();
        _smartUnion = new List<Int32Rect>();
        _allRects = new List<Int32Rect>();
        _method = method;
    }

    public void AddDirtyRect(Int32Rect dirtyRect)
    {
        if (_allUnion.Count == 0)
        {
            _allUnion.Add(dirtyRect);
        }
        else
        {
            _allUnion[0] = _allUnion[0].Union(dirtyRect);
        }
        _allRects.Add(dirtyRect);
        // The first rectangle is stored and then merged with itself below, which adds no area, so
        // it is not duplicated.
        if (_smartUnion.Count == 0)
        {
            _smartUnion.Add(dirtyRect);
        }
        int area = dirtyRect.Area();
        int lastArea = _smartUnion[_smartUnion.Count - 1].Area();
        Int32Rect newUnion = _smartUnion[_smartUnion.Count - 1].Union(dirtyRect);
        // Merging is kept when it costs no more new area than the rectangle itself: last entry
        // (0,0,10,10) plus (5,0,10,10) gives a 15x10 union, growth 50 <= 100, so merge; plus
        // (100,0,10,10) gives growth 1000 > 100, so it is added separately.
        if (newUnion.Area() - lastArea <= area)
        {
            _smartUnion[_smartUnion.Count - 1] = newUnion;
        }
        else
        {
            _smartUnion.Add(dirtyRect);
        }
    }

    public Int32Rect GetDirtyRect()
    {
        if (_allUnion.Count <= 0)
        {
            // Nothing recorded yet gives Int32Rect.Empty.
            return Int32Rect.Empty;
        }
        return _allUnion[0];
    }

    /// <summary>
    /// Picks the list with the smallest total area, with ties going to the merged list: (0,0,10,10)
    /// and (100,0,10,10) give raw 200, single union 1100 and merged list 200, so the merged list is
    /// returned.
    /// </summary>
    public List<Int32Rect> GetDirtyRects()
    {
        int allUnionArea = _allUnion.Sum((Int32Rect r) => r.Area());
        int smartUnionArea = _smartUnion.Sum((Int32Rect r) => r.Area());
        int allRectsArea = _allRects.Sum((Int32Rect r) => r.Area());
        if (allRectsArea < System.Math.Min(allUnionArea, smartUnionArea))
        {
            return _allRects;
        }
        if (allUnionArea < System.Math.Min(smartUnionArea, allRectsArea))
        {
            return _allUnion;
        }
        return _smartUnion;
    }
}
