/*
 * A ComboBoxItem that carries a text value, a command and that command's parameter as dependency
 * properties, so each can be bound or styled; the constructor only loads the markup half of the
 * partial class.
 */
using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes;

public partial class TextComboBoxItem : System.Windows.Controls.ComboBoxItem, ICommandable
{
	#region Dependency properties

	public static readonly DependencyProperty TextProperty =
		DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(TextComboBoxItem));

	/// <summary>
	/// Registered with no metadata, so Command and CommandParameter default to null and no change
	/// callback runs; setting them has no side effect in this code.
	/// </summary>
	public static readonly DependencyProperty CommandProperty =
		DependencyProperty.Register(
			"Command",
			typeof(ICommand),
			typeof(TextComboBoxItem));

	public static readonly DependencyProperty CommandParameterProperty =
		DependencyProperty.Register(
			"CommandParameter",
			typeof(object),
			typeof(TextComboBoxItem));

	#endregion Dependency properties

	#region Properties

	public string Text
	{
		get => (string)GetValue(TextProperty);
		set => SetValue(TextProperty, value);
	}

	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	#endregion Properties

	#region Constructors

	public TextComboBoxItem()
	{
		InitializeComponent();
	}

	#endregion Constructors
}
