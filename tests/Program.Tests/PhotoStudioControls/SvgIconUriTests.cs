using System;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;
using Xunit;

namespace Program.Tests.PhotoStudioControls
{
    // SvgIcon<T> sets its Source from this pack URI; the SVG lies in the enum's own assembly.
    public class SvgIconUriTests
    {
        static SvgIconUriTests()
        {
            // WPF registers the pack scheme when it loads; without WPF it is registered here.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }

        [Fact]
        public void PointsIntoTheEnumsAssemblyByItsSimpleName()
        {
            Uri uri = CommonSvgIconType.Activate.ToSvgIconUri();

            Assert.Equal("pack://application:,,,/Telranix.SolneVo.PhotoStudio.Controls;component/Resources/SvgIcons/activate.svg", uri.OriginalString);
        }

        [Fact]
        public void ValueWithoutAnIconGivesNoUri()
        {
            Assert.Null(((CommonSvgIconType)1000).ToSvgIconUri());
        }
    }
}
