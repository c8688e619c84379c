// Stand-in for the Stylet MVVM framework (not served here): its XAML helpers, {s:Action} and s:View.Model.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet.Xaml")]

namespace Stylet.Xaml
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        // The view model actions run on: set on a view's root, inherited by everything inside it.
        internal static readonly DependencyProperty ActionTargetProperty =
            DependencyProperty.RegisterAttached("ActionTarget", typeof(object), typeof(View), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static object GetModel(DependencyObject obj)
        {
            return obj.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject obj, object value)
        {
            obj.SetValue(ModelProperty, value);
        }

        // Shows the model's view as the host's content; a view still shown by another host is taken from it.
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl host = (ContentControl)d;
            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }
            UIElement view = ViewManager.GetOrCreateView(e.NewValue);
            if (LogicalTreeHelper.GetParent(view) is ContentControl previous && previous != host)
            {
                previous.Content = null;
            }
            host.Content = view;
        }
    }

    public class ActionExtension : MarkupExtension
    {
        private readonly string method;

        public ActionExtension(string method)
        {
            this.method = method;
        }

        // An event gets a handler of its own delegate type; a Command property gets an ICommand.
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            DependencyObject element = target?.TargetObject as DependencyObject;
            if (element == null)
            {
                return this;
            }
            ActionInvoker invoker = new ActionInvoker(element, method);
            switch (target.TargetProperty)
            {
                case EventInfo eventInfo:
                    return invoker.HandlerFor(eventInfo.EventHandlerType);
                case MethodInfo attachedEventAdder:
                    return invoker.HandlerFor(attachedEventAdder.GetParameters()[1].ParameterType);
                case DependencyProperty property when property.PropertyType == typeof(ICommand):
                    return new ActionCommand(invoker);
                default:
                    throw new InvalidOperationException($"{{s:Action {method}}} can only be used on events and commands");
            }
        }
    }

    // Calls Name(sender, e) or Name() on the view model of the enclosing view, looked up when invoked.
    internal class ActionInvoker
    {
        private readonly DependencyObject element;
        private readonly string method;

        public ActionInvoker(DependencyObject element, string method)
        {
            this.element = element;
            this.method = method;
        }

        public Delegate HandlerFor(Type handlerType)
        {
            return Delegate.CreateDelegate(handlerType, this, typeof(ActionInvoker).GetMethod(nameof(OnEvent)));
        }

        public void OnEvent(object sender, EventArgs e)
        {
            Invoke(sender, e, true);
        }

        public void Invoke(object sender, object e, bool withEvent)
        {
            object target = element.GetValue(View.ActionTargetProperty);
            if (target == null)
            {
                throw new InvalidOperationException($"No view model to run action {method} on");
            }
            MethodInfo[] candidates = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method).ToArray();
            MethodInfo full = withEvent ? candidates.FirstOrDefault(m => Fits(m.GetParameters(), sender, e)) : null;
            MethodInfo bare = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (full == null && bare == null)
            {
                throw new InvalidOperationException($"{target.GetType().FullName} has no method {method} for this action");
            }
            try
            {
                if (full != null)
                {
                    full.Invoke(target, new[] { sender, e });
                }
                else
                {
                    bare.Invoke(target, null);
                }
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private static bool Fits(ParameterInfo[] parameters, object sender, object e)
        {
            return parameters.Length == 2
                && (sender == null || parameters[0].ParameterType.IsInstanceOfType(sender))
                && (e == null || parameters[1].ParameterType.IsInstanceOfType(e));
        }
    }

    // Always executable; runs the parameterless method.
    internal class ActionCommand : ICommand
    {
        private readonly ActionInvoker invoker;

        public ActionCommand(ActionInvoker invoker)
        {
            this.invoker = invoker;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Always true in this stub, unlike Stylet, whose command action checks a Can&lt;method&gt;
        /// guard property on the view model and raises CanExecuteChanged when that property
        /// changes.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The command parameter is ignored here; Stylet passes it to an action method that takes
        /// one parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            invoker.Invoke(null, null, false);
        }
    }
}
