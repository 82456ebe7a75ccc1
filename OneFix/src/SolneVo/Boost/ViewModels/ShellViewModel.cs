using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using OneFix.ViewModels;
using SolneVo.Boost.Models;
using SolneVo.Controls;
using SolneVo.Share.Controls;
using SolneVo.Share.Imaging;
using SolneVo.Share.Models;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;

namespace SolneVo.Boost.ViewModels
{
	/// <summary>
	/// Base of a program's shell: the active scene (view model and view), the project opened in
	/// it with its recent list and last folder, the current image and its share/export state.
	/// The program's shell overrides the hooks.
	/// </summary>
	public abstract class ShellViewModel : NotificationObject
	{
		private SceneViewModel _activeSceneViewModel;
		private SceneView _activeSceneView;
		private string _lastDirectory;
		private StringCollection _recentDocuments = new StringCollection();
		private readonly ObservableCollection<RecentItem> _recentItems = new ObservableCollection<RecentItem>();
		private string _projectFileName;
		private bool _asyncOperationIsBusy;
		private FlickrSetting _flickrSetting;

		/// <summary>
		/// Kept apart from P3AndP4Enabled: a share copies the setting in before saving.
		/// </summary>
		public bool _P3AndP4Enabled;

		protected ShellViewModel()
		{
			_recentItems.CollectionChanged += OnRecentItemsCollectionChanged;
			ActionManager = new ActionManager();
			ExportController = new ExportController();
			FlickrController = new FlickrController();
			PhotoPrintController = new PhotoPrintController();
			OneFixSettings = new OneFixSettings();
			Options = new Options();
		}

		#region Program

		public abstract string AppName { get; }

		public StartupWindowViewModel StartupViewModel { get; set; }

		/// <summary>
		/// The shell window.
		/// </summary>
		public Window View { get; set; }

		/// <summary>
		/// The full-screen preview window, when the preview is on.
		/// </summary>
		public Window FullScreenView { get; set; }

		public Window CurrentTopWindow
		{
			get { return FullScreenView != null && FullScreenView.IsVisible ? FullScreenView : View; }
		}

		public TaskbarItemInfo TaskBarInfo
		{
			get { return View?.TaskbarItemInfo; }
		}

		public Options Options { get; }

		public OneFixSettings OneFixSettings { get; }

		public ActionManager ActionManager { get; }

		public bool AsyncOperationIsBusy
		{
			get { return _asyncOperationIsBusy; }
			set { SetAndRaisePropertyChanged(ref _asyncOperationIsBusy, value); }
		}

		public virtual bool TryTrackAppEvent(string screen, string category, string action, string label = null, int value = -1)
		{
			return false;
		}

		public virtual bool TryTrackEvent(string category, string action, string label = null, int value = -1)
		{
			return false;
		}

		#endregion

		#region Scene

		public SceneViewModel ActiveSceneViewModel
		{
			get { return _activeSceneViewModel; }
			set
			{
				SceneViewModel oldValue = _activeSceneViewModel;
				if (SetAndRaisePropertyChanged(ref _activeSceneViewModel, value))
					OnActiveViewModelChanged(oldValue, value);
			}
		}

		public SceneView ActiveSceneView
		{
			get { return _activeSceneView; }
			set
			{
				SceneView oldValue = _activeSceneView;
				if (SetAndRaisePropertyChanged(ref _activeSceneView, value))
					OnActiveViewChanged(oldValue, value);
			}
		}

		protected virtual void OnActiveViewModelChanged(SceneViewModel oldValue, SceneViewModel newValue)
		{
		}

		protected virtual void OnActiveViewChanged(SceneView oldValue, SceneView newValue)
		{
		}

		#endregion

		#region Project

		public string ProjectFileName
		{
			get { return _projectFileName; }
			protected set { SetAndRaisePropertyChanged(ref _projectFileName, value); }
		}

		public virtual bool IsProjectDirty
		{
			get { return false; }
		}

		public string LastDirectory
		{
			get { return _lastDirectory; }
			set
			{
				string oldValue = _lastDirectory;
				if (SetAndRaisePropertyChanged(ref _lastDirectory, value))
					OnLastDirectoryChanged(oldValue, value);
			}
		}

		public StringCollection RecentDocuments
		{
			get { return _recentDocuments; }
			set
			{
				StringCollection oldValue = _recentDocuments;
				if (SetAndRaisePropertyChanged(ref _recentDocuments, value))
					OnRecentDocumentsChanged(oldValue, value);
			}
		}

		public ObservableCollection<RecentItem> RecentItems
		{
			get { return _recentItems; }
		}

		/// <summary>
		/// Opens fileName, or the file picked in GetOpenProjectFilePicker when it is null.
		/// </summary>
		public virtual bool OpenProject(string fileName = null, bool duplicate = false, bool forcereload = false)
		{
			if (fileName == null)
			{
				FilePicker picker = GetOpenProjectFilePicker();
				if (picker == null || !picker.ShowDialog())
					return false;
				fileName = picker.FileName;
			}

			if (!File.Exists(fileName))
			{
				ShowCannotOpenProjectMessage(new FileNotFoundException(null, fileName));
				return false;
			}

			ProjectFileName = fileName;
			LastDirectory = Path.GetDirectoryName(fileName);
			AddRecentDocument(fileName);
			return true;
		}

		public virtual bool CloseProject()
		{
			ProjectFileName = null;
			return true;
		}

		public bool SaveProject(string fileName)
		{
			try
			{
				return ReallySaveProject(fileName);
			}
			catch (Exception e)
			{
				ShowCannotSaveProjectMessage(e);
				return false;
			}
		}

		protected virtual bool ReallySaveProject(string fileName, bool restoreFileName = false)
		{
			return false;
		}

		protected virtual FilePicker GetOpenProjectFilePicker()
		{
			return null;
		}

		protected virtual object GetRecentItemIcon(string path, int index)
		{
			return null;
		}

		protected virtual void OnLastDirectoryChanged(string oldValue, string newValue)
		{
		}

		protected virtual void OnRecentDocumentsChanged(StringCollection oldValue, StringCollection newValue)
		{
		}

		protected virtual void OnRecentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		protected virtual void ShowCannotSaveProjectMessage(Exception e)
		{
			MessageBox.Show(View, e.Message, AppName);
		}

		protected virtual void ShowCannotOpenProjectMessage(Exception e)
		{
			MessageBox.Show(View, e.Message, AppName);
		}

		private void AddRecentDocument(string fileName)
		{
			if (_recentDocuments.Contains(fileName))
				_recentDocuments.Remove(fileName);
			_recentDocuments.Insert(0, fileName);

			_recentItems.Clear();
			for (int i = 0; i < _recentDocuments.Count; i++)
				_recentItems.Add(new RecentItem(_recentDocuments[i], GetRecentItemIcon(_recentDocuments[i], i)));
		}

		#endregion

		#region Image and share

		/// <summary>
		/// The image as opened, with the edits applied so far.
		/// </summary>
		public ImageViewModel CurrentImageViewModel { get; set; }

		/// <summary>
		/// The image being worked on (what is printed).
		/// </summary>
		public EditableImage CurrentWorkingImage
		{
			get { return CurrentImageViewModel?.CurrentImage; }
		}

		/// <summary>
		/// Where the image is written before it is handed to a share target.
		/// </summary>
		public string LastProcessImagePath { get; set; }

		public ExportController ExportController { get; }

		public FlickrController FlickrController { get; }

		public FlickrSetting FlickrSetting
		{
			get { return _flickrSetting; }
			set { SetAndRaisePropertyChanged(ref _flickrSetting, value); }
		}

		public PhotoPrintController PhotoPrintController { get; }

		/// <summary>
		/// Whether the third and fourth mask layers (P3, P4) go with a shared image.
		/// </summary>
		public bool P3AndP4Enabled { get; set; }

		/// <summary>
		/// True when the default mask pairs are in use; a share then saves only what they allow.
		/// </summary>
		public bool UseDefaultMasksPairs { get; set; }

		public SaveOption GetCommonSaveOptions()
		{
			return new SaveOption { Format = OneFixSettings.ExportFormat, Quality = OneFixSettings.ExportQuality };
		}

		/// <summary>
		/// Clears the third and fourth mask layers before a transfer.
		/// </summary>
		public void PreFadeP3AndP4Masks()
		{
			_P3AndP4Enabled = false;
		}

		/// <summary>
		/// Saves the current image and opens it in the program at exePath.
		/// </summary>
		public void TransferWithoutP3AndP4(string exePath, string callerName, ImageEditedEventHandler exitHandler, bool wait)
		{
			SaveCurrentImage(exePath, callerName, exitHandler, wait);
		}

		/// <summary>
		/// Saves the current image to LastProcessImagePath.
		/// </summary>
		public void SaveAllowedImage()
		{
			if (CurrentImageViewModel?.CurrentImage == null || string.IsNullOrEmpty(LastProcessImagePath))
				return;
			CurrentImageViewModel.CurrentImage.Save(LastProcessImagePath);
		}

		/// <summary>
		/// Saves the current image to LastProcessImagePath and opens it with the program at exePath;
		/// with wait, exitHandler is called once that program has ended.
		/// </summary>
		public void SaveCurrentImage(string exePath, string callerName, ImageEditedEventHandler exitHandler, bool wait)
		{
			SaveAllowedImage();
			if (string.IsNullOrEmpty(exePath) || string.IsNullOrEmpty(LastProcessImagePath))
				return;

			var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exePath, "\"" + LastProcessImagePath + "\"") { UseShellExecute = false });
			if (wait && process != null)
			{
				process.WaitForExit();
				exitHandler?.Invoke(this, new ImageEditedEventArgs(LastProcessImagePath, callerName));
			}
		}

		/// <summary>
		/// Saves the current image and hands it to the online target.
		/// </summary>
		public void SaveAndOpenOnline(PrintHelper target)
		{
			SaveAllowedImage();
			target.Open(LastProcessImagePath);
		}

		public void PrintUsingPrintHelper(BitmapSource bitmap, PrintDialog printDialog)
		{
			PrintHelper.Print(bitmap, printDialog);
		}

		#endregion
	}

	/// <summary>
	/// One entry of the recent list.
	/// </summary>
	public class RecentItem
	{
		public RecentItem(string path, object icon)
		{
			Path = path;
			Icon = icon;
		}

		public string Path { get; }

		public object Icon { get; }
	}
}
