/*
 * Describes one preset file whose settings text is read lazily and may be stored plain or
 * encrypted. Reading Text also sets IsPaid by parsing that text as edit settings. Thumbnails are
 * cached once the base class has rendered them.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;

public class PresetDataItem : DataItemEdit
{
    public static readonly string Extension = ".preset";
    private string _text;
    private bool _standard;
    private bool _isPaid;

    public static CancellationTokenSource ThumbnailCancellation;

    private static readonly TaskScheduler s_taskScheduler;

    public PresetDataItem(string uniqueId, string fileName, string category, int priority) : base(uniqueId, fileName, category, priority)
    {
    }

    public bool IsStandard
    {
        get => _standard;
        set => _standard = value;
    }

    public string Text
    {
        get
        {
            if (_text == null)
            {
                if (File.Exists(FileName))
                {
                    _text = File.ReadAllText(FileName);
                    // Text that doesn't start with '{' is taken as encrypted, so the file is read
                    // again as raw bytes for decryption; a failed decrypt leaves the text empty.
                    if (_text.Length > 0 && _text[0] != '{')
                    {
                        var cryptionType = CryptHelper.TryDecryptString(File.ReadAllBytes(FileName), out _text);
                        if (cryptionType == CryptionType.Failed)
                        {
                            _text = string.Empty;
                        }
                    }

                    // Text here returns the _text already set, so this doesn't recurse; IsPaid
                    // then follows whether the settings use pro features.
                    var settings = EditSettings.Parse(Text);
                    IsPaid = settings.HasProFeatures();
                }
                else
                {
                    // A missing file gives empty text and a free preset, and isn't checked again
                    // because _text is now non-null.
                    _text = string.Empty;
                    IsPaid = false;
                }
            }

            return _text;
        }
        // Setting the text directly does not recompute IsPaid.
        internal set => _text = value;
    }

    public bool IsPaid
    {
        get => _isPaid;
        set => SetAndRaisePropertyChanged(ref _isPaid, value, nameof(IsPaid));
    }

    /// <inheritdoc />
    protected override async Task<BitmapSource> GetThumbnailAsync()
    {
        if (_thumbnail != null)
        {
            // Once a thumbnail is cached, it is returned instead of rendering the image again.
            return _thumbnail;
        }

        return await base.GetThumbnailAsync();
    }

    static PresetDataItem()
    {
        ThumbnailCancellation = new CancellationTokenSource();
        s_taskScheduler = new OrderedTaskScheduler();
    }
}
