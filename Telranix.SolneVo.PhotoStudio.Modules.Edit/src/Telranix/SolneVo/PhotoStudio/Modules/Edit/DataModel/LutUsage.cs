/*
 * Three usage kinds, Lut, Auto and Filter; an unset field defaults to Lut.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

public enum LutUsage
{
    Lut,
    Auto,
    Filter
}
