/*
 * Starts and stops a single-instance WPF desktop application. Main first applies process-wide
 * settings. On the first launch after an upgrade, it migrates the settings and removes older
 * version folders. It then sets the UI culture and checks for native runtime libraries and the
 * imaging library. Finally it claims the single-instance slot and creates, initializes and runs
 * App. OnExit deletes a session file and logs the stop.
 */
namespace OneFix
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using SolneVo.Boost.Helpers;
	using SolneVo.Boost.Models;
	using SolneVo.Boost.Properties;
	using SolneVo.Controls;
	using SolneVo.Core;
	using Telranix.SolneVo.Imaging;
	using Telranix.SolneVo.Core.ServiceLocation;
	using Microsoft.Shell;
	using SolneVo.Boost.ViewModels;
	using SolneVo.Boost;
	using Microsoft.Win32;
	using System.Net;


	using System.Net.Security;

	using System.Security.Cryptography.X509Certificates;


	///<summary>
	///Interaction logic for App.xaml
	///</summary>
	public partial class App : Application, System.Windows.Markup.IComponentConnector, ISingleInstanceApp
	{
		
		public App() : base()
		{
		}

		AppHelper _appHelper;


		SplashScreen _splashScreen;

		public AppHelper Helper
		{
			get
			{
				return _appHelper;
			}
		}

		public static bool RunLoaderOnExit
		{
			get;
			set;
		}

		public static string ExitAndReturnTo
		{
			get;
			set;
		}

	



		/// <summary>
		/// A failed delete is recorded as a crash report instead of being thrown, so shutdown still
		/// reaches base.OnExit.
		/// </summary>
		protected override void OnExit(System.Windows.ExitEventArgs e)
		{
			string path = Path.Combine(AppUtil.ConfigDirectory, "~sesion");

			if (File.Exists(path))
			{
				try
				{
					File.Delete(path);
				}
				catch (Exception ex)
				{
					CrashReportHelper.InsertCrashReport("App Crash", ex);
				}
			}


			if (OneFix.Properties.Settings.Default.UseSensitivityLogging)
			{
				SolneVo.Core.SensitivityLogger.LogApplicationStop(null);
			}


			base.OnExit(e);
		}

		/// <summary>
		/// Accepts a certificate only when no policy error is reported, so a name mismatch, a chain
		/// error or a missing certificate makes it return false and rejects the connection.
		/// </summary>
		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Looks only in the Windows system32 folder. When the file is absent, it may file a
		/// report, then shows a message, opens the download link and returns false.
		/// </summary>
		private static bool CheckRuntimeLibrary(string fileName)
		{
			string libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "system32\\" + fileName);

			if (File.Exists(libraryPath))
			{
				return true;
			}

			if (OneFix.Properties.Settings.Default.IsProblemReportsEnabled)
			{
				CrashReportHelper.InsertCrashReport(OneFix.Properties.Settings.Default.AppName + " Debug",
						new DllNotFoundException(fileName + " missing"), true, fileName + " missing");
			}

			MessageBox.Show(StringTable.VCRedistMissing);
			AppUtil.OpenUrl(StringTable.VCRedistLink);

			return false;
		}


		/// <summary>
		///Application Entry Point.
		///</summary>
		[System.STAThreadAttribute()]
		public static void Main()
		{
			// The callback is attached to ServicePointManager, so it applies to later requests
			// across the whole process.
			if (SolneVo.Boost.Models.AppEnvironment.GetVerifyPeer(OneFix.Properties.Settings.Default.RegKey))
			{
				ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
			}


			if (OneFix.Properties.Settings.Default.UpgradeRequired)
			{
				try
				{
					// An upgrade failure is swallowed, so the flag is still cleared and saved and
					// the migration is not retried on every start.
					OneFix.Properties.Settings.Default.Upgrade();
				}
				catch (Exception) { }
				OneFix.Properties.Settings.Default.UpgradeRequired = false;
				OneFix.Properties.Settings.Default.Save();

				List<string> exeDirVersionList = new List<string>();

				// Version folders are the siblings of the config directory, under its parent.
				string versionPath = SolneVo.Core.AppUtil.GetParentDirectory(AppUtil.ConfigDirectory);

				if (System.IO.Directory.Exists(versionPath))
				{
					string[] versions = Directory.GetDirectories(versionPath);

					foreach (var item in versions)
					{
						// Only folder names that parse as a Version are kept: "3.1.0" is kept and
						// "logs" is ignored.
						if (Version.TryParse(Path.GetFileName(item), out var version))
						{
							exeDirVersionList.Add(item);
						}
					}
				}

				// Sorting compares Version values, not strings, so 10.0 ranks above 9.5.
				var orderVersions = exeDirVersionList.OrderByDescending(d => new Version(Path.GetFileName(d))).ToList();

				// Starting at k = 1 keeps index 0, the highest version. With 3.1, 3.0 and 2.9
				// present, 3.0 and 2.9 are deleted, and a failed delete is ignored.
				for (int k = 1; k < orderVersions.Count; k++)
				{
					try
					{
						System.IO.Directory.Delete(orderVersions[k], true);
					}
					catch (Exception)
					{

					}
				}
			}

			Version scriptVersion = new Version(12, 0);
			VersionRequirement.InstallScriptHost(scriptVersion);

			SolneVo.Controls.DpiDecorator.IsDpiAware = OneFix.Properties.Settings.Default.IsDpiAware;
			SolneVo.Controls.StyleService.UseVideoTooltips = OneFix.Properties.Settings.Default.UseRichTooltips;

			if (!DesktopBridgeHelpers.IsRunningAsUwp)
			{
				try
				{
					string baseLanguage = SolneVo.Boost.Models.AppEnvironment.GetRegistryBaseLanguage(OneFix.Properties.Settings.Default.RegKey);

					// The registry language replaces the stored setting only when it is non-null
					// and differs from it, and it is saved so the next start sees it.
					if (baseLanguage != null && baseLanguage != OneFix.Properties.Settings.Default.Language)
					{
						OneFix.Properties.Settings.Default.Language = baseLanguage;
						OneFix.Properties.Settings.Default.Save();
					}
				}
				catch (Exception) { }

				if (!string.IsNullOrEmpty(OneFix.Properties.Settings.Default.Language))
				{
					// The culture is set on the main thread before App is created, so the UI built
					// later uses it.
					CultureInfo ci = new CultureInfo(OneFix.Properties.Settings.Default.Language, true);
					Thread.CurrentThread.CurrentCulture = ci;
					Thread.CurrentThread.CurrentUICulture = ci;
				}

				try
				{
					// Because the || short-circuits, checking stops at the first missing library,
					// so at most one message is shown before Main returns.
					if (!CheckRuntimeLibrary("msvcp140.dll")
						|| !CheckRuntimeLibrary("vcruntime140.dll")
						|| !CheckRuntimeLibrary("vcomp140.dll"))
					{
						return;
					}
				}
				catch (Exception) { }

				try
				{
					var IE = Telranix.SolneVo.Imaging.IPP.InitStatus;
					var capabilities = Telranix.SolneVo.Imaging.IPP.GetCpuFeaturesStatus;
					var cpuid = Telranix.SolneVo.Imaging.IPP.CPUID;

					if (OneFix.Properties.Settings.Default.IsProblemReportsEnabled)
					{
						// A report is filed only for statuses other than NoErr and
						// CpuNotSupportedWarn.
						if (IE != IppStatus.NoErr && IE != IppStatus.CpuNotSupportedWarn)
						{
							CrashReportHelper.InsertCrashReport(OneFix.Properties.Settings.Default.AppName + " Debug",
									new SystemException("Intel IPP Warning"), true,
									string.Format("Init : {0}    GetCpuFeatures : {1}    CPUID : {2}", IE, capabilities, cpuid));
						}
					}
				}
				catch { }
			}

			// Only the first process gets true, and a later launch prints a warning and exits
			// without running.
			var Process = Microsoft.Shell.SingleInstance<App>.InitializeAsFirstInstance("vh3ezuk1enmx1ygbzd41amlbmls511mj_v10");
			if (Process)
			{
				try
				{
					App app = new App();
					app.Init();
					app.Run();
				}
				catch (Exception)
				{
				}
				finally
				{
					// Cleanup runs in finally, whether Run returns or throws.
					SingleInstance<App>.Cleanup();
				}
			}
			else
			{
				Console.WriteLine("[Warning] App is already running.");
			}
		}


		/// <summary>
		/// Installs the service locator before Bootstrap.Init runs and creates AppHelper last, and
		/// Main calls it before Run.
		/// </summary>
		public void Init()
		{
			var services = new SolneVoServiceLocator();
			ServiceLocator.SetLocatorProvider(() => services);
			SolneVo.Boost.Bootstrap bootStrap = new SolneVo.Boost.Bootstrap();
			bootStrap.Init();
			_appHelper = new AppHelper(this, new StartupWindowViewModel());
		}

		/// <summary>
		/// Returns true for any arguments without using them.
		/// </summary>
		public bool SignalExternalCommandLineArgs(IList<string> args)
		{
			return true;
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
		}

		/// <summary>
		/// The Version constructor throws if the stored setting is not a valid version string.
		/// </summary>
		public Version GetVersion()
		{
			return new Version(OneFix.Properties.Settings.Default.Version);
		}

		private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
		}

		public LicenseInformation LicenseInformation
		{
			get;
		}
	}
}
