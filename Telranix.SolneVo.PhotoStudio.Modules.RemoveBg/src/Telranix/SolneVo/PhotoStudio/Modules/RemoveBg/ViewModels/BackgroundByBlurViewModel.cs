/*
 * Edits blur and grain levels for a blurred background. Changes are written into the image
 * settings only while the current background is a BackgroundBlurSettings; for other backgrounds
 * the edits never reach the settings. DataBind copies both values back from the settings through
 * the property setters.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
	public class BackgroundByBlurViewModel : ViewModelWithDataBindingBase
	{
		private byte _blur;
		private byte _grain;

		public BackgroundByBlurViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage) : base(imageSettingsService, eventAggregator, artBoardImageStorage)
		{
		}

		public byte Blur
		{
			get => _blur;
			set => SetProperty(ref _blur, value, () => UpdateSettings(settings => settings.BlurPercent = value));
		}

		public byte Grain
		{
			get => _grain;
			set => SetProperty(ref _grain, value, () => UpdateSettings(settings => settings.GrainPercent = value));
		}

		/// <summary>
		/// Narrows the base UpdateSettings so the action runs only when the background holds blur
		/// settings; for any other background it is skipped.
		/// </summary>
		private void UpdateSettings(Action<BackgroundBlurSettings> settingsAction)
		{
			UpdateSettings(x =>
			{
				if (x.Background is not BackgroundBlurSettings settings) return;

				settingsAction(settings);
			});
		}

		protected override void DataBind(ImageSettings settings)
		{
			// For a non-blur background, Blur and Grain keep their previous values.
			if (settings.Background is not BackgroundBlurSettings blurSettings) return;

			Blur = blurSettings.BlurPercent;
			Grain = blurSettings.GrainPercent;
		}
	}
}
