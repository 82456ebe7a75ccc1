/*
 * Setting Icon loads the matching SVG pack URI as Source, then reapplies the current Color to the
 * new drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

public abstract class SvgIcon<TIconType> : ColoredSvgViewbox
													where TIconType : struct, IConvertible
{
	#region Dependency properties

	/// <summary>
	/// As a static field of a generic class, each closed type such as
	/// SvgIcon&lt;CommonSvgIconType&gt; registers its own Icon property.
	/// </summary>
	public static readonly DependencyProperty IconProperty =
		DependencyProperty.Register(
			"Icon",
			typeof(TIconType?),
			typeof(SvgIcon<TIconType>),
			new PropertyMetadata(IconChangedHandler)
		);

	#endregion Dependency properties

	#region Properties

	public TIconType? Icon
	{
		get => (TIconType?)GetValue(IconProperty);
		set => SetValue(IconProperty, value);
	}

	#endregion Properties

	#region Events

	private static void IconChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var sender = (SvgIcon<TIconType>)d;
		// A null icon, or a value without a resource attribute, sets Source to null.
		sender.Source = ((TIconType?)e.NewValue)?.ToSvgIconUri();

		// Set brush of new source
		var brush = sender.Color;
		UpdateColor(d, brush);
	}

	#endregion Events
}
