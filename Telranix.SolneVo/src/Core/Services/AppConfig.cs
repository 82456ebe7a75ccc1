/*
 * Maps the JSON root's applicationSettings object and its nested immutable object onto typed
 * properties.
 */
using System.Text.Json.Serialization;

namespace Telranix.SolneVo.Core.Services
{
	public class AppConfig
    {
		[JsonPropertyName("applicationSettings")]
		public ApplicationSettings ApplicationSettings { get; set; }
	}

	public class ApplicationSettings
	{
		[JsonPropertyName("immutable")]
		public Immutable Immutable { get; set; }
	}
}
