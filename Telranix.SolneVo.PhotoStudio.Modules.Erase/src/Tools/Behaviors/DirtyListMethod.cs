/*
 * Three dirty-list method choices; Add is zero and is the default value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
    public enum DirtyListMethod
    {
        Add,
        Union,
        SmartUnion
    }
}
