using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel
{
	/// <summary>
	/// Metafile data item template selector.
	/// </summary>
	public class MetafileDataTemplateSelector : DataTemplateSelector
	{
		#region DefaultTemplate Property

		private DataTemplate _defaultTemplate;

		/// <summary>
		/// Gets or sets the default tempalte.
		/// </summary>
		public DataTemplate DefaultTemplate
		{
			get => _defaultTemplate;
			set => _defaultTemplate = value;
		}

		#endregion DefaultTemplate Property

		#region PlusTemplate Property

		private DataTemplate _plusTemplate;

		/// <summary>
		/// Gets or sets the Plus tempalte.
		/// </summary>
		public DataTemplate PlusTemplate
		{
			get => _plusTemplate;
			set => _plusTemplate = value;
		}

		#endregion PlusTemplate Property

		#region UserTemplate Property

		private DataTemplate _userTemplate;

		/// <summary>
		/// Gets or sets the user tempalte.
		/// </summary>
		public DataTemplate UserTemplate
		{
			get => _userTemplate;
			set => _userTemplate = value;
		}

		#endregion UserTemplate Property

		/// <summary>
		/// Select an appropriate DataTemplate based on the given data object
		/// and the ItemsControl requesting (most likely the one containing the items)
		/// </summary>
		/// <param name="item">Item to select a template for</param>
		/// <param name="container">
		/// The ItemsControl wanting to know which DataTemplate to use
		/// </param>
		/// <returns>DataTemplate to use for display</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// When an item is both Plus and User, the Plus template wins. Items that are not
			// MetafileDataItem fall back to the base selector.
			if (item is MetafileDataItem dataItem)
			{
				if (dataItem.IsPlus)
				{
					// May return null if the matching template property was never set.
					return PlusTemplate;
				}
				else if (dataItem.IsUser)
				{
					return UserTemplate;
				}
				else
				{
					return DefaultTemplate;
				}
			}

			return base.SelectTemplate(item, container);
		}
	}
}
