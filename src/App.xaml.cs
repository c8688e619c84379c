using System.Windows;

namespace MivaLia
{
    /// <summary>
    /// The application: its start-up hands over to the Bootstrapper.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Bootstrapper().Setup(this);
        }
    }
}
