/*
 * A resource dictionary whose instances all merge one shared dictionary loaded from
 * SubtleControlsResources.xaml in this assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Controls;

public class SubtleControlsResources : ResourceDictionary
{
	private static ResourceDictionary sharedResources;

	public SubtleControlsResources()
	{
		base.MergedDictionaries.Add(GetSharedResources());
	}

	internal static ResourceDictionary GetSharedResources()
	{
		// Built on first request and cached in the static field. The pack URI uses this assembly's
		// name, so later instances reuse the loaded XAML.
		if (sharedResources == null)
		{
			sharedResources = new ResourceDictionary
			{
				Source = new Uri("pack://application:,,,/" + typeof(SubtleControlsResources).Assembly.GetName().Name + ";component/SubtleControlsResources.xaml", UriKind.Absolute)
			};
		}
		return sharedResources;
	}
}
