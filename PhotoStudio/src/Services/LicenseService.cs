// Grants no licence: the licence is always None, the watermark always shows, activation always refuses.
using System;
using Telranix.SolneVo.PhotoStudio.Core.Services;

namespace Telranix.SolneVo.PhotoStudio.Shell.Services
{
    /// <summary>
    /// The start's licence service. This build holds no licence and has no way to obtain one: the
    /// licence is None, whatever the modules ask, and never changes.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        public LicenseFlags License => LicenseFlags.None;

        public event EventHandler<LicenseFlags> LicenseChanged
        {
            add { }
            remove { }
        }

        public LicenseFlags ResolveLicenseFromModules() => LicenseFlags.None;
    }

    /// <summary>
    /// The start's try-and-buy service: the program runs as an unlicensed trial, so the watermark
    /// and the activate button always show and activation never succeeds.
    /// </summary>
    public class TryAndBuyService : ITryAndBuyService
    {
        public bool IsTryAndBuy { get; set; } = true;

        public bool DisplayExitPopup => false;

        public bool DisplayActivateDialogOnModuleChange => false;

        public bool DisplayActivateDialogOnSave => false;

        public bool DisplayWatermark => true;

        public bool DisplayActivateButton => true;

        public bool ShowActivateDialog(ActivateClickOrigin clickOrigin) => false;
    }
}
