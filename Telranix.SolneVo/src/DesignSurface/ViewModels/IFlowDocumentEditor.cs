/*
 * Rich text editor contract that adds a settable FlowDocument, a border thickness and a Loaded
 * event to the rich-text view members.
 */
using System.Windows;
using System.Windows.Documents;
namespace Telranix.SolneVo.DesignSurface.ViewModels
{
    public interface IFlowDocumentEditor : IViewRichTextBox
    {
        FlowDocument Document { get; set; }
        Thickness BorderThickness { get; set; }
        event RoutedEventHandler Loaded;
    }
}
