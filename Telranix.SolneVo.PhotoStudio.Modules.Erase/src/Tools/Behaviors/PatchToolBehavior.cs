/*
 * Extends lasso selection with a patch tool: pressing inside an existing selection and dragging
 * moves a patch, while any other press falls through to lasso selection. On drag end the rounded
 * drag vector goes to Patch, which cuts the source, destination and mask regions out of the image,
 * clears the selection and runs a seamless clone on the tool's task scheduler. A continuation on
 * the UI thread records the result and the old selection as one undoable edit, then clears the
 * busy state. While IsBusy is true every pointer handler returns false and the cursor shows the
 * wait shape. LerpBitmap is a chained bitmap over one image that mixes it with a second through a
 * gray mask.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.Imaging.OpenCV;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
	public partial class PatchToolBehavior : LassoSelectionToolBehavior
	{
		public class LerpBitmap : ChainedBitmap
		{
			private BitmapSource other;

			private BitmapSource mask;

			public LerpBitmap(BitmapSource a, BitmapSource b, BitmapSource s)
				: base(a)
			{
				other = b;
				mask = s;
				// Both images must share a format and the mask must be 8-bit, 16-bit or float
				// gray; anything else throws InvalidOperationException.
				if (other.Format != a.Format)
				{
					throw new InvalidOperationException("a and b mush have the same format");
				}
				if (mask.Format != PixelFormats.Gray8 && mask.Format != PixelFormats.Gray16 && mask.Format != PixelFormats.Gray32Float)
				{
					throw new InvalidOperationException("s format must be gray 8, 16 or float 32");
				}
			}

			protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
			{
				// The base copy fills the buffer from the first image; the Convert call below then
				// writes the blended result into the same buffer.
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				using (var targetImage = IppImage.Create(other, sourceRect, new Int32Thickness(), IppFormat.Float_32_4, IppChannelOrder.RGB, true))
				{
					using (var sourceImage = IppImage.Create(base.Source, sourceRect, new Int32Thickness(), IppFormat.Float_32_4, IppChannelOrder.RGB))
					{
						// The mask is read as single-channel float, one weight per pixel, over the
						// same sourceRect as both images.
						using (var maskImage = IppImage.Create(mask, sourceRect, new Int32Thickness(), IppFormat.Float_32_1, IppChannelOrder.RGB))
						{
							IPP.Lerp_32f_C4IMR(sourceImage, sourceImage.Stride, targetImage, targetImage.Stride, maskImage, maskImage.Stride, sourceImage.Bounds);
						}
					}
					// targetImage's pixels go back to the caller in this bitmap's own format; the
					// final flag is true when the two channel orders differ.
					IPP.Convert(targetImage, targetImage.Stride, targetImage.Format, buffer, stride, IPP.GetIppFormat(base.Format), targetImage.Bounds, targetImage.IsRGB != base.Format.IsRGB());
				}
			}
		}

		public enum Action
		{
			None,
			Lasso,
			Rectangle,
			Move
		}

		/// <summary>
		/// Created once in the constructor; every patch task is started on it.
		/// </summary>
		private readonly TaskScheduler _taskScheduler;

		/// <summary>
		/// Cancelled and replaced on each Patch call, so a patch whose task has not yet started is
		/// dropped.
		/// </summary>
		private CancellationTokenSource _patchCTS;

		private Task _patchTask;

		private Vector _selectionOffset;

		private Geometry _selectionGeometry;

		private BitmapSource _selectionImage;

		private bool _isBusy;

		private bool _keepSelection;

		private bool _isSource;

		private Action _currentAction;

		private DragInfo _currentDragInfo;

		private SeamlessCloneFlags _cloneMode = SeamlessCloneFlags.NormalClone;

		public bool IsBusy
		{
			get
			{
				return _isBusy;
			}
			set
			{
				// The application-wide override cursor changes only when the setter reports a
				// change: wait while busy, null to restore normal cursors.
				if (SetAndRaisePropertyChanged(ref _isBusy, value, "IsBusy"))
				{
					Mouse.OverrideCursor = (value ? Cursors.Wait : null);
				}
			}
		}

		public bool KeepSelection
		{
			get
			{
				return _keepSelection;
			}
			set
			{
				SetAndRaisePropertyChanged(ref _keepSelection, value, "KeepSelection");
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
				SetAndRaisePropertyChanged(ref _isSource, value, "IsSource");
			}
		}

		public Action CurrentAction
		{
			get
			{
				return _currentAction;
			}
			set
			{
				SetAndRaisePropertyChanged(ref _currentAction, value, "CurrentAction");
			}
		}

		public DragInfo CurrentDragInfo
		{
			get
			{
				return _currentDragInfo;
			}
			set
			{
				SetAndRaisePropertyChanged(ref _currentDragInfo, value, "CurrentDragInfo");
			}
		}

		public bool IsEmptySelection => base.Selection.IsEmpty;

		protected override string UndoDescription => StringTable.UndoUnit_Patch;

		public SeamlessCloneFlags CloneMode
		{
			get
			{
				return _cloneMode;
			}
			set
			{
				_cloneMode = value;
			}
		}

		public PatchToolBehavior(ToolBehaviorContext toolContext)
			: base(toolContext)
		{
			_taskScheduler = new OrderedTaskScheduler();
			_patchCTS = new CancellationTokenSource();
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			// Restores IsSource and the combine mode that OnDetach stores, and shows the patch
			// adorner.
			IsSource = GetEraserSettings().Patch_IsSource;
			base.CombineMode = base.ActiveViewModel.PatchCombineMode;
			base.ActiveView.IsPatchToolAdornerVisible = true;
		}

		protected override void OnDetach()
		{
			GetEraserSettings().Patch_IsSource = IsSource;
			base.ActiveViewModel.PatchCombineMode = base.CombineMode;
			base.ActiveView.IsPatchToolAdornerVisible = false;
			// The selection is dropped on detach, after the settings above are stored.
			if (base.HasSelection)
			{
				base.Selection.Clear();
			}
			base.OnDetach();
		}

        private async void Patch(Int32Point selectionOffset)
        {
            _patchCTS.Cancel();
            _patchCTS = new CancellationTokenSource();
            CancellationToken token = _patchCTS.Token;
            // GetPatchRects works from the selection's pixel bounds, the offset, IsSource and the
            // whole image rectangle; on false nothing changes and the selection stays.
            if (!BoundsHelper.GetPatchRects(base.Selection.PixelBounds, selectionOffset, IsSource, new Int32Rect(0, 0, base.ActiveViewModel.PixelWidth, base.ActiveViewModel.PixelHeight), out var srcRect, out var dstRect, out var maskOrigin, out var sizeRect))
            {
                return;
            }
            // All three regions take sizeRect's size, so source, destination and mask line up
            // pixel for pixel.
            Int32Rect srcRoi = new Int32Rect(srcRect.X, srcRect.Y, sizeRect.Width, sizeRect.Height);
            Int32Rect dstRoi = new Int32Rect(dstRect.X, dstRect.Y, sizeRect.Width, sizeRect.Height);
            Int32Rect maskRoi = new Int32Rect(maskOrigin.X, maskOrigin.Y, sizeRect.Width, sizeRect.Height);
            base.ActiveViewModel.Image.BackBufferAt(srcRoi.X, srcRoi.Y);
            base.ActiveViewModel.Image.BackBufferAt(dstRoi.X, dstRoi.Y);
            int backBufferStride = base.ActiveViewModel.Image.BackBufferStride;
            IppImage srcImage = IppImage.Create(base.ActiveViewModel.Image, srcRoi, new Int32Thickness(), IppFormat.RGB_8_3);
            IppImage dstImage = IppImage.Create(base.ActiveViewModel.Image, dstRoi, new Int32Thickness(), IppFormat.RGB_8_3, IppChannelOrder.RGB, true);
            // The mask is rasterized and the selection saved as text before it is cleared, so the
            // undo unit can restore the selection later.
            IppImage maskImage = base.Selection.Rasterize<IppImage>(maskRoi);
            string undoSelectionData = base.Selection.Save();
            base.Selection.Clear();
            // Both flags are set before the task starts; the continuation resets them whether or
            // not the clone succeeds.
            base.ActiveViewModel.IsPatching = true;
            IsBusy = true;
            PixelFormat format = base.ActiveViewModel.Image.Format;
            // Runs off the UI thread; the result in dstImage is wrapped and frozen so the
            // continuation on the UI thread can use it.
            _patchTask = Task.Factory.StartNew(delegate
            {
                CV.SeamlessClone_8u_C3IR(srcImage, srcImage.Stride, dstImage, dstImage.Stride, maskImage.Buffer, maskImage.Stride, srcImage.Size, CloneMode);
                srcImage.Dispose();
                srcImage = null;
                // Objects overlapping the mask, placed at maskRoi's top-left, are collected for
                // the selection-change record.
                List<SelectableObject> touchedObjects = ActiveViewModel.FindIntersectingObjects(maskRoi.TopLeft(), new IppImageBitmap(maskImage));
                maskImage.Dispose();
                maskImage = null;
                IppImageBitmap ippImageBitmap = new IppImageBitmap(dstImage);
                ippImageBitmap.Freeze();
                return new Tuple<BitmapSource, List<SelectableObject>>(ippImageBitmap, touchedObjects);
            }, token, TaskCreationOptions.LongRunning, _taskScheduler).ContinueWith(delegate(Task<Tuple<BitmapSource, List<SelectableObject>>> antecedant)
            {
                // A faulted or cancelled task adds no undo units, so image and history stay as
                // they were while the busy state is still cleared.
                if (!antecedant.IsFaulted && !antecedant.IsCanceled)
                {
                    BitmapSource patch = antecedant.Result.Item1;
                    List<SelectableObject> touchedObjects = antecedant.Result.Item2;
                    EnsureEditTransaction(UndoDescription);
                    // The patch goes back at dstRect's origin, and the selection unit carries the
                    // text saved before clearing, both inside one transaction.
                    base.EditTransaction.AddUndoUnit(new ImageChangeUndoUnit(base.ActiveViewModel, patch.Bounds(), patch, dstRect.X, dstRect.Y, true));
                    base.EditTransaction.AddUndoUnit(new SelectionChangeUndoUnit(base.ActiveViewModel, undoSelectionData, false));
                    base.ActiveViewModel.RecordSelectionChange(null, touchedObjects);
                    CommitEditTransaction();
                }
                base.ActiveViewModel.IsPatching = false;
                IsBusy = false;
                CommandManager.InvalidateRequerySuggested();
                dstImage?.Dispose();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            await _patchTask;
        }

        /// <summary>
        /// Move when neither Shift nor Alt is held and the point lies in the selection within an
        /// absolute tolerance of 0.25; otherwise Lasso, so a modifier press always starts a new
        /// lasso.
        /// </summary>
        private Action Coordinator_FindAction(Point point)
		{
			if (!base.IsShiftDown && !base.IsAltDown && base.Selection.Contains(point, 0.25, ToleranceType.Absolute))
			{
				return Action.Move;
			}
			return Action.Lasso;
		}

		protected override bool OnButtonDown(Point pointerPosition)
		{
			// Returning false while a patch runs ignores the press.
			if (IsBusy)
			{
				return false;
			}
			CurrentAction = Coordinator_FindAction(pointerPosition);
			switch (CurrentAction)
			{
			case Action.Move:
				// A move on an empty selection resets the drag state; otherwise the pointer's
				// offset from the selection's top-left is kept for the DragInfo built in OnDrag.
				if (IsEmptySelection)
				{
					_selectionGeometry = null;
					_selectionOffset = new Vector(0.0, 0.0);
					_selectionImage = null;
				}
				else
				{
					_selectionOffset = pointerPosition - base.Selection.Bounds.TopLeft;
				}
				return true;
			default:
				return base.OnButtonDown(pointerPosition);
			}
		}

		protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
		{
			if (IsBusy)
			{
				return false;
			}
			if (CurrentAction == Action.Move)
			{
				// A fresh DragInfo on each event makes the property-change notification carry the
				// current positions.
				CurrentDragInfo = new DragInfo
				{
					AdornerOffset = _selectionOffset,
					SelectionGeometry = _selectionGeometry,
					DragStartPosition = dragStartPosition,
					DragCurrentPosition = dragCurrentPosition,
					SelectionImage = _selectionImage,
					IsSource = IsSource
				};
				return true;
			}
			return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
		}

		protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			if (IsBusy)
			{
				return false;
			}
			if (CurrentDragInfo != null && CurrentAction == Action.Move)
			{
				// The drag vector is rounded to whole pixels with Math.Round's default
				// round-half-to-even rule: a drag from (10, 5) to (30.5, 2.5) gives (20.5, -2.5)
				// and an offset of (20, -2).
				Vector vector = dragEndPosition - dragStartPosition;
				// Patch returns at its await, so the state below is reset while the clone still
				// runs; when a patch starts, IsBusy set inside Patch blocks new input meanwhile.
				Patch(new Int32Point((int)Math.Round(vector.X), (int)Math.Round(vector.Y)));
				base.MarqueeTrackerGeometry = null;
				CurrentDragInfo = null;
				CurrentAction = Action.None;
				return true;
			}
			return base.OnDragEnd(dragStartPosition, dragEndPosition);
		}

		protected override bool OnClickEnd(Point pointerPosition, int clickCount)
		{
			if (IsBusy)
			{
				return false;
			}
			// Drops any leftover DragInfo, disposing its selection image when that image is
			// disposable.
			if (CurrentDragInfo != null)
			{
				(CurrentDragInfo.SelectionImage as IDisposable)?.Dispose();
				CurrentDragInfo = null;
			}
			CurrentAction = Action.None;
			return base.OnClickEnd(pointerPosition, clickCount);
		}

		protected override Cursor OnQueryCursor(Point position)
		{
			if (IsBusy)
			{
				return Cursors.Wait;
			}
			// Grabbing while a move drag is under way, Grab where a press would start one,
			// otherwise the base class's cursor.
			if (CurrentAction == Action.Move && CurrentDragInfo != null)
			{
				return Telranix.SolneVo.Controls.ToolCursors.Grabbing;
			}
			Action action = Coordinator_FindAction(position);
			if (action == Action.Move)
			{
				return Telranix.SolneVo.Controls.ToolCursors.Grab;
			}
			return base.OnQueryCursor(position);
		}
	}
}
