/*
 * Contract to get, store or reset to default an ImageSettings value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IImageSettingsService
{
    ImageSettings Get();
    void Store(ImageSettings settings);
    ImageSettings SetDefault();
}
