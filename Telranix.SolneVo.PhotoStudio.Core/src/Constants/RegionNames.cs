/*
 * Defines string names for UI regions. Each value equals its constant's name through nameof, so
 * renaming a constant changes the region key that views and navigation code must use. Several of
 * these names also appear as constants in ViewNames.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class RegionNames
    {
        public const string MainWindowContent = nameof(MainWindowContent);
        public const string EditViewImageNavigator = nameof(EditViewImageNavigator);
        public const string EditViewFeatureToolbar = nameof(EditViewFeatureToolbar);
        public const string EditViewArtboard = nameof(EditViewArtboard);
        public const string FilmstripView = nameof(FilmstripView);
        public const string NotificationView = nameof(NotificationView);
        public const string PaywallsView = nameof(PaywallsView);
        /// <summary>
        /// The value here is "TrustpilotView". ViewNames.TrustpilotView is "TrustPilotView", with a
        /// capital P, so the two constants hold different strings.
        /// </summary>
        public const string TrustpilotView = nameof(TrustpilotView);
        public const string LoginDialogContent = nameof(LoginDialogContent);
        public const string LoginDialogCreateAccount3rdPartyLoginsRegion = nameof(LoginDialogCreateAccount3rdPartyLoginsRegion);
        public const string LoginDialogSignIn3rdPartyLoginsRegion = nameof(LoginDialogSignIn3rdPartyLoginsRegion);
        public const string EmailCollectorDialogContent = nameof(EmailCollectorDialogContent);
        public const string AccountDialogContent = nameof(AccountDialogContent);
        public const string OptionsTabsContent = nameof(OptionsTabsContent);
        public const string AccountNavigationPanelContent = nameof(AccountNavigationPanelContent);
        public const string AccountCreateNavigationPanelContent = nameof(AccountCreateNavigationPanelContent);
        public const string PrintDialogSettings = nameof(PrintDialogSettings);

    }
}
