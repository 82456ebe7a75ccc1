/*
 * Carries the data for a submitted query: the query text and the chosen suggestion. Both are set
 * once in the constructor and exposed read-only.
 */
using System;

namespace Telranix.SolneVo.Controls
{
  public sealed class AutoSuggestBoxQuerySubmittedEventArgs : EventArgs
  {
    private readonly object chosenSuggestion;
    private readonly string queryText;

    public AutoSuggestBoxQuerySubmittedEventArgs(object chosenSuggestion, string queryText)
    {
      this.chosenSuggestion = chosenSuggestion;
      this.queryText = queryText;
    }

    public object ChosenSuggestion
    {
      get
      {
        return this.chosenSuggestion;
      }
    }

    public string QueryText
    {
      get
      {
        return this.queryText;
      }
    }
  }
}
