using System;
using System.Threading;

namespace PrinoZa.Utils
{
    /// <summary>
    /// Starts an asynchronous action after dueTime milliseconds and then every period milliseconds
    /// until it is disposed.
    /// </summary>
    public class AsyncTimer : IDisposable
    {
        private readonly Timer _timer;

        public AsyncTimer(Func<System.Threading.Tasks.Task> action, int dueTime, int period)
        {
            _timer = new Timer(state => action(), null, dueTime, period);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
