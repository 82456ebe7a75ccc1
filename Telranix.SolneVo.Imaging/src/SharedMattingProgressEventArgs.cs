/*
 * Carries one progress report for a matting stage: the stage, the iterations done, the expected
 * total and the elapsed time, all fixed at construction.
 */
using System;
using SolneVo.Imaging;


namespace Telranix.SolneVo.Imaging
{ 
    public class SharedMattingProgressEventArgs : EventArgs
    {
        private readonly SharedMattingProgress miSharedProgress;
        private readonly int miIterations;
        private readonly int miExpected;
        private readonly double miTime;
        private bool miCancel;

        public SharedMattingProgressEventArgs(SharedMattingProgress stage, int iters, int expected, double time)
        {
            miSharedProgress = stage;
            miIterations = iters;
            miExpected = expected;
            miTime = time;
        }

        public SharedMattingProgress Stage => miSharedProgress;
        public int Iterations => miIterations;
        public int Expected => miExpected;
        public double Time => miTime;

        /// <summary>
        /// The only writable member: a handler sets it, and the code that raised the event reads it
        /// back afterwards to decide whether to stop.
        /// </summary>
        public bool Cancel
        {
            get => miCancel;
            set => miCancel = value;
        }
    }
}
