using System.Threading;

namespace SolneVo.UserManagment
{
	/// <summary>
	/// One cancellation source for the user's running uploads: every token given out is cancelled
	/// together by CancelAll.
	/// </summary>
	public static class CancellationTokenManager
	{
		private static readonly object s_lock = new object();
		private static CancellationTokenSource s_source = new CancellationTokenSource();

		public static CancellationToken GenerateCancellationToken()
		{
			lock (s_lock)
			{
				return s_source.Token;
			}
		}

		public static void CancelAll()
		{
			lock (s_lock)
			{
				s_source.Cancel();
				s_source = new CancellationTokenSource();
			}
		}
	}

	/// <summary>
	/// Graph API version the photo posts are sent to.
	/// </summary>
	public static class FBShareAccessToken
	{
		public const string APP_VERSION = "v2.8";
	}
}
