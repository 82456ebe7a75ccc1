using System.Windows;
using OneFix.ViewModels;
using OneFix.Views;
using SolneVo.Boost.ViewModels;
using Telranix.SolneVo.Core.ServiceLocation;

namespace SolneVo.Boost.Helpers
{
	/// <summary>
	/// Starts the shell of the application: once the application runs, it creates the shell view
	/// model, registers it with the service locator and shows the shell window as main window.
	/// </summary>
	public class AppHelper
	{
		private readonly global::OneFix.App _app;
		private readonly StartupWindowViewModel _startupViewModel;

		public AppHelper(global::OneFix.App app, StartupWindowViewModel startupViewModel)
		{
			_app = app;
			_startupViewModel = startupViewModel;
			_app.Startup += OnStartup;
		}

		public OneFixShellViewModel ShellViewModel { get; private set; }

		public Window ShellView { get; private set; }

		private void OnStartup(object sender, StartupEventArgs e)
		{
			ShellViewModel = new OneFixShellViewModel();
			ShellViewModel.StartupViewModel = _startupViewModel;

			if (ServiceLocator.Current is SolneVoServiceLocator services)
			{
				services.RegisterInstance<ShellViewModel>(ShellViewModel);
			}

			ShellView = new OneFixShellView { DataContext = ShellViewModel };
			ShellViewModel.View = ShellView;
			_app.MainWindow = ShellView;
			ShellView.Show();
		}
	}
}
