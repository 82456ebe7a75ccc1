/*
 * Sends the current image from the shell view model to places outside the editor: external
 * programs, a chosen file path through an export dialog, online print and mail services, a
 * printer, and Flickr, Twitter and Facebook upload windows. The class keeps no image state of its
 * own. Each method reads and writes the view model's settings, paths and views. Several methods
 * first save the current image to the view model's LastProcessImagePath and then open a window
 * that works from that path, so the save has to come first. A queue lets callers line up actions
 * that run one at a time.
 */
using FlickrNet;
using SolneVo.Boost.Models;
using SolneVo.Controls;
using SolneVo.Share.Controls;
using SolneVo.Share.Imaging;
using SolneVo.Share.Imaging.Enum;
using SolneVo.Share.Models;
using SolneVo.UserManagment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Xps;

namespace OneFix.ViewModels
{
    public class ShareHelper
    {
        private OneFixShellViewModel _viewModel;
        /// <summary>
        /// Holds the actions in first-in, first-out order; ExecuteAfterSaveActions removes and runs
        /// them.
        /// </summary>
        private Queue<ActionBase> _afterSaveActions;

        public ShareHelper(OneFixShellViewModel vm)
        {
            _viewModel = vm;
            _afterSaveActions = new Queue<ActionBase>();
        }

        /// <summary>
        /// Queue after save actions
        /// </summary>
        public Queue<ActionBase> AfterSaveActions
        {
            get
            {
                return _afterSaveActions;
            }
        }

        /// <summary>
        /// Execute the next after save action
        /// </summary>
        public void ExecuteAfterSaveActions()
        {
            // An empty queue does nothing. Only one action is dequeued per call, so the caller
            // must call once for each queued action to drain it.
            if (_afterSaveActions != null && _afterSaveActions.Count > 0)
            {
                _afterSaveActions.Dequeue().MakeWork();
            }
        }

        /// <summary>
        /// Save and transfer image to the executable path, for external apps
        /// </summary>
        public void SendToApp(string exePath, string callerName, ImageEditedEventHandler exitHandler, bool wait)
        {
            // The masks are faded before the transfer starts.
            _viewModel.PreFadeP3AndP4Masks();
            _viewModel.TransferWithoutP3AndP4(exePath, callerName, exitHandler, wait);
        }

        /// <summary>
        /// Builds a modal three-button dialog with its buttons in DeclineCancelAccept order, tied
        /// to the view model's taskbar info and owned by its view, and returns the button the user
        /// picked.
        /// </summary>
        protected MessageDialogResult ShowMessageDialog(string message,
            string title,
            string yesLabel,
            string noLabel,
            string cancelLabel,
            string details = null,
            string header = null,
            object content = null)
        {
            return Dialog.WithTitle(title)
                .WithMessageContent(message, details, header, content)
                .WithButtons(yesLabel, noLabel, cancelLabel, ButtonsOrder.DeclineCancelAccept)
                .WithTaskBarItem(_viewModel.TaskBarInfo).WithOwner(_viewModel.View)
                .ShowModal();
        }

        /// <summary>
        /// Process extension for certain application sharing 
        /// </summary>
        public string GetShareExtension(string ext)
        {
            return Helper.GetShareExtension(ext);
        }

        /// <summary>
        /// Send / Save current image to file 
        /// </summary>
        public void SendTo(string exePath, string callerName, ImageEditedEventHandler exitHandler, bool wait)
        {
            // Copies the current P3AndP4Enabled value into the _P3AndP4Enabled field before either
            // save path runs.
            _viewModel._P3AndP4Enabled = _viewModel.P3AndP4Enabled;
            // With default mask pairs, the executable path, caller name, exit handler and wait
            // flag are not passed on.
            if (_viewModel.UseDefaultMasksPairs)
                _viewModel.SaveAllowedImage();
            else
                _viewModel.SaveCurrentImage(exePath, callerName, exitHandler, wait);
        }

        public void SaveAndReturnTo(string path)
        {
            // A null or empty path skips the whole export, and LastProcessImagePath keeps its old
            // value.
            if (!string.IsNullOrEmpty(path))
            {
                this._viewModel.LastProcessImagePath = path;
                string imagePath = path;
                // Points a new OpenSourceService at the folder that contains the target file.
                OpenSourceService service = new OpenSourceService("", "", Path.GetDirectoryName(imagePath), 0);
                SaveOption saveOption = Helper.MakeSaveOption(_viewModel.GetCommonSaveOptions(), 0);
                ExportWork exportWork = new ExportWork(_viewModel.ExportController, imagePath, saveOption, false);
                // Adds only the first existing OpenSourceService found, then stops. The export
                // therefore ends up with at most that one plus the new folder service.
                foreach (OfflineService offlineService in _viewModel.ExportController.OfflineServices)
                {
                    if (offlineService is OpenSourceService)
                    {
                        exportWork.Services.Add((OpenSourceService)offlineService);
                        break;
                    }
                }
                exportWork.Services.Add(service);
                // The export runs inside this modal window, which the main view owns.
                FinishProcessWindow finishProcessWindow = new FinishProcessWindow(exportWork);
                finishProcessWindow.Owner = this._viewModel.View;
                finishProcessWindow.ShowDialog();
            }

        }

        /// <summary>
        /// Send / Save and open InstaCards
        /// </summary>
        public void SendToInstaCards()
        {
            _viewModel.SaveAndOpenOnline(PrintHelper.InstaCards);
        }

        /// <summary>
        /// Send / Save and open PhotoPrint
        /// </summary>
        public void SendToPhotoPrint()
        {
            // The bitmap is loaded into the controller before the dialog is built, because the
            // dialog is given that controller.
            _viewModel.PhotoPrintController.LoadImage(_viewModel.CurrentImageViewModel.CurrentImage.Bitmap);
            SelectPrintProductDialog selectPrintProduct = new SelectPrintProductDialog(_viewModel.PhotoPrintController);
            // The owner is the full-screen view when the PreviewWindow setting is on, and the main
            // view otherwise. The later upload windows follow the same pattern.
            selectPrintProduct.Owner = _viewModel.OneFixSettings.PreviewWindow ? (Window)_viewModel.FullScreenView : _viewModel.View;
            selectPrintProduct.ShowDialog();
        }

        /// <summary>
        /// Print current image
        /// </summary>
        public void Print()
        {
            // With no current image view model, the method returns before any dialog appears.
            if (_viewModel.CurrentImageViewModel == null) return;

            PrintDialog printDlg = new PrintDialog();
            // The stored orientation is an int cast to PageOrientation. It and the margins seed
            // the dialog.
            printDlg.Orientation = (PageOrientation)_viewModel.OneFixSettings.ExportPdfPageOrientation;
            printDlg.DefaultPageMargins = _viewModel.OneFixSettings.ExportPdfPageMargins;

            bool? d_result = printDlg.ShowPrintDialog(
                _viewModel.OneFixSettings.PreviewWindow ? (Window)_viewModel.FullScreenView : _viewModel.View);

            // The result is a nullable bool, and only true goes on. False or null leaves the saved
            // settings untouched and prints nothing.
            if (d_result == true)
            {
                PageSetup PageSetup = printDlg.GetPageSetup();

                // Save print settings
                _viewModel.OneFixSettings.ExportPdfPageOrientation = (int)PageSetup.PageOrientation;
                _viewModel.OneFixSettings.ExportPdfPageMargins = PageSetup.DefaultPageMargins;

                // Prints the bitmap of CurrentWorkingImage through the dialog the user just
                // confirmed.
                _viewModel.PrintUsingPrintHelper(_viewModel.CurrentWorkingImage.Bitmap, printDlg);
            }
        }

        /// <summary>
        /// Mail
        /// </summary>
        public void SendMail()
        {
            // Writes the image to LastProcessImagePath before the online mail step runs.
            _viewModel.CurrentImageViewModel.CurrentImage.Save(_viewModel.LastProcessImagePath);
            _viewModel.SaveAndOpenOnline(PrintHelper.Mail);
        }

        /// <summary>
        /// Upload to Flickr
        /// </summary>
        public void UploadToFlickr()
        {
            // Loads the stored Flickr setting into the view model, and that object is handed to
            // the form.
            _viewModel.FlickrSetting = _viewModel.FlickrController.GetFlickrSetting();
            _viewModel.CurrentImageViewModel.CurrentImage.Save(_viewModel.LastProcessImagePath);
            FlickrUploadForm flickrWindow = new FlickrUploadForm(_viewModel.FlickrSetting,
            _viewModel.LastProcessImagePath);
            flickrWindow.Owner = _viewModel.OneFixSettings.PreviewWindow ? (Window)_viewModel.FullScreenView : _viewModel.View;

            // Settings are saved and the upload started only when the form closes with true.
            if (flickrWindow.ShowDialog() == true)
            {
                _viewModel.FlickrController.SaveFlickrSetting(_viewModel.FlickrSetting);
                // Starts an asynchronous upload. An empty string setting becomes a null enum, and
                // any other value goes through Enum.Parse, which throws on an unknown name.
                // SearchState is split on ';' with empty entries dropped, so "x;;y" gives two
                // names, each parsed as HiddenFromSearch.
                _viewModel.FlickrController.UploadPhotoSetsAsync(
                _viewModel.FlickrSetting.OldSetName,
                _viewModel.FlickrSetting.NewSetName,
                flickrWindow.Url,
                new Permissions(_viewModel.FlickrSetting.CommentLevel, _viewModel.FlickrSetting.Level, !_viewModel.FlickrSetting.DisableComment),
                !string.IsNullOrEmpty(_viewModel.FlickrSetting.ClassificationType) ? (ExifRead?)Enum.Parse(typeof(ExifRead), _viewModel.FlickrSetting.ClassificationType) : null,
                !string.IsNullOrEmpty(_viewModel.FlickrSetting.ContentType) ? (ContentType?)Enum.Parse(typeof(ContentType), _viewModel.FlickrSetting.ContentType) : null,
                !string.IsNullOrEmpty(_viewModel.FlickrSetting.SafetyLevel) ? (SafetyLevel?)Enum.Parse(typeof(SafetyLevel), _viewModel.FlickrSetting.SafetyLevel) : null,
                _viewModel.FlickrSetting.SearchState.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(o => (HiddenFromSearch)Enum.Parse(typeof(HiddenFromSearch), o)).ToList(),
                CancellationTokenManager.GenerateCancellationToken());
            }
        }

        /// <summary>
        /// Upload to Twitter
        /// </summary>
        public void UploadToTwitter()
        {
            // Saves to LastProcessImagePath first, and the uploader is created without being given
            // that path.
            _viewModel.CurrentImageViewModel.CurrentImage.Save(_viewModel.LastProcessImagePath);
            TwitterPictureUploader twitterPictureUpload = new TwitterPictureUploader();
            twitterPictureUpload.Owner = _viewModel.OneFixSettings.PreviewWindow ? (Window)_viewModel.FullScreenView : _viewModel.View;
            twitterPictureUpload.ShowDialog();
        }

        /// <summary>
        /// Upload to Facebook
        /// </summary>
        public void UploadToFacebook()
        {
            // Same order as the Twitter upload: save the image, then open the modal uploader.
            _viewModel.CurrentImageViewModel.CurrentImage.Save(_viewModel.LastProcessImagePath);
            FacebookPictureUploader facebookPictureUploader = new FacebookPictureUploader();
            facebookPictureUploader.Owner = _viewModel.OneFixSettings.PreviewWindow ? (Window)_viewModel.FullScreenView : _viewModel.View;
            facebookPictureUploader.ShowDialog();
        }
    }
}
