/*
 * Kinds of scene edit transaction; Normal is 0, the default.
 */
namespace Telranix.SolneVo.Core
{
    public enum SceneEditTransactionType
    {
        Normal,
        AutoCommitting,
        AutoCancelling,
        NestedInAutoClosing
    }
}
