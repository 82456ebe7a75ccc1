/*
 * Defines the string names of views. Nearly every value equals its constant's name through nameof,
 * so renaming a constant changes the navigation key. Some names, such as FilmstripView,
 * NotificationView and PaywallsView, match RegionNames constants of the same name.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class ViewNames
    {
        public const string HomeView = nameof(HomeView);
        public const string EditorView = nameof(EditorView);
        public const string FilmstripView = nameof(FilmstripView);
        public const string NotificationView = nameof(NotificationView);
        public const string PaywallsView = nameof(PaywallsView);
        /// <summary>
        /// This value is a literal with a capital P, not nameof. Renaming the constant therefore
        /// leaves the key unchanged, and the value differs in case from RegionNames.TrustpilotView.
        /// </summary>
        public const string TrustpilotView = "TrustPilotView";
        public const string CreateAccountView = nameof(CreateAccountView);
        public const string SignInView = nameof(SignInView);
        public const string SignUpView = nameof(SignUpView);
        public const string LoginStayUpToDateView = nameof(LoginStayUpToDateView);
        public const string CheckYourEmailView= nameof(CheckYourEmailView);
        public const string LoadingView = nameof(LoadingView);
        public const string ThirdPartyLoginsView = nameof(ThirdPartyLoginsView);
        public const string EnterEmailView = nameof(EnterEmailView);
        public const string EmailCollectorStayUpToDateView = nameof(EmailCollectorStayUpToDateView);
        public const string AccountCreateView = nameof(AccountCreateView);
        public const string AccountView = nameof(AccountView);
        public const string HelpView = nameof(HelpView);
        public const string AccountNavigationPanelView = nameof(AccountNavigationPanelView);
        public const string GeneralOptionsView = nameof(GeneralOptionsView);
        public const string InterfaceOptionsView = nameof(InterfaceOptionsView);
        public const string PrinterView = nameof(PrinterView);
        public const string PlacementView = nameof(PlacementView);
    }
}
