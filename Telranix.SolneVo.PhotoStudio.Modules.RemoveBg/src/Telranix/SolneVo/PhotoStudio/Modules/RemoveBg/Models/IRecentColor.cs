namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    /// <summary>
    /// An entry of a recent colours list: a solid colour, a gradient or the add-new entry. Callers
    /// tell them apart by type.
    /// </summary>
    public interface IRecentColor
    {
    }
}
