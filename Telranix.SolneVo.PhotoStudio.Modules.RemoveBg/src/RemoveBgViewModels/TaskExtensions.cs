using System;
using System.Threading.Tasks;

namespace RemoveBgViewModels
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// Lets a started task run on without blocking; if it fails, the exception is handed to
        /// onError on the context that called Await.
        /// </summary>
        public static async void Await(this Task task, Action<Exception> onError)
        {
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                onError?.Invoke(exception);
            }
        }
    }
}
