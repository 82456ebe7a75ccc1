/*
 * Models a photomontage as a tree of document nodes whose first child is the page, and turns that
 * page into bitmaps and saved files. Saving writes an Open Packaging package to a temporary file
 * next to the target and then swaps it in. The package holds the node tree as XAML in content.xml
 * and a JPEG thumbnail made by the same render path as GenerateBitmap. As a template, it also
 * copies every referenced media file into the package and rewrites node types and paths to point
 * there. PolygonGeometrySource builds closed regular-polygon and star outlines inside a given
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using EventArgs = System.EventArgs;
using Path = System.IO.Path;
using Size = System.Windows.Size;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

public class PhotomontageDocument : PhotoStudioDocument
{
	/// <summary>
	/// Set once in the static constructor and stamped onto RootNode on every save.
	/// </summary>
	private static readonly Version _currentVersion;

	/// <summary>
	/// Held only until CreateDefaultView passes it, with _thumb, to the view model.
	/// </summary>
	private BitmapSource _source;

	private BitmapSource _thumb;

	public static Version CurrentVersion
	{
		get
		{
			return _currentVersion;
		}
	}

	public RootDocumentNode RootNode { get; private set; }

	public PhotomontageDocument(IDesignerContext designerContext, string fileName)
		: base(designerContext, fileName)
	{
	}

	public PhotomontageDocument(IDesignerContext designerContext, BitmapSource source, BitmapSource thumb, string fileName)
		: base(designerContext, fileName)
	{
		_source = source;
		_thumb = thumb;
	}

	public override IDocumentView CreateDefaultView()
	{
		PhotomontageView photomontageView = new PhotomontageView(new PhotomontageViewModel(this, _source, _thumb));
		// Drops the document's references once the view model owns the bitmaps, so a second call
		// builds a view model with null bitmaps.
		_source = (_thumb = null);
		return photomontageView;
	}

	/// <summary>
	/// Replaces any existing tree with a root, then one white page of width by height, then one
	/// memory image filling that page. The page is Children[0], which GenerateBitmap and
	/// GenerateBitmapAndThumb cast to PageDocumentNode.
	/// </summary>
	internal void GenerateDefaultTemplate(int width, int height)
	{
		RootNode = DocumentNodeFactory.CreateInstance<RootDocumentNode>();
		RootNode.TemplateId = TemplateDataItem.SpecialID;
		PageDocumentNode pageDocumentNode = DocumentNodeFactory.CreateInstance<PageDocumentNode>();
		RootNode.Children.Add(pageDocumentNode);
		pageDocumentNode.Background = Brushes.White;
		pageDocumentNode.Width = width;
		pageDocumentNode.Height = height;
		MemoryImageDocumentNode memoryImageDocumentNode = DocumentNodeFactory.CreateInstance<MemoryImageDocumentNode>();
		pageDocumentNode.Children.Add(memoryImageDocumentNode);
		memoryImageDocumentNode.Path = ImageDocumentNode.MainImage;
		memoryImageDocumentNode.Width = width;
		memoryImageDocumentNode.Height = height;
	}

	/// <summary>
	/// A new montage gets the default template, its page the size of the photo.
	/// </summary>
	internal void InitializeSize(int width, int height)
	{
		GenerateDefaultTemplate(width, height);
	}

	public override bool Save()
	{
		return SaveDocument(base.Path, saveAsTemplate: false);
	}

	public bool SaveAsTemplate(string fileName)
	{
		return SaveDocument(fileName, saveAsTemplate: true);
	}

	/// <summary>
	/// Handlers of OnSaving can cancel before anything is written. A read-only target throws before
	/// the temporary file exists. If writing throws, the finally block still deletes the temporary
	/// file and reports an unsaved result to the container, and the exception skips the clean-state
	/// steps at the end.
	/// </summary>
	private bool SaveDocument(string fileName, bool saveAsTemplate)
	{
		CancelEventArgs cancelEventArgs = new CancelEventArgs(false);
		OnSaving(cancelEventArgs);
		if (cancelEventArgs.Cancel)
		{
			return false;
		}
		bool saved = false;
		// For example, "a.pmt" is first written as "a.pmt.temporary", so an existing "a.pmt" stays
		// intact until the new content is complete.
		string tempFileName = fileName + ".temporary";
		if (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
		{
			throw new UnauthorizedAccessException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Document is readonly", fileName));
		}
		try
		{
			DirectoryInfo directory = new FileInfo(tempFileName).Directory;
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(tempFileName)))
			{
				directory.Create();
			}
			using Stream stream = new FileStream(tempFileName, FileMode.Create);
			if (saveAsTemplate)
			{
				SaveCoreAsTemplate(stream);
			}
			else
			{
				SaveCore(stream);
			}
			saved = true;
		}
		finally
		{
			if (base.Container != null)
			{
				base.Container.BeginDocumentSave(this);
			}
			try
			{
				// On success the old file is deleted and the temporary file renamed over it,
				// keeping the old file's creation time. An IOException during deletion is
				// swallowed, and the move is attempted anyway.
				if (saved)
				{
					bool hadExistingFile = false;
					DateTime creationTime = DateTime.Now;
					try
					{
						if (File.Exists(fileName))
						{
							creationTime = File.GetCreationTime(fileName);
							hadExistingFile = true;
							File.SetAttributes(fileName, FileAttributes.Normal);
							File.Delete(fileName);
						}
					}
					catch (IOException)
					{
					}
					File.Move(tempFileName, fileName);
					if (hadExistingFile)
					{
						File.SetCreationTime(fileName, creationTime);
					}
				}
				else if (File.Exists(tempFileName))
				{
					File.Delete(tempFileName);
				}
			}
			finally
			{
				// Runs whether or not the swap succeeded, so every BeginDocumentSave is paired
				// with DocumentSaveCompleted.
				if (base.Container != null)
				{
					base.Container.DocumentSaveCompleted(this, saved);
				}
			}
		}
		// Reached only after a successful write. It clears the source and undo dirty state, raises
		// Saved, then raises IsDirtyChanged so bindings reread the dirty flag.
		base.SourceIsDirty = false;
		UndoService.SetClean();
		OnSaved(EventArgs.Empty);
		_modulesCleaned = true;
		OnIsDirtyChanged(EventArgs.Empty);
		return !cancelEventArgs.Cancel;
	}

	protected override void SaveCore(Stream stream)
	{
		SaveCore(stream, saveAsTemplate: false);
	}

	private void SaveCoreAsTemplate(Stream stream)
	{
		SaveCore(stream, saveAsTemplate: true);
	}

	/// <summary>
	/// The first part created under a given name wins. A later file with the same name keeps the
	/// earlier part's bytes.
	/// </summary>
	private void AddFileToPackageIfNotExists(Package package, string fileName, string partType, byte[] bytes)
	{
		Uri uri = PackUriHelper.CreatePartUri(new Uri(fileName, UriKind.Relative));
		if (package.PartExists(uri))
		{
			return;
		}
		PackagePart packagePart = package.CreatePart(uri, partType);
		using Stream stream = packagePart.GetStream();
		stream.Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Opens the source package read-only for each call. If the target already has the part, or the
	/// source lacks it, the call does nothing.
	/// </summary>
	private void CopyPartIfNotExists(Package package, string sourcePackageName, Uri partUri)
	{
		if (package.PartExists(partUri))
		{
			return;
		}
		using Package sourcePackage = Package.Open(sourcePackageName, FileMode.Open, FileAccess.Read);
		if (!sourcePackage.PartExists(partUri))
		{
			return;
		}
		PackagePart part = sourcePackage.GetPart(partUri);
		PackagePart packagePart = package.CreatePart(partUri, part.ContentType);
		using Stream sourceStream = part.GetStream(FileMode.Open, FileAccess.Read);
		using Stream targetStream = packagePart.GetStream();
		sourceStream.CopyTo(targetStream);
	}

	private void SaveCore(Stream stream, bool saveAsTemplate)
	{
		Dictionary<string, string> packagePaths = new Dictionary<string, string>();
		using Package package = Package.Open(stream, FileMode.Create);
		// Template mode makes the package self-contained. Embedded nodes have their parts copied
		// from their own packages. Metafile and image nodes have their files read from the search
		// paths. Memory images are read from their Path. packagePaths records each original Path
		// with its "package:" form, for rewriting the XAML below.
		if (saveAsTemplate)
		{
			IEnumerable<MediaDocumentNode> mediaNodes = from e in RootNode.GetDescendants()
				where e is MediaDocumentNode
				select (e as MediaDocumentNode);
			foreach (MediaDocumentNode item in mediaNodes)
			{
				if (item is EmbeddedImageDocumentNode embeddedImageDocumentNode)
				{
					CopyPartIfNotExists(package, embeddedImageDocumentNode.PackageFullName, embeddedImageDocumentNode.PartUri);
				}
				else if (item is EmbeddedMetafileDocumentNode embeddedMetafileDocumentNode)
				{
					CopyPartIfNotExists(package, embeddedMetafileDocumentNode.PackageFullName, embeddedMetafileDocumentNode.PartUri);
				}
				else
				{
					if (!(item is MemoryImageDocumentNode memoryImageDocumentNode))
					{
						if (item is MetafileDocumentNode)
						{
							string fullPath = DataItem.GetFullPath(item.Path, MetafileDataItem.SearchPaths);
							// For example, a node Path ending in "star.png.link" is stored as part
							// "star.png" and referenced as "package:star.png".
							string partName = System.IO.Path.GetFileName(item.Path).Replace(".link", "");
							// A second node with the same path maps to the same package entry.
							packagePaths[item.Path] = "package:" + partName;
							AddFileToPackageIfNotExists(package, partName, "image/svg+xml", File.ReadAllBytes(fullPath));
						}
						else
						{
							if (!(item is ImageDocumentNode))
							{
								// Media nodes of any other kind are left as they are in the
								// template.
								continue;
							}
							string fullPath = DataItem.GetFullPath(item.Path, PropDataItem.SearchPaths);
							string partName = System.IO.Path.GetFileName(item.Path).Replace(".link", "");
							packagePaths[item.Path] = "package:" + partName;
							// Any extension other than png is labelled image/jpeg.
							AddFileToPackageIfNotExists(package, partName, fullPath.IsMatchExtension("png") ? "image/png" : "image/jpeg", File.ReadAllBytes(fullPath));
						}
						continue;
					}
					string path = memoryImageDocumentNode.Path;
					if (path != null)
					{
						string fileName = System.IO.Path.GetFileName(path);
						packagePaths[memoryImageDocumentNode.Path] = "package:" + fileName;
						AddFileToPackageIfNotExists(package, fileName, path.IsMatchExtension("png") ? "image/png" : "image/jpeg", File.ReadAllBytes(path));
					}
				}
			}
		}
		Uri uri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
		using (Stream contentStream = package.CreatePart(uri, "text/xml").GetStream())
		{
			RootNode.Version = CurrentVersion;
			string xaml = XamlWriter.Save(RootNode);
			if (saveAsTemplate)
			{
				// The substring "ImageDocumentNode" also occurs inside "EmbeddedImageDocumentNode"
				// and "MemoryImageDocumentNode", and "MetafileDocumentNode" inside
				// "EmbeddedMetafileDocumentNode". Those names are first swapped for random GUID
				// strings so the generic replacements cannot turn them into
				// "EmbeddedEmbeddedImageDocumentNode". They are restored afterwards, with memory
				// images also becoming embedded images.
				string embeddedImagePlaceholder = Guid.NewGuid().ToString();
				string embeddedMetafilePlaceholder = Guid.NewGuid().ToString();
				string memoryImagePlaceholder = Guid.NewGuid().ToString();
				xaml = xaml.Replace("EmbeddedImageDocumentNode", embeddedImagePlaceholder);
				xaml = xaml.Replace("EmbeddedMetafileDocumentNode", embeddedMetafilePlaceholder);
				xaml = xaml.Replace("MemoryImageDocumentNode", memoryImagePlaceholder);
				xaml = xaml.Replace("ImageDocumentNode", "EmbeddedImageDocumentNode");
				xaml = xaml.Replace("MetafileDocumentNode", "EmbeddedMetafileDocumentNode");
				xaml = xaml.Replace(memoryImagePlaceholder, "EmbeddedImageDocumentNode");
				xaml = xaml.Replace(embeddedImagePlaceholder, "EmbeddedImageDocumentNode");
				xaml = xaml.Replace(embeddedMetafilePlaceholder, "EmbeddedMetafileDocumentNode");
				foreach (KeyValuePair<string, string> packagePath in packagePaths)
				{
					// Only attributes written exactly as Path="original" are rewritten, which
					// points each converted node at its package part.
					xaml = xaml.Replace("Path=\"" + packagePath.Key + "\"", "Path=\"" + packagePath.Value + "\"");
				}
			}
			using StreamWriter streamWriter = new StreamWriter(contentStream);
			streamWriter.Write(xaml);
		}
		// Rendered with the page's long edge at 256 and embedded images loaded at a long edge of
		// 512.
		BitmapSource thumbnail = GenerateBitmap(new ImageLength(ImageLengthType.LongEdge, 256.0), new ImageLength(ImageLengthType.LongEdge, 512.0));
		if (thumbnail != null)
		{
			uri = PackUriHelper.CreatePartUri(new Uri("main_thumbnail.jpg", UriKind.Relative));
			using Stream thumbnailStream = package.CreatePart(uri, "image/jpeg").GetStream();
			// An encoding failure is swallowed, leaving the thumbnail part created but possibly
			// empty, and the save still succeeds.
			try
			{
				JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
				WriteableBitmap writeableThumbnail = new WriteableBitmap(thumbnail);
				jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(writeableThumbnail));
				jpegBitmapEncoder.Save(thumbnailStream);
			}
			catch (Exception)
			{
			}
		}
	}

	public BitmapSource GenerateBitmap(ImageLength documentSize, ImageLength embeddedImagesSize)
	{
		PageDocumentNode pageDocumentNode = (PageDocumentNode)RootNode.Children[0];
		FixedDocumentLoader fixedDocumentLoader = new FixedDocumentLoader();
		// The node tree is turned into a fresh canvas. Embedded images are loaded at
		// embeddedImagesSize before rendering.
		FrameworkElement frameworkElement = pageDocumentNode.ConvertToUIElement(fixedDocumentLoader) as Canvas;
		fixedDocumentLoader.Load(embeddedImagesSize);
		BitmapSource bitmapSource = Render(frameworkElement, documentSize);
		bitmapSource.Freeze();
		// A transparent page background keeps alpha as Bgra32. Any other background drops alpha to
		// Rgb24.
		IppFormatConvertedBitmap ippFormatConvertedBitmap = new IppFormatConvertedBitmap(bitmapSource, pageDocumentNode.Background.IsTransparent() ? PixelFormats.Bgra32 : PixelFormats.Rgb24);
		ippFormatConvertedBitmap.Freeze();
		return ippFormatConvertedBitmap;
	}

	public BitmapSource GenerateBitmapAndThumb(ImageLength documentSize, ImageLength embeddedImagesSize, ImageLength thumbSize, out ThumbnailBitmap thumb, bool drawWatermark = false)
	{
		PageDocumentNode pageDocumentNode = (PageDocumentNode)RootNode.Children[0];
		FixedDocumentLoader fixedDocumentLoader = new FixedDocumentLoader();
		FrameworkElement frameworkElement = pageDocumentNode.ConvertToUIElement(fixedDocumentLoader) as Canvas;
		fixedDocumentLoader.Load(embeddedImagesSize);
		if (drawWatermark)
		{
			// The watermark is tiled at its own pixel size from the canvas origin. It is added as
			// the last child so it draws over all page content.
			BitmapImage watermark = new BitmapImage(UriHelper.MakePackUri("Resources/watermark.png", Assembly.GetEntryAssembly()));
			ImageBrush watermarkBrush = new ImageBrush(watermark)
			{
				TileMode = TileMode.Tile,
				ViewportUnits = BrushMappingMode.Absolute
			};
			watermarkBrush.Viewport = new Rect(0.0, 0.0, watermark.PixelWidth, watermark.PixelHeight);
			Rectangle element = new Rectangle
			{
				Fill = watermarkBrush,
				Width = frameworkElement.Width,
				Height = frameworkElement.Height
			};
			((Panel)frameworkElement).Children.Add(element);
		}
		BitmapSource bitmapSource = Render(frameworkElement, documentSize);
		// The same canvas is rendered twice. Render detaches it from any Viewbox each time, so the
		// second pass can re-parent it.
		BitmapSource thumbnailSource = Render(frameworkElement, thumbSize);
		bitmapSource.Freeze();
		bitmapSource = new IppFormatConvertedBitmap(bitmapSource, pageDocumentNode.Background.IsTransparent() ? PixelFormats.Bgra32 : PixelFormats.Rgb24);
		bitmapSource.Freeze();
		thumbnailSource.Freeze();
		thumbnailSource = new IppFormatConvertedBitmap(thumbnailSource, pageDocumentNode.Background.IsTransparent() ? PixelFormats.Bgra32 : PixelFormats.Rgb24);
		thumbnailSource.Freeze();
		// The thumbnail carries the main bitmap's pixel size, so consumers know the full
		// resolution it stands for.
		thumb = new ThumbnailBitmap(thumbnailSource, bitmapSource.PixelWidth, bitmapSource.PixelHeight, 96.0, 96.0);
		return bitmapSource;
	}

	public BitmapSource Render(FrameworkElement canvas, ImageLength documentSize)
	{
		// Canvas size is rounded to whole pixels and kept at least 1, so a width of 0.4 becomes 1
		// and the bitmap is never zero-sized.
		int canvasWidth = (int)Math.Max(1.0, Math.Round(canvas.Width));
		int canvasHeight = (int)Math.Max(1.0, Math.Round(canvas.Height));
		documentSize.ComputeSize(canvasWidth, canvasHeight, out var width, out var height);
		// When the target size differs from the canvas size, a Viewbox scales the canvas with
		// high-quality sampling. Otherwise the canvas is laid out and rendered directly at 96 DPI.
		if (canvasWidth != width || canvasHeight != height)
		{
			Viewbox viewbox = new Viewbox();
			viewbox.Child = canvas;
			RenderTargetBitmap scaledBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Default);
			RenderOptions.SetBitmapScalingMode(viewbox, BitmapScalingMode.HighQuality);
			viewbox.Measure(new Size(width, height));
			viewbox.Arrange(new Rect(0.0, 0.0, width, height));
			scaledBitmap.Render(viewbox);
			scaledBitmap.Freeze();
			// A WPF element can have only one parent. Detaching lets the caller render or reuse
			// the same canvas again.
			viewbox.Child = null;
			return scaledBitmap;
		}
		RenderTargetBitmap canvasBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Default);
		canvas.Measure(new Size(width, height));
		canvas.Arrange(new Rect(0.0, 0.0, width, height));
		canvasBitmap.Render(canvas);
		canvasBitmap.Freeze();
		return canvasBitmap;
	}

	static PhotomontageDocument()
	{
		_currentVersion = new Version("1.0.0.0");
	}
}

public static class PolygonGeometrySource
{
	/// <summary>
	/// Maps a clockwise angle in degrees, with 0 at the top, onto the unit square. 0 gives (0.5,
	/// 0), the top centre, and 90 gives (1, 0.5), the right middle.
	/// </summary>
	internal static Point PolarToXY(double angle)
	{
		double radians = angle * Math.PI / 180.0;
		return new Point(0.5 + 0.5 * Math.Sin(radians), 0.5 - 0.5 * Math.Cos(radians));
	}

	internal static Point NormToPixel(Rect bounds, Point normBasedPoint)
	{
		return new Point(bounds.X + normBasedPoint.X * bounds.Width, bounds.Y + normBasedPoint.Y * bounds.Height);
	}

	internal static Point PolarToPixel(double angle, Rect bounds)
	{
		Point normBasedPoint = PolarToXY(angle);
		return NormToPixel(bounds, normBasedPoint);
	}

	/// <summary>
	/// A missing stroke, or a NaN or infinite thickness, counts as zero. A negative thickness uses
	/// its magnitude, so -4 and 4 both give 2.
	/// </summary>
	internal static double ComputeHalfStroke(Brush stroke, double strokeThickness)
	{
		if (stroke != null && !double.IsNaN(strokeThickness) && !double.IsInfinity(strokeThickness))
		{
			return Math.Abs(strokeThickness) / 2.0;
		}
		return 0.0;
	}

	/// <summary>
	/// Scales the size about the point returned by Center(), so the centre stays fixed.
	/// </summary>
	internal static Rect ScaleRect(this Rect r, double scaleX, double scaleY)
	{
		Point center = r.Center();
		double width = r.Width * scaleX;
		double height = r.Height * scaleY;
		return new Rect(center.X - width / 2.0, center.Y - height / 2.0, width, height);
	}

	internal static Rect ScaleRect(this Rect r, double scale)
	{
		return r.ScaleRect(scale, scale);
	}

	/// <summary>
	/// Shrinks the layout box by half the stroke on every side, so a stroke centred on the outline
	/// stays within the layout bounds.
	/// </summary>
	public static Rect GetLogicalBounds(Rect layoutBounds, Brush stroke, double strokeThickness)
	{
		double negativeHalfStroke = 0.0 - ComputeHalfStroke(stroke, strokeThickness);
		layoutBounds.Inflate(negativeHalfStroke, negativeHalfStroke);
		return layoutBounds;
	}

	/// <summary>
	/// Clamps the vertex count to 3..100 and the inner radius to 0..1. A radius below 1 yields a
	/// star with inner vertices halfway between outer ones. For example, 5 points with radius 0.5
	/// give 10 points: outer at 0, 72, 144… degrees and inner at 36, 108… degrees on bounds scaled
	/// by about 0.405.
	/// </summary>
	public static PathGeometry CreateGeometry(Rect logicalBounds, int pointCount, double innerRadius)
	{
		int vertexCount = Math.Max(3, Math.Min(100, pointCount));
		double angleStep = 360.0 / (double)vertexCount;
		double clampedInnerRadius = Math.Max(0.0, Math.Min(1.0, innerRadius));
		Point[] points;
		if (clampedInnerRadius < 1.0)
		{
			double cosHalfStep = Math.Cos(Math.PI / (double)vertexCount);
			// cos(π/n) is the distance from centre to an edge midpoint of the inscribed polygon.
			// At radius 1 the inner vertices would sit on the edges, so the star flattens into the
			// plain polygon.
			double innerScale = clampedInnerRadius * cosHalfStep;
			double halfStep = angleStep / 2.0;
			points = new Point[vertexCount * 2];
			Rect innerBounds = logicalBounds.ScaleRect(innerScale);
			for (int i = 0; i < vertexCount; i++)
			{
				double outerAngle = angleStep * (double)i;
				points[i * 2] = PolarToPixel(outerAngle, logicalBounds);
				points[i * 2 + 1] = PolarToPixel(outerAngle + halfStep, innerBounds);
			}
		}
		else
		{
			points = new Point[vertexCount];
			for (int j = 0; j < vertexCount; j++)
			{
				double angle = angleStep * (double)j;
				points[j] = PolarToPixel(angle, logicalBounds);
			}
		}
		PathGeometry pathGeometry = new PathGeometry();
		PathFigure pathFigure = new PathFigure
		{
			IsClosed = true,
			IsFilled = true
		};
		pathGeometry.Figures.Add(pathFigure);
		// The figure starts at the first outer vertex, the top centre, and IsClosed adds the edge
		// back to it.
		pathFigure.StartPoint = points[0];
		PolyLineSegment polyLineSegment = new PolyLineSegment();
		for (int k = 1; k < points.Length; k++)
		{
			polyLineSegment.Points.Add(points[k]);
		}
		pathFigure.Segments.Add(polyLineSegment);
		return pathGeometry;
	}
}
