using System.Threading;
using Prism.Common;
using Prism.Services.Dialogs;

namespace Telranix.SolneVo.PhotoStudio.Core.Extensions
{
    /// <summary>
    /// Class for extended IDialogService functions
    /// </summary>
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// Shows a simple dialog by asking a yes / no question
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static SimpleDialogResult ShowSimpleDialog(this IDialogService dialogService, string message)
        {
            // Create the dialog params
            DialogParameters parameters = new DialogParameters
            {
                { "Message", message }
            };

            // Wait for user input
            var res = SimpleDialogResult.No;
            // Blocks the caller until the dialog callback fires. Any result other than Yes,
            // including closing the dialog, counts as No.
            using (var resultEvent = new ManualResetEvent(false))
            {
                dialogService.ShowDialog("SimpleDialog", parameters, result =>
                {
                    res = result.Result == ButtonResult.Yes
                                    ? SimpleDialogResult.Yes
                                    : SimpleDialogResult.No;
                    resultEvent.Set();
                });
                // If ShowDialog does not invoke the callback, this wait never ends.
                resultEvent.WaitOne();
            }

            // Return and be happy
            return res;
        }
    }
}
