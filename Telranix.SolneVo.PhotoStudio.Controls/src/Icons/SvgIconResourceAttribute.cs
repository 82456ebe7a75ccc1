/*
 * Marks an enum field with the name of its SVG file; ToSvgIconUri reads that name and appends it
 * to the Resources/SvgIcons folder of the enum's assembly.
 */
using System;

namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

/// <summary>
/// Represents a SVG icon resource.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SvgIconResourceAttribute : Attribute
{
	#region Private fields

	private readonly string _svgIconResourceName;

	#endregion Private fields

	#region Properties

	public string SvgIconResourceName => _svgIconResourceName;

	#endregion Properties

	#region Constructors

	public SvgIconResourceAttribute(string svgIconResourceName)
	{
		_svgIconResourceName = svgIconResourceName;
	}

	#endregion Constructors
}
