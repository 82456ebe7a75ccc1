namespace Telranix.SolneVo.UserManagement
{
    /// <summary>
    /// The signed-in user's account, as the modules see it. The start supplies the implementation.
    /// </summary>
    public interface IUserManagementService
    {
        /// <summary>
        /// Address of the store checkout for the given purchase origin (e.g. "upgrade"), tagged
        /// with the days since installation and the number of launches.
        /// </summary>
        string CheckoutLink(string origin, int? daysSinceInstallation, int launchesCount);
    }
}
