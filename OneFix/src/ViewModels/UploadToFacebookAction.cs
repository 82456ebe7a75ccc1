/*
 * Posts a photo to a Graph API photos endpoint and reports the outcome through the inherited
 * Status. Execute only starts the asynchronous post, and PostCompleted later sets the error,
 * cancel or success status.
 */
using System;
using System.Windows;
using Facebook;
using SolneVo.OneFix;
using SolneVo.OneFix.Properties;
using SolneVo.UserManagment;

namespace OneFix.ViewModels {
	public class UploadToFacebookAction : ActionBase {
		private string _filename;
		private OneFixShellViewModel _vm;
		private string _apiKey;

		public UploadToFacebookAction(string apiKey, OneFixShellViewModel vm) {
			_apiKey = apiKey;
			_vm = vm;
		}

		public string FileName {
			get { return _filename; }
			set { _filename = value; }
		}

		public string Description { get; set; }

		public string AlbumId { get; set; }

		public string AccessToken { get; set; }

		public bool NoStory { get; set; } = true;

		public override void Execute() {
			try {
				// A null or empty AlbumId posts to "me", so the photo goes to the token owner
				// rather than to an album.
				var url =
					$"https://graph.facebook.com/{FBShareAccessToken.APP_VERSION}/{(!string.IsNullOrEmpty(AlbumId) ? AlbumId : "me")}/photos";
				var fb = new FacebookClient(AccessToken);
				fb.AppId = ProductInfo.Instance.PelrivioFbAppId.GetValue();

				// The handler is attached before PostAsync so that the completion is not missed.
				fb.PostCompleted += PostCompleted;
				fb.PostAsync(url,
					new {
						message = Description,
						source = _filename,
						no_story = NoStory.ToString(),
						pti = _preUploadTrackingLink
					});

				// This runs right after the post starts, before PostCompleted has reported any
				// result.
				ShareAccessToken = fb.AccessToken;
			} catch(Exception e) {
				_ex = e;
				Status = Strings.OFS_STATUS_ERROR;
			}
		}

		private void PostCompleted(object sender, FacebookApiEventArgs e) {
			// The exception is checked before cancellation, and success is set only when neither
			// applies.
			if(e.Exception != null) {
				Console.WriteLine("An error occurred");
				_ex = e.Exception;
				Status = Strings.OFS_STATUS_ERROR;
				return;
			}

			if(e.Cancelled) {
				Status = Strings.OFS_STATUS_CANCEL;
				WasCancelled = true;
				return;
			}

			Status = Strings.OFS_STATUS_SUCCESS;
		}
	}
}
