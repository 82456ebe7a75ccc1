using System;

namespace Telranix.SolneVo.Imaging.Utils
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The top-left w x h part of an [x, y] array, copied.
        /// </summary>
        public static T[,] Crop<T>(this T[,] array, int w, int h)
        {
            T[,] result = new T[w, h];
            int width = Math.Min(w, array.GetLength(0));
            int height = Math.Min(h, array.GetLength(1));
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[x, y] = array[x, y];
            return result;
        }
    }
}
