/*
 * Export-specific progress arguments, passing the percentage and optional state unchanged to the
 * base.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.ViewModels
{
	public class ExportProgressEventArgs : ProgressEventArgs
	{
		public ExportProgressEventArgs(int percentage, object state = null)
			: base(percentage, state)
		{
		}
	}
}
