/*
 * Reports a matting stage, its iterations against the expected count, and a time value to event
 * handlers.
 */
using System;
using SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class GlobalMattingProgressEventArgs : EventArgs
    {
        public GlobalMattingProgressEventArgs(GlobalMattingProgress stage, int iters, int expected, double time)
        {
            Stage = stage;
            Iterations = iters;
            Expected = expected;
            Time = time;
        }

        public GlobalMattingProgress Stage { get; }

        public int Iterations { get; }

        public int Expected { get; }
        public double Time { get; }

        /// <summary>
        /// Handlers can set this; all the other properties are fixed at construction.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
