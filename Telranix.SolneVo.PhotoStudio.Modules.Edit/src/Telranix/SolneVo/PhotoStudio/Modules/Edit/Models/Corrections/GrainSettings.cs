/*
 * Holds a single grain amount, and the correction counts as identity whenever that amount is zero,
 * whatever IsActive is.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class GrainSettings : CorrectionSettings
{
    #region Properties

    public double Amount
    {
        get => m_amount;
        set => SetAndRaisePropertyChanged(ref m_amount, value);
    }

    public override bool IsIdentity => Amount.IsZero();

    #endregion

    #region Private fields

    private double m_amount;

    #endregion

}
