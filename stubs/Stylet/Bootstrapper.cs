// Stand-in for the Stylet MVVM framework (not served here): the application bootstrapper. Setup runs the
// start order: OnStart, ConfigureIoC, container build (modules last), Configure, root window, OnLaunch.
using System.Windows;
using System.Windows.Threading;
using StyletIoC;

namespace Stylet
{
    public abstract class Bootstrapper<TRootViewModel> where TRootViewModel : class
    {
        protected Application Application { get; private set; }

        // Null until the container is built.
        protected IContainer Container { get; private set; }

        public void Setup(Application application)
        {
            Application = application;
            Execute.UIDispatcher = application.Dispatcher;
            application.Exit += (sender, e) => OnExit(e);
            application.DispatcherUnhandledException += (sender, e) => OnUnhandledException(e);

            OnStart();
            StyletIoCBuilder builder = new StyletIoCBuilder();
            builder.Bind<IEventAggregator>().To<EventAggregator>().InSingletonScope();
            builder.Bind<IWindowManager>().To<WindowManager>().InSingletonScope();
            ConfigureIoC(builder);
            Container = builder.BuildContainer();
            Configure();

            // The root view is the main window: closing it ends the program (ShutdownMode set by OnStart).
            Window window = (Window)ViewManager.GetOrCreateView(Container.Get<TRootViewModel>());
            application.MainWindow = window;
            window.Show();
            OnLaunch();
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void ConfigureIoC(IStyletIoCBuilder builder)
        {
        }

        protected virtual void Configure()
        {
        }

        protected virtual void OnLaunch()
        {
        }

        protected virtual void OnExit(ExitEventArgs e)
        {
        }

        protected virtual void OnUnhandledException(DispatcherUnhandledExceptionEventArgs e)
        {
        }
    }
}
