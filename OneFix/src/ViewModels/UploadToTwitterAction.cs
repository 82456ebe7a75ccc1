/*
 * Holds the inputs for posting an image to Twitter: a file name and a message text, a
 * LinqToTwitter TwitterContext that the caller assigns, and the shell view model passed to the
 * constructor.
 */
using LinqToTwitter;

namespace OneFix.ViewModels
{
	public class UploadToTwitterAction : ActionBase
	{
		private OneFixShellViewModel _vm;

		private string _fileName;

		private string _message;

		private TwitterContext _twitterCtx;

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

		public TwitterContext TwitterCtx
		{
			get
			{
				return _twitterCtx;
			}
			set
			{
				_twitterCtx = value;
			}
		}

		public UploadToTwitterAction(OneFixShellViewModel vm)
		{
			_vm = vm;
		}
	}
}
