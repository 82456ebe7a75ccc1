/*
 * Opens the system file explorer at the file behind a data item, allowed only for user items.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;


namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class ShowInExplorerCommand : PhotomontageCommand
    {
        #region Constructor

        public ShowInExplorerCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overrides

        public override bool CanExecute(object parameter)
        {
            // A null parameter or one of any other type disables the command, as does a DataItem
            // whose IsUser is false.
            if(base.CanExecute(parameter))
            {
                if(parameter is DataItem item)
                {
                    return item.IsUser;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // The type check is repeated because Execute can be called without CanExecute; any
            // other parameter is ignored.
            if(parameter is DataItem item)
            {
                FileHelper.ShowInExplorer(item.FullPath);
            }
        }
        #endregion

    }
}
