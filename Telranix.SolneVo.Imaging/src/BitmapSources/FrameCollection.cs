/*
 * A List of Frame objects that adds no members of its own.
 */
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FrameCollection : List<Frame> { }
}
