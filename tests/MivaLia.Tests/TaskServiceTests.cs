using MivaLia.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MivaLia.Tests
{
    public class TaskServiceTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so names such as "job" never carry over
        /// between tests.
        /// </summary>
        private readonly TaskService service = new TaskService();

        [Fact]
        public void TaskRunsCallsBackAndIsForgotten()
        {
            bool ran = false;
            var done = new ManualResetEventSlim();
            // The test waits on the callback rather than the task, because by the time the
            // callback has run, the name must already be gone.
            service.CreateTask("job", () => ran = true, new CancellationTokenSource(), done.Set);
            Assert.True(done.Wait(5000));
            Assert.True(ran);
            Assert.Throws<NotFoundTaskException>(() => service.GetTaskStatus("job"));
            // An unknown name throws the same way as a finished one.
            Assert.Throws<NotFoundTaskException>(() => service.GetTaskStatus("never"));
        }

        [Fact]
        public void SecondTaskUnderARunningNameDoesNotRunUntilTheFirstEnds()
        {
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            bool second = false;
            Task first = service.CreateTask("job", () => { started.Set(); release.Wait(); }, new CancellationTokenSource());
            Assert.True(started.Wait(5000));
            Assert.Equal(TaskStatus.Running, service.GetTaskStatus("job"));
            // The returned task completes while the first job is still blocked, and its action
            // never ran.
            service.CreateTask("job", () => second = true, new CancellationTokenSource()).Wait();
            Assert.False(second);
            release.Set();
            first.Wait();
            // Once the first job has ended, the name is free again.
            service.CreateTask("job", () => second = true, new CancellationTokenSource()).Wait();
            Assert.True(second);
        }

        [Fact]
        public void LateContinuationOfAnEndedJobKeepsTheNewJobUnderItsName()
        {
            // The first job and its continuation run on a scheduler that holds them until told.
            var held = new HeldScheduler();
            Task.Factory.StartNew(() => service.CreateTask("job", () => { }, new CancellationTokenSource()), CancellationToken.None, TaskCreationOptions.None, held);
            // This runs the outer task, whose call to CreateTask queues the first job on this
            // scheduler.
            held.RunNext();
            // This runs the first job; its continuation stays queued until the next RunNext.
            held.RunNext();
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            service.CreateTask("job", () => { started.Set(); release.Wait(); }, new CancellationTokenSource());
            Assert.True(started.Wait(5000));
            // The first job's late continuation must not drop or replace the entry of the new job
            // that now holds the name.
            held.RunNext();
            Assert.Equal(TaskStatus.Running, service.GetTaskStatus("job"));
            // Released so that the blocked job ends instead of keeping a pool thread.
            release.Set();
        }

        [Fact]
        public void WaitWithTimeout()
        {
            var release = new ManualResetEventSlim();
            service.CreateTask("job", () => release.Wait(), new CancellationTokenSource());
            // The job is still blocked when the 50 ms run out.
            Assert.False(service.Wait("job", 50));
            // Released once this wait has begun: an ended job's name is dropped and no longer waited on.
            Task.Delay(200).ContinueWith(_ => release.Set());
            Assert.True(service.Wait("job", 5000));
            // An unknown name gives false even with no time to wait.
            Assert.False(service.Wait("never", 0));
        }

        [Fact]
        public void CancelOneTaskOrAllUnfinished()
        {
            var a = new CancellationTokenSource();
            var b = new CancellationTokenSource();
            Task taskA = service.CreateTask("a", () => { a.Token.WaitHandle.WaitOne(); a.Token.ThrowIfCancellationRequested(); }, a);
            Task taskB = service.CreateTask("b", () => { b.Token.WaitHandle.WaitOne(); b.Token.ThrowIfCancellationRequested(); }, b);
            service.CancelTask("a");
            // IsCanceled, rather than IsFaulted, holds only if the task was given the same token
            // the action throws with.
            Assert.Throws<AggregateException>(() => taskA.Wait(5000));
            Assert.True(taskA.IsCanceled);
            // Cancelling "a" leaves "b" running.
            Assert.False(taskB.IsCompleted);
            service.CancelAllUnfinishedTask();
            Assert.Throws<AggregateException>(() => taskB.Wait(5000));
            Assert.True(taskB.IsCanceled);
        }

        /// <summary>
        /// This scheduler runs queued tasks only on RunNext, in the order they were queued. RunNext
        /// throws if nothing is queued, so each test must call it exactly as often as tasks arrive.
        /// </summary>
        private class HeldScheduler : TaskScheduler
        {
            private readonly Queue<Task> queued = new Queue<Task>();

            public void RunNext()
            {
                TryExecuteTask(queued.Dequeue());
            }

            protected override void QueueTask(Task task)
            {
                queued.Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                // Refusing inline execution keeps a waited-on task or a continuation from running
                // before RunNext.
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return queued;
            }
        }
    }
}
