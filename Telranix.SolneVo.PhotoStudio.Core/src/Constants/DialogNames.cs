/*
 * Defines string keys for dialogs. Each value equals its constant's name through nameof, so
 * renaming a constant also changes the key that dialog registrations and callers must match.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Constants
{
    public static class DialogNames
    {
        public const string SimpleDialog = nameof(SimpleDialog);
        public const string LoginDialog = nameof(LoginDialog);
        public const string EmailCollectorDialog = nameof(EmailCollectorDialog);
        public const string AccountValidateDialog = nameof(AccountValidateDialog);
        public const string AccountInformation = nameof(AccountInformation);
        public const string FeedbackDialog = nameof(FeedbackDialog);
        public const string AboutDialog = nameof(AboutDialog);
        public const string OptionsDialog = nameof(OptionsDialog);
        public const string TrustpilotRedirectDialog = nameof(TrustpilotRedirectDialog);
        public const string TrustpilotNegativeDialog = nameof(TrustpilotNegativeDialog);
        public const string PrintDialog = nameof(PrintDialog);
    }
}
