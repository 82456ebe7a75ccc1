/*
 * Empty IRecentColor implementation; it carries no data and differs from other entries only by
 * type.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
	public class AddNewRecentColor : IRecentColor
	{
	}
}
