/*
 * Designer service contract: a disposable service provider that returns panes by identifier and
 * can force a garbage collection.
 */
using System;
using System.Windows;
namespace Telranix.SolneVo.DesignSurface
{
    public interface IDesignerService : IServiceProvider, IDisposable
    {
        FrameworkElement GetPane(string identifier);
        void ForceGC();
    }
}
