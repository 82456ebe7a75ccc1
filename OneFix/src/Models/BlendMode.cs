namespace OneFix.Models
{
	/// <summary>
	/// How a colour adjustment is blended into the photo.
	/// </summary>
	public enum BlendMode
	{
		COLOR,
		LUMINOSITY,
		SATURATION,
		HUE
	}
}
