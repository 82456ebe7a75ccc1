/*
 * Checks a remote server for a newer release of the running app and starts external updater
 * executables. CanUpdate posts the app version, a product id and an optional configId to an
 * endpoint chosen at construction from the registry's application mode, then compares the returned
 * version with the current one. UpdateProcess stores a per-call handler and launches Update.exe
 * with elevation. Every early exit or failed launch calls InvokeEventHandler, which fires that
 * handler and then UpdateProcessFinished. A successful launch does not call it here, so completion
 * is left to a later call.
 */
using System.Net.Http;
using System.Text.Json;

namespace Telranix.SolneVo.PhotoStudio.Core.Services
{
	using InstallerCom;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Net.Mime;
	using System.Security.Cryptography;
	using System.Text.Json.Nodes;
	using System.Threading.Tasks;
	using System.Web;
	using Telranix.SolneVo.Constants;
	using Telranix.SolneVo.Core;
	using Telranix.SolneVo.Core.Services;
	using Newtonsoft.Json.Linq;
	using Telranix.SolneVo.PhotoStudio.Core.Utilities;

	public class UpdateService
	{
		readonly string _updateEndpoint;

		EventHandler _eventHandler;

		/// <summary>
		/// The endpoint is fixed once here: Stage mode uses the stage host, and any other mode uses
		/// the production host.
		/// </summary>
		public UpdateService(IWinOsRegistryService registryService)
		{
			if (registryService.GetSolneVoApplicationMode() == ApplicationMode.Stage)
			{
				_updateEndpoint = "https://stage-update.photo-updates.example/api/v1/products/info";
			}
			else
			{
				_updateEndpoint = "https://update.photo-updates.example/api/v1/products/info";
			}
		}
		/// <summary>
		/// Check if there is new version on updated server
		/// </summary>
		public async Task<bool> CanUpdate(Version appVersion)
		{
			if (appVersion == null)
			{
				return false;
			}

			var @params = new Dictionary<string, string>
			{
				{"productId", "<product-id>"},
				{"version", appVersion.ToString()}
			};

			var jsonString = File.ReadAllText(Path.Combine(Installer.InstallationFolder, "installer-config.json"));
			var jsonObject = JsonSerializer.Deserialize<JsonObject>(jsonString);
			// configId is sent only when the installer config's JSON has that key, so without it
			// the request carries just productId and version.
			var configId = jsonObject?["configId"]?.ToString();

			// add configId
			if (configId != null)
			{
				@params["configId"] = configId;
			}

			// check updates using server
			var result = await InvokeRestPost(_updateEndpoint,
				"Basic <update-service-credentials>", @params);
			if (!string.IsNullOrWhiteSpace(result))
			{
				var jObject = JObject.Parse(result);
				if (jObject != null)
				{
					var version = jObject["version"];
					if (version != null)
					{
						int major;
						if (int.TryParse(version["major"]?.ToString(), out major))
						{
							int minor;
							if (int.TryParse(version["minor"]?.ToString(), out minor))
							{
								int build;
								if (int.TryParse(version["build"]?.ToString(), out build))
								{
									// Only versions with the same major number count. For example,
									// app 2.3.1 with server 2.4.0 gives true, server 3.0.0 gives
									// false, and server 2.3.1 gives false because it is not
									// greater.
									if (major == appVersion.Major)
									{
										var newVersion = new Version(major, minor, build);
										return newVersion > appVersion;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns null for a blank URL or header, a non-success status, or an
		/// HttpRequestException, so CanUpdate treats each of these as no update.
		/// </summary>
		async Task<string> InvokeRestPost(string fullUrl, string oAuthHeader, Dictionary<string, string> @params)
		{
			if (string.IsNullOrWhiteSpace(fullUrl) || string.IsNullOrWhiteSpace(oAuthHeader))
			{
				return null;
			}

			var content = new FormUrlEncodedContent(@params);

			using (var httpClient = new HttpClient())
			{
                httpClient.DefaultRequestHeaders.Add("Authorization", oAuthHeader);

                try
				{
					var responseMessage = await httpClient.PostAsync(fullUrl, content);
					if (!responseMessage.IsSuccessStatusCode)
					{
						return null;
					}
					return await responseMessage.Content.ReadAsStringAsync();
				}
				catch (HttpRequestException)
				{
					return null;
				}
			}
		}

		#region Update

		public event EventHandler UpdateProcessFinished;

		public void UpdateProcess(string module, EventHandler eventHandler = null)
		{
			SetEventHandler(eventHandler);

			if (string.IsNullOrWhiteSpace(module))
			{
				InvokeEventHandler();
				return;
			}

			var runFile = Path.Combine(DirectoryHelper.AppDirectory, "Update.exe");
			if (!File.Exists(runFile))
			{
				InvokeEventHandler();
				return;
			}

			try
			{
				// The arguments are the module followed by Restart when the app is running,
				// otherwise Resume.
				var process =
					new ProcessStartInfo(runFile, $"{module} {(AppUtil.IsAppRunning() ? UpdateMode.Restart : UpdateMode.Resume)}");
				process.UseShellExecute = true;
				// With UseShellExecute, the runas verb asks for elevation; if the user declines,
				// Process.Start throws and the catch still notifies listeners.
				process.Verb = "runas";
				Process.Start(process);
			}
			catch (Exception)
			{
				InvokeEventHandler();
			}
		}

		public void RunUpdateProcess(string module)
		{
			if (string.IsNullOrWhiteSpace(module))
			{
				return;
			}

			var runFile = Path.Combine(DirectoryHelper.AppDirectory, "RunUpdate.exe");
			if (!File.Exists(runFile))
			{
				return;
			}

			// RunUpdate.exe starts without elevation or notification, and nothing happens when the
			// module is blank or the file is absent.
			var process = new ProcessStartInfo(runFile, module);
			Process.Start(process);
		}

		public void InvokeEventHandler()
		{
			_eventHandler?.Invoke(null, EventArgs.Empty);
			// Clearing the handler makes it one-shot, so a repeated call raises only
			// UpdateProcessFinished.
			_eventHandler = null;
			UpdateProcessFinished?.Invoke(this, EventArgs.Empty);
		}

		void SetEventHandler(EventHandler eventHandler)
		{
			_eventHandler = eventHandler;
		}
        #endregion
    }
}
