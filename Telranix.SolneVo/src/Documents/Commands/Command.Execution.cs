namespace Telranix.SolneVo.Documents.Commands;

public partial class Command
{
	/// <summary>
	///	A command can run unless a derived command says otherwise.
	/// </summary>
	public virtual bool CanExecute(object parameter)
	{
		return true;
	}

	/// <summary>
	///	Derived commands do their work here; the base command does nothing.
	/// </summary>
	public virtual void Execute(object parameter)
	{
	}
}
