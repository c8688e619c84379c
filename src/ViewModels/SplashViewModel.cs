/*
 * Runs the project's init tasks one by one on a background task, from CurrentTaskIndex up to
 * Count, and reports progress through CurrentTask, CurrentTaskIndex and Status. When a task fails,
 * the run stops at that index with Status Error. The view can then retry the task (RedoTask), skip
 * it (ContinueDoTask) or undo everything done so far (RollBack). OnComplete fires only after every
 * remaining task has succeeded, and OnBack fires after a rollback. Both run on a thread-pool
 * thread, so their handlers must marshal to the UI thread themselves.
 */
using MivaLia.Common;
using MivaLia.Core.Data;
using MivaLia.Core.Interfaces;

using ZallaVoGeneralLog.Extension;

using Stylet;

using StyletIoC;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace MivaLia.ViewModels
{
    public class SplashViewModel : Screen
    {
        private ProjectManager projectManager;
        public Action OnComplete;
        public Action OnBack;

        private CommonInfo commonInfo;
        private InitTask currentTask;
        private int currentTaskIndex;
        private int count;
        private LoadStatus status;

        public SplashViewModel(IProjectManager projectManager)
        {
            this.projectManager = projectManager as ProjectManager;
        }

        /// <summary>
        /// Count is fixed here from one call to GetInitTasks. The loops fetch the list again and
        /// index it by CurrentTaskIndex, so it must return the same tasks in the same order each
        /// time.
        /// </summary>
        protected override void OnViewLoaded()
        {
            List<InitTask> allTasks = projectManager.GetInitTasks();
            this.Count = allTasks.Count;
            //逐项执行Task
            DoInitTask();
        }

        /// <summary>
        /// Undoes tasks from the current index down to 0, including the failed one the index still
        /// points at. For example, with a failure at index 2, tasks 2, 1 and 0 are undone, the
        /// index ends at -1, and OnBack is raised.
        /// </summary>
        public void RollBack()
        {
            Status = LoadStatus.RollBack;
            Task.Factory.StartNew(() =>
            {
                List<InitTask> allTasks = projectManager.GetInitTasks();
                while (CurrentTaskIndex >= 0)
                {
                    this.projectManager.curTask = allTasks[CurrentTaskIndex];
                    this.CurrentTask = this.projectManager.curTask;
                    try
                    {
                        //每个Task执行撤销操作
                        allTasks[CurrentTaskIndex].UnDoTask();
                    }
                    catch
                    {
                        // A failing undo is logged, and the loop goes on to the next lower task.
                        string message = ZallavoControl.Language.LangGet.GetMessage("SplashViewsExitTheProgramException");
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite(string.Format("{0}" + message, projectManager.curTask.DataContext.Name), "MivaLia");
                    }
                    CurrentTaskIndex--;
                }
                OnBack?.Invoke();
            });
        }

        /// <summary>
        /// Skips the failed task by moving past it and resumes the loop from the next one.
        /// </summary>
        public void ContinueDoTask()
        {
            Status = LoadStatus.Loading;
            CurrentTaskIndex++;
            DoInitTask();
        }

        /// <summary>
        /// Reruns the same task, since the index was left on it.
        /// </summary>
        public void RedoTask()
        {
            Status = LoadStatus.Loading;
            DoInitTask();
        }

        public void DoInitTask()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            Stopwatch sw = new Stopwatch();
            Task.Factory.StartNew(() =>
            {
                bool hasError = false;
                List<InitTask> allTasks = projectManager.GetInitTasks();
                while (CurrentTaskIndex < Count)
                {
                    this.projectManager.curTask = allTasks[CurrentTaskIndex];
                    this.CurrentTask = this.projectManager.curTask;
                    try
                    {
                        // Restarted for each task, so the logged time covers only that task's
                        // DoTask. The time is logged even when DoTask returns false.
                        sw.Restart();
                        hasError = !this.projectManager.curTask.DoTask();
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogDebugWrite(string.Format("{0}" + ZallavoControl.Language.LangGet.GetMessage("SplashViewModuleLoadingTime") + "{1}", projectManager.curTask.DataContext.Name, sw.Elapsed.ToString()), "MivaLia");
                    }
                    catch (Exception ex)
                    {
                        hasError = true;
                        ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite(string.Format("{0}" + ZallavoControl.Language.LangGet.GetMessage("SplashViewLoadingExceptionWithTheError") + "\r\n{1}", projectManager.curTask.DataContext.Name, ex), "MivaLia");
                    }
                    if (hasError)
                    {
                        // Cancelling the token before the loop task finishes stops the
                        // continuation registered with it. OnComplete is then not raised, and
                        // CurrentTask stays on the failed task.
                        cts.Cancel();
                        Status = LoadStatus.Error;
                        //出错跳出循环
                        break;
                    }
                    // The index advances only on success, so after a break it still points at the
                    // failed task.
                    CurrentTaskIndex++;
                }
            }
            ).ContinueWith((obj) =>
            {
                // Reached only when no task failed; clears the current task before signalling
                // completion.
                projectManager.curTask = null;
                CurrentTask = null;
                OnComplete?.Invoke();
            }, cts.Token);
        }

        [Inject]
        public CommonInfo CommonInfo
        {
            get
            {
                return commonInfo;
            }

            set
            {
                if (Equals(commonInfo, value))
                    return;
                commonInfo = value;
                OnPropertyChanged(nameof(CommonInfo));
            }
        }

        /// <summary>
        /// Loading is the first member, so it is also the starting status.
        /// </summary>
        public enum LoadStatus
        {
            Loading,
            Error,
            RollBack
        }

        public InitTask CurrentTask
        {
            get
            {
                return currentTask;
            }

            set
            {
                if (Equals(currentTask, value))
                    return;
                currentTask = value;
                OnPropertyChanged(nameof(CurrentTask));
            }
        }

        public int CurrentTaskIndex
        {
            get
            {
                return currentTaskIndex;
            }

            set
            {
                if (currentTaskIndex == value)
                    return;
                currentTaskIndex = value;
                OnPropertyChanged(nameof(CurrentTaskIndex));
            }
        }

        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                if (count == value)
                    return;
                count = value;
                OnPropertyChanged(nameof(Count));
            }
        }
        public LoadStatus Status
        {
            get
            {
                return status;
            }

            set
            {
                if (status == value)
                    return;
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
    }
}
