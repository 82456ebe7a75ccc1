/*
 * Registers and unregisters command targets with a command service.
 */
namespace Telranix.SolneVo.Documents.Commands
{
    public interface ICommandService
    {
        void AddTarget(ICommandTarget target);
        void RemoveTarget(ICommandTarget target);
    }
}
