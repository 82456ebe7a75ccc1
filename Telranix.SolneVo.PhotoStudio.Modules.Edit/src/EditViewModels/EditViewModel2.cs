/*
 * The view model mirrors three groups of edit settings (LUT, frame and texture) as bindable
 * properties. UpdateSettings keeps the Lut, Frame and Texture parts of the incoming EditSettings,
 * and OnEditSettingsChanged loads their values into the properties. The property setters then
 * write user changes back into those same settings, turning percent sliders into fractions. Main
 * window reset, undo and redo events re-sync the properties and ask the active EditView's view
 * model to invalidate its LUT and texture thumbnails. Five recent frame colors are read from
 * FramesRecentColorsService at construction and written back to it when the color picker closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Services;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace EditViewModels
{
  [INotifyPropertyChanged]
  internal partial class EditViewModel2 : FeatureSettingsViewModel<EditView, EditSettings>
  {
    private readonly IViewService _viewService;
    private readonly FramesRecentColorsService _framesRecentColorsService;
    /// <summary>
    /// Slot 0 holds the newest color. The five slots match RecentColor0 to RecentColor4 and the
    /// shift loop in OnColorPickerClosed.
    /// </summary>
    private readonly Color?[] _recentColors = new Color?[5];

    /// <summary>
    /// These stay null until UpdateSettings runs. Every setter skips the write-back while its
    /// settings part is null, so before that call the properties change only locally.
    /// </summary>
    private LutSettings? _lutSettings;
    private FrameSettings? _frameSettings;
    private TextureSettings? _textureSettings;

    public EditViewModel2(IViewService viewService, FramesRecentColorsService framesRecentColorsService, IEventAggregator eventAggregator)
    : base(viewService)
    {
      _viewService = viewService;
      _framesRecentColorsService = framesRecentColorsService;

      // Undo and redo both reread values from the settings parts already held since the last
      // UpdateSettings; no new settings arrive with these events.
      eventAggregator.GetEvent<MainWindowResetButtonPressedEvent>().Subscribe(OnResetButtonPressed);
      eventAggregator.GetEvent<MainWindowUndoButtonPressedEvent>().Subscribe(OnEditSettingsChanged);
      eventAggregator.GetEvent<MainWindowRedoButtonPressedEvent>().Subscribe(OnEditSettingsChanged);

      // Get Recent frame colors
      for (var i = 0; i < _recentColors.Length; i++)
      {
        // Restores the stored colors for slots 0 to 4.
        _recentColors[i] = _framesRecentColorsService.GetColor(i);
      }
    }


    #region Properties

    /// <summary>
    /// Each setter below raises a change for its group's reset visibility, so the button state is
    /// re-evaluated after every edit.
    /// </summary>
    public Visibility LutResteButtonVisibility => GetResetButtonVisibility(_lutSettings);

    public Visibility FrameResetButtonVisibility => GetResetButtonVisibility(_frameSettings);

    public Visibility TextureResetButtonVisibility => GetResetButtonVisibility(_textureSettings);

    // Lut

    public IEnumerable Luts => LutDataSource.Items;

    private string? _selectLutId;

    public string? SelectLutId
    {
      get => _selectLutId;
      set
      {
        // SetProperty returns false for an unchanged value, so repeating a value neither writes
        // back nor notifies.
        if (SetProperty(ref _selectLutId, value))
        {
          if (_lutSettings != null)
            _lutSettings.Id = value;

          OnPropertyChanged(nameof(LutResteButtonVisibility));
        }
      }
    }


    private double _lutOpacity;

    public double LutOpacity
    {
      get => _lutOpacity;
      set
      {
        if (SetProperty(ref _lutOpacity, value))
        {
          // The slider works in percent while the settings hold a fraction: 75 becomes an Amount
          // of 0.75. OnLutSettingsChanged multiplies it back by 100.
          if (_lutSettings != null)
            _lutSettings.Amount = value / 100;

          OnPropertyChanged(nameof(LutResteButtonVisibility));
        }
      }
    }


    // Frame 

    public IEnumerable Frames => FrameDataSource.Items;

    private string? _selectFrameId;

    public string? SelectFrameId
    {
      get => _selectFrameId;
      set
      {
        if (SetProperty(ref _selectFrameId, value))
        {
          if (_frameSettings != null)
            _frameSettings.FrameId = value;

          OnPropertyChanged(nameof(FrameResetButtonVisibility));
          // The color and rotate button visibility reads CanColorize and CanRotate from the frame
          // settings, so both are re-raised after the frame id is written.
          OnPropertyChanged(nameof(FrameColorButtonsVisibility));
          OnPropertyChanged(nameof(FrameRotateButtonsVisibility));
        }
      }
    }


    private double _frameScale;

    public double FrameScale
    {
      get => _frameScale;
      set
      {
        if (SetProperty(ref _frameScale, value))
        {
          if (_frameSettings != null)
            _frameSettings.ScaleFactor = value / 100;

          OnPropertyChanged(nameof(FrameResetButtonVisibility));
        }
      }
    }

    private Color? _frameColor;

    public Color? FrameColor
    {
      get => _frameColor;
      set
      {
        if (SetProperty(ref _frameColor, value))
        {
          if (_frameSettings != null)
            _frameSettings.Color = value;

          OnPropertyChanged(nameof(FrameResetButtonVisibility));
        }
      }
    }

    /// <summary>
    /// When the frame settings are null, they count as neither colorizable nor rotatable, and the
    /// buttons collapse.
    /// </summary>
    public Visibility FrameColorButtonsVisibility => (_frameSettings?.CanColorize == true) ? Visibility.Visible : Visibility.Collapsed;
    public Visibility FrameRotateButtonsVisibility => (_frameSettings?.CanRotate == true) ? Visibility.Visible : Visibility.Collapsed;


    // Texture

    public IEnumerable Textures => TextureDataSource.Items;

    private string? _selectTextureId;

    public string? SelectTextureId
    {
      get => _selectTextureId;
      set
      {
        if (SetProperty(ref _selectTextureId, value))
        {
          if (_textureSettings != null)
            _textureSettings.TextureId = value;

          OnPropertyChanged(nameof(TextureResetButtonVisibility));
        }
      }
    }

    private double _textureOpacity;

    public double TextureOpacity
    {
      get => _textureOpacity;
      set
      {
        if (SetProperty(ref _textureOpacity, value))
        {
          if (_textureSettings != null)
            _textureSettings.Intensity = value / 100;

          OnPropertyChanged(nameof(TextureResetButtonVisibility));
        }
      }
    }

    private bool _textureFill;

    public bool TextureFill
    {
      get => _textureFill;
      set
      {
        if (SetProperty(ref _textureFill, value))
        {
          if (_textureSettings != null)
            _textureSettings.Fill = value;

          OnPropertyChanged(nameof(TextureResetButtonVisibility));
        }
      }
    }

    private bool _isColorPickerOpened;

    public bool IsColorPickerOpened
    {
      get => _isColorPickerOpened;
      set
      {
        // Only a change to closed updates the recent colors. Opening the picker, or setting false
        // when it is already false, does nothing.
        if (SetProperty(ref _isColorPickerOpened, value) && value == false)
        {
          OnColorPickerClosed();
        }
      }
    }

    // Color picker and recent colors
    private void OnColorPickerClosed()
    {
      // Color has changed ?
      if (FrameColor == _recentColors[0])
        return;

      // Shift colors : color 1 <=> color 0, color 2 <=> color 1, ETC...
      for (var i = _recentColors.Length - 2; i >= 0; i--)
      {
        // With five slots the loop runs i = 3, 2, 1, 0 and copies 3→4, 2→3, 1→2, 0→1, dropping the
        // old slot 4. Going downward copies each value before it is overwritten. If FrameColor
        // already equals slot 0, the method returns earlier and nothing moves.
        var nextColor = i + 1;

        // Shift colors
        _recentColors[nextColor] = _recentColors[i];
        // The built name must match the RecentColorN properties so bindings refresh. Each slot is
        // also stored in the service at once.
        OnPropertyChanged($"RecentColor{nextColor}");
        _framesRecentColorsService.SetColor(_recentColors[nextColor], nextColor);

        // Set "color 0"
        if (i == 0)
        {
          // After slot 0 has been copied to slot 1, it receives the current FrameColor, which
          // makes it the newest entry.
          _recentColors[i] = FrameColor;
          OnPropertyChanged($"RecentColor{i}");
          _framesRecentColorsService.SetColor(_recentColors[i], i);
        }
      }
    }
    // Colors
    public Color? RecentColor0 => _recentColors[0];
    public Color? RecentColor1 => _recentColors[1];
    public Color? RecentColor2 => _recentColors[2];
    public Color? RecentColor3 => _recentColors[3];
    public Color? RecentColor4 => _recentColors[4];

   #endregion



   #region Commands

    /// <summary>
    /// Each command is created on its first get and cached in its backing field.
    /// </summary>
    public DelegateCommand OpenColorPickerCommand => _openColorPickerCommand ??= new DelegateCommand(OnOpenColorPicker);
    private DelegateCommand? _openColorPickerCommand;

    public DelegateCommand<Color?> ColorSelectedCommand => _colorSelectedCommand ??= new DelegateCommand<Color?>(OnColorSelected);
    private DelegateCommand<Color?>? _colorSelectedCommand;


    public DelegateCommand RotateLeftCommand => _rotateLeftCommand ??= new DelegateCommand(RotateLeft);
    private DelegateCommand? _rotateLeftCommand;


    public DelegateCommand RotateRightCommand => _rotateRightCommand ??= new DelegateCommand(RotateRight);
    private DelegateCommand? _rotateRightCommand;


    public DelegateCommand ResetLutCommand => _resetLutCommand ??= new DelegateCommand(OnResetLut);
    private DelegateCommand? _resetLutCommand;


    public DelegateCommand ResetFrameCommand => _resetFrameCommand ??= new DelegateCommand(OnResetFrame);
    private DelegateCommand? _resetFrameCommand;


    public DelegateCommand ResetTextureCommand => _resetTextureCommand ??= new DelegateCommand(OnResetTexture);
    private DelegateCommand? _resetTextureCommand;

    private void OnOpenColorPicker()
    {
      IsColorPickerOpened = true;
      // Opening the picker pushes the current FrameColor into the frame settings straight away.
      OnColorSelected(FrameColor);
    }

    private void OnColorSelected(Color? color)
    {
      // This writes the color only into the settings, bypassing the FrameColor setter, so no
      // FrameColor notification is raised here.
      if (_frameSettings != null)
        _frameSettings.Color = color;

      OnPropertyChanged(nameof(FrameResetButtonVisibility));
    }

    private void RotateLeft()
    {
      // The rotation is done by the frame settings' own command. Reset visibility is re-raised
      // because the settings may now differ from their defaults.
      if (_frameSettings != null)
        _frameSettings.RotateLeftCommand.Execute(null);

      OnPropertyChanged(nameof(FrameResetButtonVisibility));
    }

    private void RotateRight()
    {
      if (_frameSettings != null)
        _frameSettings.RotateRightCommand.Execute(null);

      OnPropertyChanged(nameof(FrameResetButtonVisibility));
    }

    private void OnResetLut()
    {
      // The settings are reset first. Clearing the id then writes null into them, and
      // OnLutSettingsChanged reloads the reset values into the properties.
      _lutSettings?.Reset();

      SelectLutId = null;
      OnLutSettingsChanged();
    }

    private void OnResetFrame()
    {
      _frameSettings?.Reset();

      SelectFrameId = null;
      OnFrameSettingsChanged();
    }

    private void OnResetTexture()
    {
      _textureSettings?.Reset();

      SelectTextureId = null;
      OnTextureSettingsChanged();
    }
    #endregion


    // Called when view loaded
    protected override void ViewLoaded()
    {
      // The base handling runs before the thumbnails are invalidated.
      base.ViewLoaded();

      RefreshLutThumbnails();
      RefreshTextureThumbnails();
    }

    // Invalidate lut provider thumbnails
    public void RefreshLutThumbnails()
    {
      ((_viewService.ActiveView as EditView)?.ViewModel)?.InvalidateLutThumbnails(RenderingEngine.RequestedThumbnailSize);
    }

    // Invalidate texture provider thumbnails
    public void RefreshTextureThumbnails()
    {
      ((_viewService.ActiveView as EditView)?.ViewModel)?.InvalidateTextureThumbnails(RenderingEngine.RequestedThumbnailSize);
    }

    /// <summary>
    /// Later setters write into these three parts, and OnEditSettingsChanged loads their current
    /// values into the bound properties.
    /// </summary>
    protected override void UpdateSettings(EditSettings s)
    {
      _lutSettings = s.Lut;
      _frameSettings = s.Frame;
      _textureSettings = s.Texture;

      OnEditSettingsChanged();
    }

    private void OnLutSettingsChanged()
    {
      if (_lutSettings != null)
      {
        SelectLutId = _lutSettings.Id;
        // An Amount of 0.5 shows as 50. Going through the setter writes 50 / 100 back to the
        // settings, but only if the property value changed.
        LutOpacity = _lutSettings.Amount * 100;
      }
    }


    private void OnFrameSettingsChanged()
    {
      if (_frameSettings != null)
      {
        SelectFrameId = _frameSettings.FrameId;
        // A ScaleFactor of 1.0 shows as 100 on the slider.
        FrameScale = _frameSettings.ScaleFactor * 100;
        FrameColor = _frameSettings.Color;
      }
    }
    private void OnTextureSettingsChanged()
    {
      if (_textureSettings != null)
      {
        SelectTextureId = _textureSettings.TextureId;
        // An Intensity of 0.3 becomes a slider value of 30, and Fill is copied as is.
        TextureOpacity = _textureSettings.Intensity * 100;
        TextureFill = _textureSettings.Fill;
      }
    }

    private void OnEditSettingsChanged()
    {
      OnLutSettingsChanged();
      OnFrameSettingsChanged();
      OnTextureSettingsChanged();
      // The thumbnails are invalidated after every full sync: settings updates, undo, redo and the
      // main reset.
      RefreshLutThumbnails();
      RefreshTextureThumbnails();
    }

    // AggregationEvents

    private void OnResetButtonPressed()
    {
      // Clearing the ids first writes null ids into any settings parts that are held. The sync
      // that follows then rereads null, so no LUT, frame or texture stays selected, while the
      // other values are reloaded unchanged.
      SelectLutId = null;
      SelectFrameId = null;
      SelectTextureId = null;

      OnEditSettingsChanged();
    }
  }
}
