using OneFix.ViewModels;

namespace SolneVo.PhotoMaximizer.Models
{
	/// <summary>
	/// Shell of the enlarging edition of the program.
	/// </summary>
	public class PhotoMaximizerShellViewModel : OneFixShellViewModel
	{
	}
}
