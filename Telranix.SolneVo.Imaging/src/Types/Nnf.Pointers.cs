namespace Telranix.SolneVo.Imaging
{
    public partial class Nnf
    {
        // Addresses of pixel (x, y) of the patch origins; A and B are 3 bytes per pixel, the masks
        // one byte per pixel.
        private nint GetAPtr(int x, int y) => ptrA + y * strideA + x * 3;

        private nint GetBPtr(int x, int y) => ptrB + y * strideB + x * 3;

        private nint GetAMaskPtr(int x, int y) => ptrMaskA + y * strideMaskA + x;

        private nint GetBMaskPtr(int x, int y) => ptrMaskB + y * strideMaskB + x;
    }
}
