/*
 * Adds progress reporting and a cancellation token to a chained bitmap. The token is stored as
 * given and exposed through Token. Derived types raise the Progress event through OnProgress,
 * passing a ProgressEventArgs that carries a description, a progress value and a Cancel flag that
 * handlers may set.
 */
using System;
using System.Threading;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.Imaging
{
    public class ProgressChainedBitmap : ChainedBitmap
    {
        #region Data Members

        private readonly CancellationToken m_token;

        #endregion

        #region Constructors

        public ProgressChainedBitmap(BitmapSource source, CancellationToken token)
            : base(source)
        {
            m_token = token;
        }

        #endregion

        #region Properties

        public CancellationToken Token
        {
            get { return m_token; }
        }

        #endregion

        #region Events

        public event TypedEventHandler<ProgressChainedBitmap, ProgressEventArgs> Progress;

        /// <summary>
        /// Reads the event into a local first, so a handler removed on another thread between the
        /// null test and the call cannot cause a null invocation.
        /// </summary>
        protected void OnProgress(ProgressEventArgs e)
        {
            var progress = Progress;
            if (progress != null)
            {
                progress(this, e);
            }
        }

        #endregion
    }

    public sealed class ProgressEventArgs : EventArgs
    {
        #region Data Members

        private readonly string m_description;

        private readonly double m_progress;

        private bool m_cancel;

        #endregion

        #region Properties

        public string Description
        {
            get { return m_description; }
        }

        public double Progress
        {
            get { return m_progress; }
        }

        /// <summary>
        /// The only writable member, so a handler can set it and the code that raised the event can
        /// read it from the same instance afterwards.
        /// </summary>
        public bool Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value; }
        }

        #endregion

        #region Constructors

        public ProgressEventArgs(string description, double progress)
        {
            m_description = description;
            m_progress = progress;
        }

        #endregion
    }
}
