/*
 * DataItem subtype adding no members; it differs from DataItem only by type.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
	public class MyBackgroundDataItem : DataItem
	{
	}
}
