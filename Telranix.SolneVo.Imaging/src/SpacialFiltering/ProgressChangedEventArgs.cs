/*
 * Carries a percent-complete value to progress handlers; only this assembly can create one.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public int Progress { get; }

        internal ProgressChangedEventArgs(int percentComplete)
        {
            Progress = percentComplete;
        }
    }
}
