/*
 * An empty options type for loading images that declares no settings.
 */
namespace SolneVo.OneFix.Models;

public class ImageProcessorLoadOptions
{
	public ImageProcessorLoadOptions()
	{
	}
}
