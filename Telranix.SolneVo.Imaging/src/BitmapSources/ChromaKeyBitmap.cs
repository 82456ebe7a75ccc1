/*
 * Holds settings for overlaying a selection: a view mode, an overlay colour, an opacity stored as
 * float, and an invert flag.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ChromaKeyBitmap : ChainedBitmap
    {
        protected ChromaKeyBitmap()
        {
        }

        public ChromaKeyBitmap(BitmapSource source, SelectionView view, Color overlayColor, double opacity = 0.5, bool invert = false) : base(source)
        {
            m_view = view;
            m_overlayColor = overlayColor;
            m_opacity = (float)opacity;
            m_invert = invert;

            // OnBlack and OnWhite replace the given colour and opacity with solid black or white
            // at full opacity; for example, OnWhite with opacity 0.5 ends up white at 1.0.
            if (m_view == SelectionView.OnBlack)
            {
                m_overlayColor = Colors.Black;
                m_opacity = 1.0f;
            }
            if (m_view == SelectionView.OnWhite)
            {
                m_overlayColor = Colors.White;
                m_opacity = 1.0f;
            }
        }

        private SelectionView m_view;
        private Color m_overlayColor;
        private float m_opacity;
        private bool m_invert;
    }
}
