/*
 * Generic contract to get, store or reset to default any settings type.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface ISettingsStorage<TSettings>
{
    TSettings Get();
    void Store(TSettings settings);
    TSettings SetDefault();
}
