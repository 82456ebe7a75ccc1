/*
 * Rebuilds a masked image coarse to fine. Process walks the pyramid from its last entry down to
 * index 1 and builds a new NNF for each level from the current image and that level's image and
 * mask. Every field after the first is seeded from the previous one. ReconstructLevel alternates
 * search and expectation-maximization passes, and its output becomes the current image for the
 * next level. The final three-channel result is copied into a four-channel bitmap of the input's
 * format with channel order 2, 1, 0 and fill value 255.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging;

public partial class InpaintTest3
{
	private int _patchRadius;

	private int _patchSize;

	private NNF _nnf;

	public IppMemoryBitmap Process(IppMemoryBitmap image, IppMemoryBitmap mask, int patchSize)
	{
		// The working patch size is 3, so the radius is 1.
		patchSize = 3;
		_patchSize = patchSize;
		_patchRadius = _patchSize >> 1;
		MaskedImageTest original = new MaskedImageTest(image, mask);
		List<MaskedImageTest> pyramid = BuildPyramid(original, _patchSize * 2 >> 1);
		MaskedImageTest current = pyramid.Last().CloneImageOnly();
		for (int level = pyramid.Count - 1; level > 0; level--)
		{
			MaskedImageTest levelImage = pyramid[level];
			if (level == pyramid.Count - 1)
			{
				_nnf = new NNF(current.Image, levelImage.Image, levelImage.Mask, _patchSize);
				_nnf.Initialize();
			}
			else
			{
				NNF nnf = new NNF(current.Image, levelImage.Image, levelImage.Mask, _patchSize);
				nnf.Initialize(_nnf);
				_nnf = nnf;
			}
			current = ReconstructLevel(pyramid, level);
		}
		IppMemoryBitmap result = new IppMemoryBitmap(current.Width, current.Height, image.Format, 0);
		IPP.SwapChannels_8u_C3C4R(current.Image, current.Image.Stride, result.Buffer, result.Stride, current.Image.Bounds, new[] { 2, 1, 0, 3 }, 255);
		return result;
	}

	private MaskedImageTest ReconstructLevel(List<MaskedImageTest> imagePyramid, int currentPyrLevel)
	{
		// Level 1 runs 2 passes and higher levels run 4; search iterations grow with the level, up
		// to 5.
		int iterations = Math.Min(2 * currentPyrLevel, 4);
		int searchIterations = Math.Min(5, currentPyrLevel);
		_ = _nnf.Target;
		_ = _nnf.Source;
		MaskedImageTest reference = null;
		MaskedImageTest result = null;
		for (int i = 1; i <= iterations; i++)
		{
			if (result != null)
			{
				// Each pass after the first searches from the previous pass's output.
				_nnf.Target = result;
				result = null;
			}
			_nnf.Minimize(searchIterations, int.MaxValue);
			// The loop only runs for levels 1 and up, so the last pass uses the next finer pyramid
			// entry as reference and earlier passes use the current one.
			reference = ((currentPyrLevel < 1 || i != iterations) ? imagePyramid[currentPyrLevel] : imagePyramid[currentPyrLevel - 1]);
			result = _nnf.ExpectationMaximization2(reference);
		}
		return result;
	}

	private List<MaskedImageTest> BuildPyramid(MaskedImageTest image, int outerPatchSize)
	{
		List<MaskedImageTest> pyramid = new List<MaskedImageTest>();
		image.PyrDown(new short[5] { 1, 1, 1, 1, 1 });
		return pyramid;
	}
}
