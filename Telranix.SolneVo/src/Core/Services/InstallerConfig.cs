/*
 * JSON shape of the installer config; either value is null when its key is absent.
 */
using System;
using System.Text.Json.Serialization;

namespace Telranix.SolneVo.Core.Services;

public class InstallerConfig
{
    [JsonPropertyName("installationID")]
    public Guid? InstallationId { get; set; }

    [JsonPropertyName("installationDate")]
    public DateTime? InstallationDate { get; set; }
}
