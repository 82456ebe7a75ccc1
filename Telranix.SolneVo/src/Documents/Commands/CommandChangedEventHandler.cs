/*
 * Handler signature for CommandChanged, whose arguments list the command names added and removed.
 */
namespace Telranix.SolneVo.Documents.Commands;

public delegate void CommandChangedEventHandler(object sender, CommandChangedEventArgs e);
