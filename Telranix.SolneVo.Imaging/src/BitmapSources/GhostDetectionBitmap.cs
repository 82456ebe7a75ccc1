/*
 * Chained bitmap that holds an array of bitmap sources and a candidate index.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class GhostDetectionBitmap : ChainedBitmap
{
    BitmapSource[] sources;    
    int candidateIndex;
}
