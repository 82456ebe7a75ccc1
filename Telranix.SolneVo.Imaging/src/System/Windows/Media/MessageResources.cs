namespace System.Windows.Media
{
	/// <summary>
	/// Error texts of the pixel format helpers.
	/// </summary>
	internal static class MessageResources
	{
		public const string Error_UnknownPixelFormat = "Unknown pixel format: {0}.";
	}
}
