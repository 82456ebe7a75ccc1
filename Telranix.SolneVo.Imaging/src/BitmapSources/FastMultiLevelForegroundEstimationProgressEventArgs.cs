using System;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    /// <summary>
    /// Immutable progress report; the values are set once in the constructor and only read
    /// afterwards.
    /// </summary>
    public class FastMultiLevelForegroundEstimationProgressEventArgs : EventArgs {
        /// <summary>
        /// Construct a progress event argument
        /// </summary>
        /// <param name="stage">Current stage</param>
        /// <param name="iters">Current iterations within stage</param>
        /// <param name="expected">Total expected iterations for this stage</param>
        /// <param name="time">Computing time for this stage</param>
        public FastMultiLevelForegroundEstimationProgressEventArgs(int stage, int iters, int expected, double time) {
            this.stage = stage;
            iterations = iters;
            this.expected = expected;
            this.time = time;
        }

        /// <summary>
        /// Current stage
        /// </summary>
        public int Stage {
            get { return stage; }
        }

        /// <summary>
        /// Current Iteration within stage
        /// </summary>
        public int Iterations {
            get { return iterations; }
        }

        /// <summary>
        /// Expected iterations for current stage
        /// </summary>
        public int Expected {
            get { return expected; }
        }

        /// <summary>
        /// Computing time for current stage
        /// </summary>
        public double Time {
            // The unit of time is whatever the sender passes in the constructor.
            get { return time; }
        }

        readonly int stage;
        readonly int iterations;
        readonly int expected;
        readonly double time;
    }
}
