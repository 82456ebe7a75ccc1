namespace OneFix.Properties
{
	/// <summary>
	/// Texts of the photo lists (metadata captions).
	/// </summary>
	internal static class Resources
	{
		internal static string MetadataFileName
		{
			get { return "File name"; }
		}

		internal static string MetadataFileSize
		{
			get { return "File size"; }
		}
	}
}
