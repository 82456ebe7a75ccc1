/*
 * Runs the expectation-maximization loop for one pyramid level. Each iteration calls nnf.Minimize,
 * builds a result image and fills it through nnf.ExpectationStep, and the next iteration feeds
 * that result back as the NNF input. On the last iteration above level 0, the result takes the
 * size of the next finer level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public partial class InpaintTest
{
    private int kernelRadius;

    public int KernelRadius
    {
        get
        {
            return kernelRadius;
        }
        set
        {
            kernelRadius = value;
        }
    }

    /// <summary>
    /// Full kernel width: for example, radius 3 gives 7.
    /// </summary>
    public int KernerSize => (KernelRadius << 1) + 1;

    private MaskedImageTest ExpectationMaximization(List<MaskedImageTest> pyramid, int level, NNFTest nnf, List<Int32Rect> regions)
    {
        // Level 0 runs no iterations and returns null; level 3 runs 4 iterations of 3 passes.
        int iterations = Math.Min(2 * level, 4);
        int passes = Math.Min(5, level);
        _ = nnf.Output;
        MaskedImageTest source = nnf.Input;
        MaskedImageTest result = null;
        for (int i = 1; i <= iterations; i++)
        {
            if (result != null)
            {
                nnf.Input = (source = result);
                result = null;
            }

            nnf.Minimize(passes);
            MaskedImageTest target;
            bool upscaled;
            if (level >= 1 && i == iterations)
            {
                target = pyramid[level - 1];
                result = source.ResizeTo(target.Width, target.Height);
                upscaled = true;
            }
            else
            {
                target = pyramid[level];
                result = source.Clone();
                upscaled = false;
            }

            nnf.ExpectationStep(target, result, upscaled);
        }

        return result;
    }
}
