/*
 * Drives the erase editing view. It loads a photo into a RenderingEngine, reports loading progress
 * through the event aggregator and, once the engine reaches Ready, runs background object
 * detection whose results become SelectableObjects recorded as undoable collection changes.
 * Detected results are parked in _objectDetectionResult while inpainting, patching or drawing is
 * in progress, and the setters of those flags apply them when the flag turns false. The same
 * engine image also feeds export, print, thumbnail and analytics output, with a watermark added
 * depending on the licence.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
	/// <summary>
	/// Holds the engine, the selection mask, the detected objects and the busy flags that decide
	/// when detection results may be shown.
	/// </summary>
	public class EraseViewModel : PhotoStudioViewModel
	{
		// --------------------------------------------------
		// Fields
		// --------------------------------------------------

		#region Private fields

		// Performance tracking
		private Stopwatch _stopwatch;

		// Rendering engine
		internal readonly RenderingEngine Engine;

		// State of objects detection
		private CancellationTokenSource _objectDetectionCts = new CancellationTokenSource();
		/// <summary>
		/// Backing value for AutoDetectionPercentage, always written on the UI thread through the
		/// dispatcher in ObjectDetection_Progress.
		/// </summary>
		private int _objectDetectionPercentage;
		/// <summary>
		/// Raw detection output held between detection completion and ApplyDetectedObjects; null
		/// until the first successful run and cleared once converted, so the same results are never
		/// added twice.
		/// </summary>
		private List<ObjectInfo> _objectDetectionResult;
		/// <summary>
		/// Backs IsAutoDetection; while false the DetectionGeometry getter returns null even though
		/// a geometry is still stored.
		/// </summary>
		private bool _smartDetection = true;

		// User interface state
		private readonly SelectableObjectCollection _selectableObjects = new SelectableObjectCollection();

		// Detection state
		private byte _detectionAlphaThreshold = 50;
		/// <summary>
		/// Minimum Score for an object to be returned by FindIntersectingObjects and
		/// FindObjectsInRect; FindBestObjectAt does not look at the score.
		/// </summary>
		private double _detectionTolerance = 0.8;
		/// <summary>
		/// Union of the geometries of all current SelectableObjects, rebuilt by
		/// CalculateDetectionArea.
		/// </summary>
		private Geometry _detectionGeometry;

		// Selection (mask)
		private SelectionModel _selection;

		// Combine modes
		private SelectionCombineMode _brushSelectionCombineMode = SelectionCombineMode.Replace;
		private SelectionCombineMode _patchCombineMode = SelectionCombineMode.Replace;

		// States and user interface
		private bool _isAutoDetecting;
		/// <summary>
		/// Starts true so IsBusy reports busy from construction until the engine reaches Ready,
		/// Faulted or Canceled.
		/// </summary>
		private bool _isLoading = true;
		private bool _isPatching;
		private bool _isDrawing;
		private bool _isInpainting;
		/// <summary>
		/// Set once in the constructor, either from the supplied bitmap or from the image size read
		/// for the document path.
		/// </summary>
		private readonly int _pixelWidth;
		private readonly int _pixelHeight;

		#endregion Private fields

		// --------------------------------------------------
		// Constructors
		// --------------------------------------------------

		public EraseViewModel(EraseDocument document, BitmapSource source, BitmapSource thumb) : base(document)
		{
			// Get image size and display progress
			Int32Size size = default;
			// The size comes from the supplied bitmap when there is one, else from the file at the
			// document path; if neither works the constructor throws before the engine is created
			// or any handler is attached.
			if (source != null)
			{
				_pixelWidth = source.PixelWidth;
				_pixelHeight = source.PixelHeight;
			}
			else if (ThumbnailService.TryGetImageSize(document.Path, ref size))
			{
				_pixelWidth = size.Width;
				_pixelHeight = size.Height;
			}
			else
			{
				throw new InvalidOperationException(PhotoStudio.Core.Properties.StringTable.CannotLoadImageError);
			}
			// Progress is indeterminate only for a supplied bitmap that is not a
			// ProgressChainedBitmap; loading from the path or from a progress-chained source shows
			// determinate progress fed by RenderingEngine_LoadProgress.
			var startedPayload = new LongRunningOperationStartedPayload { Message = PhotoStudio.Core.Properties.StringTable.Loading, IsIndeterminate = source != null && !(source is ProgressChainedBitmap) };
			_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(startedPayload);

			// Create mask (selection)
			Selection = new SelectionModel(PixelWidth, PixelHeight);

			// Start loading image
			Engine = new RenderingEngine();
			// Handlers are attached before LoadAsync so no early state change or progress report
			// is missed; DisposeManagedResources detaches them.
			Engine.StateChanged += RenderingEngine_StateChanged;
			Engine.LoadProgress += RenderingEngine_LoadProgress;
			// Times the gaps between engine state changes: the handler stops it on every change
			// and restarts it only for states it does not handle explicitly.
			_stopwatch = Stopwatch.StartNew();
			if (source != null)
			{
				Engine.LoadAsync(source, thumb);
			}
			else
			{
				Engine.LoadAsync(Document.Path);
			}

			// Update detection overlay when a SelectableObject is added/removed
			SelectableObjects.CollectionChanged += SelectableObjects_CollectionChanged;
		}

		// --------------------------------------------------
		// Auto Detection do
		// --------------------------------------------------

		public bool IsObjectDetectionSupported => Environment.OSVersion.Version >= new Version(6, 3);

		/// <summary>
		/// Checks a snapshot of SelectableObjects and returns every object that is not ignored,
		/// scores at least DetectionTolerance and intersects the point on the given bitmap; the
		/// result is empty, never null, when nothing matches.
		/// </summary>
		internal List<SelectableObject> FindIntersectingObjects(Int32Point point, BitmapSource bitmap, List<SelectableObject> ignoredObjects = null, byte? alphaThreshold = null)
		{
			List<SelectableObject> result = new List<SelectableObject>();
			var cells = SelectableObjects.ToList();
			if (cells.Count > 0)
			{
				foreach (SelectableObject o in cells)
				{
					if (ignoredObjects != null && ignoredObjects.Contains(o))
					{
						continue;
					}
					// The negated less-than keeps a score equal to the tolerance: with the default
					// 0.8, a score of 0.8 is kept and 0.79 is skipped.
					if (!(o.Score < (float)DetectionTolerance))
					{
						// A null alphaThreshold falls back to DetectionAlphaThreshold, 50 unless
						// changed.
						if (o.IntersectsWith(point, bitmap, alphaThreshold ?? DetectionAlphaThreshold))
						{
							result.Add(o);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same filtering as FindIntersectingObjects but against a rectangle, always using
		/// DetectionAlphaThreshold.
		/// </summary>
		internal List<SelectableObject> FindObjectsInRect(Int32Rect area, List<SelectableObject> ignoredObjects = null)
		{
			List<SelectableObject> result = new List<SelectableObject>();
			var cells = SelectableObjects.ToList();
			if (cells.Count > 0)
			{
				foreach (SelectableObject o in cells)
				{
					if (ignoredObjects != null && ignoredObjects.Contains(o))
					{
						continue;
					}
					if (!(o.Score < (float)DetectionTolerance) && o.IntersectsWith(area, DetectionAlphaThreshold))
					{
						result.Add(o);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the object at the given point
		/// </summary>
		internal SelectableObject FindBestObjectAt(Int32Point point, List<SelectableObject> ignoredObjects = null)
		{
			SelectableObject result = null;
			// Keeps the object with the highest opacity at the point above
			// DetectionAlphaThreshold; because the comparison is strict, ties keep the earlier
			// object, so opacities 40, 120, 120 with threshold 50 select the second object, and
			// null comes back when none exceeds the threshold.
			int alpha = 0;
			var cells = SelectableObjects.ToList();
			if (cells.Count > 0)
			{
				foreach (SelectableObject o in cells)
				{
					if (ignoredObjects != null && ignoredObjects.Contains(o))
					{
						continue;
					}
					byte oAlpha = o.IntersectsWithOpacity(point);
					if (oAlpha > DetectionAlphaThreshold && (oAlpha > alpha))
					{
						alpha = oAlpha;
						result = o;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Starts one detection run on the engine image; the early return while IsAutoDetecting is
		/// set stops a second run from overlapping the first.
		/// </summary>
		private void GetObjects()
		{
			if (IsAutoDetecting)
			{
				return;
			}

			// Cancel other pending tasks
			_objectDetectionCts.Cancel();
			// The previous source is cancelled and replaced so any earlier run sees cancellation,
			// and the new token can be cancelled on dispose.
			_objectDetectionCts = new CancellationTokenSource();

			// Start auto-detection
			IsAutoDetecting = true;
			var detection = new ObjectDetection();
			// Stored duration estimates are handed to the detector only when the phase-one
			// estimate is positive; otherwise the detector keeps the values it starts with.
			if (EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration > 0)
			{
				detection.PhaseOneLoadEstimatedDuration = EraserSettings.Default.ObjectDetectionPhaseOneLoadEstimatedDuration;
				detection.PhaseOneEstimatedDuration = EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration;
				detection.PhaseTwoEstimatedDuration = EraserSettings.Default.ObjectDetectionPhaseTwoEstimatedDuration;
			}
			detection.Progress += ObjectDetection_Progress;
			detection.Completed += objectDetection_Completed;

			// The setting is divided by 100 before use, so a stored 60 is passed as 0.6.
			double score = EraserSettings.Default.ObjectDetectionThreshold / 100d;
			detection.DetectAsync(Engine.Image, score, this, _objectDetectionCts.Token);
		}

		/// <summary>
		/// Progress may be raised off the UI thread; Dispatcher.Invoke runs the property change on
		/// the UI thread and blocks the reporting thread until it is done.
		/// </summary>
		private void ObjectDetection_Progress(ObjectDetection d, ObjectDetectionProgressEventArgs e)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				AutoDetectionPercentage = e.ProgressPercentage;
			});
		}

		/// <summary>
		/// Auto detection percentage
		/// </summary>
		public int AutoDetectionPercentage
		{
			get => _objectDetectionPercentage;
			set => SetAndRaisePropertyChanged(ref _objectDetectionPercentage, value);
		}

		public string ObjectDetectionHeader => IsAutoDetecting ? StringTable.ObjectDetection_Detecting : StringTable.ObjectDetection_Header;

		/// <summary>
		/// The "no objects found" text is used only when detection is not running and the
		/// collection is empty.
		/// </summary>
		public string ObjectDetectionToolTip => IsAutoDetecting || CanSelectObjects ? StringTable.ObjectDetection_ToolTip : StringTable.ObjectDetection_NoObjectsFound_ToolTip;

		public bool CanSelectObjects => !IsAutoDetecting && SelectableObjects.Count > 0;

		/// <summary>
		/// Drops each pending detected object that intersects the region of any ImageChangeUndoUnit
		/// on the undo stack, converts and merges the rest through ProcessObjectsResult, and
		/// appends them in a single undo transaction; it runs on detection completion and again
		/// when patching, inpainting or drawing ends.
		/// </summary>
		internal void ApplyDetectedObjects()
		{
			if (IsDisposed)
			{
				// Command execution is asynchronous and may execute after the view model is disposed
				return;
			}

			//Remove valid objects
			if (_objectDetectionResult != null && _objectDetectionResult.Count > 0)
			{
				// Each container on the undo stack is cast to UndoUnitContainer, so a different
				// container type there throws InvalidCastException.
				foreach (IUndoUnitContainer container in Document.UndoService.UndoStack)
				{
					foreach (IUndoUnit unit in ((UndoUnitContainer)container).GetUnits())
					{
						if (unit is ImageChangeUndoUnit)
						{
							var imageChangeUndoUnit = (ImageChangeUndoUnit)unit;
							var eraseArea = imageChangeUndoUnit.GetRegion();
							// Walking the indexes backwards lets RemoveAt run without shifting
							// items still to be checked: with three results, index 2 is checked
							// first, then 1, then 0.
							int toBeRemoveIndex = _objectDetectionResult.Count;
							while (toBeRemoveIndex-- > 0)
							{
								if (_objectDetectionResult[toBeRemoveIndex].IntersectsWith(eraseArea, 1))
								{
									_objectDetectionResult.RemoveAt(toBeRemoveIndex);
								}
							}
						}
					}
				}

				SelectableObjectCollection selectableObjects = ProcessObjectsResult(_objectDetectionResult);
				// Clearing here means later calls from the flag setters find nothing to add and
				// only refresh the UI properties.
				_objectDetectionResult.Clear();

				// Show valid objects
				if (selectableObjects.Count > 0)
				{
					// One transaction makes all added objects a single undo step; each unit passes
					// the current Count as its index, placing the object at the end.
					using (ISceneEditTransaction t = Document.CreateEditTransaction("Auto Detect Completed", true))
					{
						foreach (SelectableObject o in selectableObjects)
						{
							t.AddUndoUnit(new CollectionChangeUndoUnit<SelectableObject>(this, nameof(SelectableObjects), SelectableObjects.Count, null, o));
						}
						t.Commit();
					}
					// The field is set to false first so the property set to true always sees a
					// change, raises notifications, records an undo unit and rebuilds
					// DetectionGeometry.
					_smartDetection = false;
					IsAutoDetection = true;
				}
			}

			// Update UI properties
			RaisePropertyChanged(nameof(ObjectDetectionToolTip));
			RaisePropertyChanged(nameof(CanSelectObjects));
		}

		private void objectDetection_Completed(ObjectDetection d, ObjectDetectionCompletedEventArgs arg)
		{
			// Detach all events (for instance, if IsDisposed = true)
			d.Progress -= ObjectDetection_Progress;
			d.Completed -= objectDetection_Completed;
			if (IsDisposed)
			{
				return;
			}

			// Update start to end estimation so we know how much time remains for the next run
			try
			{
				if (EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration >= 0)
				{
					// Each estimate becomes the average of the stored and the measured duration,
					// kept at least 1: stored 400 and measured 600 give 500.
					EraserSettings.Default.ObjectDetectionPhaseOneLoadEstimatedDuration = Math.Max(1, (EraserSettings.Default.ObjectDetectionPhaseOneLoadEstimatedDuration + d.PhaseOneLoadEstimatedDuration) / 2);
					EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration = Math.Max(1, (EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration + d.PhaseOneEstimatedDuration) / 2);
					EraserSettings.Default.ObjectDetectionPhaseTwoEstimatedDuration = Math.Max(1, (EraserSettings.Default.ObjectDetectionPhaseTwoEstimatedDuration + d.PhaseTwoEstimatedDuration) / 2);
				}
				else
				{
					// First run, no previous estimation
					EraserSettings.Default.ObjectDetectionPhaseOneLoadEstimatedDuration = Math.Max(1, d.PhaseOneLoadEstimatedDuration);
					EraserSettings.Default.ObjectDetectionPhaseOneEstimatedDuration = Math.Max(1, d.PhaseOneEstimatedDuration);
					EraserSettings.Default.ObjectDetectionPhaseTwoEstimatedDuration = Math.Max(1, d.PhaseTwoEstimatedDuration);
				}
				// Any exception from updating or saving the settings is swallowed so the state
				// reset below always runs.
				EraserSettings.Default.Save();
			}
			catch
			{
			}

			// Reset before applying results so the header, tooltip and CanSelectObjects are
			// refreshed whether the run succeeded or not.
			IsAutoDetecting = false;
			if (arg.Error == null && !arg.Cancelled)
			{
				_objectDetectionResult = arg.Result;
				// While an edit is in progress the results wait in _objectDetectionResult and are
				// applied by the IsInpainting, IsPatching or IsDrawing setter when that edit
				// finishes.
				if (!IsInpainting && !IsPatching && !IsDrawing)
				{
					ApplyDetectedObjects();
				}
			}
			else if (InDevMode)
			{
				// Errors and cancellations are only surfaced in dev mode; otherwise they are
				// dropped without a message.
				if (arg.Error != null)
				{
					DesignerContext!.BugReportService.ShowError(arg.Error.Message, arg.Error, BugReportServiceSeverity.Error);
				}
				else if (arg.Cancelled)
				{
					MessageBox.Show("Cancelled");
				}
			}
		}

		/// <summary>
		/// List of <see cref="SelectableObject"/>.
		/// </summary>
		public SelectableObjectCollection SelectableObjects => _selectableObjects;

		/// <summary>
		/// Get or set whether automatic detection is used to show Selectable objects
		/// </summary>
		public bool IsAutoDetection
		{
			get => _smartDetection;
			set
			{
				if (SetAndRaisePropertyChanged(ref _smartDetection, value))
				{
					// No undo unit is recorded while the document is undoing or redoing, so
					// replaying this change does not push a new unit; the old value is
					// !_smartDetection because the field already holds the new one.
					if (!Document.IsUndoingOrRedoing)
					{
						using (ISceneEditTransaction t = Document.CreateEditTransaction("IsAutoDetection", false))
						{
							t.AddUndoUnit(new PropertyChangeUndoUnit<EraseViewModel, bool>(this, nameof(IsAutoDetection), !_smartDetection, _smartDetection, isFirstRedo: true));
							t.Commit();
						}
					}
					UpdateDetectionGeometry();
				}
			}
		}

		/// <summary>
		/// Records one transaction that takes each object in values out at its current index and
		/// appends each object in originalObjects at the end.
		/// </summary>
		internal void RecordSelectionChange(IList<SelectableObject> originalObjects, IList<SelectableObject> values)
		{
			// When both lists are null or empty nothing is recorded and no transaction is opened.
			if (originalObjects == null || originalObjects.Count == 0)
			{
				if (values == null || values.Count == 0)
				{
					return;
				}
			}
			using (ISceneEditTransaction t = Document.CreateEditTransaction("AutoDetect", true))
			{
				if (values != null)
				{
					foreach (SelectableObject o in values)
					{
						t.AddUndoUnit(new CollectionChangeUndoUnit<SelectableObject>(this, nameof(SelectableObjects), SelectableObjects.IndexOf(o), o, null));
					}
				}
				if (originalObjects != null)
				{
					foreach (SelectableObject o in originalObjects)
					{
						t.AddUndoUnit(new CollectionChangeUndoUnit<SelectableObject>(this, nameof(SelectableObjects), SelectableObjects.Count, null, o));
					}
				}
				t.Commit();
			}
		}

		/// <summary>
		/// Get or set the amount of pixel that have to be against transparency to count as an intersection
		/// </summary>
		public byte DetectionAlphaThreshold
		{
			get => _detectionAlphaThreshold;
			// No change notification is raised, so changing this does not refresh bindings by
			// itself.
			set => _detectionAlphaThreshold = value;
		}

		/// <summary>
		/// Get or set the object score necessary to count as detected geometry
		/// </summary>
		public double DetectionTolerance
		{
			get => _detectionTolerance;
			set => _detectionTolerance = value;
		}

		public Geometry DetectionGeometry
		{
			// Returns null while IsAutoDetection is false, hiding the overlay without discarding
			// the stored geometry.
			get => _smartDetection ? _detectionGeometry : null;
			set => SetAndRaisePropertyChanged(ref _detectionGeometry, value);
		}

		/// <summary>
		/// Merges the geometries of all current objects into one PathGeometry; an empty collection
		/// yields an empty geometry, and freezing makes it read-only and usable from any thread.
		/// </summary>
		private void CalculateDetectionArea()
		{
			var accessories = new PathGeometry();
			for (int i = 0; i < SelectableObjects.Count; i++)
			{
				accessories.AddGeometry(SelectableObjects[i].Geometry);
			}
			accessories.Freeze();
			DetectionGeometry = accessories;
		}

		private void UpdateDetectionGeometry()
		{
			CalculateDetectionArea();
			// Raised explicitly because the getter also depends on _smartDetection, so bindings
			// must re-read it even when only the flag changed.
			RaisePropertyChanged(nameof(DetectionGeometry));
		}

		/// <summary>
		/// Wraps each ObjectInfo in a SelectableObject with a random color, an Indexed8 mask using
		/// a palette built from that color and the detected geometry, then merges accessories into
		/// people through FilterObjects; an empty input returns an empty collection without
		/// filtering.
		/// </summary>
		private SelectableObjectCollection ProcessObjectsResult(List<ObjectInfo> detectedResult)
		{
			var objectList = new SelectableObjectCollection();
			if (detectedResult.Count > 0)
			{
				// A new Random per call means colors differ on every detection run.
				var random = new Random();
				for (int i = 0; i < detectedResult.Count; i++)
				{
					// Create a defined color palette
					Color randomColor = Color.FromRgb((byte)(random.Next(256)), (byte)(random.Next(256)), (byte)(random.Next(256)));
					BitmapPalette palette = AutoDetectionHelper.CreatePaletteSpecial(randomColor);

					// Object to add
					SelectableObject t = new SelectableObject();
					t.Color = randomColor;
					t.Score = (float)detectedResult[i].Score;
					t.ObjectType = detectedResult[i].ObjectType;
					t.Bounds = detectedResult[i].Bounds;
					t.Mask = new CastedBitmap(detectedResult[i].Mask, PixelFormats.Indexed8, palette);
					t.Mask.Freeze();
					t.Geometry = detectedResult[i].Geometry;
					objectList.Add(t);
				}
				objectList = FilterObjects(objectList, 0);
			}
			return objectList;
		}

		/// <summary>
		/// Splits objects into Person objects, accessories and the remaining types; objects that
		/// are neither accessories nor Person are kept only when their type is not Undefined.
		/// </summary>
		public SelectableObjectCollection FilterObjects(SelectableObjectCollection allObjects, byte binThreshold = 0)
		{
			var accessories = allObjects.Where(o => Models.ObjectDetection.IsAccessory(o.ObjectType));
			// Persons are left out here: they are in people already, merged or disposed.
			var persons = allObjects.Where(o => !Models.ObjectDetection.IsAccessory(o.ObjectType) && o.ObjectType != Telranix.SolneVo.Imaging.DetectedObjectType.Person && o.ObjectType != Telranix.SolneVo.Imaging.DetectedObjectType.Undefined);
			var people = new SelectableObjectCollection();
			people.AddRange(allObjects.Where(o => o.ObjectType == Telranix.SolneVo.Imaging.DetectedObjectType.Person));
			var remainder = new SelectableObjectCollection();
			// Each accessory goes to the person sharing the most pixels with it; since the running
			// best starts at 0 and the test is strict, an accessory with no overlap goes to
			// remainder, and overlaps of 0, 35, 35 pick the second person.
			foreach (var accessory in accessories)
			{
				SelectableObject correspondingItem = null;
				int lastItemCount = 0;
				foreach (var person in people)
				{
					int pixelCount = accessory.IntersectsWithPixelCount(person, binThreshold);
					if (pixelCount > lastItemCount)
					{
						correspondingItem = person;
						lastItemCount = pixelCount;
					}
				}
				if (correspondingItem != null)
				{
					// The merged object replaces the person at the same index and both originals
					// are disposed, so later accessories are compared against the merged object
					// and one person can absorb several accessories.
					var sAllItems = SelectableObject.UnionWithGeometry(new List<SelectableObject> { correspondingItem, accessory });
					int correspondingIndex = people.IndexOf(correspondingItem);
					correspondingItem.Dispose();
					accessory.Dispose();
					people[correspondingIndex] = sAllItems;
				}
				else
				{
					remainder.Add(accessory);
				}
			}
			// The order of the result is merged people first, then the other non-accessory objects
			// with a defined type, then unmatched accessories.
			people.AddRange(persons);
			people.AddRange(remainder);
			return people;
		}

		// --------------------------------------------------
		// Rendering engine
		// --------------------------------------------------

		#region Rendering engine

		private void RenderingEngine_LoadProgress(RenderingEngine sender, Telranix.SolneVo.Imaging.ProgressEventArgs e)
		{
			// The engine's progress value is scaled by 100 and rounded, so 0.456 is published as
			// 46.
			var progressPayload = new LongRunningOperationProgressPayload
			{
				ProgressPercentage = (int)Math.Round(e.Progress * 100)
			};
			_eventAggregator.GetEvent<LongRunningOperationProgressEvent>().Publish(progressPayload);
		}

		/// <summary>
		/// The service setting wins first: with watermarks off nothing is shown; otherwise the base
		/// decision can force it on, and failing that only the four listed licences hide it while
		/// any other licence shows it.
		/// </summary>
		public override bool IsWatermarkVisible
		{
			get
			{
				if (!_tryAndBuyService.DisplayWatermark)
					return false;

				if (base.IsWatermarkVisible)
					return true;

				switch (CurrentLicence)
				{
					case LicenseFlags.Full:
					case LicenseFlags.Php:
					case LicenseFlags.SolnevoSite:
					case LicenseFlags.SolnevoId:
						return false;

					default:
						return true;
				}
			}
		}

		/// <summary>
		/// These read straight from the engine on each access; the ImageLoaded state raises the
		/// change notification for Image.
		/// </summary>
		public BitmapSource OriginalImage => Engine.OriginalImage;
		public WriteableBitmap Image => Engine.Image;
		public ColorProfile ColorProfile => Engine.ColorProfile;
		/// <summary>
		/// Created in the constructor with the image's pixel size.
		/// </summary>
		public SelectionModel Selection
		{
			get => _selection;
			set => _selection = value;
		}

		public SelectionCombineMode BrushSelectionCombineMode
		{
			get => _brushSelectionCombineMode;
			set => _brushSelectionCombineMode = value;
		}

		public SelectionCombineMode PatchCombineMode
		{
			get => _patchCombineMode;
			set => _patchCombineMode = value;
		}

		/// <summary>
		/// Invoked by the rendering engine anytime its state changes
		/// </summary>
		private void RenderingEngine_StateChanged(object sender, EventArgs e)
		{
			// Measure performance
			_stopwatch.Stop();

			// Ready, Faulted and Canceled all end loading and publish the finished event, but only
			// Ready goes on to start detection.
			switch (Engine.State)
			{
				case RenderingEngineState.ThumbnailLoaded:
					// Thumbnail becomes the engine's thumbnail as soon as one is loaded, before
					// the full image is ready.
					Thumbnail = Engine.Thumbnail;
					break;

				case RenderingEngineState.ImageLoaded:
					RaisePropertyChanged(nameof(Image));
					break;

				case RenderingEngineState.Ready:
				case RenderingEngineState.Faulted:
				case RenderingEngineState.Canceled:
					IsLoading = false;
					_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.Undefined));
					break;

				default:
					_stopwatch.Restart();
					break;
			}

			// Detection starts on each Ready transition when the OS version is at least 6.3;
			// GetObjects ignores the call if a run is already active.
			if (Engine.State == RenderingEngineState.Ready && IsObjectDetectionSupported)
				GetObjects();
		}

		#endregion Rendering engine

		// --------------------------------------------------
		// Load, Patch and Inpaint states
		// --------------------------------------------------

		#region Load, Patch, Inpaint states

		/// <summary>
		/// Get a value indicating whether the view model is busy.
		/// </summary>
		public override bool IsBusy => IsLoading || IsInpainting || IsExporting || IsPatching;

		/// <summary>
		/// Get or set a value indicating whether the rendering engine is auto-detecting objects.
		/// </summary>
		public bool IsAutoDetecting
		{
			get => _isAutoDetecting;
			set
			{
				// Header, tooltip and CanSelectObjects are computed from this flag, so they are
				// raised whenever it changes; auto-detection is not part of IsBusy.
				if (SetAndRaisePropertyChanged(ref _isAutoDetecting, value))
				{
					RaisePropertyChanged(nameof(ObjectDetectionHeader));
					RaisePropertyChanged(nameof(ObjectDetectionToolTip));
					RaisePropertyChanged(nameof(CanSelectObjects));
				}
			}
		}

		/// <summary>
		/// Get or set a value indicating whether the rendering engine is loading.
		/// </summary>
		public bool IsLoading
		{
			get => _isLoading;
			set
			{
				// UpdateIsBusy runs on each change because IsBusy is computed from this flag.
				if (SetAndRaisePropertyChanged(ref _isLoading, value))
				{
					UpdateIsBusy();
				}
			}
		}

		/// <summary>
		/// Get or set a value indicating whether the rendering engine is patching.
		/// </summary>
		public bool IsPatching
		{
			get => _isPatching;
			set
			{
				if (SetAndRaisePropertyChanged(ref _isPatching, value))
				{
					UpdateIsBusy();

					// Ending a patch applies any detection results held back during it;
					// ApplyDetectedObjects handles null or empty results itself.
					if (!value)
					{
						ApplyDetectedObjects();
					}
				}
			}
		}

		/// <summary>
		/// Get or set a value indicating whether the rendering engine is drawing.
		/// </summary>
		public bool IsDrawing
		{
			get => _isDrawing;
			set
			{
				if (SetAndRaisePropertyChanged(ref _isDrawing, value))
				{
					// Unlike the other flags, the end of a drawing applies results only when some
					// are pending.
					if (!value && _objectDetectionResult?.Count > 0)
					{
						ApplyDetectedObjects();
					}
				}
			}
		}

		/// <summary>
		/// Get or set a value indicating whether the rendering engine is inpainting.
		/// </summary>
		public bool IsInpainting
		{
			get => _isInpainting;
			set
			{
				if (SetAndRaisePropertyChanged(ref _isInpainting, value))
				{
					// Inpainting publishes its own started and finished long-running events,
					// marked as an AI operation at start and finished with FeatureType.Loading.
					if (value)
					{
						_eventAggregator.GetEvent<LongRunningOperationStartedEvent>().Publish(new LongRunningOperationStartedPayload { Message = StringTable.AiLoading, IsAiOperation = true });
					}
					else
					{
						_eventAggregator.GetEvent<LongRunningOperationFinishedEvent>().Publish(new LongRunningOperationFinishedPayload(FeatureType.Loading));
					}
					UpdateIsBusy();
					if (!value)
					{
						ApplyDetectedObjects();
					}
				}
			}
		}
		#endregion Load, Patch, Inpaint states

		protected override void InitializeCommands()
		{
			base.InitializeCommands();
		}

		public int PixelWidth => _pixelWidth;
		public int PixelHeight => _pixelHeight;

		/// <summary>
		/// Cancelling the token makes a running detection finish as cancelled; the engine handlers
		/// are detached before the base cleanup.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			_objectDetectionCts.Cancel();
			Engine.StateChanged -= RenderingEngine_StateChanged;
			Engine.LoadProgress -= RenderingEngine_LoadProgress;
			base.DisposeManagedResources();
		}

		/// <summary>
		/// The constructor only accepts an EraseDocument, so this cast matches the document passed
		/// to the base.
		/// </summary>
		public EraseDocument Document => (EraseDocument)base.Document;

		public override BitmapSource GetCompatibleBitmap(bool applyChanges, out ThumbnailBitmap thumbnail, out CompatibleBitmapMetadata metadata)
		{
			// Without applyChanges the document is reset before the engine image is read.
			if (!applyChanges)
			{
				Document.Reset();
			}

			var image = Engine.Image;
			// Freezing makes the engine's WriteableBitmap read-only from here on.
			image.Freeze();

			// Create thumbnail
			ImageLength.Thumbnail.ComputeSize(image.PixelWidth, image.PixelHeight, out var width, out var height);
			thumbnail = new ThumbnailBitmap(new ResizedBitmap(image, width, height, IppiInterpolationType.Linear), image.PixelWidth, image.PixelHeight);

			// Collect metadata
			metadata = Document.CompatibleBitmapMetadata;
			// Metadata gets the module, the edit history and a licence of at least Php only when
			// changes are applied and there is something to undo; comparing licences relies on the
			// enum's order.
			if (applyChanges && Document.UndoService.CanUndo)
			{
				if (metadata.License < LicenseFlags.Php)
					metadata.License = LicenseFlags.Php;
				metadata.Modules.Add("Erase");

				// Add edits history to Document
				metadata.Edits.AddRange(GetCurrentEdits());
			}

			return image;
		}

		public override ThumbnailBitmap QueryThumbnail()
		{
			var image = Engine.Image;

			// Create thumbnail
			new ImageLength(ImageLengthType.LongEdge, 512d).ComputeSize(image.PixelWidth, image.PixelHeight, out var width, out var height);
			var thumbnail = new ThumbnailBitmap(new ResizedBitmap(image, width, height, IppiInterpolationType.Linear), image.PixelWidth, image.PixelHeight);

			// Add watermark if it's visible
			if (IsWatermarkVisible)
			{
				// The watermark is scaled to the thumbnail: a 4096-pixel-wide image shown 512 wide
				// gives 0.125.
				var scale = (double)thumbnail.PixelWidth / (double)thumbnail.OriginalPixelWidth;
				thumbnail = (ThumbnailBitmap)ApplyWatermark(thumbnail, scale);
			}
			thumbnail.Freeze();

			return thumbnail;
		}

		public override BitmapSource GetImageForPrint()
		{
			BitmapSource image = Image;

			// Add watermark if it's visible
			if (IsWatermarkVisible)
			{
				// Print output uses the full-size image, so the watermark is applied at scale 1.
				image = ApplyWatermark(image, 1);
			}

			return image;
		}

		/// <summary>
		/// Scans undo unit descriptions on the undo stack; each kind of edit is reported at most
		/// once however often it occurs, and undone edits are not counted.
		/// </summary>
		public override AnalyticsEditCollection GetCurrentEdits()
		{
			var edits = new AnalyticsEditCollection();

			var units = Document.UndoService.UndoStack;
			if (units.Any(c => c.Description == StringTable.UndoUnit_Inpaint))
			{
				edits.Add("Erase", "Inpaint");
			}
			if (units.Any(c => c.Description == StringTable.UndoUnit_Patch))
			{
				edits.Add("Erase", "Patch");
			}
			if (units.Any(c => c.Description == StringTable.UndoUnit_CloneStamp))
			{
				edits.Add("Erase", "CloneStamp");
			}

			return edits;
		}

		/// <summary>
		/// Core method used to export the photo collage to the specified stream.
		/// This method must be called on the background thread.
		/// </summary>
		/// <param name="stream">The stream where to write the file contents.</param>
		/// <param name="token">The cancellation token.</param>
		protected override void ExportCore(Stream stream, CancellationToken token)
		{
			// Create image to export
			ExternalBufferedBitmap newImage = null;
			// ExportCore runs on a background thread, so the copy of Image is made and frozen on
			// the UI thread; Invoke blocks until it exists.
			Application.Current.Dispatcher.Invoke(() =>
			{
				newImage = new ExternalBufferedBitmap(Image);
				newImage.Freeze();
			});
			// The watermark is added before scaling, so it is scaled together with the image.
			var finalImage = AddWatermarkIfNeeded(newImage);
			finalImage = ScaleImageIfNeeded(finalImage);

			var reportBitmap = new SaveReportProgressBitmap(finalImage, 10);
			reportBitmap.ProgressPercentageChanged += ReportBitmap_ProgressPercentageChanged;

			try
			{
				// The finally block detaches the progress handler and disposes the temporary copy
				// even when saving is cancelled or throws.
				SaveAsJpegOrPngToStream(reportBitmap, null, stream, token);
			}
			finally
			{
				reportBitmap.ProgressPercentageChanged -= ReportBitmap_ProgressPercentageChanged;

				// Destroy the temporary image
				newImage.Dispose();
			}
		}

		private void ReportBitmap_ProgressPercentageChanged(SaveReportProgressBitmap sender, SaveReportProgressBitmapProgressEventArgs e)
		{
			// Forwards save progress as export progress to the base class.
			OnExportProgress(new ExportProgressEventArgs(e.Progress));
		}

		/// <summary>
		/// Handle a modification in the collection of detected objects
		/// </summary>
		private void SelectableObjects_CollectionChanged(object s, NotifyCollectionChangedEventArgs a)
		{
			// Update UI properties
			RaisePropertyChanged(nameof(ObjectDetectionToolTip));
			// Both values depend on the collection's count, so any add or remove refreshes them.
			RaisePropertyChanged(nameof(CanSelectObjects));
		}
	}
}
