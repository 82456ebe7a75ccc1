/*
 * Finds objects in a photo in two model passes and turns each one into a mask, an outline geometry
 * and bounds. DetectAsync freezes the bitmap, starts a one-second dispatcher timer and runs
 * PhaseOneObjectInfoDetection as a long-running task. That method downscales the image and runs
 * the ONNX pass in PhaseOneObjectDetection. It then feeds the four outputs to a phase-two head,
 * which fills per-object class and mask buffers, and scores, filters and scales each mask.
 * OnProgress and the timer share currentProgress, the stopwatch and the phase timestamps to raise
 * Progress, and measured phase times become the next run's estimates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.AI;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using SolneVo.Imaging;
using SolneVo.Mathematics;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
	public partial class ObjectDetection
	{
		/// <summary>
		/// Estimated seconds for loading the first model; the timer divides elapsed time by it, and
		/// OnProgress overwrites it with the measured time of each run.
		/// </summary>
		public int PhaseOneLoadEstimatedDuration { get; set; } = 5;

		/// <summary>
		/// Estimated seconds for running the first pass, measured from PhaseOneLoaded to
		/// PhaseOneExecuted and rewritten on every run.
		/// </summary>
		public int PhaseOneEstimatedDuration { get; set; } = 20;

		/// <summary>
		/// Estimated seconds for the phase-two run, measured from PhaseTwoLoaded to
		/// PhaseTwoExecuted.
		/// </summary>
		public int PhaseTwoEstimatedDuration { get; set; } = 20;

		private readonly TaskScheduler scheduler = new OrderedTaskScheduler();

		public event TypedEventHandler<ObjectDetection, ObjectDetectionCompletedEventArgs> Completed;

		public event TypedEventHandler<ObjectDetection, ObjectDetectionProgressEventArgs> Progress;

		public readonly ImageLength ModelSize = new ImageLength(ImageLengthType.WidthAndHeight, 928.0, 608.0, true);

		/// <summary>
		/// Number of object slots allocated for the phase-two output; every slot gets a mask and a
		/// class buffer whether or not it holds an object.
		/// </summary>
		public const int MaxObjs = 150;

		/// <summary>
		/// Number of class logits per object slot; the class buffers are MaxClasses by 1 floats,
		/// and the softmax loop walks this many values.
		/// </summary>
		public const int MaxClasses = 134;

		private string modelDirectory = Path.Combine(DirectoryHelper.ModulesDirectory, "Erase", "Models");

		/// <summary>
		/// Copy of the current run's token, read by PhaseTwoObjectDetectionProgress because that
		/// callback's signature carries no token.
		/// </summary>
		private CancellationToken token;

		/// <summary>
		/// Callback handed to the phase-two inference, stored in a field so the same delegate
		/// instance stays referenced by this object.
		/// </summary>
		private PhaseTwoObjectDetectionProgressDelegate progressDelegate;

		private TimeSpan phaseOneLoadedTime;

		private TimeSpan phaseTwoLoadedTime;

		/// <summary>
		/// Last status passed to OnProgress; TimerPhase2_Tick reads it to pick which progress band
		/// to report.
		/// </summary>
		private ObjectDetectionProgress currentProgress;

		/// <summary>
		/// Restarted at the start of each detection run; OnProgress and the timer read it, so
		/// neither may run before the first run has started.
		/// </summary>
		private Stopwatch stopWatch;

		private DispatcherTimer timerPhase2;

		public double EstimateEpsilon { get; set; } = 0.05;

		public string ModelDirectory
		{
			get
			{
				return modelDirectory;
			}
			set
			{
				modelDirectory = value;
			}
		}

		private void OnProgress(ObjectDetectionProgress status, int step = 0, int stepCount = -1)
		{
			currentProgress = status;
			// Each phase-end status records a timestamp or a measured duration. Ceiling rounds up,
			// so 3.2 seconds of loading becomes an estimate of 4.
			if (status == ObjectDetectionProgress.PhaseOneLoaded)
			{
				phaseOneLoadedTime = stopWatch.Elapsed;
				PhaseOneLoadEstimatedDuration = (int)System.Math.Ceiling(stopWatch.Elapsed.TotalSeconds);
			}
			else if (status == ObjectDetectionProgress.PhaseTwoLoaded)
			{
				phaseTwoLoadedTime = stopWatch.Elapsed;
			}
			else if (status == ObjectDetectionProgress.PhaseOneExecuted)
			{
				PhaseOneEstimatedDuration = (int)System.Math.Ceiling((stopWatch.Elapsed - phaseOneLoadedTime).TotalSeconds);
			}
			else if (status == ObjectDetectionProgress.PhaseTwoExecuted)
			{
				PhaseTwoEstimatedDuration = (int)System.Math.Ceiling((stopWatch.Elapsed - phaseTwoLoadedTime).TotalSeconds);
			}
			// The status's enum value doubles as the progress percentage in the event args.
			Progress?.Invoke(this, new ObjectDetectionProgressEventArgs(status, (int)status, stopWatch.Elapsed));
		}

		/// <summary>
		/// Loads the model afresh on each call and returns the raw outputs, which the caller must
		/// dispose. The buffer must hold 3 bytes per pixel, rows stride bytes apart, and isBgr says
		/// whether blue comes first.
		/// </summary>
		public unsafe IDisposableReadOnlyCollection<DisposableNamedOnnxValue> PhaseOneObjectDetection(int width, int height, IntPtr buffer, int stride, bool isBgr, CancellationToken token = default)
		{
			string modelPath = System.IO.Path.Combine(this.ModelDirectory, "swin_dynamic_quant.onnx");
			if (token.IsCancellationRequested)
			{
				throw new OperationCanceledException(token);
			}
			using (InferenceSession session = new InferenceSession(modelPath))
			{
				OnProgress(ObjectDetectionProgress.PhaseOneLoaded, 0);
				if (token.IsCancellationRequested)
				{
					token.ThrowIfCancellationRequested();
				}
				// Input tensor laid out as batch, channel, row, column with a batch of one.
				DenseTensor<float> tensorY = new DenseTensor<float>(new int[4]
				{
					1,
					3,
					height,
					width
				});
				// Byte offsets of red and blue within a pixel; green is always at offset 1.
				int redShift = isBgr ? 2 : 0;
				int blueShift = isBgr ? 0 : 2;
				float redBias = -123.675f;
				float greenBias = -116.28f;
				float blueBias = -103.53f;
				float redDiv = 0.017124753f;
				float greenDiv = 0.017507004f;
				float blueDiv = 0.017429193f;
				for (int yy = 0; yy < height; yy++)
				{
					byte* p = (byte*)(void*)(buffer + yy * stride);
					for (int xx = 0; xx < width; xx++)
					{
						// Each channel gets its bias added and is then scaled, so a red byte of
						// 200 becomes (200 - 123.675) * 0.017124753, about 1.31.
						tensorY[0, 0, yy, xx] = ((float)(int)p[redShift] + redBias) * redDiv;
						tensorY[0, 1, yy, xx] = ((float)(int)p[1] + greenBias) * greenDiv;
						tensorY[0, 2, yy, xx] = ((float)(int)p[blueShift] + blueBias) * blueDiv;
						p += 3;
					}
				}
				List <NamedOnnxValue> inputs = new List <NamedOnnxValue> ();
				inputs.Add(NamedOnnxValue.CreateFromTensor <float> ("input.1", tensorY));
				IDisposableReadOnlyCollection <DisposableNamedOnnxValue> result = session.Run(inputs);
				OnProgress(ObjectDetectionProgress.PhaseOneExecuted, 0);
				return result;
			}
		}

		/// <summary>
		/// Traces the mask's edges into a path, optionally simplifies it with the given tolerance,
		/// then clips it to the mask bounds and scales it to target pixels. If fitting throws or
		/// yields no figures, the traced path is kept, and an epsilon of 0 or less skips fitting.
		/// </summary>
		private static Geometry MaskToGeometry(IppImage mask, double scaleX, double scaleY, double epsilon = 1.0)
		{
			PathGeometry geometry = new StructuredEdgeDetector().MaskToGeometry(mask.Buffer, mask.Stride, mask.Width, mask.Height);
			if (epsilon > 0.0)
			{
				try
				{
					PathGeometry fitted = new GeometryFitter(geometry).Fit(epsilon);
					if (fitted.Figures.Count > 0)
					{
						geometry = fitted;
					}
				}
				catch (Exception)
				{
				}
			}
			geometry = Geometry.Combine(geometry, new RectangleGeometry(mask.Bounds.AsRect()), GeometryCombineMode.Intersect, new ScaleTransform(scaleX, scaleY));
			// Frozen so the geometry built on the worker thread can be read from the UI thread.
			geometry.Freeze();
			return geometry;
		}

		/// <summary>
		/// Besides the two named types, every type at or after WallBrick in enum order counts as
		/// ignored.
		/// </summary>
		public static bool IsIgnored(DetectedObjectType type)
		{
			switch (type)
			{
				case DetectedObjectType.PottedPlant:
				case DetectedObjectType.DiningTable:
					return true;
				default:
					return type >= DetectedObjectType.WallBrick;
			}
		}

		public static bool IsAccessory(DetectedObjectType type)
		{
			switch (type)
			{
				case DetectedObjectType.Bicycle:
				case DetectedObjectType.Motorcycle:
				case DetectedObjectType.Backpack:
				case DetectedObjectType.Umbrella:
				case DetectedObjectType.Handbag:
				case DetectedObjectType.Tie:
				case DetectedObjectType.Suitcase:
				case DetectedObjectType.Frisbee:
				case DetectedObjectType.Skis:
				case DetectedObjectType.Snowboard:
				case DetectedObjectType.SportsBall:
				case DetectedObjectType.Kite:
				case DetectedObjectType.BaseballBat:
				case DetectedObjectType.BaseballGlove:
				case DetectedObjectType.Skateboard:
				case DetectedObjectType.Surfboard:
				case DetectedObjectType.TennisRacket:
				case DetectedObjectType.Bottle:
				case DetectedObjectType.Wineglass:
				case DetectedObjectType.Cup:
				case DetectedObjectType.Fork:
				case DetectedObjectType.Knife:
				case DetectedObjectType.Spoon:
				case DetectedObjectType.Bowl:
				case DetectedObjectType.Banana:
				case DetectedObjectType.Apple:
				case DetectedObjectType.Sandwich:
				case DetectedObjectType.Orange:
				case DetectedObjectType.Broccoli:
				case DetectedObjectType.Carrot:
				case DetectedObjectType.HotDog:
				case DetectedObjectType.Pizza:
				case DetectedObjectType.Donut:
				case DetectedObjectType.Cake:
				case DetectedObjectType.Chair:
				case DetectedObjectType.Mouse:
				case DetectedObjectType.Remote:
				case DetectedObjectType.Keyboard:
				case DetectedObjectType.Cellphone:
				case DetectedObjectType.Book:
				case DetectedObjectType.Scissors:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns the smallest rectangle holding every nonzero pixel. For example, nonzero pixels
		/// at (2,1) and (5,3) give x 2, y 1, width 4 and height 3; an all-zero mask gives
		/// Int32Rect.Empty.
		/// </summary>
		public static unsafe Int32Rect GetMaskBBox(IppImage mask)
		{
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;
			for (int i = 0; i < mask.Height; i++)
			{
				byte* pLine = (byte*)(void*)mask[i];
				bool hasObject = false;
				for (int j = 0; j < mask.Width; j++)
				{
					if (pLine[j] > 0)
					{
						minX = ((j < minX) ? j : minX);
						maxX = ((j > maxX) ? j : maxX);
						hasObject = true;
					}
				}
				if (hasObject)
				{
					minY = ((i < minY) ? i : minY);
					maxY = ((i > maxY) ? i : maxY);
				}
			}
			Int32Rect bbox;
			if (minX != int.MaxValue)
			{
				bbox = new Int32Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
			}
			else
			{
				bbox = Int32Rect.Empty;
			}
			return bbox;
		}

		/// <summary>
		/// Callback for the phase-two run. It forwards a status only when step equals stepCount,
		/// casting it by numeric value, and answers 1 when cancellation is requested, 0 otherwise.
		/// </summary>
		private int PhaseTwoObjectDetectionProgress(PhaseTwoObjectDetectionProgress status, int step, int stepCount)
		{
			if (step == stepCount)
			{
				OnProgress((ObjectDetectionProgress)status, step, stepCount);
			}
			if (token.IsCancellationRequested)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Runs both passes on a downscaled copy of source and returns one ObjectInfo per kept
		/// object, in source pixel coordinates. Objects are dropped when ignored, below threshold,
		/// or left with an empty mask after cropping.
		/// </summary>
		private unsafe List<ObjectInfo> PhaseOneObjectInfoDetection(ExternalBufferedBitmap source, double threshold, bool reverseMasking = true, CancellationToken token = default)
		{
			List<ObjectInfo> result;
			try
			{
				stopWatch = Stopwatch.StartNew();
				result = new List<ObjectInfo>();
				OnProgress(ObjectDetectionProgress.Started);

				// thumbCrop is later used to crop every mask back to that region of the thumbnail
				// before scaling to the source size.
				BitmapSource thumb = ResizeImage(source, out var thumbCrop);

				thumb.TryGetBuffer(out var buffer, out var stride);
				IDisposableReadOnlyCollection<DisposableNamedOnnxValue> session = PhaseOneObjectDetection(thumb.PixelWidth, thumb.PixelHeight, buffer, stride, thumb.Format.IsBgr(), token);
				if (session == null)
				{
					return result;
				}

				// Outputs are read by position: masks, classes, boxes, then scores. Each is copied
				// into a managed array before the collection is disposed.
				DisposableNamedOnnxValue[] resultArr = session.ToArray();
				Tensor<float> tensor_pred_mask = resultArr[0].Value as Tensor<float>;
				Tensor<float> tensor_pred_class = resultArr[1].Value as Tensor<float>;
				Tensor<float> tensor_pred_boxes = resultArr[2].Value as Tensor<float>;
				Tensor<float> tensor_pred_scores = resultArr[3].Value as Tensor<float>;
				// Dimensions 2 and 3 of the mask output are passed to phase two as its query and
				// dims counts.
				int num_of_query = tensor_pred_mask.Dimensions[2];
				int num_of_dims = tensor_pred_mask.Dimensions[3];
				float[] tpm = tensor_pred_mask.ToArray();
				tensor_pred_mask = null;
				float[] tpc = tensor_pred_class.ToArray();
				tensor_pred_class = null;
				float[] tpb = tensor_pred_boxes.ToArray();
				tensor_pred_boxes = null;
				float[] tps = tensor_pred_scores.ToArray();
				session.Dispose();
				bool isVertPhoto = (source.PixelHeight > source.PixelWidth);
				IppImage[] outMask = new IppImage[MaxObjs];
				IppImage[] objectClasses = new IppImage[MaxObjs];
				for (int i = 0; i < MaxObjs; i++)
				{
					// With reverseMasking the masks are allocated at thumbnail size; otherwise
					// they use the query-by-dims size and are resized later.
					outMask[i] = new IppImage(reverseMasking ? thumb.PixelWidth : num_of_dims, reverseMasking ? thumb.PixelHeight : num_of_query, IppFormat.Format8u_C1);
					objectClasses[i] = new IppImage(MaxClasses, 1, IppFormat.Format32f_C1);
				}
				// Portrait sources (height greater than width) load the "_h" head file, all others
				// the "_w" one.
				string modelPath = Path.Combine(ModelDirectory, isVertPhoto ? "sem_seg_head_h.pt" : "sem_seg_head_w.pt");
				PhaseTwoObjectDetection inference = new PhaseTwoObjectDetection(modelPath);
				progressDelegate = PhaseTwoObjectDetectionProgress;
				this.token = token;
				inference.SetProgressCallback(progressDelegate);
				inference.Load();
				// Execute writes each slot's class logits and mask into the preallocated buffers,
				// all masks sharing the first mask's stride.
				inference.Execute(num_of_query, num_of_dims, tpm, tpc, tpb, tps, objectClasses.Select((IppImage p) => p.Buffer).ToArray(), outMask.Select((IppImage p) => p.Buffer).ToArray(), thumb.PixelWidth, thumb.PixelHeight, outMask[0].Stride);
				inference.Unload();

				// The progress callback only signals cancellation to the inference, so the token
				// is checked again here.
				token.ThrowIfCancellationRequested();
				int[] maxClassIdx = new int[MaxObjs];
				double[] confScores = new double[MaxObjs];
				string desktopPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "ObjDetMasks");
				for (int i2 = 0; i2 < MaxObjs; i2++)
				{
					float* pClasses = (float*)(void*)objectClasses[i2].Buffer;
					// Softmax over the class logits for one object: maxXp tracks the largest
					// exponential and sumXp accumulates the total, so maxXp / sumXp is the winning
					// class's probability. For example, logits 2, 0 and 0
					// give e^2 / (e^2 + 2), about 0.79.
					double maxXp = System.Math.Exp(pClasses[0]);
					int maxClazz = 0;
					double sumXp = maxXp;
					for (int j2 = 1; j2 < MaxClasses; j2++)
					{
						double xp = System.Math.Exp(pClasses[j2]);
						if (xp > maxXp)
						{
							maxXp = xp;
							maxClazz = j2;
						}
						sumXp += xp;
					}
					if (sumXp > 9.999999974752427E-07)
					{
						maxXp /= sumXp;
					}
					maxClassIdx[i2] = maxClazz;
					confScores[i2] = maxXp;
					// When a folder named ObjDetMasks exists on the Desktop, every slot's mask is
					// saved there, named by slot, class and confidence.
					if (Directory.Exists(desktopPath))
					{
						outMask[i2].SavePng(System.IO.Path.Combine(desktopPath, $"mask_{i2:###}_{((DetectedObjectType)maxClazz).ToString()}_{confScores[i2]:p0}.png"), default(Int32Rect));
					}
					// Below-threshold or ignored slots lose their mask here; class buffers are
					// disposed for every slot.
					if (IsIgnored((DetectedObjectType)maxClazz) || maxXp < threshold)
					{
						outMask[i2].Dispose();
						outMask[i2] = null;
					}
					objectClasses[i2].Dispose();
				}

				for (int i = 0; i < MaxObjs; i++)
				{
					// Only surviving masks reach the cropping, bounds and scaling steps.
					if (!(outMask[i] == null))
					{
						if (!reverseMasking)
						{
							outMask[i] = IppImage.ResizeLinear(outMask[i], thumb.Size());
						}
						outMask[i] = IppImage.Crop(outMask[i], thumbCrop);
						Int32Rect maskBBox = GetMaskBBox(outMask[i]);
						if (!maskBBox.HasArea)
						{
							outMask[i].Dispose();
							continue;
						}
						Int32Thickness padding = new Int32Thickness(1);

						Int32Thickness paddingTemp = default;
						// The box grows by one pixel on each side, clamped to the mask bounds.
						maskBBox = maskBBox.SafeInflate(padding, outMask[i].Bounds, out paddingTemp);

						Rect scaledRect = maskBBox.AsRect();
						// Mask-to-source ratios, for example 4000 / 928 gives about 4.31, used to
						// scale both the box and the geometry.
						double scaleX = (double)source.PixelWidth / (double)outMask[i].Width;
						double scaleY = (double)source.PixelHeight / (double)outMask[i].Height;
						scaledRect.Scale(scaleX, scaleY);
						// Rounded outward and clipped to the source, so a box at the image edge
						// never extends past it.
						Int32Rect scaledBBox = scaledRect.AsInt32RectRoundOut().Intersect(source.Bounds());
						if (!scaledBBox.HasArea)
						{
							outMask[i].Dispose();
							continue;
						}

						IppImage scaledOutMask = outMask[i];
						// Fitting tolerance is 1 pixel for reverse masking; 0 skips fitting
						// entirely.
						Geometry objGeo = MaskToGeometry(scaledOutMask, scaleX, scaleY, reverseMasking ? 1 : 0);

						// The border band is about five mask pixels in source pixels: with scaleX
						// 4.2, move is 5 * 4.2 = 21 rounded up to 21, and the square dilation mask
						// is 43 wide.
						int move = (int)System.Math.Ceiling((5.0 * scaleX));
						int dilMargin = move * 2 + 1;

						Int32Thickness borderThickness = default;
						// SafeInflate reports how far each side could grow inside the source, and
						// that clamped thickness is what the box is inflated by.
						scaledBBox.SafeInflate(new Int32Thickness(move), source.Bounds(), out borderThickness);
						scaledBBox = scaledBBox.Inflate(borderThickness);

						// The mask is resized to full source size, then only the inflated box is
						// cut out and copied into memory.
						IppMemoryBitmap objectMask = new IppMemoryBitmap(new CroppedBitmap(new ResizedBitmap(new IppImageBitmap(scaledOutMask), source.PixelWidth, source.PixelHeight), scaledBBox));
						outMask[i].Dispose();
						outMask[i] = null;

						using (IppImage temp = new IppImage(objectMask.PixelWidth, objectMask.PixelHeight, IppFormat.Format8u_C1))
						{
							byte[,] dilationMask = BrushBuilder.CreateSquareMask(dilMargin);
							// temp gets the mask dilated by the square element, with edge pixels
							// replicated past the border.
							IPP.DilateBorder_8u_C1R(objectMask.Buffer, objectMask.Stride, temp, temp.Stride, objectMask.Bounds(), dilationMask, new Int32Size(dilMargin, dilMargin), IppiBorderType.Replicate, 0);

							// Zeroing temp wherever the object is leaves only the ring around it;
							// the next call writes 1 into the object mask on that ring, so object
							// pixels keep their values and the band around them becomes 1.
							IPP.Set_8u_C1MR(0, temp, temp.Stride, temp.Bounds, objectMask.Buffer, objectMask.Stride);
							IPP.Set_8u_C1MR(1, objectMask.Buffer, objectMask.Stride, objectMask.Bounds(), temp, temp.Stride);
						}

						objectMask.Freeze();
						result.Add(new ObjectInfo
						{
							Bounds = scaledBBox,
							Mask = objectMask,
							Score = confScores[i],
							ObjectType = (DetectedObjectType)maxClassIdx[i],
							Geometry = objGeo
						});
					}
				}
				if (thumb is IDisposable disposable)
				{
					disposable.Dispose();
				}
				// Ended is reported only on success; the finally block still stops the stopwatch
				// on failure or cancellation.
				OnProgress(ObjectDetectionProgress.Ended);

				return result;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				stopWatch.Stop();
			}
		}

		/// <summary>
		/// Runs once a second on the UI thread and maps elapsed time into fixed bands: 1 to 12
		/// while loading, 13 to 48 during the first pass, 55 to 96 during phase two. The ratio is
		/// capped at 0.95, so 2 of 5 estimated seconds gives 1 + 11 * 0.4 = 5.4, rounded to 5, and
		/// the band's top is never reached.
		/// </summary>
		private void TimerPhase2_Tick(object sender, EventArgs e)
		{
			if (currentProgress == ObjectDetectionProgress.Started)
			{
				double ratio = stopWatch.Elapsed.TotalSeconds / PhaseOneLoadEstimatedDuration;
				ratio = System.Math.Min(ratio, 0.95);
				int value = (int)System.Math.Round(1.0 + 11.0 * ratio);
				Progress?.Invoke(this, new ObjectDetectionProgressEventArgs(ObjectDetectionProgress.PhaseOneExecuting, value, stopWatch.Elapsed));
				return;
			}
			if (currentProgress == ObjectDetectionProgress.PhaseOneLoaded)
			{
				double ratio = (stopWatch.Elapsed - phaseOneLoadedTime).TotalSeconds / PhaseOneEstimatedDuration;
				ratio = System.Math.Min(ratio, 0.95);
				int value = (int)System.Math.Round(13.0 + 35.0 * ratio);
				Progress?.Invoke(this, new ObjectDetectionProgressEventArgs(ObjectDetectionProgress.PhaseOneExecuting, value, stopWatch.Elapsed));
				return;
			}
			if (currentProgress == ObjectDetectionProgress.PhaseTwoLoaded)
			{
				double ratio = (stopWatch.Elapsed - phaseTwoLoadedTime).TotalSeconds / PhaseTwoEstimatedDuration;
				ratio = System.Math.Min(ratio, 0.95);
				int value = (int)System.Math.Round(55.0 + 41.0 * ratio);
				Progress?.Invoke(this, new ObjectDetectionProgressEventArgs(ObjectDetectionProgress.PhaseOneExecuting, value, stopWatch.Elapsed));
			}
		}

		/// <summary>
		/// Raises Completed from a continuation on the synchronization context current at the call,
		/// so it must be called from a thread that has one, usually the UI thread.
		/// </summary>
		public void DetectAsync(WriteableBitmap source, double threshold, object userState, CancellationToken token)
		{
			// Frozen copy of the bitmap so the worker thread can read it.
			ExternalBufferedBitmap frozenSource = new ExternalBufferedBitmap(source);
			frozenSource.Freeze();
			Task.Factory.StartNew(() =>
			{
				// The timer is created through the application dispatcher so its ticks run on the
				// UI thread.
				Application.Current.Dispatcher.Invoke(delegate
				{
					timerPhase2 = new DispatcherTimer();
					timerPhase2.Interval = TimeSpan.FromSeconds(1.0);
					timerPhase2.Tick += TimerPhase2_Tick;
					timerPhase2.Start();
				});
				return PhaseOneObjectInfoDetection(frozenSource, threshold, true, token);
			}, token, TaskCreationOptions.LongRunning, scheduler).ContinueWith(delegate(Task<List<ObjectInfo>> antecedant)
			{
				// The timer may be null if the task was cancelled before its body ran.
				if (timerPhase2 != null)
				{
					timerPhase2.Tick -= TimerPhase2_Tick;
					timerPhase2.Stop();
				}

				// Faults take precedence; a token cancelled after a successful run still reports
				// cancellation and no result.
				if (antecedant.IsFaulted)
				{
					Completed?.Invoke(this, new ObjectDetectionCompletedEventArgs(null, antecedant.Exception, cancelled: false, userState));
				}
				else if (antecedant.IsCanceled || token.IsCancellationRequested)
				{
					Completed?.Invoke(this, new ObjectDetectionCompletedEventArgs(null, null, cancelled: true, userState));
				}
				else
				{
					Completed?.Invoke(this, new ObjectDetectionCompletedEventArgs(antecedant.Result, null, cancelled: false, userState));
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}
