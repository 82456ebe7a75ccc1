using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Saves the selected text back over the text library file it was added from, with a new PNG
/// thumbnail beside it, in the same form as SaveAsTextCommand.
/// </summary>
public class SaveTextCommand : PhotomontageCommand
{
	public SaveTextCommand(PhotomontageViewModel vm)
		: base(vm)
	{
		vm.SelectionChanged += OnSelectionChanged;
	}

	private void OnSelectionChanged(object sender, EventArgs e)
	{
		OnCanExecuteChanged();
	}

	protected override void DisposeManagedResources()
	{
		ViewModel.SelectionChanged -= OnSelectionChanged;
		base.DisposeManagedResources();
	}

	/// <summary>
	/// The text library item the single selected text was added from, or null.
	/// </summary>
	private TextDataItem GetSourceItem()
	{
		if (ViewModel.ElementSelectionSet.Count != 1 || !(ViewModel.ElementSelectionSet.PrimarySelection is RichTextElement element))
			return null;
		string id = ((RichTextDocumentNode)element.DocumentNode).DataItemId;
		return id == null ? null : DataSource<TextDataSource, TextDataItem>.Items.FirstOrDefault(t => t.UniqueId == id);
	}

	public override bool CanExecute(object parameter)
	{
		return base.CanExecute(parameter) && GetSourceItem() != null;
	}

	public override void Execute(object parameter)
	{
		TextDataItem item = GetSourceItem();
		RichTextDocumentNode node = (RichTextDocumentNode)ViewModel.ElementSelectionSet.PrimarySelection.DocumentNode;
		string fileName = item.FullPath;
		// The text is saved without its place, rotation or scale on the page.
		CompositeTransform prevTransform = node.RenderTransform;
		try
		{
			node.RenderTransform = new CompositeTransform();
			string content = XamlWriter.Save(node);
			FrameworkElement uiElement = node.ConvertToUIElement(null) as FrameworkElement;
			TextDataItem.ThumbnailSize.ComputeSize((int)Math.Ceiling(uiElement.Width), (int)Math.Ceiling(uiElement.Height), out int pixelWidth, out int pixelHeight);
			var viewbox = new Viewbox
			{
				Child = uiElement,
				Width = pixelWidth,
				Height = pixelHeight
			};
			var render = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Default);
			viewbox.Measure(new Size(pixelWidth, pixelHeight));
			viewbox.Arrange(new Rect(0, 0, pixelWidth, pixelHeight));
			render.Render(viewbox);
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(render));
			using (var stream = new FileStream(fileName + DataItem.ThumbExtension, FileMode.Create, FileAccess.Write))
			{
				encoder.Save(stream);
			}
			File.WriteAllText(fileName, content);
			TextDataSource.Reload();
		}
		finally
		{
			node.RenderTransform = prevTransform;
		}
	}
}
