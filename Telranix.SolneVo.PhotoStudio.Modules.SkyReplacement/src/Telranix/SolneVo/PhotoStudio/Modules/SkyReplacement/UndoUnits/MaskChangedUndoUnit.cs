/*
 * Records one rectangular change to the trimap mask so undo and redo can swap that region between
 * two states. A unit keeps its other state either in memory, when built from a new value, or as a
 * PNG in a per-process temp folder. Each Undo or Redo saves the mask's current region to a fresh
 * file and then writes the kept state in, so the file holds the state not shown. Merge folds two
 * units into one covering the union of their rectangles.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.UndoUnits;

public class MaskChangedUndoUnit : UndoUnit
{
	protected SkyReplacementViewModel _vm;

    /// <summary>
    /// Shared by all instances, so this process's undo folder is emptied only when the first unit
    /// in the process is created.
    /// </summary>
    private static bool s_mask_recreate = true;
	private string _maskPath;
	private Int32Rect _rect;
	/// <summary>
	/// When true, the next backup only clears this flag and leaves mask and file untouched; it
	/// starts true only for units built from an old value.
	/// </summary>
	private bool _mask_init;
	private BitmapSource _source;

    #region Temporary files management

    private string CreateUndoFolder()
    {
        var foldername = Path.Combine(Path.GetTempPath(), "SkyReplacement", "Undo", Environment.ProcessId.ToString());
        Directory.CreateDirectory(foldername);
        return foldername;
    }

    private string GetNewTemporaryFileName(string extension)
    {
        var folder = CreateUndoFolder();
        // Up to ten random names are tried before an IOException, and only the random name's stem
        // is kept so the requested extension replaces its own.
        for (int i = 0; i < 10; i++)
        {
            var path = Path.Combine(folder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + extension);
            if (!File.Exists(path))
                return path;
        }
        throw new IOException("No unique temporary filename is available.");
    }

    #endregion

    public bool IsFirstRedo { get; set; }

    private bool _IsSegmentation;
	public bool IsStroke => !_IsSegmentation;

	private bool _allow_merge;
	public bool AllowMerge
	{
		get { return _allow_merge; }
		set { _allow_merge = value; }
	}

	public override UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
	{
		mergedUnit = null;
		MaskChangedUndoUnit mcuu = otherUnit as MaskChangedUndoUnit;
		if (mcuu == null)
			return UndoUnitMergeResult.Unmergeable;
		if (!mcuu.AllowMerge)
			return UndoUnitMergeResult.Unmergeable;
		Int32Rect rect = this._rect;
		Int32Rect otherRect = mcuu._rect;
		// For example, rectangles (0,0,10,10) and (5,5,10,10) give (0,0,15,15).
		Int32Rect mergedRect = rect.Union(otherRect);
        // The mask is captured as it is now, then both units swap their kept states in so
        // savedMask holds the region before either change, and the capture is written back,
        // leaving the mask as it was.
        var currentMask = new IppMemoryBitmap(Mask, mergedRect);
		mcuu.BackupMaskForMerge();
		this.BackupMaskForMerge();
        var savedMask = new IppMemoryBitmap(Mask, mergedRect);
		Mask.WritePixels(currentMask.Bounds(), currentMask, mergedRect.X, mergedRect.Y);
		currentMask.Dispose();
		// After the backups above these paths point at files just written, and the merged unit
		// writes its own copy.
		if (!string.IsNullOrEmpty(mcuu._maskPath) && File.Exists(mcuu._maskPath))
			FileHelper.TryDeleteUnique(mcuu._maskPath);
		if (!string.IsNullOrEmpty(_maskPath) && File.Exists(_maskPath))
			FileHelper.TryDeleteUnique(_maskPath);
		// Built as an old value so savedMask goes to a file, while clearing _mask_init makes the
		// merged unit's first Undo swap instead of skipping.
		mergedUnit = new MaskChangedUndoUnit(_vm, default, savedMask, mergedRect.X, mergedRect.Y, false)
        {
            _mask_init = false
        };
		savedMask.Dispose();
		return UndoUnitMergeResult.Merged;
	}

	public MaskChangedUndoUnit(SkyReplacementViewModel vm, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY, bool isNewValue, bool isSegmentation = false)
	{
        _IsSegmentation = isSegmentation;
        _vm = vm;
        // An empty rectangle means the whole source.
        if (sourceRect.IsEmpty)
			sourceRect = source.Bounds();
        // Runs once per process: files already in this process id's folder are deleted before the
        // first unit writes any.
        if (s_mask_recreate)
        {
            FileHelper.TryDeleteUnique(Directory.GetFiles(CreateUndoFolder()));
            s_mask_recreate = false;
        }
        if (sourceRect.Width <= 0 && sourceRect.Height <= 0)
        {
            sourceRect.Width = source.PixelWidth;
            sourceRect.Height = source.PixelHeight;
        }
        _rect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
        // The stored rectangle takes the destination position and the source size, matching what
        // is written back later.
        if (sourceRect != source.Bounds())
            source = new CroppedBitmap(source, sourceRect);
        if (isNewValue)
            _source = source;
        else
        {
            _maskPath = GetNewTemporaryFileName(".png");
            if (source.Format == System.Windows.Media.PixelFormats.Indexed8)
                source = new CastedBitmap(source, System.Windows.Media.PixelFormats.Gray8);
            source.SavePng(_maskPath);
        }
        _mask_init = !isNewValue;
    }

	public override void Redo()
	{
		base.Redo();
		BackupMaskForMerge();
	}

	/// <summary>
	/// Dispose method.
	/// </summary>
	/// <param name="disposing">IDisposable dispose flag.</param>
	protected override void Dispose(bool disposing)
	{
		FileHelper.TryDeleteUnique(_maskPath);
		base.Dispose(disposing);
	}

	protected virtual WriteableBitmap Mask
	{
		get { return _vm.Trimap; }
	}

	/// <summary>
	/// Backs up the relevant mask information, so it can be potentially merged with the next mask change.
	/// </summary>
	private void BackupMaskForMerge()
	{
        if (_mask_init)
        {
            _mask_init = false;
            return;
        }
        // The current region is saved before anything is overwritten and becomes the state the
        // next call restores.
        string newMaskPath = GetNewTemporaryFileName(".png");
        Mask.Save(newMaskPath, _rect);
        if (_source != null)
        {
            _source.Freeze();
            var bm = _source;
            if (bm.Format == System.Windows.Media.PixelFormats.Indexed8)
                bm = new CastedBitmap(bm, System.Windows.Media.PixelFormats.Gray8);
            Mask.WritePixels(bm.Bounds(), bm, _rect.X, _rect.Y);
            // Only these two bitmap types release memory here; afterwards _source is null, so
            // every later swap uses the file branch.
            switch (_source)
            {
                case IppMemoryBitmap bitmap:
                    bitmap.Dispose();
                    break;
                case IppImageBitmap bitmap:
                    bitmap.Image.Dispose();
                    break;
            }
            _source = null;
        }
        else
        {
            // OnLoad reads the whole image before the stream closes, so the file can be deleted
            // right after.
            using (var fs = new FileStream(_maskPath, FileMode.Open, FileAccess.Read))
            {
                var image = BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
                Mask.WritePixels(image.Bounds(), image, _rect.X, _rect.Y);
            }
            FileHelper.TryDeleteUnique(_maskPath);
        }
        _maskPath = newMaskPath;
	}

	public override void Undo()
	{
		base.Undo();
		BackupMaskForMerge();
	}
}
