/*
 * Defines three choices, Add, Union and SmartUnion, which take the default values 0, 1 and 2.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    public enum DirtyListMethod
    {
        Add,
        Union,
        SmartUnion
    }
}
