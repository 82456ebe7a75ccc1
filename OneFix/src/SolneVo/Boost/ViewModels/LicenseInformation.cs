namespace SolneVo.Boost.ViewModels
{
	/// <summary>
	/// Licence state handed to the shell when it changes (OnLicenceChanged). Nothing in this
	/// program grants one: App and the shell hold none (null), so every licence check stays
	/// unlicensed.
	/// </summary>
	public sealed class LicenseInformation
	{
		private LicenseInformation()
		{
		}

		public bool IsActive
		{
			get { return false; }
		}

		public bool IsTrial
		{
			get { return true; }
		}
	}
}
