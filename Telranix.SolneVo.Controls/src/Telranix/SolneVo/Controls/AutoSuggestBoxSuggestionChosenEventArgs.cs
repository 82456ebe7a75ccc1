/*
 * Carries the single item picked from the suggestion list, fixed at construction and exposed
 * read-only.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
  {
    private readonly object selectedItem;

    public AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem)
    {
      this.selectedItem = selectedItem;
    }

    public object SelectedItem
    {
      get
      {
        return this.selectedItem;
      }
    }
  }
}
