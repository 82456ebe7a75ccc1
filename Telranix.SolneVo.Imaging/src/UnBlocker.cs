/*
 * Reduces blocking artifacts in an 8-bit single plane by adjusting samples around every eighth
 * position along each row, optionally after a transpose so that columns are handled instead.
 * Process runs two parallel passes over the rows. The first pass measures step and curvature
 * differences across each block border, and across a position inside each block as a reference,
 * and collects their magnitudes into four histograms. BuildTransformTable matches each border
 * histogram to its reference to get a table that shrinks border differences. The second pass
 * measures each border again, maps the differences through those tables and spreads the correction
 * over sixteen samples with Smooth.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging {

    public static class UnBlocker {
        /// <summary>
        /// With h set, the plane is transposed so rows become columns, processed, then transposed
        /// back; otherwise block borders are smoothed along each row as stored.
        /// </summary>
        public static unsafe void UnBlock_8u_C3R(Byte* pSrcDst, Int32 srcDstStep, int width, int height, bool h) {
            // The plane is transposed into a temporary single-channel image, Process runs along
            // its rows (height samples each, width rows), and the second transpose uses the
            // swapped rectangle to write the results back into pSrcDst.
            if (h) {
                var buffer = new IppImage(height, width, IppFormat.IPP_8u_C1);
                IPP.Transpose_8u_C1R((IntPtr)pSrcDst, srcDstStep, (IntPtr)buffer, buffer.Stride, new Int32Rect(0, 0, width, height));
                Process((Byte*)buffer.Buffer, buffer.Stride, height, width);
                IPP.Transpose_8u_C1R((IntPtr)buffer, buffer.Stride, (IntPtr)pSrcDst, srcDstStep, new Int32Rect(0, 0, height, width));
            }
            else {
                Process(pSrcDst, srcDstStep, width, height);
            }
        }
        /// <summary>
        /// Here height counts samples along each stored row and width counts rows, since sample j1
        /// of row j sits at j1 + j * srcDstStep. Rows of fewer than 9 samples have no sample at
        /// index 8, the first block border, so nothing is changed.
        /// </summary>
        private static unsafe void Process(Byte* pSrcDst, Int32 srcDstStep, int height, int width) {
            if (height < 9) {
                return;
            }
            // These histograms count magnitudes 0 to 255. listp and listm hold diff_up and diff_dw
            // across borders, and serp and serm hold the same measures inside blocks. Each gets
            // one entry per window, so each pair has equal totals.
            Int32[] listp = new Int32[256];
            Int32[] listm = new Int32[256];
            Int32[] serp = new Int32[256];
            Int32[] serm = new Int32[256];

            /************ параллелим анализ столбцов ************/
            Parallel.For<List<Int32>[]>(0, width,
                () => {
                    // Each worker fills four local lists, which are merged into the shared
                    // histograms under locks only when the worker finishes, keeping locking out of
                    // the per-row loop.
                    List<Int32>[] l = new List<Int32>[4];
                    for (int i = 0; i < 4; i++) {
                        l[i] = new List<Int32>();
                    }
                    return l;
                },
                (j, l, ls) => {
                    // The ten-entry window covers positions i1 - 7 to i1 + 2: two entries are
                    // carried over and eight are read, with -1 past the row end. Entries 8 and 9
                    // are seeded from positions 1 and 2, so the first window covers positions 1 to
                    // 10.
                    Int32[] Line = new Int32[10];
                    int i = 8;
                    int j1 = 1;
                    for (; i < 10; i++) { Line[i] = pSrcDst[j1 + j * srcDstStep]; j1++; }
                    int i1 = 8;

                    for (; i1 < height; i1 += 8) {
                        i = 0;
                        for (; i < 2; i++) { Line[i] = Line[i + 8]; }
                        j1 = i1 - 5;
                        for (; i < 10; i++) { Line[i] = (j1 < height) ? pSrcDst[j1 + j * srcDstStep] : -1; j1++; }

                        Int32 Diff1, Diff2, Diff3, Diff4;
                        // Offset 0 measures across positions i1 - 5 and i1 - 4, inside a block, as
                        // the reference. Offset 4 measures across i1 - 1 and i1, which is the
                        // block border.
                        TrueUnblockStep(Line, 0, out Diff3, out Diff4);
                        TrueUnblockStep(Line, 4, out Diff1, out Diff2);
                        ls[0].Add(Math.Abs(Diff1));
                        ls[1].Add(Math.Abs(Diff2));
                        ls[2].Add(Math.Abs(Diff3));
                        ls[3].Add(Math.Abs(Diff4));
                    }
                    return ls;
                },
                (ls) => {
                    lock (listp) {
                        foreach (Int32 v in ls[0]) { listp[v]++; }
                    }
                    lock (listm) {
                        foreach (Int32 v in ls[1]) { listm[v]++; }
                    }
                    lock (serp) {
                        foreach (Int32 v in ls[2]) { serp[v]++; }
                    }
                    lock (serm) {
                        foreach (Int32 v in ls[3]) { serm[v]++; }
                    }
                });

            /************ получаем таблицы преобразования для минимальных и максимальных выбросов ************/
            byte[] Table_Minus = BuildTransformTable(listp, serp);
            // Each table is matched against its own reference histogram, serp or serm.
            byte[] Table_Plus = BuildTransformTable(listm, serm);

            /************ векторный фильтр вдоль столбцов ************/
            Parallel.For(0, width,
                (j) => {
                    // This window covers positions i1 - 8 to i1 + 7, eight on each side of the
                    // border at i1. Entries 0 to 7 carry values already corrected by the previous
                    // window, so neighbouring corrections add up on shared samples.
                    Int32[] Line = new Int32[16];
                    int i = 8;
                    int j1 = 0;
                    for (; i < 16; i++) { Line[i] = pSrcDst[j1 + j * srcDstStep]; j1++; }
                    int i1 = 8;

                    for (; i1 < height; i1 += 8) {
                        i = 0;
                        for (; i < 8; i++) { Line[i] = Line[i + 8]; }
                        j1 = i1;
                        for (; i < 16; i++) { Line[i] = (j1 < height) ? pSrcDst[j1 + j * srcDstStep] : -1; j1++; }

                        Int32 Diff1, Diff2;
                        // Offset 5 puts the border between entries 7 and 8. Diff1 is mapped
                        // through Table_Minus and Diff2 through Table_Plus, and both keep their
                        // sign.
                        TrueUnblockStep(Line, 5, out Diff1, out Diff2);

                        LimitDiff(ref Diff1, Table_Minus);
                        LimitDiff(ref Diff2, Table_Plus);

                        Smooth(Line, Diff1, Diff2);

                        i = 0;
                        j1 = i1 - 8;
                        // Write-back stops at the row end, so -1 placeholders and their adjusted
                        // values are never stored.
                        for (; i < 16 && j1 < height; i++, j1++) {
                            pSrcDst[j1 + j * srcDstStep] = (byte)Line[i];
                        }
                    }
                    for (; i < 16 && j1 < height; i++, j1++) {
                        pSrcDst[j1 + j * srcDstStep] = (byte)Line[i];
                    }
                }
            );
        }

        /// <summary>
        /// Reads six consecutive entries from index i, three before the border (_2, _1, _0) and
        /// three after (h1, h2, h3). For 100, 100, 100 then 116, 116, 116, diff_up is (15*16 -
        /// 10*16 + 3*16 + 4) &gt;&gt; 3 = 16 and diff_dw is 0, and a ramp 0..5 gives 0 for both.
        /// Results are clamped to -255..255 so their magnitudes can index the tables.
        /// </summary>
        private static void TrueUnblockStep(Int32[] t, int i, out Int32 diff_up, out Int32 diff_dw) {
            int j = i++;
            Int32 _2 = t[j++];
            Int32 _1 = t[j++];
            Int32 _0 = t[j++];
            Int32 h1 = t[j++];
            Int32 h2 = t[j++];
            Int32 h3 = t[j];

            if (h3 >= 0) {
                diff_up = (((15 * (h1 - _0) - 10 * (h2 - _1) + 3 * (h3 - _2)) + 4) >> 3);
                diff_dw = ((-2 * (h1 + _0) + 3 * (h2 + _1) - (h3 + _2)));
            }
            else if (h2 >= 0) {
                diff_up = (((-3 * _2 + 10 * _1 - 15 * _0 + 12 * h1 - 4 * h2) + 4) >> 3);
                diff_dw = (-_2 + 3 * _1 - 2 * _0 - h1 + h2);
            }
            else {
                diff_up = (((-3 * _2 + 10 * _1 - 15 * _0 + 8 * h1) + 4) >> 3);
                diff_dw = 0;
            }

            LimitDiff(ref diff_up);
            LimitDiff(ref diff_dw);
        }

        /// <summary>
        /// For each magnitude i, nl counts the reference bins whose running total stays within ip's
        /// running total up to i, stepping back one bin on overshoot. The table lowers i to i + 1 -
        /// nl (for example i = 5, nl = 3 gives 3), to 0 when i &lt;= nl, and leaves i unchanged
        /// while nl is 0. Equal totals let the reference sum catch up within 256 bins.
        /// </summary>
        private static byte[] BuildTransformTable(Int32[] ip, Int32[] ms) {
            Byte[] DTable = new Byte[256];

            long Sum = 0;
            long SerSum = 0;
            int nl = 0;
            for (int i = 0; i < 256; i++) {
                Sum += ip[i];
                for (; SerSum < Sum; nl++) { SerSum += ms[nl]; }
                if (SerSum > Sum) { SerSum -= ms[--nl]; }
                DTable[i] = (nl != 0) ? (Byte)((i > nl) ? i + 1 - nl : 0) : (Byte)i;
            }
            return DTable;
        }

        private static void LimitDiff(ref Int32 diff) {
            if (diff < -255) diff = -255;
            if (diff > 255) diff = 255;
        }
        /// <summary>
        /// Keeps the sign and replaces the magnitude with the table entry; the magnitude is at most
        /// 255 because TrueUnblockStep clamps it.
        /// </summary>
        private static void LimitDiff(ref Int32 diff, Byte[] ptable) {
            diff = (diff < 0) ? -ptable[-diff] : ptable[diff];
        }

        /// <summary>
        /// The border lies between entries 7 and 8. diff_dw terms are added before the border and
        /// subtracted after it, growing toward it: 64 gives 1, 3, 6, 10, 15, 21, 28 on entries 1 to
        /// 7 and the negatives on entries 14 down to 8. Each diff_up term, (128 - c * diff_up)
        /// &gt;&gt; 8, rounds -c * diff_up / 256 and is added equally at mirrored entries.
        /// </summary>
        private static void Smooth(Int32[] Line, Int32 diff_dw, Int32 diff_up) {
            if (diff_dw == 0 && diff_up == 0) return;
            Int32 n_dw = (diff_dw + 32) >> 6;
            Int32 n_up = (3 * diff_dw + 32) >> 6;
            Int32 n_dw0 = (3 * diff_dw + 16) >> 5;
            Int32 n_up0 = (5 * diff_dw + 16) >> 5;
            Int32 n_dw1 = (15 * diff_dw + 32) >> 6;
            Int32 n_up1 = (21 * diff_dw + 32) >> 6;
            Int32 n_dw2 = (7 * diff_dw + 8) >> 4;
            Int32 k_inv = (128 - diff_up) >> 8;
            Int32 k = (128 - 11 * diff_up) >> 8;
            Int32 k0 = (128 - 31 * diff_up) >> 8;
            Int32 k1 = (128 - 58 * diff_up) >> 8;
            Int32 k1_inv = (128 - 57 * diff_up) >> 8;
            Int32 k2 = (128 - 22 * diff_up) >> 8;
            Int32 k2_inv = (128 + 42 * diff_up) >> 8;
            Int32 k3_inv = (128 + 138 * diff_up) >> 8;

            Sum(ref Line[0], k_inv);
            Sum(ref Line[1], n_dw + k);
            Sum(ref Line[2], n_up + k0);
            Sum(ref Line[3], n_dw0 + k1);
            Sum(ref Line[4], n_up0 + k1_inv);
            Sum(ref Line[5], n_dw1 + k2);
            Sum(ref Line[6], n_up1 + k2_inv);
            Sum(ref Line[7], n_dw2 + k3_inv);
            Sum(ref Line[8], k3_inv - n_dw2);
            Sum(ref Line[9], k2_inv - n_up1);
            Sum(ref Line[10], k2 - n_dw1);
            Sum(ref Line[11], k1_inv - n_up0);
            Sum(ref Line[12], k1 - n_dw0);
            Sum(ref Line[13], k0 - n_up);
            Sum(ref Line[14], k - n_dw);
            Sum(ref Line[15], k_inv);
        }

        /// <summary>
        /// Clamping to 0..255 keeps the later byte cast in Process from wrapping.
        /// </summary>
        private static void Sum(ref Int32 a, Int32 b) {
            a += b;
            if (a < 0) {
                a = 0;
            }
            else if (a > 255) {
                a = 255;
            }
        }
    }

}
