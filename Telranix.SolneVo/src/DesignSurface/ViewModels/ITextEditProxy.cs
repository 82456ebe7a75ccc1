/*
 * Text editing proxy contract that links a source scene element, an editing TextBoxBase and a
 * design-time text selection.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
namespace Telranix.SolneVo.DesignSurface.ViewModels
{
    public interface ITextEditProxy
    {
        SceneElement TextSource { get; }
        TextBoxBase EditingElement { get; }
        DesignTimeTextSelection TextSelection { get; }
    }
}
