/*
 * Supplies the parameterless constructor, which sets no state, so KernelRadius starts at 0.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public partial class InpaintTest
{
    public InpaintTest()
    {
    }
}
