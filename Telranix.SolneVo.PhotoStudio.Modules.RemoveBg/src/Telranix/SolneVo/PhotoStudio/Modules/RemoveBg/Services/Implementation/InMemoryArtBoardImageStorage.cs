/*
 * Holds the single current art board image in memory; Get returns null until Store has been
 * called.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
	public class InMemoryArtBoardImageStorage : IArtBoardImageStorage
	{
		ArtBoardImage _image;

        public ArtBoardImage Get()
        {
			return _image;
		}

        public void Store(ArtBoardImage image)
        {
			_image = image;
		}
	}
}
