/*
 * Tells why suggestion box text changed: typing, code, or a chosen suggestion.
 */
namespace Telranix.SolneVo.Controls;

public enum AutoSuggestionBoxTextChangeReason
{
	UserInput,
	ProgrammaticChange,
	SuggestionChosen
}
