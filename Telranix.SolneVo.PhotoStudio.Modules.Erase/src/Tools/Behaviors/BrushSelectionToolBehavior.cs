/*
 * Lets the user mark part of the image with brush strokes and, when auto detection is on, with
 * detected objects, then fills that region by inpainting. Mouse and key handlers add to two shared
 * lists, one of strokes and one of picked objects, and bump SelectionVersion and
 * SelectedObjectVersion so bound views redraw. When the button is released with no Ctrl or Shift
 * held, OnFillHoleLama runs at once; with a modifier held, the fill waits in _pendingAction until
 * OnKey sees the last modifier released. OnFillHoleLama builds a mask from both lists, inpaints a
 * cropped area, writes the result back, records an undo transaction and clears both lists.
 */
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using CloneStampViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
    /// <summary>
    /// Handles the mouse for the BrushSelectionTool.
    /// </summary>
    public class BrushSelectionToolBehavior : EraseToolBehavior
    {
        #region Members

        /// <summary>
        /// Interpolates drag positions and supplies the brush image used for hit testing; its
        /// BrushSize is set to ZoomedBrushSize before each use.
        /// </summary>
        private readonly BrushBuilder _brushBuilder;
        /// <summary>
        /// Strokes of the current selection, each holding its brush size and points; emptied by
        /// ClearSelection.
        /// </summary>
        private readonly List<BrushStroke> _brushStrokes;
        /// <summary>
        /// Objects picked from ActiveViewModel.SelectableObjects; HasSelection counts them only
        /// while IsAutoDetection is on.
        /// </summary>
        private readonly List<SelectableObject> _selectableObjects;
        private bool _usePatchMatch;
        private int _brushSize;
        private bool _isDrawing;
        /// <summary>
        /// Set when the button is released with Ctrl or Shift held; OnKey then fills or clears once
        /// the last modifier key goes up.
        /// </summary>
        private bool _pendingAction;
        /// <summary>
        /// False after a button down that picked or removed an object instead of starting a stroke;
        /// OnDrag then starts the stroke at the first drag position.
        /// </summary>
        private bool _firstPointInBrushStroke;
        /// <summary>
        /// Copy of IsAutoDetection taken at button down, so the whole gesture keeps picking up
        /// objects even if the flag changes mid-drag.
        /// </summary>
        private bool _dragSelectableObjects;
        private int _selectionVersion;
        private int _selectedObjectVersion;

        #endregion Members

        #region Constructor

        public BrushSelectionToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            _brushBuilder = new BrushBuilder() { Feather = 0 };

            // Default only; OnAttach replaces it with the stored eraser setting.
            _brushSize = 30;

            _brushStrokes = new List<BrushStroke>();
            _selectableObjects = new List<SelectableObject>();
        }

        #endregion Constructor

        #region Behavior Overrides
        protected override void OnAttach()
        {
            base.OnAttach();

            // Brush size persists through the eraser settings: read here and written back in
            // OnDetach.
            BrushSize = GetEraserSettings().BrushSelection_BrushSize;
            ActiveView.IsBrushSelectionToolAdornerVisible = true;
        }

        protected override void OnDetach()
        {
            ActiveView.IsBrushSelectionToolAdornerVisible = false;
            GetEraserSettings().BrushSelection_BrushSize = BrushSize;

            base.OnDetach();
        }

        public bool UsePatchMatch
        {
            get => _usePatchMatch;
            set => SetAndRaisePropertyChanged(ref _usePatchMatch, value);
        }

        protected override bool OnKey(System.Windows.Input.Key key, bool isDown)
        {
            // Any press or release of Ctrl or Shift forces a redraw, since the selection display
            // can depend on which modifiers are held.
            var modifierKey = key == System.Windows.Input.Key.LeftCtrl || key == System.Windows.Input.Key.RightCtrl || key == System.Windows.Input.Key.LeftShift || key == System.Windows.Input.Key.RightShift;
            if (modifierKey)
            {
                SelectionVersion++; // Force visual representation to refresh
            }

            // Runs the deferred action only when a modifier goes up, none is still held and no
            // mouse button is down. Example: drag ends with Ctrl held, so _pendingAction is set;
            // releasing Ctrl then fills the hole, and true marks the key as handled.
            if (!isDown && modifierKey && !IsControlDown && !IsShiftDown && _pendingAction && !IsButtonDown)
            {
                _pendingAction = false;

                if (HasSelection())
                {
                    OnFillHoleLama();
                }
                else
                {
                    ClearSelection();
                }

                return true;
            }

            return base.OnKey(key, isDown);
        }

        public int BrushSize
        {
            get => _brushSize;
            set => SetAndRaisePropertyChanged(ref _brushSize, value);
        }

        public int ZoomedBrushSize
        {
            // Divides by zoom so the brush keeps its on-screen size; zoom below 1 counts as 1 and
            // the result is at least 1. BrushSize 30 at zoom 2 gives 15, at zoom 0.5 gives 30, at
            // zoom 100 rounds 0.3 to 0 and is raised to 1.
            get { return Math.Max(1, (int)Math.Round(BrushSize / Math.Max(1, ZoomFactor))); }
        }

        internal List<BrushStroke> GetStrokes()
        {
            // Returns the live list, not a copy; callers add to it directly.
            return _brushStrokes;
        }

        internal List<SelectableObject> GetSelectedObjects()
        {
            return _selectableObjects;
        }

        internal bool HasSelection()
        {
            // Strokes always count, objects only under auto detection; a null list makes its
            // comparison false.
            return GetStrokes()?.Count > 0 || ActiveViewModel.IsAutoDetection && (GetSelectedObjects()?.Count > 0);
        }

        internal int SelectionVersion
        {
            get => _selectionVersion;
            set => SetAndRaisePropertyChanged(ref _selectionVersion, value);
        }

        internal int SelectedObjectVersion
        {
            get => _selectedObjectVersion;
            set => SetAndRaisePropertyChanged(ref _selectedObjectVersion, value);
        }

        public bool IsDrawing
        {
            get => _isDrawing;
            set => SetAndRaisePropertyChanged(ref _isDrawing, value);
        }

        /// <summary>
        /// Must return true if the given position is contained within the
        /// managed object otherwise return false.  Only objects that return
        /// true will be managed and all other input will be ignored.
        /// </summary>
        protected override bool OnButtonDown(Point position)
        {
            bool doAddStroke = true;

            _brushBuilder.BrushSize = ZoomedBrushSize;
            // Sets the BrushBuilder size before FindObjectsAt reads its brush image for hit
            // testing.
            _dragSelectableObjects = ActiveViewModel.IsAutoDetection;

            // With Shift held no objects are picked and the press only paints. Otherwise the best
            // unselected object under the point is added; failing that, Ctrl removes a selected
            // object under the point; failing both, objects under the brush footprint are added
            // and a stroke is still started.
            if (_dragSelectableObjects && !IsShiftDown)
            {
                // Add object
                var foundObject = FindObjectAt(position, GetSelectedObjects());
                if (foundObject != null)
                {
                    GetSelectedObjects().Add(foundObject);

                    SelectedObjectVersion++;
                    doAddStroke = false;
                }
                else
                {
                    // Remove object
                    var objectToRemove = IsControlDown ? FindObjectAt(position, ActiveViewModel.SelectableObjects.Except(GetSelectedObjects()).ToList()) : null;
                    if (objectToRemove != null)
                    {
                        GetSelectedObjects().Remove(objectToRemove);

                        SelectedObjectVersion++;
                        doAddStroke = false;
                    }
                    else
                    {
                        // Add object
                        var selectedSelectableObjects = FindObjectsAt(position, GetSelectedObjects());
                        if (selectedSelectableObjects.Count > 0)
                        {
                            GetSelectedObjects().AddRange(selectedSelectableObjects);
                            SelectedObjectVersion++;
                        }
                    }
                }
            }

            // A press that added or removed a single object starts no stroke here; the first drag
            // step starts it instead.
            _firstPointInBrushStroke = false;
            if (doAddStroke)
            {
                _brushBuilder.Begin(position);
                GetStrokes().Add(new BrushStroke(_brushBuilder.BrushSize, position));
                _firstPointInBrushStroke = true;
            }

            // A new press cancels any action left deferred by an earlier release.
            _pendingAction = false;

            IsDrawing = true;
            SelectionVersion++; // Force visual representation to refresh
            return true;
        }

        /// <summary>
        /// Called whenever a managed object is dragged with the mouse
        /// captured to this behavior.
        /// </summary>
        /// <param name="dragStartPosition">The screen click down position</param>
        /// <param name="dragCurrentPosition">The current screen position</param>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            // Starts the deferred stroke and returns without appending, so later drags extend it.
            if (!_firstPointInBrushStroke)
            {
                _brushBuilder.Begin(dragCurrentPosition);
                GetStrokes().Add(new BrushStroke(_brushBuilder.BrushSize, dragCurrentPosition));
                _firstPointInBrushStroke = true;
                SelectionVersion++; // Force visual representation to refresh
                return true;
            }

            // Append gives the points between the previous and current position; when it returns
            // none, nothing changes.
            var interpolatedPositions = _brushBuilder.Append(dragCurrentPosition);
            if (interpolatedPositions.Count > 0)
            {
                GetStrokes().Last().Points.AddRange(interpolatedPositions);

                foreach (var position in interpolatedPositions)
                {
                    // Each interpolated point is hit tested with the brush footprint, so a stroke
                    // picks up every object along its path.
                    if (_dragSelectableObjects && !IsShiftDown)
                    {
                        // Add object
                        var selectedSelectableObjects = FindObjectsAt(position, GetSelectedObjects());
                        if (selectedSelectableObjects.Count > 0)
                        {
                            GetSelectedObjects().AddRange(selectedSelectableObjects);
                            SelectedObjectVersion++;
                        }
                    }
                }

                SelectionVersion++; // Force visual representation to refresh
            }

            return true;
        }

        /// <summary>
        /// Called when the mouse button is released.
        /// </summary>
        /// <param name="dragStartPosition">The screen click down position</param>
        /// <param name="dragEndPosition">The screen drag end position</param>
        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            IsDrawing = false;

            // Without modifiers the selection is applied at once; with Ctrl or Shift held more
            // strokes or picks can be added before OnKey applies it.
            if (!IsControlDown && !IsShiftDown)
            {
                if (HasSelection())
                {
                    OnFillHoleLama();
                }
                else
                {
                    ClearSelection();
                }
            }
            else
            {
                _pendingAction = true;
            }

            return true;
        }

        /// <summary>
        /// Called when the mouse button is released.
        /// </summary>
        /// <param name="position">The screen position of the mouse button release event</param>
        protected override bool OnClickEnd(Point position, int clickCount)
        {
            // Same rule as OnDragEnd, for a press released without dragging.
            IsDrawing = false;

            if (!IsControlDown && !IsShiftDown)
            {
                if (HasSelection())
                {
                    OnFillHoleLama();
                }
                else
                {
                    ClearSelection();
                }
            }
            else
            {
                _pendingAction = true;
            }

            return true;
        }

        private void ClearSelection()
        {
            _pendingAction = false;
            _brushStrokes.Clear();

            // SelectedObjectVersion changes only when objects were actually removed.
            if (_selectableObjects.Count > 0)
            {
                _selectableObjects.Clear();
                SelectedObjectVersion++;
            }

            SelectionVersion++; // Force visual representation to refresh
        }

        protected override bool OnMouseWheel(Point position, int delta)
        {
            if (IsControlDown)
            {
                // Ctrl plus wheel changes the size in steps of 5 within 1 to 500, so 498 becomes
                // 500 and 3 becomes 1. True is returned even at a limit, which keeps the wheel
                // from reaching the base handler while Ctrl is held.
                if (delta > 0 && BrushSize < 500)
                {
                    BrushSize = Math.Min(BrushSize + 5, 500);
                    return true;
                }
                else if (delta < 0 && BrushSize > 1)
                {
                    BrushSize = Math.Max(BrushSize - 5, 1);
                    return true;
                }
                else
                {
                    return true;
                }
            }

            return base.OnMouseWheel(position, delta);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        #endregion Behavior Overrides

        #region Selection

        public SelectableObjectCollection SelectionObjects => ActiveViewModel.SelectableObjects;

        internal List<SelectableObject> FindObjectsAt(Point point, List<SelectableObject> ignoredObjects = null)
        {
            // Centres the brush image on the point; a point at (100,100) with a 15-pixel brush
            // gives a top-left of (93,93).
            var p = point.AsInt32Point();

            _brushBuilder.BrushSize = ZoomedBrushSize;
            var brush = _brushBuilder.BrushImageByte;

            return ActiveViewModel.FindIntersectingObjects(
                new Int32Point(p.X - brush.PixelWidth / 2, p.Y - brush.PixelHeight / 2),
                brush,
                ignoredObjects);
        }

        internal SelectableObject FindObjectAt(Point point, List<SelectableObject> ignoredObjects = null)
        {
            return ActiveViewModel.FindBestObjectAt(point.AsInt32Point(), ignoredObjects);
        }

        #endregion Selection

        #region Fill Hole

        public async void OnFillHoleLama()
        {
            // Snapshots both lists so input arriving during the awaits below does not change what
            // is being filled.
            var selectedSelectableObject = GetSelectedObjects().ToList();
            var brushStrokes = GetStrokes().ToList();

            Int32Rect imageBounds = ActiveViewModel.Image.Bounds();

            // Returns while another fill runs or nothing is selected; the selection is kept in
            // that case.
            if (ActiveViewModel.IsInpainting || (!brushStrokes.Any() && !selectedSelectableObject.Any()))
            {
                return;
            }

            Int32Rect brushBounds = Int32Rect.Empty;

            // brushBounds becomes the union of every picked object's bounds and, for each stroke
            // point, a square of ActualBrushSize centred on it. A point at (50,50) with size 30
            // adds (35,35,30,30).
            for (int x = 0; x < selectedSelectableObject.Count; x++)
            {
                brushBounds = brushBounds.Union(selectedSelectableObject[x].Bounds);
            }

            foreach (var brushStroke in brushStrokes)
            {
                int brushSize = brushStroke.ActualBrushSize;
                int halfBrushSize = brushSize / 2;
                for (int x = 0; x < brushStroke.Points.Count; x++)
                {
                    var pt = brushStroke.Points[x].AsInt32Point();
                    brushBounds = brushBounds.Union(new Int32Rect(pt.X - halfBrushSize, pt.Y - halfBrushSize, brushSize, brushSize));
                }
            }

            // Clipped to the image; a selection lying wholly outside it is cleared without
            // inpainting.
            brushBounds = brushBounds.Intersect(imageBounds);
            if (!brushBounds.HasArea)
            {
                ClearSelection();
                return;
            }

            // Crop region of interest
            var bounds = Inpaint.GetSamplingRect(ActiveViewModel.Image.Size(), brushBounds);
            var brushBoundsInRoi = brushBounds.RelativeTo(bounds);

            // RGB24 copy of the sampling area, used as inpainting input and kept as the pre-edit
            // pixels for undo.
            using var imageToCrop = IppImage.Create(ActiveViewModel.Image, bounds, default(Int32Thickness), IppFormat.Rgb24, IppChannelOrder.Rgb, true);
            using var roi = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Rgb24);
            {
                using var brushMask = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Gray8);
                {
                    // Generate mask of all selectable objects found in region of interest
                    foreach (var selectableObject in selectedSelectableObject)
                    {
                        // Object pixels are written as 1 and stroke pixels as 255, both nonzero
                        // mask values; an object whose mask buffer cannot be obtained adds
                        // nothing.
                        if (selectableObject.Mask.TryGetBuffer(out IntPtr selectableObjectMask, out int stride))
                        {
                            IPP.Set_8u_C1MR(1,
                                brushMask.BufferAt(selectableObject.Bounds.X - bounds.X, selectableObject.Bounds.Y - bounds.Y), brushMask.Stride,
                                selectableObject.Bounds.OffsetTo(0, 0),
                                selectableObjectMask, stride);
                        }
                    }

                    // Generate mask of image erase brush strokes found in region of interest
                    Int32Point tl = default, br = default;
                    Int32Size size = default;
                    foreach (var brushStroke in brushStrokes)
                    {
                        // Each stroke mask uses the stroke's BrushSize and Hardness. GetBrushROI
                        // clips the brush footprint at each point to the sampling area and returns
                        // false when they do not overlap; tl is the offset in the mask, br the
                        // offset in the brush image.
                        using var brushImageByte = BrushBuilder.GetBrushImageByte(brushStroke.BrushSize, brushStroke.Hardness);

                        for (int x = 0; x < brushStroke.Points.Count; x++)
                        {
                            var pt = brushStroke.Points[x].AsInt32Point();
                            if (BrushBuilder.GetBrushROI(brushImageByte.PixelWidth, bounds, pt, out tl, out br, out size))
                            {
                                IntPtr brushMaskIntPtr = brushMask.BufferAt(tl.X, tl.Y);
                                IntPtr brushImageIntPtr = brushImageByte.BufferAt(br.X, br.Y);

                                IPP.Set_8u_C1MR(255, brushMaskIntPtr, brushMask.Stride, new Int32Rect(0, 0, size.Width, size.Height), brushImageIntPtr, brushImageByte.Stride);
                            }
                        }
                    }

                    using var brushMaskIppImage = IppImage.Create(brushMask);
                    using var cts = new CancellationTokenSource();

                    // This flag is what the guard at the start checks, so it blocks a second fill
                    // until the finally block resets it.
                    ActiveViewModel.IsInpainting = true;
                    try
                    {
                        // Writes the inpainted sampling area into roi from the cropped image and
                        // the combined mask.
                        await InpaintingService.InpaintAsync(bounds.Width, bounds.Height, imageToCrop, brushMaskIppImage, roi, false, cts.Token);

                        // Optional second pass run on the first result; its output overwrites roi.
                        if (UsePatchMatch)
                        {
                            using var imageToFill = IppImage.Create(roi);

                            var patchInpainting = new Inpaint(imageToFill, brushMaskIppImage, new InpaintOptions());
                            var image = await patchInpainting.DoWorkAsyncLaMa();

                            IPP.Copy(image.Buffer, image.Stride, roi.Buffer, roi.Stride, image.Bounds, image.Format);
                        }

                        // Only the brush-bounds part of roi is written back, so the rest of the
                        // sampling area stays unchanged in the image.
                        ActiveViewModel.Image.WritePixels(brushBoundsInRoi, roi, brushBounds.X, brushBounds.Y);

                        var oldBitmap = new IppImageBitmap(imageToCrop);
                        // Frozen so the WPF bitmap can be used off the thread that created it; it
                        // holds the old pixels for the undo unit.
                        oldBitmap.Freeze();

                        // store pastes
                        List<SelectableObject> selectableObjectsToAdd = new List<SelectableObject>();
                        selectableObjectsToAdd.AddRange(selectedSelectableObject);
                        // Objects that the mask touches are collected together with the picked
                        // objects and removed from the selectable objects by RecordSelectionChange.
                        selectableObjectsToAdd.AddRange(ActiveViewModel.FindIntersectingObjects(brushBounds.TopLeft(), new CroppedBitmap(new IppImageBitmap(brushMaskIppImage), brushBoundsInRoi), selectedSelectableObject, 1));
                        brushMaskIppImage.Dispose();

                        // Runs on the UI thread and groups the pixel change and the selection
                        // change into one undo transaction.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SelectionVersion++; // Force visual representation to refresh

                            EnsureEditTransaction(StringTable.UndoUnit_Inpaint);
                            EditTransaction.AddUndoUnit(new ImageChangeUndoUnit(ActiveViewModel, brushBoundsInRoi, oldBitmap, brushBounds.X, brushBounds.Y, false));
                            ActiveViewModel.RecordSelectionChange(null, selectableObjectsToAdd);
                            CommitEditTransaction();
                        });
                    }
                    finally
                    {
                        // Runs even if inpainting throws, so the selection is always emptied and
                        // the busy flag reset.
                        ClearSelection();
                        ActiveViewModel.IsInpainting = false;
                    }
                }

            }
        }

        #endregion Fill Hole
    }
}
