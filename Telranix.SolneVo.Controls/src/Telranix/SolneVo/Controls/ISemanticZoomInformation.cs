/*
 * Declares what a view must offer to serve as the zoomed-in or zoomed-out view of a SemanticZoom:
 * a settable owner, active and zoomed-in flags, a way to bring a location into view, and paired
 * start and complete hooks for leaving or entering a view. Also declares the view-changed handler
 * delegate.
 */
namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A view that can take part in a <see cref="SemanticZoom"/> as its zoomed-in or zoomed-out view.
    /// </summary>
    public interface ISemanticZoomInformation
    {
        SemanticZoom SemanticZoomOwner { get; set; }

        bool IsActiveView { get; set; }

        bool IsZoomedInView { get; set; }

        void InitializeViewChange();

        void CompleteViewChange();

        void MakeVisible(SemanticZoomLocation item);

        void StartViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination);

        void StartViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination);

        void CompleteViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination);

        void CompleteViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination);
    }

    public delegate void SemanticZoomViewChangedEventHandler(object sender, SemanticZoomViewChangedEventArgs e);
}
