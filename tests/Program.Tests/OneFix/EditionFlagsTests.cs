using System;
using System.Linq;
using OneFix.Models;
using Xunit;

namespace Program.Tests.OneFix
{
    // The edition bitmasks: every button or panel has a bit of its own, and editions are unions of
    // them.
    public class EditionFlagsTests
    {
        private static bool IsSingleBit(ulong value) => value != 0 && (value & (value - 1)) == 0;

        [Fact]
        public void ToolBarButtonsEachHaveTheirOwnBit()
        {
            ulong[] buttons = Enum.GetValues<ToolBarParts>().Select(p => (ulong)p).Where(IsSingleBit).Distinct().ToArray();
            ulong seen = 0;
            foreach (ulong bit in buttons)
            {
                Assert.Equal(0UL, seen & bit);
                seen |= bit;
            }
            // Bit 0 and bit 10 are kept free.
            Assert.Equal(0UL, seen & 1UL);
            Assert.Equal(0UL, seen & 0x200UL);
        }

        [Fact]
        public void EditionsAreMadeOfButtonsOnly()
        {
            ulong allButtons = Enum.GetValues<ToolBarParts>().Select(p => (ulong)p).Where(IsSingleBit).Aggregate(0UL, (a, b) => a | b);
            foreach (ToolBarParts edition in Enum.GetValues<ToolBarParts>())
                Assert.Equal(0UL, (ulong)edition & ~allButtons);
        }

        [Fact]
        public void EditionsHoldTheirButtons()
        {
            Assert.True(ToolBarParts.PhotoSuite.HasFlag(ToolBarParts.Cutter | ToolBarParts.Maximizer));
            Assert.True(ToolBarParts.PhotoFocus.HasFlag(ToolBarParts.Email));
            Assert.False(ToolBarParts.PhotoFix.HasFlag(ToolBarParts.Share));
            Assert.False(ToolBarParts.Uwp.HasFlag(ToolBarParts.Print));
            // The three store editions are one value.
            Assert.Equal(ToolBarParts.PhotoEditorWS, ToolBarParts.PhotoMaximizerWS);
        }

        [Fact]
        public void PalettesEachHaveTheirOwnBitAndBitZeroMatchesNone()
        {
            ulong[] palettes = Enum.GetValues<PaletteFlags>().Select(p => (ulong)p).Where(IsSingleBit).Distinct().ToArray();
            Assert.Equal(palettes.Length, Enum.GetValues<PaletteFlags>().Count(p => IsSingleBit((ulong)p)));
            Assert.DoesNotContain(1UL, palettes);
            Assert.DoesNotContain(1UL << 44, palettes);
            Assert.Equal(0UL, (ulong)PaletteFlags.PhotoEditor & (ulong)(PaletteFlags.IsVisible | PaletteFlags.IsExpanded | PaletteFlags.IsHidden));
        }
    }
}
