/*
 * Validation choice: InvalidInputOverwritten is 0 and Disabled is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NumberBoxValidationMode
    {
        InvalidInputOverwritten = 0,
        Disabled = 1
    }
}
