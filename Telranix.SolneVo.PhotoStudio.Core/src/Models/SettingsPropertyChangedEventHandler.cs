/*
 * Signature for handlers that receive SettingsPropertyChangedEventArgs.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public delegate void SettingsPropertyChangedEventHandler(object sender, SettingsPropertyChangedEventArgs e);
}
