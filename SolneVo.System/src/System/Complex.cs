using System.Runtime.InteropServices;

namespace System
{
    /// <summary>
    /// A single-precision complex number laid out as FFTW's complex float (real, then imaginary),
    /// so spectrum buffers can be read through a Complex pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Complex
    {
        public float Real;
        public float Imaginary;

        public Complex(float real, float imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        public float Magnitude => MathF.Sqrt(Real * Real + Imaginary * Imaginary);

        public static Complex Conjugate(Complex value) => new Complex(value.Real, -value.Imaginary);

        public static explicit operator Complex(float value) => new Complex(value, 0f);

        public static Complex operator *(Complex left, Complex right)
        {
            return new Complex(left.Real * right.Real - left.Imaginary * right.Imaginary, left.Real * right.Imaginary + left.Imaginary * right.Real);
        }
    }
}
