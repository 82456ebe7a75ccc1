using System;
using System.Collections.ObjectModel;
using SolneVo.OneFix.Tools;

namespace SolneVo.OneFix.Models
{
	/// <summary>
	/// A named set of settings that can be applied to a photo.
	/// </summary>
	public class Preset
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// A preset bound to one tool: Type is the tool's class, Tool the tool itself.
	/// </summary>
	public class PhotoPreset : Preset
	{
		public Type Type { get; set; }

		public OneFixTool Tool { get; set; }
	}

	/// <summary>
	/// The presets the program knows.
	/// </summary>
	public class PresetManager
	{
		public ObservableCollection<Preset> Presets { get; } = new ObservableCollection<Preset>();
	}

	/// <summary>
	/// The photo opened in the shell.
	/// </summary>
	public class OneFixDocument
	{
		public OneFixDocument(string path)
		{
			Path = path;
		}

		public string Path { get; }
	}
}

namespace SolneVo.OneFix.ViewModels
{
	using SolneVo.OneFix.Models;

	/// <summary>
	/// View model of the opened photo.
	/// </summary>
	public class OneFixViewModel
	{
		public OneFixViewModel(OneFixDocument document)
		{
			Document = document;
		}

		public OneFixDocument Document { get; }
	}
}

namespace SolneVo.OneFix.Views
{
	using SolneVo.OneFix.ViewModels;

	/// <summary>
	/// View of the opened photo.
	/// </summary>
	public class OneFixView : System.Windows.Controls.ContentControl
	{
		public OneFixView(OneFixViewModel viewModel)
		{
			ViewModel = viewModel;
			DataContext = viewModel;
		}

		public OneFixViewModel ViewModel { get; }
	}
}
