/*
 * Photo entry for a recently opened file. It works like PhotoItem, except that CanRemove returns
 * true, so the entry can be removed.
 */
using Telranix.SolneVo.Core.Mvvm;
using SolneVo.Core.Imaging;
using System.Windows;
using SolneVo.Core;
using SolneVo.UI.Control;
using OneFix.Helpers;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace OneFix.ViewModels
{
    public class RecentFile : PhotoItem
    {
        #region Constructors
        public RecentFile(string path)
            : base(path)
        {
        }
        #endregion

        public override bool CanRemove
        {
            get { return true; }
        }
    }
}
