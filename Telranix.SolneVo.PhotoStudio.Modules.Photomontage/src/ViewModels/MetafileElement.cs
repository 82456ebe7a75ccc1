/*
 * Exposes a metafile document node's path, SVG source and stretch mode as bindable properties,
 * writing each change through to the node and raising notifications only when the value differs.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class MetafileElement : Base2DElement
	{
		#region Properties

		/// <summary>
		/// Yields null when DocumentNode is not a MetafileDocumentNode.
		/// </summary>
		protected MetafileDocumentNode MetafileDocumentNode => DocumentNode as MetafileDocumentNode;

		#endregion
		#region Fields

		VisualBrush _visualBrush;

		#endregion
		#region Properties public

		public string Path
		{
			get => MetafileDocumentNode.Path;
			set
			{
				if (MetafileDocumentNode.Path != value)
				{
					MetafileDocumentNode.Path = value;
					RaisePropertyChanged();
					// SvgSource is computed from the node on each read, so it is re-announced
					// whenever Path changes.
					RaisePropertyChanged(nameof(SvgSource));
				}
			}
		}

		public string SvgSource => MetafileDocumentNode.SvgSource();

		public Stretch Stretch
		{
			get => MetafileDocumentNode.Stretch;
			set
			{
				if (MetafileDocumentNode.Stretch != value)
				{
					MetafileDocumentNode.Stretch = value;
					RaisePropertyChanged();
					if (_visualBrush != null)
						_visualBrush.Stretch = Stretch;
				}
			}
		}

		#endregion
	}
}
