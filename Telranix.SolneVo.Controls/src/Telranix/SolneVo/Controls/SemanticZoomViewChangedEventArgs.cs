/*
 * Describes one switch between semantic zoom views: the location left, whether that location was
 * in the zoomed-in view, and the location arrived at. All three are plain read-write properties
 * with no validation, so both locations are null and IsSourceZoomedInView is false until they are
 * set.
 */
using System;

namespace Telranix.SolneVo.Controls
{
    public sealed class SemanticZoomViewChangedEventArgs : EventArgs
    {
        private SemanticZoomLocation _sourceItem;
        private bool _isSourceZoomedInView;
        private SemanticZoomLocation _destinationItem;

        public SemanticZoomLocation SourceItem
        {
            get
            {
                return _sourceItem;
            }
            set
            {
                _sourceItem = value;
            }
        }

        public bool IsSourceZoomedInView
        {
            get
            {
                return _isSourceZoomedInView;
            }
            set
            {
                _isSourceZoomedInView = value;
            }
        }

        public SemanticZoomLocation DestinationItem
        {
            get
            {
                return _destinationItem;
            }
            set
            {
                _destinationItem = value;
            }
        }
    }
}
