/*
 * Describes a decorative frame chosen by id, with a scale, an optional colour and a quarter-turn
 * angle. Setting FrameId looks the frame up in FrameDataSource.Items and copies its rotate and
 * colorize capabilities, which in turn drive HasOptions, while the rotate commands step Angle by
 * 90 degrees. The commands and capability flags are left out of JSON, so a deserialised instance
 * gets them back through the constructor and the FrameId setter.
 */
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Newtonsoft.Json;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class FrameSettings : CorrectionSettings
{
    #region Properties

    public string FrameId
    {
        get => m_frameId;
        set
        {
            // Equal ids return early, so assigning the same id again neither resets Angle nor
            // recomputes the capabilities.
            if (value == m_frameId)
                return;

            if (!SetAndRaisePropertyChanged(ref m_frameId, value, "FrameId"))
                return;

            // The lookup uses the stored value, so a null or unknown id finds nothing and takes
            // the else branch, which clears both capabilities but keeps Angle.
            var frame = FrameDataSource.Items.FirstOrDefault(b => b.UniqueId == m_frameId);
            if (frame != null)
            {
                CanRotate = frame.CanRotate;
                CanColorize = frame.CanColorize;
                Angle = 0;
            }
            else
            {
                CanRotate = false;
                CanColorize = false;
            }
        }
    }

    public double ScaleFactor
    {
        get => m_scaleFactor;
        set => SetAndRaisePropertyChanged(ref m_scaleFactor, value);
    }

    public Color? Color
    {
        get => color;
        set => SetAndRaisePropertyChanged(ref color, value);
    }

    [JsonIgnore]
    public RelayCommand RotateLeftCommand { get => rotateLeftCommand; set => SetAndRaisePropertyChanged(ref rotateLeftCommand, value); }

    [JsonIgnore]
    public RelayCommand RotateRightCommand { get => rotateRightCommand; set => SetAndRaisePropertyChanged(ref rotateRightCommand, value); }

    void RotateLeft()
    {
        
        // Steps counter-clockwise in 90-degree units and wraps 0 to 270; for example, 180 becomes
        // 90.
        Angle = Angle == 0 ? 270 : Angle - 90;
    }

    void RotateRight()
    {
        // The modulo keeps the result below 360, so 270 becomes 0.
        Angle = (Angle + 90) % 360;

    }

    [JsonIgnore]
    public bool CanRotate
    {
        get => canRotate;
        set
        {
            // HasOptions is derived, so its change is raised only when a capability actually
            // changes.
            if(SetAndRaisePropertyChanged(ref canRotate, value, "CanRotate"))
                RaisePropertyChanged("HasOptions");
        }

    }

    public int Angle 
    { 
        get => angle; 
        set => SetAndRaisePropertyChanged(ref angle, value); 
    }

    [JsonIgnore]
    public bool CanColorize
    {
        get => canColorize;
        set
        {
            if (SetAndRaisePropertyChanged(ref canColorize, value))
                RaisePropertyChanged("HasOptions");
        }
    }

    [JsonIgnore]
    public bool HasOptions => CanColorize || CanRotate;


    #endregion

    #region Methods

    /// <summary>
    /// Gets the transform based on rendered values.
    /// </summary>
    public Matrix GetTransform(ref int width, ref int height)
    {
        // Frames leave geometry untouched: the result is the identity matrix, and width and height
        // are not changed.
        return Matrix.Identity;
    }
    public override bool IsIdentity => string.IsNullOrEmpty(m_frameId);

    #endregion

    #region Private fields

    private string m_frameId;
    private double m_scaleFactor = 1;
    private Color? color = System.Windows.Media.Colors.White;
    private RelayCommand rotateLeftCommand;
    private RelayCommand rotateRightCommand;
    private bool canRotate;
    private int angle;
    private bool canColorize;

    #endregion

    #region Ctor
    public FrameSettings()
    {
        RotateLeftCommand = new RelayCommand(RotateLeft);
        RotateRightCommand = new RelayCommand(RotateRight);
    }

    #endregion
}
