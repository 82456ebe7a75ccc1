/*
 * Reads a JSON file from the installation folder and deserializes it into the model type chosen by
 * a subclass. The subclass supplies the file name through the constructor.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

using Telranix.SolneVo.Constants;

namespace Telranix.SolneVo.Core.Services;

public abstract class ConfigService<TJsonModel> where TJsonModel : class
{
	private readonly string _configFileName;

	protected ConfigService(string configFileName)
	{
		_configFileName = configFileName;
	}

	/// <summary>
	/// Get the config from json file.
	/// </summary>
	/// <returns></returns>
	protected TJsonModel GetConfig()
	{
		var filePath = Path.Combine(Installer.InstallationFolder, _configFileName);

		try
		{
			string jsonText = File.ReadAllText(filePath);
			var options = new JsonSerializerOptions();
			// Lets enum properties be read from their string names in the JSON, not only from
			// numbers.
			options.Converters.Add(new JsonStringEnumConverter());
			return JsonSerializer.Deserialize<TJsonModel>(jsonText, options);
		}
		catch (DirectoryNotFoundException)
		{
			throw;
		}
	}
}
