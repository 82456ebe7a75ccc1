/*
 * Stores a three-dimensional bilateral grid as two parallel float arrays reached through pointers:
 * one sums values and one counts samples per cell. Insert divides pixel position by SigmaS and
 * intensity by SigmaR to choose a cell, then adds to its sum and count. Normalize turns each
 * populated cell into a mean, and Trilinear reads a smooth value back by blending the eight cells
 * around the same scaled coordinates. Every cell address comes from GetIndex, so Pitch and
 * SlicePitch must match the row and slice layout of the memory before any access.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Buffers;
using System.Numerics;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class BilaGrid
{
    private AlignedMemory _valuesMemory;
    private AlignedMemory _weightsMemory;
    private nint _values;
    private nint _weights;

    public int SizeX { get; set; }
    
    public int SizeY { get; set; }

    public int SizeZ { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public float SigmaR { get; set; }

    public float SigmaS { get; set; }

    public int Pitch { get; set; }

    public int SlicePitch { get; set; }

    public int BorderSize { get; set; }

    public float[] Kernel { get; set; }

    public int KernelRadius{ get; set; }

    public int PaddingXY{ get; set; }

    public int PaddingZ{ get; set; }

    public int BufferSize{ get; set; }

    /// <summary>
    /// Byte offset of the first unpadded cell: skip PaddingXY columns, PaddingXY rows and PaddingZ
    /// slices, at four bytes per float. With PaddingXY 1, Pitch 10, PaddingZ 1 and SlicePitch 100
    /// this is (1+10+100)*4 = 444.
    /// </summary>
    public int StartOffset => (PaddingXY + PaddingXY*Pitch + PaddingZ*SlicePitch) * sizeof(float);

    public unsafe float* Values => (float*)_values;

    public unsafe float* Weights => (float*)_weights;

    public override unsafe string ToString()
    {
        var builder = new System.Text.StringBuilder();

        int sizex = SizeX + PaddingXY * 2;
        int sizey = SizeY + PaddingXY * 2;
        int sizez = SizeZ + PaddingZ * 2;

        int count = sizex * sizey * sizez;

        for (int i = 0; i < count; i++)
        {
            builder.AppendFormat("({0:0.00};{1}) ", Values[i], Weights[i]);
        }
        
        return builder.ToString();
    }

    public unsafe void Normalize()
    {
        int sizex = SizeX + PaddingXY * 2;
        int sizey = SizeY + PaddingXY * 2;
        int sizez = SizeZ + PaddingZ * 2;

        int count = sizex * sizey * sizez;

        // Walks the padded cells from last to first. Cells with zero weight are left alone, which
        // avoids dividing by zero, and setting the weight to 1 means a second call leaves the
        // means unchanged.
        while (count-- > 0)
        {
            if(Weights[count] > 0)
            {
                Values[count] /= Weights[count];
                Weights[count] = 1;
            }
        }
    }

    /// <summary>
    /// Offset in floats from Values: x steps by 1, y by Pitch and z by SlicePitch, with no padding
    /// offset added.
    /// </summary>
    public int GetIndex(int x, int y, int z) => x + Pitch * y + SlicePitch * z;
    public unsafe float GetValue(int x, int y, int z)
    {
        int idx = GetIndex(x, y, z);
        return Values[idx];
    }
    public unsafe float GetWeight(int x, int y, int z)
    {
        int idx = GetIndex(x, y, z);
        return Weights[idx];
    }
    public unsafe void Get(int x, int y, int z, out float value, out float weight)
    {
        int idx = GetIndex(x, y, z);
        value = Values[idx];
        weight = Weights[idx];
    }
    /// <summary>
    /// Adds to the running sum and count, so after Normalize the cell holds the mean of everything
    /// inserted there.
    /// </summary>
    public unsafe void Insert(int x, int y, int z, float value)
    {
        int idx = GetIndex(x, y, z);
        Values[idx] += value;
        Weights[idx] += 1;
    }

    public unsafe float GetValue(int index) => Values[index];
    public unsafe void SetValue(int index, float value) => Values[index] = value;
    public unsafe float GetWeight(int index) => Weights[index];
    public unsafe void Get(int index, out float value, out float weight)
    {
        value = Values[index];
        weight = Weights[index];
    }
    public unsafe void SetWeight(int index, float weight) => Weights[index] = weight;
    public unsafe void SetWeight(int index, float value, float weight)
    {
        Values[index] = value;
        Weights[index] = weight;
    }

    public int StrideX => 1;
    public int StrideY => Pitch;
    public int StrideZ => SlicePitch;

    /// <summary>
    /// Insert into the geometry
    /// http://stackoverflow.com/questions/20839386/insert-values-in-3d-accumulator-array-rather-than-set-in-java
    /// </summary>
    public unsafe void Insert(int i, int j, float L, float l)
    {
        // Insert into the geometry
        // http://stackoverflow.com/questions/20839386/insert-values-in-3d-accumulator-array-rather-than-set-in-java

        float x = i / SigmaS;
        // Coordinates truncate toward zero and are clamped to the last cell on the upper side.
        // With SigmaS 16 and SigmaR 0.1, pixel (40, 5) with L 0.25 scales to about (2.5, 0.31,
        // 2.5) and lands in cell (2, 0, 2).
        float y = j / SigmaS;
        float z = L / SigmaR;

        int ix = Math.Min((int)x, SizeX - 1);
        int iy = Math.Min((int)y, SizeY - 1);
        int iz = Math.Min((int)z, SizeZ - 1);

        int index = GetIndex(ix, iy, iz);

        Values[index] += l;
        Weights[index] += 1;
    }

    public float Trilinear(int i, int j, float L)
    {
        float x = i / SigmaS;
        float y = j / SigmaS;
        float z = L / SigmaR;

        return TrilinearInterpolation(x, y, z);
    }

    private unsafe float TrilinearInterpolation(float x, float y, float z)
    {
        // Clamping to size minus two keeps the +1 neighbour on each axis inside the grid. dx, dy
        // and dz are the fractional distances used as blend weights; for example x 2.5 gives ix 2
        // and dx 0.5, an equal mix of columns 2 and 3.
        int ix = Math.Min((int)x, SizeX - 2);
        int iy = Math.Min((int)y, SizeY - 2);
        int iz = Math.Min((int)z, SizeZ - 2);

        float dx = x - ix;
        float dy = y - iy;
        float dz = z - iz;

        int index = GetIndex(ix, iy, iz);

        // Each corner is weighted by the product of its closeness along all three axes; the eight
        // weights sum to 1, so a constant grid returns that constant.
        return Values[index]                                * (1 - dx) * (1 - dy) * (1 - dz) +
               Values[index + StrideX]                      * (    dx) * (1 - dy) * (1 - dz) +
               Values[index + StrideY]                      * (1 - dx) * (    dy) * (1 - dz) +
               Values[index + StrideX + StrideY]            * (    dx) * (    dy) * (1 - dz) +
               Values[index + StrideZ]                      * (1 - dx) * (1 - dy) * (    dz) +
               Values[index + StrideX + StrideZ]            * (    dx) * (1 - dy) * (    dz) +
               Values[index + StrideY + StrideZ]            * (1 - dx) * (    dy) * (    dz) +
               Values[index + StrideX + StrideY + StrideZ]  * (    dx) * (    dy) * (    dz);
    }
}
