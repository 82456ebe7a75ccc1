using System;

namespace Telranix.SolneVo.Documents.Commands;

public class CommandChangedEventArgs : EventArgs
{
	#region Public properties

	/// <summary>
	/// Returns commands added
	/// </summary>
	public ICommandCollection Added { get; }
	/// <summary>
	/// Returns commands removed
	/// </summary>
	public ICommandCollection Removed { get; }

	#endregion

	#region Constructors

	/// <summary>
	/// Both collections are kept exactly as passed; neither is copied or checked for null.
	/// </summary>
	public CommandChangedEventArgs(ICommandCollection added, ICommandCollection removed)
	{
		Added = added;
		Removed = removed;
	}

	#endregion
}
