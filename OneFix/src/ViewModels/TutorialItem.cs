/*
 * Photo entry for a tutorial image. It uses PhotoItem unchanged, so CanRemove stays false.
 */
using Telranix.SolneVo.Core.Mvvm;
using SolneVo.Core.Imaging;
using System.Windows;
using SolneVo.Core;
using SolneVo.UI.Control;
using OneFix.Helpers;
using System.Windows.Controls;

namespace OneFix.ViewModels
{
    public class TutorialItem : PhotoItem
    {
        #region Constructors
        public TutorialItem(string path)
            : base(path)
        {
        }
        #endregion
    }
}
