/*
 * A Button that exposes an optional icon, its rotation, the padding around it, a text and a
 * command parameter as dependency properties for bindings and styling. None of them has metadata
 * or a change callback, so the class only stores the values.
 */
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

public partial class IconButtonWithListAnimationItem : System.Windows.Controls.Button
{
	#region Dependency properties

	/// <summary>
	/// Nullable, so an unset icon reads as null rather than as the enum's first member.
	/// </summary>
	public static readonly DependencyProperty IconProperty =
		DependencyProperty.Register(
			"Icon",
			typeof(CommonSvgIconType?),
			typeof(IconButtonWithListAnimationItem));

	/// <summary>
	/// No default is given, so the rotation reads 0 until it is set.
	/// </summary>
	public static readonly DependencyProperty IconRotationProperty =
		DependencyProperty.Register(
			"IconRotation",
			typeof(double),
			typeof(IconButtonWithListAnimationItem));

	/// <summary>
	/// No default is given, so the padding reads as a Thickness of 0 on every side until it is set.
	/// </summary>
	public static readonly DependencyProperty IconContainerPaddingProperty =
		DependencyProperty.Register(
			"IconContainerPadding",
			typeof(Thickness),
			typeof(IconButtonWithListAnimationItem));

	/// <summary>
	/// Text and CommandParameter are reference types and read null until set.
	/// </summary>
	public static readonly DependencyProperty TextProperty =
		DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(IconButtonWithListAnimationItem));

	public static readonly DependencyProperty CommandParameterProperty =
		DependencyProperty.Register(
			"CommandParameter",
			typeof(object),
			typeof(IconButtonWithListAnimationItem));

	#endregion Dependency properties

	#region Properties

	public CommonSvgIconType? Icon
	{
		get => (CommonSvgIconType?)GetValue(IconProperty);
		set => SetValue(IconProperty, value);
	}

	public double IconRotation
	{
		get => (double)GetValue(IconRotationProperty);
		set => SetValue(IconRotationProperty, value);
	}

	public Thickness IconContainerPadding
	{
		get => (Thickness)GetValue(IconContainerPaddingProperty);
		set => SetValue(IconContainerPaddingProperty, value);
	}

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}

	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	#endregion Properties

	#region Constructors

	public IconButtonWithListAnimationItem()
	{
		InitializeComponent();
	}

	#endregion Constructors
}
