/*
 * Holds display data for one image for binding: name, file name, pixel size, image size, date
 * taken and info text. Each setter stores its field and raises PropertyChanged with the property's
 * name. ImageSource has no setter, so only code in this class can change it. A cancellation
 * source, its lock and a task scheduler are static, so every instance shares them.
 */
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace OneFix.ViewModels
{
	public class ThumbnailViewModel : NotificationObject
	{
		public ThumbnailViewModel(
			string fileName
			)
		{
		}

		private void LoadThumbnailAsync()
		{
		}

		public string Info
		{
			get { return m_info; }
			set
			{
				m_info = value;
				RaisePropertyChanged("Info");
			}
		}

		public int PixelWidth
		{
			get { return m_pixelWidth; }
			set
			{
				m_pixelWidth = value;
				RaisePropertyChanged("PixelWidth");
			}
		}

		public int PixelHeight
		{
			get { return m_pixelHeight; }
			set
			{
				m_pixelHeight = value;
				RaisePropertyChanged("PixelHeight");
			}
		}

		public DateTime DateTaken
		{
			get { return m_DateTaken; }
			set
			{
				m_DateTaken = value;
				RaisePropertyChanged("DateTaken");
			}
		}

		public ImageSource ImageSource
		{
			get { return m_imageSource; }
		}

		public string Name
		{
			get { return m_name; }
			set
			{
				m_name = value;
				RaisePropertyChanged("Name");
			}
		}

		public string FileName
		{
			get { return m_fileName; }
			set
			{
				m_fileName = value;
				RaisePropertyChanged("FileName");
			}
		}

		public Size ImageSize
		{
			get { return m_imageSize; }
			set
			{
				m_imageSize = value;
				RaisePropertyChanged("ImageSize");
			}
		}

		private string m_info;
		/// <summary>
		/// Pixel sizes start at 0, and DateTaken starts at default(DateTime), which is
		/// DateTime.MinValue, until they are set.
		/// </summary>
		private int m_pixelWidth = 0;
		private int m_pixelHeight = 0;
		private DateTime m_DateTaken = new DateTime();
		private ImageSource m_imageSource;
		private string m_name;
		private string m_fileName;
		private Size m_imageSize;
		/// <summary>
		/// These are separate from the same-named statics in ListerEntry and ListerDirectory.
		/// </summary>
		private static CancellationTokenSource s_cancellationTokenSource = new CancellationTokenSource();
		private static readonly object s_cancellationTokenSourceLock = new object();
		private static TaskScheduler s_taskScheduler = new OrderedTaskScheduler();
	}
}
