/*
 * Rich text box contract: the current selection, a whole-document range, and hit-testing a point
 * to a TextPointer.
 */
using System.Windows;
using System.Windows.Documents;
namespace Telranix.SolneVo.DesignSurface.ViewModels
{
    public interface IViewRichTextBox
    {
        TextSelection Selection { get; }
        TextRange EntireRange { get; }
        TextPointer GetPositionFromPoint(Point point);
    }
}
