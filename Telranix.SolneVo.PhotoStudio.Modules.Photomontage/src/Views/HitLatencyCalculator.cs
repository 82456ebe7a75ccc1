using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Measures how long the view's artboard takes to answer a mouse press (from the press to the
    /// next mouse move or release reaching it) and writes it to the debug output.
    /// </summary>
    internal sealed class HitLatencyCalculator : IDisposable
    {
        private UIElement _view;
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public HitLatencyCalculator(PhotomontageView view)
        {
            _view = view.Artboard;
            _view.PreviewMouseDown += OnPreviewMouseDown;
            _view.PreviewMouseUp += OnMouseHandled;
            _view.PreviewMouseMove += OnMouseHandled;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _stopwatch.Restart();
        }

        private void OnMouseHandled(object sender, MouseEventArgs e)
        {
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();
                Debug.WriteLine("Photomontage hit latency: " + _stopwatch.ElapsedMilliseconds + " ms");
            }
        }

        public void Dispose()
        {
            if (_view != null)
            {
                _view.PreviewMouseDown -= OnPreviewMouseDown;
                _view.PreviewMouseUp -= OnMouseHandled;
                _view.PreviewMouseMove -= OnMouseHandled;
                _view = null;
            }
        }
    }
}
