/*
 * Contract in which Store takes an ArtBoardImage and Get returns an ArtBoardImage.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IArtBoardImageStorage
{
    ArtBoardImage Get();
    void Store(ArtBoardImage image);
}
