namespace OneFix
{
	/// <summary>
	/// What the mail service is told about the program: its name, and the newsletter address with
	/// whether the user was already signed up. No newsletter address is part of this program, so
	/// the sign-up step is skipped.
	/// </summary>
	public static class ApplicationInfo
	{
		public static string AppName
		{
			get { return OneFix.Properties.Settings.Default.AppName; }
		}

		public static string NewsletterMail
		{
			get { return null; }
		}

		public static bool NewsletterSent { get; set; }
	}
}
