/*
 * Visibility levels for a scene edit, from Visible to hidden with no document change and no view
 * update.
 */
namespace Telranix.SolneVo.Core
{
    public enum SceneEditTransactionVisibility
    {
        Visible,
        Hidden,
        HiddenNoDocumentChange,
        HiddenNoDocumentChangeNoViewUpdate
    }
}
