using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes;

public partial class StyledComboBox : ComboBox
{
	#region Dependency properties

	public static readonly DependencyProperty SelectedItemDataTemplateProperty =
		DependencyProperty.Register(
			"SelectedItemDataTemplate",
			typeof(DataTemplate),
			typeof(StyledComboBox)
		);

	public static readonly DependencyProperty WidthToItemsProperty =
		DependencyProperty.Register(
			"WidthToItems",
			typeof(bool),
			typeof(StyledComboBox)
		);

	#endregion Dependency properties

	#region Properties

	public DataTemplate SelectedItemDataTemplate
	{
		get => (DataTemplate)GetValue(SelectedItemDataTemplateProperty);
		set => SetValue(SelectedItemDataTemplateProperty, value);
	}

	public bool WidthToItems
	{
		get => (bool)GetValue(WidthToItemsProperty);
		set => SetValue(WidthToItemsProperty, value);
	}

	#endregion Properties

	#region Private fields

	private readonly IExpandCollapseProvider _peer;

	#endregion Private fields

	#region Constructors

	/// <summary>
	/// WidthToItems is read only once, when the control has loaded, so changing it afterwards has
	/// no effect on the width.
	/// </summary>
	public StyledComboBox()
	{
		InitializeComponent();
		// This throws if no resource named DefaultSelectedItemDataTemplate can be found from this
		// control, so that template must be reachable at construction time.
		var selectedItemDataTemplate = (DataTemplate)FindResource("DefaultSelectedItemDataTemplate");
		SelectedItemDataTemplate = selectedItemDataTemplate;

		// Use peer to open the popup without display in a window\screen without problem (ex. draging layers from one document to another)
		var comboBoxAutomationPeer = new ComboBoxAutomationPeer(this);
		// The expand/collapse pattern is fetched once here and reused by the Loaded handler and by
		// the measuring step.
		_peer = (IExpandCollapseProvider)comboBoxAutomationPeer.GetPattern(PatternInterface.ExpandCollapse);
	}

	#endregion Constructors

	#region Events

	private void ThisLoadedEventHandler(object sender, RoutedEventArgs e)
	{
		// The dropdown is opened only so its item containers get generated and can be measured.
		if (WidthToItems)
		{
			// Handle dropdown POST render or render status changed
			ItemContainerGenerator.StatusChanged += OnOpenedDropDown;
			// Both events share one handler, and whichever fires first with the containers generated
			// unsubscribes both, so the measuring runs at most once per load.
			DropDownOpened += OnOpenedDropDown;

			// Open comboBox dropdown
			if (IsEnabled)
			{
				// Expand is skipped when the control is disabled; in that case the handlers stay
				// subscribed until the dropdown is next opened or the generator status changes.
				_peer.Expand();
			}
		}
	}

	#endregion Events

	#region Methods

	private void OnOpenedDropDown(object sender, EventArgs e)
	{
		if (!IsDropDownOpen || ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
		{
			return;
		}

		ItemContainerGenerator.StatusChanged -= OnOpenedDropDown;
		DropDownOpened -= OnOpenedDropDown;

		// Set comboBox Width to always fit the items
		if (IsDropDownOpen && ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
		{
			var width = 0.0;
			foreach (var item in Items)
			{
				// This cast assumes the containers are ComboBoxItem instances, and a null
				// container would throw on the next line.
				var comboBoxItem = (ComboBoxItem)ItemContainerGenerator.ContainerFromItem(item);
				// Measuring with infinite space gives each item its natural width, unclipped by
				// the current size.
				comboBoxItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				if (comboBoxItem.DesiredSize.Width > width)
				{
					width = comboBoxItem.DesiredSize.Width;
				}
			}

			if (width > ActualWidth)
			{
				// The extra 18 leaves room for a vertical scrollbar, so an item 120 wide gives a
				// Width of 138. The control is only ever widened here, never narrowed.
				Width = width + 18; // Add SystemParameters.VerticalScrollBarWidth
			}
		}

		// Close comboBox dropdown
		try
		{
			// Collapse throws ElementNotEnabledException when the control is disabled, and that
			// case is ignored.
			_peer.Collapse();
		}
		catch (ElementNotEnabledException)
		{
			// Nothing to do
		}
	}

	#endregion Methods
}
