/*
 * History entry with a settings value, the name of the changed property and an assembly-settable
 * user-mask flag.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class ImageSettingsHistoryItem : ImageHistoryItem
{
    public ImageSettings? Settings { get; set; }

    public string? ChangedProperty { get; set; }

    public bool HasUserDefinedMask { get; internal set; }
}
