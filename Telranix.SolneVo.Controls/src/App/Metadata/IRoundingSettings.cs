/*
 * Get and set method pairs, all marked SpecialName, for a double radius and a RoundingAlgorithm.
 */
using Telranix.SolneVo.Controls;

namespace App.Metadata;

internal interface IRoundingSettings
{
	[System.Runtime.CompilerServices.SpecialName]
	double GetRadius();

	[System.Runtime.CompilerServices.SpecialName]
	void SetRadius(double value);

	[System.Runtime.CompilerServices.SpecialName]
	RoundingAlgorithm GetAlgorithm();

	[System.Runtime.CompilerServices.SpecialName]
	void SetAlgorithm(RoundingAlgorithm value);
}
