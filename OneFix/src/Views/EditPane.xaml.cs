using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SolneVo.Controls;
using SolneVo.Controls.Commands;
using PivotItem = Telranix.SolneVo.Controls.PivotItem;
using ToolEventArgs = Telranix.SolneVo.DesignSurface.Tools.ToolEventArgs;
using SolneVo.OneFix.Models;
using SolneVo.OneFix.Tools;
using SolneVo.PhotoMaximizer.Models;
using OneFix.ViewModels;

namespace OneFix.Views
{
	public partial class EditPane : UserControl
	{
		#region Private Fields
        private PhotoMaximizerShellViewModel _viewModel;
        private bool CacheMightContainDataSavedInAccidentalAppShutdown;
	    private RelayCommandOld _resetPreset;
        private RelayCommandOld _refreshPreset;
        private RelayCommandOld _filterPresets;
	    public RelayCommandOld ResetPreset
	    {
	        get { return _resetPreset; }
	    }

        public RelayCommandOld RefreshPreset
	    {
	        get { return _refreshPreset; }
	    }

        public RelayCommandOld FilterPresets
        {
            get { return _filterPresets; }
        }

        private DispatcherTimer _expanderChangedScrollDelayTimer;
        #endregion
		#region Constructor
		public EditPane()
		{
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            _refreshPreset = new RelayCommandOld(DoRefreshPreset);
            _resetPreset = new RelayCommandOld(DoResetPreset);
            _filterPresets = new RelayCommandOld(DoFilterPresets);
    #if FIXER || INCITO
            IsProGrid2.Visibility = Visibility.Hidden;
    #endif

		    _expanderChangedScrollDelayTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.2) };
		    _expanderChangedScrollDelayTimer.Tick += (r, t) =>
		                                           {
		                                               _expanderChangedScrollDelayTimer.Stop();
		                                           };
		}
        #endregion

        #region Private Methods

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void CoreParams_CollectionChanged(object sender, EventArgs e)
        {
        }

		private void DoRefreshPreset(object parameter)
		{
		}

        private void DoResetPreset(object parameter)
        {
        }

        private void DoFilterPresets(object parameter)
        {
        }

        public PresetManager PresetManager
        {
            get
            {
                return null;
            }
        }

        private void DoShowItemProperties(object sender, RoutedEventArgs e)
        {
            var tool = ((sender as Button).Tag as PhotoPreset).Tool;
            if (tool.HasProperties)
                tool.Properties.Show();
        }

        private void DoShowItemPropertiesLink(object sender, RoutedEventArgs e)
        {
            var tool = ToolManager.GetTool(((sender as Button).Tag as PhotoPreset).Type);
            if (tool.HasProperties)
                tool.Properties.Show();
        }

        private void PresetRadio_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (PresetList.SelectedIndex > -1)
                PresetList.ScrollIntoView(PresetList.SelectedItem);
		}

        private void OnToolSequenceChanged(object sender, ToolEventArgs e)
        {
        }

        private void OnConstrainProportionsChanged(object sender, EventArgs e)
        {
        }

        private void BasicAdjustment_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

        #endregion

        private List<Palette> GetExpanders(PivotItem item)
        {
            var palettes = new List<Palette>();

            foreach (var child in ((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)item).Content).Children)
            {
                if (child is Palette)
                {
                    palettes.Add(child as Palette);
                }
            }
            return palettes;
        }

        private void CropExpander_Click(object sender, RoutedEventArgs e)
        {
            _expanderChangedScrollDelayTimer.Stop();
            _expanderChangedScrollDelayTimer.Start();
        }

        private void Palette_ExpandedChanged(object sender, GroupEventArgs e)
        {
            _expanderChangedScrollDelayTimer.Stop();
            _expanderChangedScrollDelayTimer.Start();
        }

        private void WarningButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
