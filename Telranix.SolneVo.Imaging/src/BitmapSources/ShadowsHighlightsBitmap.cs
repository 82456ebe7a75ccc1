/*
 * Stores shadow and highlight amounts on a masked bitmap, together with tunable radius, epsilon,
 * power, mask display and a Type2 switch. DesiredBorder asks for extra margin only in Type2 mode.
 * GetLocalAdjustments reports shadow and highlight masks that are not identity for a region.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ShadowsHighlightsBitmap : MaskedBitmapEx
    {
        public ShadowsHighlightsBitmap(BitmapSource source, double shadows, double highlights)
          : base(source)
        {
            _shadows   = (float) shadows;
            _highlights = (float) highlights;
        }

        float _shadows;
        float _highlights;
        int _showMask;
        /// <summary>
        /// The defaults are radius 1, epsilon 0.01 and power 2; each can be changed through its
        /// property.
        /// </summary>
        int _radius = 1;
        double _epsilon = 0.01;
        double _power = 2;
        bool _type2;

        public int ShowMask { get => _showMask; set => _showMask = value; }
        public int Radius { get => _radius; set => _radius = value; }
        public double Epsilon { get => _epsilon; set => _epsilon = value; }
        public double Power { get => _power; set => _power = value; }
        public bool Type2 { get => _type2; set => _type2 = value; }

        /// <summary>
        /// In Type2 mode the border is twice the radius, so the default Radius 1 asks for 2 pixels;
        /// otherwise no border is requested.
        /// </summary>
        public override int DesiredBorder => Type2 ? Radius * 2 : 0;

        /// <summary>
        /// Shadows is checked before highlights, so when both masks are active the list holds two
        /// entries in that order; a null MaskHelper gives an empty list.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> result = new List<LocalAdjustment>();
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Shadows) == false)
                result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Shadows });
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Highlights) == false)
                result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Highlights });
            return result;
        }
    }
}
