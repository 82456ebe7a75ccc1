namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

/// <summary>
/// A background kind: colour, blur or image settings. Callers tell them apart by type.
/// </summary>
public interface IBackgroundSettings
{
}
