using MivaLia.Common;
using MivaLia.Database;
using MivaLia.UserManager;
using Stylet;
using StyletIoC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

// The tests share static state (ProjectManager.baseConfigPath, IoC.Container), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivaLia.Tests
{
    /// <summary>
    /// A folder of the test's own as the program's folder, with the database made from the shipped Update.sql.
    /// </summary>
    public abstract class ProgramFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "MivaLiaTests", Guid.NewGuid().ToString("N"));
        protected readonly RecordingEvents Events = new RecordingEvents();

        protected ProgramFolder()
        {
            ProjectManager.baseConfigPath = Folder;
            Directory.CreateDirectory(Path.Combine(Folder, "Configuration"));
            // As Bootstrapper.UpdateDB: one statement a line; empty lines and GO are skipped.
            foreach (string sql in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Update.sql"), Encoding.Default))
            {
                if (sql != "" && sql != "GO" && sql != "go")
                {
                    SqliteHelper.ExecuteNonQuery(sql);
                }
            }
        }

        /// <summary>
        /// The user manager as the program joins it: built here with the test's event aggregator and set as the
        /// container's only service, the login screen lists the users (GetAllUsers, which loads them), then the
        /// module's settings page loads and applies its config.
        /// </summary>
        protected MivaLia.UserManager.UserManager StartUserManager()
        {
            var manager = new MivaLia.UserManager.UserManager(Events);
            IoC.Container = new OneServiceContainer(manager);
            manager.GetAllUsers();
            var setting = new UserManagerSettingViewModel(manager);
            setting.LoadConfig();
            setting.ApplyConfig();
            return manager;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class RecordingEvents : IEventAggregator
    {
        public List<object> Published { get; } = new List<object>();

        public void Subscribe(IHandle subscriber)
        {
        }

        public void Publish(object message)
        {
            Published.Add(message);
        }

        public void PublishOnUIThread(object message)
        {
            Published.Add(message);
        }
    }

    /// <summary>
    /// Answers every request with the one service (IoC.Get&lt;UserManager&gt; and IoC.Get&lt;IUserManager&gt;).
    /// </summary>
    public class OneServiceContainer : IContainer
    {
        private readonly object service;

        public OneServiceContainer(object service)
        {
            this.service = service;
        }

        public T Get<T>(string key = null)
        {
            return (T)service;
        }

        public IEnumerable<T> GetAll<T>(string key = null)
        {
            return new[] { (T)service };
        }
    }
}
