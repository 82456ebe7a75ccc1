namespace SolneVo.Boost.Properties
{
	/// <summary>
	/// Texts of the start checks.
	/// </summary>
	public static class StringTable
	{
		public static string VCRedistMissing
		{
			get { return "The Microsoft Visual C++ Redistributable (x64) is missing. Please install it, then start the program again."; }
		}

		/// <summary>
		/// Microsoft's download of the current Visual C++ Redistributable (x64).
		/// </summary>
		public static string VCRedistLink
		{
			get { return "https://aka.ms/vs/17/release/vc_redist.x64.exe"; }
		}
	}
}
