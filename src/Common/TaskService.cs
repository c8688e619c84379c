/*
 * Keeps a registry of named long-running jobs so that callers can start, cancel, inspect and wait
 * for them by name. CreateTask starts the action with TaskCreationOptions.LongRunning and stores
 * it, together with its CancellationTokenSource, in a ConcurrentDictionary. It also attaches a
 * continuation that removes the job's own entry when the job ends without faulting, then runs the
 * caller's callback. A name is refused only while its job is Running; otherwise the old entry is
 * replaced. The Wait overloads block on the stored tasks and then remove the entries they waited
 * on, competing with that continuation, so a failed removal is only logged.
 */
using MivaLia.Core.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaLia.Common
{
    public class TaskService : ITask
    {
        /// <summary>
        /// Maps each name to its job and token source. A faulted job's entry is never removed by
        /// its continuation and survives Wait, which throws, so it stays until a later CreateTask
        /// with that name replaces it.
        /// </summary>
        private ConcurrentDictionary<string, CancellableTask> longTaskDictionary;

        public TaskService()
        {
            longTaskDictionary = new ConcurrentDictionary<string, CancellableTask>();
        }


        /// <summary>
        /// If the name is busy, this returns Task.CompletedTask instead of the running job. If
        /// setup throws, it returns null.
        /// </summary>
        public Task CreateTask(string name, Action action, CancellationTokenSource cancellationTokenSource, Action completeCallback = null)
        {
            try
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask current))
                {
                    // Only TaskStatus.Running counts as busy. An entry in any other state, such as
                    // WaitingToRun, Faulted or Canceled, is removed and then replaced.
                    if (current.Task.Status == TaskStatus.Running)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"{name} Task Running", "TaskManager");
                        return Task.CompletedTask;
                    }
                    else
                    {
                        //移除已存在已完成的长任务
                        var isSuccess = longTaskDictionary.TryRemove(name, out CancellableTask oldTask);
                        if (!isSuccess)
                        {
                            ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常移除失败：{name}", "TaskManager");
                        }
                    }
                }

                // The token is checked only before start here: if it is already cancelled, the
                // task ends Canceled without running action. Once running, action must watch the
                // token itself in order to stop. TaskScheduler.Current is the scheduler of the
                // calling task, or the default scheduler outside a task.
                Task task = Task.Factory.StartNew(action, cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
                CancellableTask longTask = new CancellableTask
                {
                    CancellationTokenSource = cancellationTokenSource,
                    Task = task
                };
                longTaskDictionary.TryAdd(name, longTask);
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务创建：{name}", "TaskManager");
                // The continuation runs after every outcome, including cancellation. A faulted job
                // is only logged and keeps its entry, while a canceled or successful job has its
                // own entry removed. The callback runs in every case, after the removal attempt.
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常:{name},异常信息:{t.Exception.Message}", "TaskManager");
                    }
                    else
                    {
                        //移除已完成的长任务
                        if (longTaskDictionary.TryGetValue(name, out CancellableTask entry) && entry == longTask)
                        {
                            // A Wait method may already have removed the entry, or a newer job may
                            // hold the name. The check above skips both, and only this job's own
                            // entry is removed.
                            var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                            if (!isSuccess)
                            {
                                ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                            }
                        }
                    }
                    completeCallback?.Invoke();
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                });

                return task;
            }
            catch (Exception ex)
            {
                //移除已存在已完成的长任务
                var isSuccess = longTaskDictionary.TryRemove(name, out CancellableTask oldTask);
                if (!isSuccess)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常移除失败：{name}", "TaskManager");
                }
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常：{ex.Message}", "TaskManager");
                // Setup failures, such as a null cancellationTokenSource, end here. Any entry
                // under name has been removed, and the caller gets null instead of an exception.
                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as the overload above, with state passed to action as its
        /// argument. The difference is that a busy name shows a MessageBox and returns null,
        /// instead of logging and returning Task.CompletedTask.
        /// </summary>
        public Task CreateTask(string name, Action<object> action, object state, CancellationTokenSource cancellationTokenSource, Action completeCallback = null)
        {
            try
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask current))
                {
                    if (current.Task.Status == TaskStatus.Running)
                    {
                        System.Windows.MessageBox.Show("Task Running");
                        return null;
                    }
                    else
                    {
                        //移除已存在已完成的长任务
                        var isSuccess = longTaskDictionary.TryRemove(name, out CancellableTask oldTask);
                        if (!isSuccess)
                        {
                            ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常移除失败：{name}", "TaskManager");
                        }
                    }
                }

                Task task = Task.Factory.StartNew(action, state, cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
                CancellableTask longTask = new CancellableTask
                {
                    CancellationTokenSource = cancellationTokenSource,
                    Task = task
                };
                longTaskDictionary.TryAdd(name, longTask);
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务创建：{name}", "TaskManager");
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常:{name},异常信息:{t.Exception.Message}", "TaskManager");
                    }
                    else
                    {
                        //移除已完成的长任务
                        if (longTaskDictionary.TryGetValue(name, out CancellableTask entry) && entry == longTask)
                        {
                            var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                            if (!isSuccess)
                            {
                                ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                            }
                        }
                    }
                    completeCallback?.Invoke();
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                });

                return task;
            }
            catch (Exception ex)
            {
                //移除已存在已完成的长任务
                var isSuccess = longTaskDictionary.TryRemove(name, out CancellableTask oldTask);
                if (!isSuccess)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常移除失败：{name}", "TaskManager");
                }
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务异常：{ex.Message}", "TaskManager");
                return null;
            }
        }

        /// <summary>
        /// Signals cancellation to every job that has not completed. Entries stay in the dictionary
        /// until each job's own continuation removes them, and a job whose action ignores the token
        /// keeps running. Values is a snapshot, so jobs added during the loop may be missed.
        /// </summary>
        public void CancelAllUnfinishedTask()
        {
            foreach (CancellableTask longTask in longTaskDictionary.Values)
            {
                if (!longTask.Task.IsCompleted)//任务都没有完成，取消
                {
                    longTask.CancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Unknown names and completed jobs are ignored.
        /// </summary>
        public void CancelTask(string name)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                if (!longTask.Task.IsCompleted)//任务都没有完成，取消
                {
                    longTask.CancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Attaches continuationAction to the stored job, and it is scheduled at once if the job
        /// has already completed. A job that ended without faulting is usually removed by its own
        /// continuation, so a later call finds no entry and does nothing.
        /// </summary>
        public void ContinueWith(string name, Action<Task> continuationAction)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                longTask.Task.ContinueWith(continuationAction);
            }
        }

        /// <summary>
        /// 获取任务状态
        /// </summary>
        public TaskStatus GetTaskStatus(string name)
        {
            // A missing entry raises NotFoundTaskException, and this usually includes a job that
            // finished without faulting and was then removed. A faulted job still reports Faulted.
            if (!longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                throw new NotFoundTaskException();
            }

            return longTask.Task.Status;
        }

        /// <summary>
        /// 阻塞，直到任务完成
        /// </summary>
        public void Wait(string name)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                // Task.Wait throws AggregateException if the job faulted or was canceled, so the
                // removal and the log below run only after a successful finish. An unknown name
                // returns at once.
                longTask.Task.Wait();
                // The completion continuation competes with this removal. Whichever runs second
                // fails and only logs. A newer job under the name keeps its entry.
                var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                if (!isSuccess)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                }
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
            }
        }

        /// <summary>
        /// 阻塞，直到全部任务完成
        /// </summary>
        public void Wait(params string[] names)
        {
            // Names without an entry are skipped, so they are never waited on.
            var list = new List<Task>();
            foreach (var name in names)
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
                {
                    list.Add(longTask.Task);
                }
            }
            // WaitAll throws AggregateException if any collected job faulted or was canceled,
            // which skips every removal. With no collected jobs, it returns at once.
            Task.WaitAll(list.ToArray());
            foreach (var name in names)
            {
                // Removal is tried for every given name, including names not found above; only the
                // entry whose job was waited on is removed, and a failed removal only logs.
                var isSuccess = longTaskDictionary.TryGetValue(name, out CancellableTask oldTask) && list.Contains(oldTask.Task)
                    && longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, oldTask));
                if (!isSuccess)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                }
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
            }
        }

        /// <summary>
        /// 阻塞，直到任务完成或任务超时
        /// </summary>
        public bool Wait(string name, int millisecondsTimeout)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                // A timed-out job keeps running and keeps its entry. An unknown name also returns
                // false, and Timeout.Infinite (-1) waits without limit.
                var completed = longTask.Task.Wait(millisecondsTimeout);
                if (completed)
                {
                    var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
                else
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogWarnWrite($"Task任务超时：{name}", "TaskManager");
                }
                return completed;
            }
            else
                return false;
        }

        /// <summary>
        /// 阻塞，直到全部任务完成或任务超时
        /// </summary>
        public bool Wait(string[] names, int millisecondsTimeout)
        {
            var list = new List<Task>();
            foreach (var name in names)
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
                {
                    list.Add(longTask.Task);
                }
            }
            // With no name found the list is empty, so this returns true at once and every name
            // then logs a failed removal. Example: with names {"a", "b"} and only "a" registered,
            // only "a" is waited on. On success "a" is removed and "b" logs a failure.
            var completed = Task.WaitAll(list.ToArray(), millisecondsTimeout);
            if (completed)
            {
                foreach (var name in names)
                {
                    var isSuccess = longTaskDictionary.TryGetValue(name, out CancellableTask oldTask) && list.Contains(oldTask.Task)
                        && longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, oldTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
            }
            else
            {
                // A timeout logs a warning for every name given, including names whose jobs had
                // finished or that were never found.
                foreach (var name in names)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogWarnWrite($"Task任务超时：{name}", "TaskManager");
                }
            }

            return completed;
        }

        /// <summary>
        /// 阻塞，直到任务完成或任务超时
        /// </summary>
        public bool Wait(string name, TimeSpan timeout)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                // Behaves like the millisecond overload, with the limit given as a TimeSpan.
                var completed = longTask.Task.Wait(timeout);
                if (completed)
                {
                    var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
                else
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogWarnWrite($"Task任务超时：{name}", "TaskManager");
                }
                return completed;
            }
            else
                return false;
        }

        /// <summary>
        /// 阻塞，直到全部任务完成或任务超时
        /// </summary>
        public bool Wait(string[] names, TimeSpan timeout)
        {
            var list = new List<Task>();
            foreach (var name in names)
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
                {
                    list.Add(longTask.Task);
                }
            }
            // The empty-list and timeout cases behave as in the millisecond overload.
            var completed = Task.WaitAll(list.ToArray(), timeout);
            if (completed)
            {
                foreach (var name in names)
                {
                    var isSuccess = longTaskDictionary.TryGetValue(name, out CancellableTask oldTask) && list.Contains(oldTask.Task)
                        && longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, oldTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
            }
            else
            {
                foreach (var name in names)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogWarnWrite($"Task任务超时：{name}", "TaskManager");
                }
            }
            return completed;
        }

        /// <summary>
        /// 阻塞，直到任务完成或任务超时或任务取消
        /// </summary>
        public bool Wait(string name, int millisecondsTimeout, CancellationTokenSource cancellationTokenSource)
        {
            if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
            {
                // The token only bounds this wait. Cancelling it throws OperationCanceledException
                // and leaves the job running. A timeout returns false without a warning, unlike
                // the overloads that take no token.
                var completed = longTask.Task.Wait(millisecondsTimeout, cancellationTokenSource.Token);
                if (completed)
                {
                    var isSuccess = longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, longTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
                return completed;
            }
            else
                return false;
        }

        /// <summary>
        /// 阻塞，直到全部任务完成或任务超时或任务取消
        /// </summary>
        public bool Wait(string[] names, int millisecondsTimeout, CancellationTokenSource cancellationTokenSource)
        {
            var list = new List<Task>();
            foreach (var name in names)
            {
                if (longTaskDictionary.TryGetValue(name, out CancellableTask longTask))
                {
                    list.Add(longTask.Task);
                }
            }
            // Cancelling the token throws OperationCanceledException out of this method and skips
            // both loops. The jobs keep running.
            var completed = Task.WaitAll(list.ToArray(), millisecondsTimeout, cancellationTokenSource.Token);
            if (completed)
            {
                foreach (var name in names)
                {
                    var isSuccess = longTaskDictionary.TryGetValue(name, out CancellableTask oldTask) && list.Contains(oldTask.Task)
                        && longTaskDictionary.TryRemove(new KeyValuePair<string, CancellableTask>(name, oldTask));
                    if (!isSuccess)
                    {
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite($"Task任务移除失败：{name}", "TaskManager");
                    }
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogInfoWrite($"Task任务完成：{name}", "TaskManager");
                }
            }
            else
            {
                foreach (var name in names)
                {
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogWarnWrite($"Task任务超时：{name}", "TaskManager");
                }
            }
            return completed;
        }


    }

    /// <summary>
    /// GetTaskStatus throws this when no entry exists for the name. It carries neither a message
    /// nor the name.
    /// </summary>
    public class NotFoundTaskException : Exception { }
}
