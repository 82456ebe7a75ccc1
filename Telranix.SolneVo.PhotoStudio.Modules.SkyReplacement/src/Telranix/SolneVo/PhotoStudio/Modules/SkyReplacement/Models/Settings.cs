/*
 * Groups the sky replacement render settings into trimap, edge and sky sections, each created once
 * in the constructor and exposed as a get-only property.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public class Settings : RenderSettings
{
    public Settings()
    {
        Trimap = new TrimapSettings();
        Edge   = new EdgeSettings();
        Sky    = new SkySettings();
    }

    public TrimapSettings Trimap { get; }
    public EdgeSettings   Edge   { get; }
    public SkySettings    Sky    { get; }
}
