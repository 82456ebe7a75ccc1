/*
 * Groups a StreamHeader field and an Rgba field into one value type.
 */
namespace App.Metadata;

internal struct CompositeStyle
{
	public StreamHeader Rgba;

	public Rgba Alpha;
}
