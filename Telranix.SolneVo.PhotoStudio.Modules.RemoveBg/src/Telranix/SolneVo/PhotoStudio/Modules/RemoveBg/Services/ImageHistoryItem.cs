/*
 * Empty abstract base that lets different history entries share one type.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public abstract class ImageHistoryItem
{
    protected ImageHistoryItem()
    {
    }
}
