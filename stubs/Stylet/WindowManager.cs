// Stand-in for the Stylet MVVM framework (not served here): showing view models in modal windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Stylet
{
    public interface IWindowManager
    {
        bool? ShowDialog(object viewModel, Screen ownerViewModel = null);
    }

    internal class WindowManager : IWindowManager
    {
        private static readonly HashSet<Window> modalWindows = new HashSet<Window>();

        // Blocks until the window closes. Owner: the window holding the owner's view, else the active window.
        public bool? ShowDialog(object viewModel, Screen ownerViewModel = null)
        {
            bool? result = null;
            Execute.OnUIThread(() => result = ShowModal(viewModel, ownerViewModel));
            return result;
        }

        private static bool? ShowModal(object viewModel, Screen ownerViewModel)
        {
            Window window = ViewManager.GetOrCreateView(viewModel) as Window;
            if (window == null)
            {
                throw new InvalidOperationException($"The view of {viewModel.GetType().FullName} is not a window");
            }
            Window owner = ownerViewModel?.View != null ? Window.GetWindow(ownerViewModel.View) : null;
            if (owner == null && Application.Current != null)
            {
                owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            }
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }
            modalWindows.Add(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                modalWindows.Remove(window);
            }
        }

        // Screen.RequestClose, on the UI thread.
        internal static void Close(Screen screen, bool? dialogResult)
        {
            Window window = screen.View as Window;
            if (window == null)
            {
                return;
            }
            if (dialogResult != null && modalWindows.Contains(window))
            {
                window.DialogResult = dialogResult;
            }
            else
            {
                window.Close();
            }
        }
    }
}
