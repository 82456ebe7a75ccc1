/*
 * Checks that LicenseService stays at LicenseFlags.None and that TryAndBuyService keeps its
 * watermark and activate button while refusing every activation.
 */
using System;
using System.Linq;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Shell.Services;
using Xunit;

namespace Program.Tests.PhotoStudio
{
    // The start's licence and try-and-buy services: nothing ever grants a licence.
    public class LicenceTests
    {
        [Fact]
        public void NoLicenceIsEverGranted()
        {
            ILicenseService licence = new LicenseService();
            bool changed = false;
            // The handler records any LicenseChanged event, and resolving to None must raise none.
            licence.LicenseChanged += (s, e) => changed = true;

            Assert.Equal(LicenseFlags.None, licence.License);
            Assert.Equal(LicenseFlags.None, licence.ResolveLicenseFromModules());
            Assert.False(changed);
        }

        [Fact]
        public void WatermarkShowsAndActivationRefusesWhateverIsAsked()
        {
            ITryAndBuyService tryAndBuy = new TryAndBuyService();
            // Turning try-and-buy off hides neither the watermark nor the activate button.
            tryAndBuy.IsTryAndBuy = false;

            // Every value of ActivateClickOrigin is tried, so an origin added to the enum is
            // covered as well.
            foreach (var origin in Enum.GetValues(typeof(ActivateClickOrigin)).Cast<ActivateClickOrigin>())
            {
                Assert.False(tryAndBuy.ShowActivateDialog(origin));
            }
            Assert.True(tryAndBuy.DisplayWatermark);
            Assert.True(tryAndBuy.DisplayActivateButton);
        }
    }
}
