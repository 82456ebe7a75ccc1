/*
 * Defines three options, Add, Union and SmartUnion, numbered 0 to 2 by declaration order.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public enum DirtyListMethod
{
    Add,
    Union,
    SmartUnion
}
