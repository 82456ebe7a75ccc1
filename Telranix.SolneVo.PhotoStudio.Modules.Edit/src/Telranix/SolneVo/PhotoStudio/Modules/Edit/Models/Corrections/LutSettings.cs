/*
 * Holds a LUT id and a blend amount, with Amount starting at 1.
 */
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class LutSettings : CorrectionSettings
{
    #region Properties

    public double Amount
    {
        get => m_amount;
        set => SetAndRaisePropertyChanged(ref m_amount, value);
    }

    public string Id
    {
        get => m_id;
        set => SetAndRaisePropertyChanged(ref m_id, value);
    }

    /// <summary>
    /// Any id, or an amount such as 0.8, makes this non-identity, and IsActive is not consulted.
    /// </summary>
    public override bool IsIdentity => Amount == 1 && Id == null;

    public LutSettings()
    {         
        Amount = 1;
    }

    #endregion

    #region Private fields

    private double m_amount;
    private string m_id;

    #endregion
}
