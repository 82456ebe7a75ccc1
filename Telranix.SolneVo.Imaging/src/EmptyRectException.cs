using System.Windows;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// An error type whose meaning comes from its type: a rectangle argument was empty.
    /// </summary>
    public class EmptyRectException : SolneVoException
    {
        public EmptyRectException()
        { }

        public EmptyRectException(Int32Rect rect, string paramName)
            : base(string.Format("The rectangle {0} given as {1} is empty.", rect, paramName))
        { }
    }
}
