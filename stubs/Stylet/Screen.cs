// Stand-in for the Stylet MVVM framework (not served here): screens and conductors. Screen keeps its view
// as object so that screens load and build on plain .NET; only View and RequestClose reach WPF.
using System.Windows;

namespace Stylet
{
    public class Screen : PropertyChangedBase
    {
        private string displayName;
        private object view;

        public string DisplayName
        {
            get { return displayName; }
            set { SetAndNotify(ref displayName, value); }
        }

        public object Parent { get; set; }

        // Set by the view locator; cleared when the view's window closes.
        public UIElement View
        {
            get { return (UIElement)view; }
        }

        internal bool IsActive { get; private set; }

        // Closes the window that is this screen's view; a modal one gets the dialog result.
        public virtual void RequestClose(bool? dialogResult = null)
        {
            Execute.OnUIThread(() => WindowManager.Close(this, dialogResult));
        }

        protected virtual void OnViewLoaded()
        {
        }

        internal void AttachView(object newView)
        {
            view = newView;
        }

        internal void ViewLoaded()
        {
            OnViewLoaded();
        }

        internal void Activate()
        {
            IsActive = true;
        }

        internal void Deactivate()
        {
            IsActive = false;
        }
    }

    public static class ScreenExtensions
    {
        // Activates the screen, running its activation again when it is already active.
        public static void TryActivate(this Screen screen)
        {
            screen.Activate();
        }
    }
}
