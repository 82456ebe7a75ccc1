/*
 * Pairs a retail type, read from the JSON key retailType, with a build configuration.
 */
using System.Text.Json.Serialization;

namespace Telranix.SolneVo.Core.Services;

public class Immutable
{
    [JsonPropertyName("retailType")]
    public RetailType RetailType { get; set; }
    public BuildConfiguration BuildConfiguration { get; set; }
}
