/*
 * Uploads a local image file to Flickr with the user's OAuth credentials and the upload options
 * held in this action's properties, then fetches the new photo's info and opens its web URL
 * through an OpenURLAction. The constructor supplies the application key and secret and the shell
 * view model, and callers set FileName, UserToken and UserTokenSecret before calling Execute. The
 * upload and the info lookup run one after the other through FlickrNet callbacks. On any error or
 * null result, an error popup appears, the shell's busy flag is cleared and the action is removed
 * from the ActionManager by its UID.
 */
using FlickrNet;
using SolneVo.Controls.Windows;
using System;
using System.IO;
using System.Windows;

namespace OneFix.ViewModels
{
	public class UploadToFlickrAction : ActionBase
	{
		private string _apiKey;

		private string _sharedSecret;

		private OneFixShellViewModel _vm;

		private string _fileName;

		private string _message;

		private string _userToken;

		private string _userTokenSecret;

		private string _title;

		private string _description;

		private string _tags;

		/// <summary>
		/// The three visibility flags start as true and are passed to the upload call as they are.
		/// </summary>
		private bool _isPublic = true;

		private bool _isFamily = true;

		private bool _isFriend = true;

		private ContentType _contentType;

		private SafetyLevel _safetyLevel;

		private HiddenFromSearch _hiddenFromSearch;

		private double? _longitude;

		private double? _latitude;

		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName = value;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		public string UserToken
		{
			get
			{
				return _userToken;
			}
			set
			{
				_userToken = value;
			}
		}

		public string UserTokenSecret
		{
			get
			{
				return _userTokenSecret;
			}
			set
			{
				_userTokenSecret = value;
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public string Tags
		{
			get
			{
				return _tags;
			}
			set
			{
				_tags = value;
			}
		}

		public bool IsPublic
		{
			get
			{
				return _isPublic;
			}
			set
			{
				_isPublic = value;
			}
		}

		public bool IsFamily
		{
			get
			{
				return _isFamily;
			}
			set
			{
				_isFamily = value;
			}
		}

		public bool IsFriend
		{
			get
			{
				return _isFriend;
			}
			set
			{
				_isFriend = value;
			}
		}

		public ContentType ContentType
		{
			get
			{
				return _contentType;
			}
			set
			{
				_contentType = value;
			}
		}

		public SafetyLevel SafetyLevel
		{
			get
			{
				return _safetyLevel;
			}
			set
			{
				_safetyLevel = value;
			}
		}

		public HiddenFromSearch HiddenFromSearch
		{
			get
			{
				return _hiddenFromSearch;
			}
			set
			{
				_hiddenFromSearch = value;
			}
		}

		public double? Longitude
		{
			get
			{
				return _longitude;
			}
			set
			{
				_longitude = value;
			}
		}

		public double? Latitude
		{
			get
			{
				return _latitude;
			}
			set
			{
				_latitude = value;
			}
		}

		/// <summary>
		/// apiKey and sharedSecret identify the application, and the per-user OAuth token and
		/// secret arrive later through properties.
		/// </summary>
		public UploadToFlickrAction(string apiKey, string sharedSecret, OneFixShellViewModel vm)
		{
			_apiKey = apiKey;
			_sharedSecret = sharedSecret;
			_vm = vm;
		}

		public override void Execute()
		{
			// Returns silently, without touching the shell's busy state, if the file name, token
			// or token secret is null, empty or whitespace.
			if (string.IsNullOrWhiteSpace(_fileName) || string.IsNullOrWhiteSpace(_userToken) || string.IsNullOrWhiteSpace(_userTokenSecret))
			{
				return;
			}
			// File.OpenRead throws synchronously if the path is missing or unreadable, before any
			// callback runs, so done() is not reached on that path.
			FileStream file = File.OpenRead(_fileName);
			// The user token goes both to the constructor and to OAuthAccessToken, together with
			// its secret, so the requests are signed with the user's OAuth credentials.
			Flickr flickr = new Flickr(_apiKey, _sharedSecret, _userToken) { OAuthAccessToken = _userToken, OAuthAccessTokenSecret = _userTokenSecret };
			// done clears the busy flag and removes this action from the ActionManager by UID, and
			// it runs on each failure path.
			Action done = delegate
			{
				_vm.AsyncOperationIsBusy = false;
				_vm.ActionManager.RemoveByUID(UID);
			};
			// Only the name part of the path is sent, so "C:\pics\a.jpg" is uploaded as "a.jpg".
			// The callback receives the new photo's id as a string.
			flickr.UploadPictureAsync(file, Path.GetFileName(_fileName), Title, Description, Tags, IsPublic, IsFamily, IsFriend, ContentType, SafetyLevel, HiddenFromSearch, delegate(FlickrResult<string> uploadResult)
			{
				// A null Result without HasError shows the second message resource, and a real
				// error shows the first.
				if (uploadResult.HasError || uploadResult.Result == null)
				{
					PopupMessage.Error(_vm.CurrentTopWindow, Application.Current.Resources["PF_SivMPXxa"].ToString(), Application.Current.Resources[uploadResult.HasError ? "PF_SivMPXxa" : "PF_GM57VVymE"].ToString());
					done();
				}
				else
				{
					// The returned photo id is used to fetch PhotoInfo, whose WebUrl is the page
					// opened on success.
					flickr.PhotosGetInfoAsync(uploadResult.Result, delegate(FlickrResult<PhotoInfo> photoInfoResult)
					{
						if (!photoInfoResult.HasError && photoInfoResult.Result != null)
						{
							UserMessage = Application.Current.Resources["PF_Gh7iSVV5j"].ToString();
							Message = Application.Current.Resources["PF_GChivxP1g"].ToString();
							// The URL action runs with AsyncKeep through ActionBase's Execute
							// overload.
							Execute(new OpenURLAction
							{
								ActionBaseEnum = ActionBaseEnum.AsyncKeep,
								Url = photoInfoResult.Result.WebUrl
							});
						}
						else
						{
							PopupMessage.Error(_vm.CurrentTopWindow, Application.Current.Resources["PF_SivMPXxa"].ToString(), Application.Current.Resources[photoInfoResult.HasError ? "PF_SivMPXxa" : "PF_GM57VVymE"].ToString());
							done();
						}
					});
				}
			});
		}
	}
}
