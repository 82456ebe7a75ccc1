using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.SolneVo.Core.Converters;

namespace Telranix.SolneVo.Core.Definitions
{
	/// <summary>
	/// Lister implements a user control to browse directories and select files.
	/// </summary>
	public class Lister : Control, INotifyPropertyChanged
	{
		#region Members

		/// <summary>
		/// Whether the current file is being updated internally.
		/// </summary>
		private bool _internalUpdate;

		/// <summary>
		/// To optimize memory we use a single generator instance.
		/// </summary>
		private static FileToSmallIconConverter _fileToIconConverter = new FileToSmallIconConverter { AutoGenerateVisual = true };

		/// <summary>
		/// Backing collection of files.
		/// </summary>
		private ListerEntryCollection _files;

		/// <summary>
		/// Backing collection of directories.
		/// </summary>
		private ListerDirectoryCollection _directories;

		/// <summary>
		/// Backing field of the select folder command.
		/// </summary>
		private static RoutedCommand _selectFolderCommand;

		/// <summary>
		/// Backing field of the show in explorer command.
		/// </summary>
		private static RoutedCommand _showInExplorerCommand;

		/// <summary>
		/// Whether the current directory is in the favorites.
		/// </summary>
		private bool _isInFavorites;

		/// <summary>
		/// Tooltip to move back in the navigation.
		/// </summary>
		private string _goBackTo;

		/// <summary>
		/// Tooltip to move forward in the navigation.
		/// </summary>
		private string _goForwardTo;

		/// <summary>
		/// Tooltip to move up in the navigation.
		/// </summary>
		private string _goUpTo;

		/// <summary>
		/// Text box used to edit the path.
		/// </summary>
		private TextBox _editPathTextBox;

		/// <summary>
		/// List box showing the files.
		/// </summary>
		private ListBox _filesListBox;

		/// <summary>
		/// Currently selected files.
		/// </summary>
		private ObservableCollection<IListerEntry> _selectedFiles;

		/// <summary>
		/// Directories to go back to.
		/// </summary>
		private ListerDirectoryCollection _backwardCommands;

		/// <summary>
		/// Directories to go forward to.
		/// </summary>
		private ListerDirectoryCollection _forwardCommands;

		/// <summary>
		/// Items to go up to.
		/// </summary>
		private ObservableCollection<object> _upItems;

		/// <summary>
		/// Items representing favorites and recent directories.
		/// </summary>
		private ObservableCollection<object> _favoritesItems;

		/// <summary>
		/// Occurs when the current file has changed.
		/// </summary>
		public event RoutedPropertyChangedEventHandler<IListerEntry> CurrentFileChanged;

		/// <summary>
		/// Identifies the CurrentFile dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty CurrentFileProperty =
			DependencyProperty.Register("CurrentFile", typeof(IListerEntry), typeof(Lister),
			new PropertyMetadata(null, CurrentFilePropertyChanged));

		/// <summary>
		/// Gets or sets the current file.
		/// </summary>
		///
		public IListerEntry CurrentFile
		{
			get { return (IListerEntry)GetValue(CurrentFileProperty); }
			set { SetValue(CurrentFileProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void CurrentFilePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnCurrentFileChanged((IListerEntry)e.OldValue, (IListerEntry)e.NewValue);
		}

		/// <summary>
		/// Called when the CurrentFile has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnCurrentFileChanged(IListerEntry oldValue, IListerEntry newValue)
		{
			// Changes made inside a refresh are not reported; only outside changes raise the event
			// and the command.
			if (!_internalUpdate)
			{
				if (CurrentFileChanged != null)
				{
					RoutedPropertyChangedEventArgs<IListerEntry> args = new RoutedPropertyChangedEventArgs<IListerEntry>(oldValue,
						newValue);
					CurrentFileChanged(this, args);
				}

				// SelectFileCommand receives the full path string, not the entry, and only runs
				// for a non-null file it accepts.
				if ((newValue != null) && (SelectFileCommand != null) && SelectFileCommand.CanExecute(newValue.FullName))
				{
					SelectFileCommand.Execute(newValue.FullName);
				}
			}
		}

		/// <summary>
		/// Occurs when the current directory has changed.
		/// </summary>
		public event RoutedPropertyChangedEventHandler<IListerDirectory> CurrentDirectoryChanged;

		/// <summary>
		/// Identifies the CurrentDirectory dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty CurrentDirectoryProperty =
			DependencyProperty.Register("CurrentDirectory", typeof(IListerDirectory), typeof(Lister),
			new PropertyMetadata(null, CurrentDirectoryPropertyChanged));

		/// <summary>
		/// Gets or sets the current directory.
		/// </summary>
		///
		public IListerDirectory CurrentDirectory
		{
			get { return (IListerDirectory)GetValue(CurrentDirectoryProperty); }
			set { SetValue(CurrentDirectoryProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void CurrentDirectoryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnCurrentDirectoryChanged((IListerDirectory)e.OldValue, (IListerDirectory)e.NewValue);
		}

		/// <summary>
		/// Calls when the CurrentDirectory has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnCurrentDirectoryChanged(IListerDirectory oldValue, IListerDirectory newValue)
		{
			if (CurrentDirectoryChanged != null)
			{
				RoutedPropertyChangedEventArgs<IListerDirectory> args = new RoutedPropertyChangedEventArgs<IListerDirectory>(oldValue,
					newValue);
				CurrentDirectoryChanged(this, args);
			}

			// CurrentFile is cleared first, because a file from the previous directory cannot stay
			// selected; with _internalUpdate false this clear is still reported through
			// CurrentFileChanged.
			CurrentFile = null;
			// Breadcrumbs and files are rebuilt before the favorites flag, and all of them read
			// CurrentDirectory, so a null directory here fails.
			UpdateDirectories();
			UpdateFiles();
			UpdateIsInFavorites();
		}

		/// <summary>
		/// Build a MenuItem.
		/// </summary>
		/// <param name="path">IListerDirectory path.</param>
		/// <returns>New MenuItem.</returns>
		private MenuItem BuildMenuEntry(IListerDirectory path)
		{
			// Each menu entry runs SelectPathCommand with its directory, so picking a favorite is
			// a normal navigation, or opens the picker if it is the root.
			return new MenuItem
			{
				Command = SelectPathCommand,
				CommandParameter = path,
				Header = path.FullName,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Center
			};
		}

		/// <summary>
		/// Identifies the RootDirectory dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty RootDirectoryProperty =
			DependencyProperty.Register("RootDirectory", typeof(IListerDirectory), typeof(Lister),
			new PropertyMetadata(null, RootDirectoryChanged));

		/// <summary>
		/// Gets or sets the root directory.
		/// </summary>
		///
		public IListerDirectory RootDirectory
		{
			get { return (IListerDirectory)GetValue(RootDirectoryProperty); }
			set { SetValue(RootDirectoryProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void RootDirectoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnRootDirectoryChanged((IListerDirectory)e.OldValue, (IListerDirectory)e.NewValue);
		}

		/// <summary>
		/// Called the RootDirectory has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnRootDirectoryChanged(IListerDirectory oldValue, IListerDirectory newValue)
		{
		}

		/// <summary>
		/// Update the collection of files.
		/// </summary>
		private void UpdateFiles()
		{
			// Rebuilt from scratch on every directory change or refresh; entries are cast to
			// IListerEntry, so every item in CurrentDirectory.Files must implement it.
			Files.Clear();
			CurrentDirectory.Files.ForEach(f => Files.Add((IListerEntry)f));
		}

		/// <summary>
		/// Gets the collection of files.
		/// </summary>
		///
		public ListerEntryCollection Files { get { return _files; } }

		/// <summary>
		/// Update the collection of directories.
		/// </summary>
		private void UpdateDirectories()
		{
			Directories.Clear();

			// Walks from the current directory up to the top parent, inserting at the front so the
			// list reads from the outermost directory down to the current one, e.g. C:, Users,
			// Docs.
			for (IListerDirectory dir = CurrentDirectory; dir != null; dir = dir.Parent)
			{
				Directories.Insert(0, dir);
			}

			// The root is prepended only when the chain does not already start with it (compared
			// by reference), so it appears once as the first breadcrumb.
			if ((RootDirectory != null) &&
				(Directories.FirstOrDefault() != RootDirectory))
			{
				Directories.Insert(0, RootDirectory);
			}
		}

		/// <summary>
		/// Gets the collection of directories.
		/// </summary>
		///
		public ListerDirectoryCollection Directories { get { return _directories; } }

		/// <summary>
		/// Static Lister constructor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Required to override default style key.")]
		static Lister()
		{
			// Override the style type property.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Lister), new FrameworkPropertyMetadata(typeof(Lister)));
			UpdateCommands();
		}

		/// <summary>
		/// Initializes a new instance of the Lister class.
		/// </summary>
		public Lister()
		{
			_files = new ListerEntryCollection();
			_directories = new ListerDirectoryCollection();
			_goBackTo = string.Empty;
			_goForwardTo = string.Empty;
			_goUpTo = string.Empty;
			_selectedFiles = new ObservableCollection<IListerEntry>();
			_backwardCommands = new ListerDirectoryCollection();
			_forwardCommands = new ListerDirectoryCollection();
			_upItems = new ObservableCollection<object>();
			_favoritesItems = new ObservableCollection<object>();
			// Each instance gets its own collections; the setters run FavoritesChanged and
			// RecentDirectoriesChanged, which subscribe to the new collections.
			Favorites = new ListerDirectoryCollection();
			RecentDirectories = new ListerDirectoryCollection();
			// Called explicitly so the favorites flag and menu items start consistent even before
			// any directory is set.
			UpdateIsInFavorites();
			UpdateFavoritesIndicators();
		}

		/// <summary>
		/// Called when selection has changed.
		/// </summary>
		/// <param name="sender">Selector.</param>
		/// <param name="e">Selection changed event args.</param>
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Removals come before additions so an item that leaves and re-enters the selection in
			// one change ends up present once in Selection.
			if (e.RemovedItems != null)
			{
				foreach (object item in e.RemovedItems)
				{
					_selectedFiles.Remove(item as IListerEntry);
				}
			}

			if (e.AddedItems != null)
			{
				foreach (object item in e.AddedItems)
				{
					_selectedFiles.Add(item as IListerEntry);
				}
			}
		}

		/// <summary>
		/// Identifies the PrimarySelection dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty PrimarySelectionProperty =
			DependencyProperty.Register("PrimarySelection", typeof(object), typeof(Lister),
			new PropertyMetadata(null, PrimarySelectionChanged));

		/// <summary>
		/// Gets or sets the primary selection.
		/// </summary>
		///
		public object PrimarySelection
		{
			get { return GetValue(PrimarySelectionProperty); }
			set { SetValue(PrimarySelectionProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void PrimarySelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnPrimarySelectionChanged(e.OldValue, e.NewValue);
		}

		/// <summary>
		/// Calls when the PrimarySelection has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnPrimarySelectionChanged(object oldValue, object newValue)
		{
		}

		/// <summary>
		/// Update the list of items relative to the favorites.
		/// </summary>
		private void UpdateFavoritesIndicators()
		{
			// The menu is rebuilt in full: favorites first, then a separator and the recent
			// directories, the separator only when recent entries exist.
			FavoriteItems.Clear();

			if ((Favorites != null) && (Favorites.Count > 0))
			{
				foreach (IListerDirectory favorite in Favorites)
				{
					FavoriteItems.Add(BuildMenuEntry(favorite));
				}
			}

			if ((RecentDirectories != null) && (RecentDirectories.Count > 0))
			{
				FavoriteItems.Add(new Separator());

				foreach (IListerDirectory recentDir in RecentDirectories)
				{
					FavoriteItems.Add(BuildMenuEntry(recentDir));
				}
			}
		}

		/// <summary>
		/// Update the routed commands.
		/// </summary>
		private static void UpdateCommands()
		{
		}

		/// <summary>
		/// Gets or sets a command to select a directory location using the Windows Shell.
		/// </summary>
		///
		public static RoutedCommand SelectFolderCommand
		{
			get { return _selectFolderCommand; }
			private set { _selectFolderCommand = value; }
		}

		/// <summary>
		/// Called when the current directory must be selected using the Windows Shell.
		/// </summary>
		/// <param name="sender">Command sender.</param>
		/// <param name="e">Executed RoutedEvent event arguments.</param>
		private static void OnSelectFolderCommand(object sender, ExecutedRoutedEventArgs e)
		{
			Lister caller = (Lister)sender;
			if (caller != null)
			{
				caller.OnSelectFolderCommand();
			}
		}

		/// <summary>
		/// Calls when the CurrentDirectory must be selected using the Windows Shell.
		/// </summary>
		protected virtual void OnSelectFolderCommand()
		{
			// The picker opens at the current directory, so CurrentDirectory must not be null.
			FolderPicker dialog = new FolderPicker
			{
				Title = String.Empty,
				Owner = Application.Current.MainWindow,
				SelectedPath = CurrentDirectory.FullName
			};

			// The chosen path is passed as a string to ResolvePathCommand, which decides whether
			// and how to navigate.
			if ((dialog.ShowDialog() == true) && (ResolvePathCommand != null) && ResolvePathCommand.CanExecute(dialog.SelectedPath))
			{
				ResolvePathCommand.Execute(dialog.SelectedPath);
			}
		}

		/// <summary>
		/// Gets or sets a command to show a file into the Windows Explorer.
		/// </summary>
		///
		public static RoutedCommand ShowInExplorerCommand
		{
			get { return _showInExplorerCommand; }
			private set { _showInExplorerCommand = value; }
		}

		/// <summary>
		/// Called when a file must be shown in the Windows Explorer.
		/// </summary>
		/// <param name="sender">Command sender.</param>
		/// <param name="e">Executed RoutedEvent event arguments.</param>
		private static void OnShowInExplorerCommand(object sender, ExecutedRoutedEventArgs e)
		{
			Lister caller = (Lister)sender;
			if (caller != null)
			{
				caller.OnShowInExplorerCommand(e.Parameter as IListerEntry);
			}
		}

		/// <summary>
		/// Calls when the file must be shown in the Windows Explorer.
		/// </summary>
		/// <param name="file">Specifies the file to shown in the Windows Explorer.</param>
		protected virtual void OnShowInExplorerCommand(IListerEntry file)
		{
			// A missing or non-entry parameter does nothing.
			if (file != null)
			{
				// Explorer's /select switch opens the containing folder with the file highlighted;
				// the path is quoted so spaces in it are kept in one argument.
				string arguments = string.Format("/select, \"{0}\"", file.FullName);
				ProcessStartInfo info = new ProcessStartInfo { FileName = "explorer", Arguments = arguments };
				Process.Start(info);
			}
		}

		/// <summary>
		/// Identifies the IsInFavorites dependency property key.
		/// </summary>
		private static readonly DependencyPropertyKey IsInFavoritesPropertyKey =
			DependencyProperty.RegisterReadOnly("IsInFavorites", typeof(Boolean), typeof(Lister),
			new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifies the IsInFavorites dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty IsInFavoritesProperty = IsInFavoritesPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets whether current directory is available in Favorites.
		/// </summary>
		///
		public bool IsInFavorites
		{
			get { return _isInFavorites; }
		}

		/// <summary>
		/// Identifies the GoBackTo dependency property key.
		/// </summary>
		private static readonly DependencyPropertyKey GoBackToPropertyKey =
		   DependencyProperty.RegisterReadOnly("GoBackTo", typeof(String), typeof(Lister),
		   new FrameworkPropertyMetadata(string.Empty));

		/// <summary>
		/// Identifies the GoBackTo dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty GoBackToProperty = GoBackToPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets a tooltip to move back in the navigation.
		/// </summary>
		///
		public string GoBackTo
		{
			get { return _goBackTo; }
		}

		/// <summary>
		/// Identifies the GoForwardTo dependency property key.
		/// </summary>
		private static readonly DependencyPropertyKey GoForwardToPropertyKey =
		   DependencyProperty.RegisterReadOnly("GoForwardTo", typeof(String), typeof(Lister),
		   new FrameworkPropertyMetadata(string.Empty));

		/// <summary>
		/// Identifies the GoForwardTo dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty GoForwardToProperty = GoForwardToPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets a tooltip to move forward in the navigation.
		/// </summary>
		///
		public string GoForwardTo
		{
			get { return _goForwardTo; }
		}

		/// <summary>
		/// Identifies the GoUpTo dependency property key.
		/// </summary>
		private static readonly DependencyPropertyKey GoUpToPropertyKey =
			DependencyProperty.RegisterReadOnly("GoUpTo", typeof(String), typeof(Lister),
			new FrameworkPropertyMetadata(string.Empty));

		/// <summary>
		/// Identifies the GoUpTo dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty GoUpToProperty = GoUpToPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets a tooltip to move up in the navigation.
		/// </summary>
		///
		public string GoUpTo
		{
			get { return _goUpTo; }
		}

		/// <summary>
		/// Update the routed property that represent whether the current directory is available in the Favorites.
		/// </summary>
		private void UpdateIsInFavorites()
		{
			// The flag compares by FullName and is false when there is no current directory or no
			// favorites collection.
			bool newValue = (CurrentDirectory != null) &&
				(Favorites != null) &&
				Favorites.Any(d => d.FullName == CurrentDirectory.FullName);

			// The read-only property is only written when the value changes, and the field mirrors
			// it so the getter avoids GetValue.
			if (_isInFavorites != newValue)
			{
				_isInFavorites = newValue;
				SetValue(IsInFavoritesPropertyKey, _isInFavorites);
			}
		}

		/// <summary>
		/// Routed command that toggle a directory from the Favorites.
		/// </summary>
		private static RoutedCommand _toggleFavoriteCommand = new RoutedCommand("ToggleFavorite", typeof(Lister));

		/// <summary>
		/// Routed command that add the current directory to the Favorites.
		/// </summary>
		private static RoutedCommand _addToFavoritesCommand = new RoutedCommand("AddToFavorites", typeof(Lister));

		/// <summary>
		/// Routed command that clear all favorites.
		/// </summary>
		private static RoutedCommand _clearFavoritesCommand = new RoutedCommand("ClearFavorites", typeof(Lister));

		/// <summary>
		/// Routed command that remove the current directory from the Favorites.
		/// </summary>
		private static RoutedCommand _removeFromFavoritesCommand = new RoutedCommand("RemoveFromFavorites", typeof(Lister));

		/// <summary>
		/// Routed command that edit the Favorites.
		/// </summary>
		private static RoutedCommand _editFavoritesCommand = new RoutedCommand("EditFavorites", typeof(Lister));

		/// <summary>
		/// Routed command that select a path.
		/// </summary>
		private static RoutedCommand _selectPathCommand = new RoutedCommand("SelectPath", typeof(Lister));

		/// <summary>
		/// Routed command that change the path of the lister control.
		/// </summary>
		private static RoutedCommand _editPathCommand = new RoutedCommand("EditPath", typeof(Lister));

		/// <summary>
		/// Routed command that refresh directories and files.
		/// </summary>
		private static RoutedCommand _refreshCommand = new RoutedCommand("Refresh", typeof(Lister));

		/// <summary>
		/// Routed command that navigate to the parent directory.
		/// </summary>
		private static RoutedCommand _goUpCommand = new RoutedCommand("GoUp", typeof(Lister));

		/// <summary>
		/// Routed command that navigate to the root directory.
		/// </summary>
		private static RoutedCommand _goToRootCommand = new RoutedCommand("GoToRoot", typeof(Lister));

		/// <summary>
		/// Routed command that navigate the backward direction.
		/// </summary>
		private static RoutedCommand _goBackwardCommand = new RoutedCommand("GoBackward", typeof(Lister));

		/// <summary>
		/// Routed command that navigate the forward direction.
		/// </summary>
		private static RoutedCommand _goForwardCommand = new RoutedCommand("GoForward", typeof(Lister));

		/// <summary>
		/// Gets a routed command that add the current directory to the Favorites.
		/// </summary>
		///
		public static RoutedCommand AddToFavoritesCommand
		{
			get { return _addToFavoritesCommand; }
		}

		/// <summary>
		/// Gets a routed command that clear all favorites.
		/// </summary>
		///
		public static RoutedCommand ClearFavoritesCommand
		{
			get { return _clearFavoritesCommand; }
		}

		/// <summary>
		/// Gets a routed command that toggle a directory from the Favorites.
		/// </summary>
		///
		public static RoutedCommand ToggleFavoriteCommand
		{
			get { return _toggleFavoriteCommand; }
		}

		/// <summary>
		/// Gets a routed command that remove the current directory from the Favorites.
		/// </summary>
		///
		public static RoutedCommand RemoveFromFavoritesCommand
		{
			get { return _removeFromFavoritesCommand; }
		}

		/// <summary>
		/// Gets a routed command that edit the Favorites.
		/// </summary>
		///
		public static RoutedCommand EditFavoritesCommand
		{
			get { return _editFavoritesCommand; }
		}

		/// <summary>
		/// Gets a routed command that select a path, using an internal browser or a Windows browser.
		/// </summary>
		///
		public static RoutedCommand SelectPathCommand
		{
			get { return _selectPathCommand; }
		}

		/// <summary>
		/// Gets a routed command that change the path of the lister control.
		/// </summary>
		///
		public static RoutedCommand EditPathCommand
		{
			get { return _editPathCommand; }
		}

		/// <summary>
		/// Gets a routed command that refresh directories and files from the current directory.
		/// </summary>
		///
		public static RoutedCommand RefreshCommand
		{
			get { return _refreshCommand; }
		}

		/// <summary>
		/// Gets a routed command that navigate to the parent directory.
		/// </summary>
		///
		public static RoutedCommand GoUpCommand
		{
			get { return _goUpCommand; }
		}

		/// <summary>
		/// Gets a routed command that navigate to the root directory.
		/// </summary>
		///
		public static RoutedCommand GoToRootCommand
		{
			get { return _goToRootCommand; }
		}

		/// <summary>
		/// Gets a routed command that navigate the forward direction.
		/// </summary>
		///
		public static RoutedCommand GoForwardCommand
		{
			get { return _goForwardCommand; }
		}

		/// <summary>
		/// Gets a routed command that navigate the backward direction.
		/// </summary>
		///
		public static RoutedCommand GoBackwardCommand
		{
			get { return _goBackwardCommand; }
		}

		/// <summary>
		/// Called when a routed command has been run.
		/// </summary>
		/// <param name="sender">Command sender.</param>
		/// <param name="e">Executed RoutedEvent event arguments.</param>
		private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Lister caller = (Lister)sender;
			if (e.Command == SelectPathCommand)
			{
				bool selectInExplorer = false;

				if (e.Parameter is IListerDirectory)
				{
					// Selecting the root entry from the path bar opens the folder picker instead
					// of navigating; any other directory is a normal navigation that drops the
					// forward history.
					if ((IListerDirectory)e.Parameter != caller.RootDirectory)
					{
						// A new navigation discards the forward history, as in a web browser, and
						// pushes the current directory so Back can return to it.
						caller.ForwardItems.Clear();
						if (caller.CurrentDirectory != null)
							caller.BackwardItems.Insert(0, caller.CurrentDirectory);
						caller.CurrentDirectory = (IListerDirectory)e.Parameter;
					}
					else
					{
						selectInExplorer = true;
					}
				}

				// A null parameter also opens the picker; OnCanExecute enables this command only
				// for a directory or null.
				if ((e.Parameter == null) || selectInExplorer)
				{
					FolderPicker dialog = new FolderPicker
					{
						Title = String.Empty,
						Owner = Application.Current.MainWindow,
						SelectedPath = caller.CurrentDirectory.FullName
					};

					// The picked path is not navigated to directly; it is handed to
					// ResolvePathCommand, which turns the string into a directory.
					if ((dialog.ShowDialog() == true) && (caller.ResolvePathCommand != null) && caller.ResolvePathCommand.CanExecute(dialog.SelectedPath))
					{
						caller.ResolvePathCommand.Execute(dialog.SelectedPath);
					}
				}
			}
			else if (e.Command == EditPathCommand)
			{
				caller.IsInEditMode = true;
			}
			else if ((e.Command == RefreshCommand) && (caller.CurrentDirectory != null))
			{
				caller.CurrentDirectory.Refresh();

				// The name is captured before CurrentFile is cleared, since the entry itself is
				// lost once the file list is rebuilt.
				string currentFileName = (caller.CurrentFile != null) ? caller.CurrentFile.FullName : null;
				// Suppresses CurrentFileChanged and SelectFileCommand while the list is rebuilt,
				// so clearing and reselecting the same file during a refresh is not reported as a
				// user selection.
				caller._internalUpdate = true;
				caller.CurrentFile = null;
				caller.UpdateDirectories();
				caller.UpdateFiles();

				if (!string.IsNullOrEmpty(currentFileName))
				{
					// Matches by FullName because the refreshed directory yields new entry
					// objects; if the file no longer exists CurrentFile stays null.
					caller.CurrentFile = caller.Files.FirstOrDefault(f => f.FullName == currentFileName);
				}

				// Reset only after the reselect above, otherwise restoring the previous file would
				// raise CurrentFileChanged and run SelectFileCommand again.
				caller._internalUpdate = false;

				// Parents and the root are refreshed after the files are restored, so their
				// reloading does not affect the reselection above.
				for (IListerDirectory dir = caller.CurrentDirectory.Parent; dir != null; dir = dir.Parent)
				{
					dir.Refresh();
				}

				if (caller.RootDirectory != null)
				{
					caller.RootDirectory.Refresh();
				}
			}
			else if (e.Command == EditFavoritesCommand)
			{ }
			else if (e.Command == ClearFavoritesCommand)
			{
				caller.Favorites.Clear();
			}
			else if (e.Command == AddToFavoritesCommand)
			{
				// Without a directory parameter the current directory is used.
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				caller.Favorites.Add(parameter);
			}
			else if (e.Command == ToggleFavoriteCommand)
			{
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				// Favorites are matched by FullName, not by reference, so a different object for
				// the same path still toggles the existing favorite off.
				if (caller.Favorites.Any(d => d.FullName == parameter.FullName))
				{
					caller.Favorites.Remove(caller.Favorites.First(d => d.FullName == parameter.FullName));
				}
				else
				{
					caller.Favorites.Add(parameter);
				}
			}
			else if (e.Command == RemoveFromFavoritesCommand)
			{
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				// Like the toggle, this matches by FullName, so an entry for the same path is
				// removed even if it is a different instance.
				caller.Favorites.Remove(caller.Favorites.FirstOrDefault(d => d.FullName == parameter.FullName));
			}
			else if (e.Command == GoUpCommand)
			{
				// Going up counts as a new navigation: forward history is cleared and the current
				// directory is pushed to the back list.
				caller.ForwardItems.Clear();

				caller.BackwardItems.Insert(0, caller.CurrentDirectory);
				caller.CurrentDirectory = caller.CurrentDirectory.Parent;
			}
			else if (e.Command == GoForwardCommand)
			{
				// fetch the value that makes a tooltip for furthest
				IListerDirectory toResolve = e.Parameter as IListerDirectory;
				// Without a parameter the nearest forward entry is used; the command is only
				// enabled when ForwardItems is not empty, so index 0 exists.
				if (toResolve == null)
					toResolve = caller.ForwardItems[0];

				// push the current directory to the backward cache
				if (caller.CurrentDirectory != null)
					caller.BackwardItems.Insert(0, caller.CurrentDirectory);

				// navigate
				while (caller.ForwardItems[0] != toResolve)
				{
					IListerDirectory d = caller.ForwardItems[0];
					caller.ForwardItems.RemoveAt(0);
					caller.BackwardItems.Insert(0, d);
				}

				// The loop stops with the target at index 0; removing it keeps the new current
				// directory out of the forward list.
				caller.ForwardItems.RemoveAt(0); // do not add duplicate
				caller.CurrentDirectory = toResolve;
			}
			else if (e.Command == GoBackwardCommand)
			{
				// fetch the value that makes a tooltip for furthest
				IListerDirectory toDisplay = e.Parameter as IListerDirectory;
				// Without a parameter the nearest back entry is used; the command is only enabled
				// when BackwardItems is not empty.
				if (toDisplay == null)
					toDisplay = caller.BackwardItems[0];

				// push the current directory to the forward cache
				if (caller.CurrentDirectory != null)
					caller.ForwardItems.Insert(0, caller.CurrentDirectory);

				// navigate
				while (caller.BackwardItems[0] != toDisplay)
				{
					IListerDirectory d = caller.BackwardItems[0];
					caller.BackwardItems.RemoveAt(0);
					caller.ForwardItems.Insert(0, d);
				}

				// The target is at index 0 here; removing it keeps the new current directory out
				// of the back list.
				caller.BackwardItems.RemoveAt(0); // do not add duplicate
				caller.CurrentDirectory = toDisplay;
			}
		}

		/// <summary>
		/// Index routed commands that can be run.
		/// </summary>
		/// <param name="sender">Command sender.</param>
		/// <param name="e">Can execute RoutedEvent event arguments.</param>
		private static void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			Lister caller = (Lister)sender;
			// Commands not listed below are always enabled.
			e.CanExecute = true;

			if (e.Command == AddToFavoritesCommand)
			{
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				// Adding is disabled when a favorite with the same FullName already exists, which
				// keeps duplicates out of Favorites.
				e.CanExecute = (caller.Favorites != null) &&
					(parameter != null) &&
					!caller.Favorites.Any(d => d.FullName == parameter.FullName);
			}
			else if (e.Command == ToggleFavoriteCommand)
			{
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				e.CanExecute = (caller.Favorites != null) &&
					(parameter != null);
			}
			else if (e.Command == RemoveFromFavoritesCommand)
			{
				IListerDirectory parameter = e.Parameter as IListerDirectory ?? caller.CurrentDirectory;

				e.CanExecute = (caller.Favorites != null) &&
					(parameter != null) &&
					caller.Favorites.Any(d => d.FullName == parameter.FullName);
			}
			else if (e.Command == ClearFavoritesCommand)
			{
				// Clearing is only offered while at least one favorite exists.
				e.CanExecute = (caller.Favorites != null) && (caller.Favorites.Count > 0);
			}
			else if (e.Command == EditFavoritesCommand)
			{
				e.CanExecute = true;
			}
			else if (e.Command == SelectPathCommand)
			{
				e.CanExecute = (e.Parameter is IListerDirectory) || (e.Parameter == null);
			}
			else if (e.Command == GoUpCommand)
			{
				// Up is disabled at the top of the tree and also when the current directory is the
				// root, matched by FullName, so navigation cannot climb above RootDirectory.
				e.CanExecute = (caller.CurrentDirectory != null) &&
					(caller.CurrentDirectory.Parent != null)
					&& ((caller.RootDirectory == null) || (caller.RootDirectory.FullName != caller.CurrentDirectory.FullName));
			}
			else if (e.Command == GoBackwardCommand)
			{
				e.CanExecute = (caller.BackwardItems.Count > 0);
			}
			else if (e.Command == GoForwardCommand)
			{
				e.CanExecute = (caller.ForwardItems.Count > 0);
			}
		}

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Handlers are detached from the old template parts first, so a new template does not
			// leave the control subscribed to stale elements twice.
			if (_editPathTextBox != null)
			{
				_editPathTextBox.LostFocus -= OnEditPathTextBoxLostFocus;
				_editPathTextBox.KeyDown -= OnEditPathTextBoxKeyDown;
			}

			if (_filesListBox != null)
			{
				_filesListBox.SelectionChanged -= OnSelectionChanged;
			}

			base.OnApplyTemplate();

			// The template must name its file list PART_ListBox; without it Selection is never
			// filled.
			_filesListBox = GetTemplateChild("PART_ListBox") as ListBox;
			if (_filesListBox != null)
			{
				_filesListBox.SelectionChanged += OnSelectionChanged;
			}

			// The path editor is the template's PART_EditPathTextBox; without it the path cannot be
			// edited.
			_editPathTextBox = GetTemplateChild("PART_EditPathTextBox") as TextBox;
			if (_editPathTextBox != null)
			{
				_editPathTextBox.LostFocus += OnEditPathTextBoxLostFocus;
				_editPathTextBox.KeyDown += OnEditPathTextBoxKeyDown;
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="IListerEntry"/> that are currently selected.
		/// </summary>
		///
		public ObservableCollection<IListerEntry> Selection { get { return _selectedFiles; } }

		/// <summary>
		/// Gets a collection of data to go back into the navigation.
		/// </summary>
		///
		public ListerDirectoryCollection BackwardItems { get { return _backwardCommands; } }

		/// <summary>
		/// Gets a collection of data to go forward into the navigation.
		/// </summary>
		///
		public ListerDirectoryCollection ForwardItems { get { return _forwardCommands; } }

		/// <summary>
		/// Gets a collection of data to go up into the navigation.
		/// </summary>
		///
		public ObservableCollection<Object> UpItems { get { return _upItems; } }

		/// <summary>
		/// Gets a collection of data that represents favorites and recent directories, with a separator.
		/// </summary>
		///
		public ObservableCollection<Object> FavoriteItems { get { return _favoritesItems; } }

		/// <summary>
		/// Identifies the Favorites dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty FavoritesProperty =
		   DependencyProperty.Register("Favorites", typeof(ListerDirectoryCollection), typeof(Lister),
		   new PropertyMetadata(null, FavoritesChanged));

		/// <summary>
		/// Gets or sets a collection that represents the user's favorites.
		/// </summary>
		///
		public ListerDirectoryCollection Favorites
		{
			get { return (ListerDirectoryCollection)GetValue(FavoritesProperty); }
			set { SetValue(FavoritesProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void FavoritesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnFavoritesChanged((ListerDirectoryCollection)e.OldValue, (ListerDirectoryCollection)e.NewValue);
		}

		/// <summary>
		/// Calls when the Favorites has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnFavoritesChanged(ListerDirectoryCollection oldValue, ListerDirectoryCollection newValue)
		{
			// Handlers move from the old collection to the new one, so edits to a replaced
			// collection no longer refresh this control.
			if (oldValue != null)
			{
				oldValue.CollectionChanged -= OnFavoritesChanged;
			}

			if (newValue != null)
			{
				newValue.CollectionChanged += OnFavoritesChanged;
			}

			// The flag and menu are recomputed immediately because replacing the collection raises
			// no CollectionChanged.
			UpdateIsInFavorites();
			UpdateFavoritesIndicators();
		}

		/// <summary>
		/// Called when Favorites has changed.
		/// </summary>
		/// <param name="sender">Source favorites.</param>
		/// <param name="e">Notify collection changed event args.</param>
		private void OnFavoritesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateIsInFavorites();
			UpdateFavoritesIndicators();
		}

		/// <summary>
		/// Identifies the RecentDirectories dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty RecentDirectoriesProperty =
		   DependencyProperty.Register("RecentDirectories", typeof(ListerDirectoryCollection), typeof(Lister),
		   new PropertyMetadata(null, RecentDirectoriesChanged));

		/// <summary>
		/// Gets or sets a collection that represents the recent directories that made by the user.
		/// </summary>
		///
		public ListerDirectoryCollection RecentDirectories
		{
			get { return (ListerDirectoryCollection)GetValue(RecentDirectoriesProperty); }
			set { SetValue(RecentDirectoriesProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void RecentDirectoriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnRecentDirectoriesChanged((ListerDirectoryCollection)e.OldValue, (ListerDirectoryCollection)e.NewValue);
		}

		/// <summary>
		/// Calls when the RecentDirectories has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnRecentDirectoriesChanged(ListerDirectoryCollection oldValue, ListerDirectoryCollection newValue)
		{
			// Same subscribe swap as Favorites; recent directories only affect the menu, not the
			// favorites flag.
			if (oldValue != null)
			{
				oldValue.CollectionChanged -= OnRecentDirectoriesChanged;
			}

			if (newValue != null)
			{
				newValue.CollectionChanged += OnRecentDirectoriesChanged;
			}

			UpdateFavoritesIndicators();
		}

		/// <summary>
		/// Called when RecentDirectories has changed.
		/// </summary>
		/// <param name="sender">Source recent directories.</param>
		/// <param name="e">Notify collection changed event args.</param>
		private void OnRecentDirectoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateFavoritesIndicators();
		}

		/// <summary>
		/// Called when the user quits the editor.
		/// </summary>
		/// <param name="sender">The place the was edited.</param>
		/// <param name="e">Source line.</param>
		private void OnEditPathTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			// Only Enter ends editing here; other keys leave the box in edit mode until it loses
			// focus.
			if (e.Key == Key.Enter)
			{
				IsInEditMode = false;
			}
		}

		/// <summary>
		/// Called when the editor has lost focus.
		/// </summary>
		/// <param name="sender">The place the was edited.</param>
		/// <param name="e">Source line.</param>
		private void OnEditPathTextBoxLostFocus(object sender, RoutedEventArgs e)
		{
			IsInEditMode = false;
		}

		/// <summary>
		/// Identifies the IsInEditMode dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty IsInEditModeProperty =
		   DependencyProperty.Register("IsInEditMode", typeof(Boolean), typeof(Lister),
		   new PropertyMetadata(false, IsInEditModeChanged));

		/// <summary>
		/// Gets or sets whether the lister is in path edition mode.
		/// </summary>
		///
		public Boolean IsInEditMode
		{
			get { return (Boolean)GetValue(IsInEditModeProperty); }
			set { SetValue(IsInEditModeProperty, value); }
		}

		/// <summary>
		/// Propagate the value changed to the instance.
		/// </summary>
		/// <param name="d">Lister instance.</param>
		/// <param name="e">Dependency property.</param>
		private static void IsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Lister)d).OnIsInEditModeChanged((Boolean)e.OldValue, (Boolean)e.NewValue);
		}

		/// <summary>
		/// Calls when the IsInEditMode has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnIsInEditModeChanged(Boolean oldValue, Boolean newValue)
		{
			if (_editPathTextBox != null)
			{
				if (newValue)
				{
					// Entering edit mode fills the box with the current path and selects it all,
					// so typing replaces it; CurrentDirectory must not be null here.
					_editPathTextBox.Text = CurrentDirectory.FullName;

					// Send focus
					FocusManager.SetFocusedElement(Application.Current.MainWindow, _editPathTextBox);
					_editPathTextBox.SelectAll();
				}
				else if ((ResolvePathCommand != null) && ResolvePathCommand.CanExecute(_editPathTextBox.Text))
				{
					ResolvePathCommand.Execute(_editPathTextBox.Text);
				}
			}
		}

		/// <summary>
		/// Identifies the ResolvePathCommand dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty ResolvePathCommandProperty =
		   DependencyProperty.Register("ResolvePathCommand", typeof(ICommand), typeof(Lister),
		   new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the resolve path command.
		/// </summary>
		///
		public ICommand ResolvePathCommand
		{
			get { return (ICommand)GetValue(ResolvePathCommandProperty); }
			set { SetValue(ResolvePathCommandProperty, value); }
		}

		/// <summary>
		/// Identifies the SelectFileCommand dependency property.
		/// </summary>
		///
		public static readonly DependencyProperty SelectFileCommandProperty =
		   DependencyProperty.Register("SelectFileCommand", typeof(ICommand), typeof(Lister),
		   new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the select file command.
		/// </summary>
		public ICommand SelectFileCommand
		{
			get { return (ICommand)GetValue(SelectFileCommandProperty); }
			set { SetValue(SelectFileCommandProperty, value); }
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">The property that has changed.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion Members
	}
}
