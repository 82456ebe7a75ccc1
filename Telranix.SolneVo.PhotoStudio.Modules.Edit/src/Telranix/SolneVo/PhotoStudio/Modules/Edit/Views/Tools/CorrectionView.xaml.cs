/*
 * Code-behind for a user control whose content is defined entirely in XAML; the constructor builds
 * that markup and adds no behaviour of its own.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools
{
    /// <summary>
    /// Interaction logic for CorrectionView.xaml
    /// </summary>
    public partial class CorrectionView : UserControl
    {
        #region Constructors

        public CorrectionView()
        {
            // Named XAML elements exist only after this call, so any added code that uses them
            // must come after it.
            InitializeComponent();
        }

        #endregion
    }
}
