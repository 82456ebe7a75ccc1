namespace SolneVo.OneFix.Models
{
    #region

    using System;

    #endregion

    /// <summary>
    ///     Progress changed event args class
    /// </summary>
    public class ImageProcessorProgressChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="p">Status</param>
        /// <param name="iteration">Iteration</param>
        /// <param name="expected">Expected</param>
        public ImageProcessorProgressChangedEventArgs(ImageProcessorProgressStatus p, int iteration, int expected)
        {
            this.Status = p;
            this.Iteration = iteration;
            this.Expected = expected;
            // Iteration is counted from zero, so the last step (expected - 1) gives exactly 1;
            // e.g. expected 5, iteration 2 gives 2 / 4 = 0.5. The cast keeps integer division from
            // truncating every step before the last to 0. Expected must be above 1, or the double
            // division yields NaN or infinity.
            this.Progress = iteration / (double)(expected - 1);
        }

        /// <summary>
        /// Iteration and Expected stay 0 here; only Progress carries the share of work.
        /// </summary>
        public ImageProcessorProgressChangedEventArgs(ImageProcessorProgressStatus p, double progress)
        {
            this.Status = p;
            this.Progress = progress;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Processing status value
        /// </summary>
        public ImageProcessorProgressStatus Status { get; set; }

        /// <summary>
        ///     Iteration progress value
        /// </summary>
        public int Iteration { get; set; }

        /// <summary>
        ///     Expected progress value
        /// </summary>
        public int Expected { get; set; }

        /// <summary>
        ///     Progress value [0;1]
        /// </summary>
        public double Progress { get; set; }

        #endregion
    }
}
