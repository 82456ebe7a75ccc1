/*
 * Event-argument types for bitmap processing. Two of them carry a settable BitmapSource for the
 * pre-processing and the format and color conversion stages. The third reports a progress status,
 * either as an iteration count turned into a fraction or as a direct value, and has a Cancel flag
 * that a handler can set.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BitmapImagePreProcessingEventArgs : System.EventArgs
    {
        private BitmapSource m_source;

        public BitmapImagePreProcessingEventArgs(BitmapSource source)
        {
            Source = source;
        }

        public BitmapSource Source
        {
            get => m_source;
            set => m_source = value;
        }
    }

    public class BitmapImageFormatAndColorConvertionEventArgs : System.EventArgs
    {
        private BitmapSource m_source;

        public BitmapImageFormatAndColorConvertionEventArgs(BitmapSource source)
        {
            Source = source;
        }

        public BitmapSource Source
        {
            get => m_source;
            set => m_source = value;
        }
    }

    public class BitmapImageProgressChangedEventArgs : System.EventArgs
    {
        private BitmapImageProgressStatus m_progressStatus;
        private int m_iteration;
        private int m_nbIterations;
        private double m_progress;
        private bool m_cancel = false;

        public BitmapImageProgressChangedEventArgs(BitmapImageProgressStatus p, int iteration, int expected)
        {
            Status = p;
            Iteration = iteration;
            Expected = expected;
            // Iterations count from zero, so with expected 5, iteration 0 gives 0.0 and iteration
            // 4 gives 1.0.
            Progress = (double)iteration / (double)(expected - 1);
        }

        /// <summary>
        /// Iteration and Expected stay 0 with this overload; only Status and Progress are set.
        /// </summary>
        public BitmapImageProgressChangedEventArgs(BitmapImageProgressStatus p, double progress)
        {
            Status = p;
            Progress = progress;
        }

        public BitmapImageProgressStatus Status { get => m_progressStatus; set => m_progressStatus = value; }

        public int Iteration { get => m_iteration; set => m_iteration = value; }

        public int Expected { get => m_nbIterations; set => m_nbIterations = value; }

        public double Progress { get => m_progress; set => m_progress = value; }

        /// <summary>
        /// Starts false; a handler may set it to true.
        /// </summary>
        public bool Cancel { get => m_cancel; set => m_cancel = value; }
    }
}
