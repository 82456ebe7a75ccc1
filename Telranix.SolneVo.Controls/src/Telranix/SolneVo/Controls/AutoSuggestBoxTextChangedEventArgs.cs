/*
 * Carries the reason for a text change. Unlike the other argument types, the reason stays settable
 * after the object is created.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class AutoSuggestBoxTextChangedEventArgs : EventArgs
  {
    private AutoSuggestionBoxTextChangeReason reason;

    /// <summary>
    /// Returns false in every case.
    /// </summary>
    public bool CheckCurrent()
    {
      return false;
    }

    public AutoSuggestionBoxTextChangeReason Reason
    {
      get
      {
        return this.reason;
      }
      set
      {
        this.reason = value;
      }
    }
  }
}
