using System;

namespace Telranix.SolneVo.Documents;

/// <summary>
///	A simple EventArgs containing a reference to an IView
/// </summary>
public class ViewEventArgs : EventArgs
{
	#region Public properties

	/// <summary>
	///	Reference to the view object associated to this event
	/// </summary>
	public IView View { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	///	Constructor
	/// </summary>
	/// <param name="view">The view object to fire the event with</param>
	public ViewEventArgs(IView view)
	{
		// The view is fixed once constructed; the private setter keeps handlers from replacing it.
		View = view;
	}

	#endregion
}
