using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using static System.Math;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Represents a bilateral grid.
    /// </summary>
    public class BilateralGrid : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("msvcrt.dll", EntryPoint = "_aligned_malloc", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AlignedMalloc(IntPtr size, IntPtr alignment);

        [DllImport("msvcrt.dll", EntryPoint = "_aligned_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AlignedFree(IntPtr memblock);

		[DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory", SetLastError = true)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static extern void ZeroMemory([In]
            IntPtr dest,
			[In]
            UIntPtr size);

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static extern void CopyMemory([In]
            IntPtr dst,
			[In]
            IntPtr src,
			[In]
            UIntPtr size);

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override bool ReleaseHandle()
        {
            // The dimensions are zeroed after freeing, so CellCount reads 0 once the handle is
            // released.
            AlignedFree(handle);

            GridWidth = 0;
            GridHeight = 0;
            GridDepth = 0;
            Pitch = 0;
            SlicePitch = 0;

            return true;
        }

        public int InputWidth { get; private set; }
        public int InputHeight { get; private set; }
        public int InputPixels { get; private set; }

        public int GridWidth { get; private set; }
        public int GridHeight { get; private set; }
        public int GridDepth { get; private set; }
        public int Pitch { get; private set; }
        public int SlicePitch { get; private set; }

        public float SigmaSpatial { get; private set; }
        public float SigmaRange { get; private set; }
        public float InputMin { get; private set; }
        public float InputMax { get; private set; }
        public float InputDelta { get; private set; }

        public int GridTextureWidth { get; private set; }
        public int GridTextureHeight { get; private set; }

		private readonly int _padding;
		private readonly bool _useSubsampling;
		private readonly int _offset000;
		private readonly int _offset100;
		private readonly int _offset010;
		private readonly int _offset110;
		private readonly int _offset001;
		private readonly int _offset101;
		private readonly int _offset011;
		private readonly int _offset111;
		private readonly int _cellSize;

		private IntPtr _backBuffer, _buffer;

		/// <summary>
		/// Allocates a zeroed grid of float4 cells for an input of the given size whose values lie
		/// in inputMin..inputMax. One cell spans sigmaSpatial pixels and sigmaRange values, and
		/// padding cells are added on every side so the eight-cell neighborhoods stay inside. The
		/// front and back buffers share one block, which ReleaseHandle frees.
		/// </summary>
		public BilateralGrid(int inputWidth, int inputHeight, float sigmaSpatial, float sigmaRange, float inputMin = 0, float inputMax = 1, int padding = 1, bool useSubsampling = false)
			: base(true)
		{
			InputWidth = inputWidth;
			InputHeight = inputHeight;
			InputPixels = inputWidth * inputHeight;
			SigmaSpatial = sigmaSpatial;
			SigmaRange = sigmaRange;
			InputMin = inputMin;
			InputMax = inputMax;
			InputDelta = inputMax - inputMin;
			_padding = padding;
			_useSubsampling = useSubsampling;

			GridWidth = (int)Ceiling((inputWidth - 1) / sigmaSpatial) + 1 + 2 * padding;
			GridHeight = (int)Ceiling((inputHeight - 1) / sigmaSpatial) + 1 + 2 * padding;
			GridDepth = (int)Ceiling(InputDelta / sigmaRange) + 1 + 2 * padding;
			Pitch = GridWidth;
			SlicePitch = GridWidth * GridHeight;
			GridTextureWidth = GridWidth;
			GridTextureHeight = GridHeight * GridDepth;

			_cellSize = 16;
			_offset000 = 0;
			_offset100 = 1;
			_offset010 = Pitch;
			_offset110 = Pitch + 1;
			_offset001 = SlicePitch;
			_offset101 = SlicePitch + 1;
			_offset011 = SlicePitch + Pitch;
			_offset111 = SlicePitch + Pitch + 1;

			long size = (long)CellCount * _cellSize;
			var block = AlignedMalloc(new IntPtr(2 * size), new IntPtr(16));
			if (block == IntPtr.Zero)
			{
				throw new OutOfMemoryException();
			}
			SetHandle(block);
			ZeroMemory(block, new UIntPtr((ulong)(2 * size)));
			_buffer = block;
			_backBuffer = block + (nint)size;
		}
		/// <summary>
		/// Swaps the front and back buffers without copying; the implicit IntPtr conversion then
		/// returns the new front buffer.
		/// </summary>
		private void SwapBuffers()
        {
            var t = Buffer;
            Buffer = _backBuffer;
            _backBuffer = t;
        }
        /// <summary>
        /// Exposes the current front buffer, so any pointer taken from it is invalid after
        /// SwapBuffers or release.
        /// </summary>
        public static implicit operator IntPtr(BilateralGrid grid)
        {
            return grid.Buffer;
        }

        /// <summary>
        /// Gets the padding of the grid.
        /// </summary>
        /// <value>The padding in grid coordinates.</value>
        public int Padding => _padding;

		/// <summary>
		/// Gets a value that indicates whether subsampling is enabled.
		/// </summary>
		/// <value>True if subsampling is enabled, false otherwise.</value>
		public bool UseSubsampling => _useSubsampling;

		/// <summary>
		/// Gets the cell count.
		/// </summary>
		/// <value>The number of cells, which provides a measure of how much memory the grid uses.</value>
		public int CellCount => GridDepth * GridHeight * GridWidth;

		/// <summary>
		/// Gets the pointer to grid.
		/// </summary>
		/// <value>An opaque pointer.</value>
		public IntPtr Buffer
        {
            get => _buffer;
            private set => _buffer = value;
        }

        private float3 MultiplyAdd(float3 a, float3 b, float3 c)
        {
            return a * b + c;
        }

        private float3 MultiplyRound(float3 a, float3 b, float3 c)
        {
            return (a * b).Round();
        }

        /// <summary>
        /// Adds a color to one cell of the grid.
        /// </summary>
        /// <param name="x">The grid x coordinate.</param>
        /// <param name="y">The grid y coordinate.</param>
        /// <param name="z">The grid z coordinate.</param>
        /// <param name="color">The color.</param>
        public unsafe void Add(int x, int y, int z, float4 color)
		{
			int index = z * SlicePitch + y * Pitch + x;
			float4* cell = (float4*)Buffer + index;

			*cell += color;
		}

		/// <summary>
		/// Splats a color into the eight cells around a fractional grid position with trilinear
		/// weights in W. The weights sum to 1, so W accumulates total weight for later
		/// normalization. Coordinates must be non-negative and at least one cell short of each far
		/// edge, because the 1-offsets are read too.
		/// </summary>
		private unsafe void Add(float x, float y, float z, float3 color)
		{
			// Truncation toward zero equals floor only for non-negative coordinates; negative
			// inputs would pick the wrong base cell.
			int x0 = (int)x;
			int y0 = (int)y;
			int z0 = (int)z;

			int index = z0 * SlicePitch + y0 * Pitch + x0;
			var p = (float4*)Buffer + index;

			float fx = x - x0;
			float fy = y - y0;
			float fz = z - z0;

			// Example: x = 2.25 gives x0 = 2, fx = 0.25, kFx = 0.75, so cell 2 gets weight 0.75
			// and cell 3 gets 0.25 along x.
			float kFx = 1 - fx;
			float kFy = 1 - fy;
			float kFz = 1 - fz;

			*(p + _offset000) += new float4(color, kFx * kFy * kFz);
			*(p + _offset100) += new float4(color, fx * kFy * kFz);
			*(p + _offset010) += new float4(color, kFx * fy * kFz);
			*(p + _offset110) += new float4(color, fx * fy * kFz);
			*(p + _offset001) += new float4(color, kFx * kFy * fz);
			*(p + _offset101) += new float4(color, fx * kFy * fz);
			*(p + _offset011) += new float4(color, kFx * fy * fz);
			*(p + _offset111) += new float4(color, fx * fy * fz);
		}

		/// <summary>
		/// Trilinear lookup over the same eight-cell neighborhood that Add(float...) writes, with
		/// the same bounds rule.
		/// </summary>
		private unsafe float3 Sample(float a, float b, float c)
		{
			int ai = (int)a;
			int bi = (int)b;
			int ci = (int)c;

			int index = ci * SlicePitch + bi * Pitch + ai;
			var p = (float4*)Buffer + index;

			var r0 = *(p + _offset000);
			var r1 = *(p + _offset100);
			var r2 = *(p + _offset010);
			var r3 = *(p + _offset110);
			var r4 = *(p + _offset001);
			var r5 = *(p + _offset101);
			var r6 = *(p + _offset011);
			var r7 = *(p + _offset111);

			float p0 = a - ai;
			float q0 = 1 - p0;
			float p1 = b - bi;
			float q1 = 1 - p1;
			float p2 = c - ci;

			// Interpolation runs along x, then y, then z. The order does not change the result,
			// but each stage halves the number of terms from 8 to 4 to 2 to 1.
			var nx0 = r0 * q0 + r1 * p0;
			var nx1 = r2 * q0 + r3 * p0;
			var nx2 = r4 * q0 + r5 * p0;
			var nx3 = r6 * q0 + r7 * p0;

			var ny0 = nx0 * q1 + nx1 * p1;
			var ny1 = nx2 * q1 + nx3 * p1;

			var vResult = ny0 * (1.0f - p2) + ny1 * p2;

			// Divides the accumulated color by accumulated weight. A neighborhood that received no
			// splats has W = 0 and yields non-finite values.
			return vResult.XYZ / vResult.W;
		}

		/// <summary>
		/// Gets the value of one grid cell.
		/// </summary>
		/// <param name="x">The grid x coordinate.</param>
		/// <param name="y">The grid yz coordinate.</param>
		/// <param name="z">The grid z coordinate.</param>
		/// <returns>The cell value.</returns>
		public unsafe float4 GetValue(int x, int y, int z)
		{
			// The messages name GetDelta but are shared by GetValue and SetValue.
			if (this.IsInvalid)
			{
				throw new InvalidOperationException("Bad parameters to BilateralGrid::GetDelta");
			}

			// Only upper bounds are checked; a negative coordinate passes and indexes before the
			// cell.
			if (x >= GridWidth || y >= GridHeight || z >= GridDepth)
			{
				throw new ArgumentOutOfRangeException("Bad parameters to BilateralGrid::GetDelta");
			}

			int index = z * SlicePitch + y * Pitch + x;
			var p = (float4*)Buffer + index;

			return *p;
		}

		/// <summary>
		/// Sets a value of one grid cell.
		/// </summary>
		/// <param name="x">The grid x coordinate.</param>
		/// <param name="y">The grid yz coordinate.</param>
		/// <param name="z">The grid z coordinate.</param>
		/// <param name="color">The cell value.</param>
		public unsafe void SetValue(int x, int y, int z, float4 color)
		{
			if (this.IsInvalid)
			{
				throw new InvalidOperationException("Bad parameters to BilateralGrid::GetDelta");
			}

			if (x >= GridWidth || y >= GridHeight || z >= GridDepth)
			{
				throw new ArgumentOutOfRangeException("Bad parameters to BilateralGrid::GetDelta");
			}

			int index = z * SlicePitch + y * Pitch + x;
			var p = (float4*)Buffer + index;

			*p = color;
		}
	}
}
