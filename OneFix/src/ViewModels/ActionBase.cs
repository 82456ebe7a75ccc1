using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace OneFix.ViewModels
{
	/// <summary>
	/// How an action runs: Sync at once, Async in the background, AsyncKeep in the background and
	/// kept in the action manager until it reports it is done.
	/// </summary>
	public enum ActionBaseEnum
	{
		Sync,
		Async,
		AsyncKeep
	}

	/// <summary>
	/// A share step (upload, mail, open a page). Execute does the work; MakeWork is how the
	/// after-save queue starts it.
	/// </summary>
	public abstract class ActionBase
	{
		/// <summary>
		/// The error that stopped the action, if any.
		/// </summary>
		protected Exception _ex;

		/// <summary>
		/// Tracking value sent with an upload; none is set in this program.
		/// </summary>
		protected string _preUploadTrackingLink;

		public Guid UID { get; } = Guid.NewGuid();

		public ActionBaseEnum ActionBaseEnum { get; set; }

		public string Status { get; set; }

		public string UserMessage { get; set; }

		public bool WasCancelled { get; set; }

		public string ShareAccessToken { get; set; }

		public Exception Exception
		{
			get { return _ex; }
		}

		public virtual void Execute()
		{
		}

		public void MakeWork()
		{
			Execute();
		}

		/// <summary>
		/// Runs a follow-up action.
		/// </summary>
		protected void Execute(ActionBase action)
		{
			action.MakeWork();
		}
	}

	/// <summary>
	/// Opens Url in the default browser.
	/// </summary>
	public class OpenURLAction : ActionBase
	{
		public string Url { get; set; }

		public override void Execute()
		{
			if (string.IsNullOrEmpty(Url))
				return;
			Process.Start(new ProcessStartInfo(Url) { UseShellExecute = true });
		}
	}

	/// <summary>
	/// The actions still running in the background (AsyncKeep), by UID.
	/// </summary>
	public class ActionManager
	{
		private readonly List<ActionBase> _actions = new List<ActionBase>();

		public IReadOnlyList<ActionBase> Actions
		{
			get { return _actions; }
		}

		public void Add(ActionBase action)
		{
			lock (_actions)
				_actions.Add(action);
		}

		public void RemoveByUID(Guid uid)
		{
			lock (_actions)
				_actions.RemoveAll(a => a.UID == uid);
		}
	}
}
