/*
 * Passes a concurrency level of one to LimitedConcurrencyLevelTaskScheduler.
 */
namespace Telranix.SolneVo.Controls.Threading
{
    public class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler
    {
        public OrderedTaskScheduler() : base(1)
        {
        }
    }
}
