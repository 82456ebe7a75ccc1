/*
 * Four one-byte channels, stored in the order red, green, blue, alpha.
 */
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct Rgba
{
	public byte Red;

	public byte Green;

	public byte Blue;

	public byte Alpha;
}
