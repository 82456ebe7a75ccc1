using System;
using System.Reflection;

namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

internal static class SvgIcons
{
	#region Methods

	public static Uri ToSvgIconUri<TIconType>(this TIconType svgIcon)
		where TIconType : struct, IConvertible
	{
		var type = svgIcon.GetType();
		var assembly = type.Assembly;

		// Combined flags values or undefined values have no matching field, so they produce null
		// rather than an exception.
		var fieldInfo = type.GetField(svgIcon.ToString());
		var svgIconAttribute = fieldInfo?.GetCustomAttribute<SvgIconResourceAttribute>();
		var svgIconResourceName = svgIconAttribute?.SvgIconResourceName;

		if (svgIconResourceName == null)
		{
			return null;
		}

		// The assembly's simple name is the pack URI's assembly segment, so the SVG files must be
		// embedded as resources of the assembly that declares the enum.
		var resourceName = $"pack://application:,,,/{assembly.GetName().Name};component/Resources/SvgIcons/{svgIconResourceName}";

		return new Uri(resourceName);
	}

	#endregion Methods
}
