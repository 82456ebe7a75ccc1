/*
 * Runs the shared runtime bootstrap once, before this class is first used.
 */
using RuntimeSupport;

internal sealed class ModuleStartup
{
    static ModuleStartup()
    {
        RuntimeBootstrap.Start();
    }
}
