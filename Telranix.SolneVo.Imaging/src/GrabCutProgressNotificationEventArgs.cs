/*
 * Reports to handlers which grab-cut pass is running and its optional progress; handlers can set
 * Cancel.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
    public class GrabCutProgressNotificationEventArgs : EventArgs
    {
        public GrabCutProgressNotificationEventArgs(GrabCutProgressOperation operation, int totalPasses, double? progress = null)
            : base()
        {
            Operation = operation;
            TotalPasses = totalPasses;
            Progress = progress;
        }

        public GrabCutProgressOperation Operation { get; set; }
        /// <summary>
        /// The pass number is one-based and comes from the operation's enum value, so an operation
        /// with value 0 is pass 1.
        /// </summary>
        public int CurrentPass => (int)Operation + 1;
        public int TotalPasses { get; private set; }
        public bool Cancel { get; set; }
        public double? Progress { get; private set; }
    }
}
