/*
 * Match record: coordinates and distance, each a 32-bit int.
 */
namespace Telranix.SolneVo.Imaging;

public partial class NNFTest2
{
	public struct Patch
	{
		public int X;

		public int Y;

		public int D;
	}
}
