/*
 * Pairs a LUT identifier with a blend amount for a filter correction.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class FilterSettings : CorrectionSettings
{
    #region Properties

    public double LutAmount
    {
        get => m_lutAmount;
        set => SetAndRaisePropertyChanged(ref m_lutAmount, value);
    }

    public string LutId
    {
        get => lutId;
        set => SetAndRaisePropertyChanged(ref lutId, value);
    }

    /// <summary>
    /// This is identity only when the amount is exactly 1 and no id is set, and IsActive is not
    /// consulted; an amount of 0.5 with a null id is not identity.
    /// </summary>
    public override bool IsIdentity => LutAmount == 1 && LutId == null;

    public FilterSettings()
    {
        LutAmount = 1;
    }
    #endregion

    #region Private fields
    private double m_lutAmount;
    private string lutId;

    #endregion
}
