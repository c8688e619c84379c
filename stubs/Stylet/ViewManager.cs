// Stand-in for the Stylet MVVM framework (not served here): finds, creates and binds the view of a view model
// by name (namespace segment ViewModels -> Views, suffix ViewModel -> View).
using System;
using System.Reflection;
using System.Windows;
using Stylet.Xaml;

namespace Stylet
{
    internal static class ViewManager
    {
        // A screen's current view is reused; otherwise a new one is made and bound.
        public static UIElement GetOrCreateView(object model)
        {
            if (model is Screen screen && screen.View != null)
            {
                return screen.View;
            }
            Type viewType = LocateViewType(model.GetType());
            UIElement view = (UIElement)Activator.CreateInstance(viewType);
            // Views without a constructor of their own rely on this call; after the constructor's it does nothing.
            viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(view, null);
            Bind(view, model);
            return view;
        }

        private static Type LocateViewType(Type modelType)
        {
            string[] parts = modelType.FullName.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i] == "ViewModels")
                {
                    parts[i] = "Views";
                }
            }
            string last = parts[parts.Length - 1];
            if (last.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                parts[parts.Length - 1] = last.Substring(0, last.Length - "Model".Length);
            }
            string viewName = string.Join(".", parts);
            Assembly application = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
            Type viewType = modelType.Assembly.GetType(viewName) ?? application?.GetType(viewName);
            if (viewType == null)
            {
                throw new InvalidOperationException($"Cannot find view {viewName} for {modelType.FullName}");
            }
            return viewType;
        }

        private static void Bind(UIElement view, object model)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = model;
            }
            view.SetValue(View.ActionTargetProperty, model);
            if (model is Screen screen)
            {
                screen.AttachView(view);
                if (view is FrameworkElement loadable)
                {
                    // Every Loaded of the screen's current view.
                    loadable.Loaded += (sender, e) =>
                    {
                        if (screen.View == view)
                        {
                            screen.ViewLoaded();
                        }
                    };
                }
                if (view is Window window)
                {
                    // A closed window is detached, so the same view model can be shown again.
                    window.Closed += (sender, e) =>
                    {
                        if (screen.View == window)
                        {
                            screen.AttachView(null);
                        }
                    };
                }
            }
        }
    }
}
