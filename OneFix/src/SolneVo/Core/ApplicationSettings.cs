namespace SolneVo.Core
{
	/// <summary>
	/// The options the user sets in the options dialog (language, report choices), and the
	/// stored licence state the store check reads. Nothing in this program sets IsFullLicense: it
	/// stays false, so the program is never taken for paid.
	/// </summary>
	public class ApplicationSettings
	{
		public static bool IsFullLicense { get; set; }

		/// <summary>
		/// Culture name, such as "fr-FR".
		/// </summary>
		public string language;

		/// <summary>
		/// True when any report (usage or problem) may be sent.
		/// </summary>
		public bool sendFeedBack;

		public bool senProblemFeedback;

		public bool senUsageFeedback;
	}
}
