/*
 * Has the same Top and Left values as FormGroupHeaderPosition, but is a separate type with no
 * conversion between them.
 */
namespace Telranix.SolneVo.Controls
{
    public enum GroupHeaderPlacement
    {
        Top,
        Left
    }
}
