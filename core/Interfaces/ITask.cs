using System;
using System.Threading;
using System.Threading.Tasks;

namespace MivaLia.Core.Interfaces
{
    /// <summary>
    /// Named background jobs; implemented by MivaLia.Common.TaskService.
    /// </summary>
    public interface ITask
    {
        Task CreateTask(string name, Action action, CancellationTokenSource cancellationTokenSource, Action completeCallback = null);
        Task CreateTask(string name, Action<object> action, object state, CancellationTokenSource cancellationTokenSource, Action completeCallback = null);
        void CancelAllUnfinishedTask();
        void CancelTask(string name);
        void ContinueWith(string name, Action<Task> continuationAction);
        TaskStatus GetTaskStatus(string name);
        void Wait(string name);
        void Wait(params string[] names);
        bool Wait(string name, int millisecondsTimeout);
        bool Wait(string[] names, int millisecondsTimeout);
        bool Wait(string name, TimeSpan timeout);
        bool Wait(string[] names, TimeSpan timeout);
        bool Wait(string name, int millisecondsTimeout, CancellationTokenSource cancellationTokenSource);
        bool Wait(string[] names, int millisecondsTimeout, CancellationTokenSource cancellationTokenSource);
    }
}
