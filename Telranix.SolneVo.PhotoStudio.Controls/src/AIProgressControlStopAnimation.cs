/*
 * Selects how AIProgressControl winds down its lines after deactivation.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls;

public enum AIProgressControlStopAnimation
{
	StopEmitting,
	FadeOut,
	ZeroSize
}
