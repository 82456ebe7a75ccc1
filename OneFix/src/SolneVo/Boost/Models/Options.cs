using System;
using System.IO;
using Newtonsoft.Json;
using SolneVo.Core;

namespace SolneVo.Boost.Models
{
	/// <summary>
	/// The options of the options dialog, kept in options.json in the configuration folder.
	/// </summary>
	public class Options
	{
		public Options()
		{
			ApplicationSettings = Load() ?? new ApplicationSettings();
		}

		public static string FilePath
		{
			get { return Path.Combine(AppUtil.ConfigDirectory, "options.json"); }
		}

		public ApplicationSettings ApplicationSettings { get; }

		public void Save()
		{
			Directory.CreateDirectory(AppUtil.ConfigDirectory);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(ApplicationSettings, Formatting.Indented));

			// App.Main reads the language and the problem-report choice from the program settings.
			if (!string.IsNullOrEmpty(ApplicationSettings.language))
				global::OneFix.Properties.Settings.Default.Language = ApplicationSettings.language;
			global::OneFix.Properties.Settings.Default.IsProblemReportsEnabled = ApplicationSettings.senProblemFeedback;
			global::OneFix.Properties.Settings.Default.Save();
		}

		private static ApplicationSettings Load()
		{
			try
			{
				return File.Exists(FilePath) ? JsonConvert.DeserializeObject<ApplicationSettings>(File.ReadAllText(FilePath)) : null;
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
			{
				return null;
			}
		}
	}
}
