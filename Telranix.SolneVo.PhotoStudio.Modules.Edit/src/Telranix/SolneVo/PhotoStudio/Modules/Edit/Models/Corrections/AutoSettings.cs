/*
 * Stores an on/off switch and a strength for an automatic correction, and both raise change
 * notifications when set.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class AutoSettings : CorrectionSettings
{
    #region Properties

    public bool IsEnabled
    {
        get => m_isEnabled;
        set => SetAndRaisePropertyChanged(ref m_isEnabled, value);
    }

    public double Amount
    {
        get => m_amount;
        set => SetAndRaisePropertyChanged(ref m_amount, value);
    }


    private bool m_isEnabled;
    private double m_amount;

    /// <summary>
    /// Amount starts at 1 through the field, so construction raises no notification.
    /// </summary>
    public AutoSettings()
    {
        m_amount = 1;
    }
    #endregion
}
