/*
 * Page view model: a drop-target container that is not writable and tracks its selection locally.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
	public class PageElement : ContainerElement
	{
		#region Properties

		public override bool IsWritable => false;

		protected PageDocumentNode PageDocumentNode => DocumentNode as PageDocumentNode;

		public override bool IsDropTarget => true;

		#endregion
		#region Properties public

		/// <summary>
		/// Kept in _isSelected rather than on the document node; notification fires only when the
		/// value changes.
		/// </summary>
		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					RaisePropertyChanged();
				}
			}
		}

		#endregion
		#region Fields

		bool _isSelected;

		#endregion
	}
}
