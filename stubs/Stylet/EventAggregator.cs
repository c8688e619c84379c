// Stand-in for the Stylet MVVM framework (not served here): the event aggregator. Subscribers are held weakly;
// Publish delivers synchronously on the caller's thread and touches no WPF type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Stylet
{
    public interface IHandle
    {
    }

    public interface IHandle<in TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(IHandle subscriber);

        void Publish(object message);

        void PublishOnUIThread(object message);
    }

    internal class EventAggregator : IEventAggregator
    {
        private readonly object sync = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public void Subscribe(IHandle subscriber)
        {
            lock (sync)
            {
                subscriptions.RemoveAll(s => !s.Target.IsAlive);
                if (!subscriptions.Any(s => ReferenceEquals(s.Target.Target, subscriber)))
                {
                    subscriptions.Add(new Subscription(subscriber));
                }
            }
        }

        // Every IHandle<M> of every live subscriber whose M is assignable from the message's runtime type.
        public void Publish(object message)
        {
            List<Subscription> current;
            lock (sync)
            {
                subscriptions.RemoveAll(s => !s.Target.IsAlive);
                current = subscriptions.ToList();
            }
            foreach (Subscription subscription in current)
            {
                object target = subscription.Target.Target;
                if (target == null)
                {
                    continue;
                }
                foreach (KeyValuePair<Type, MethodInfo> handler in subscription.Handlers)
                {
                    if (handler.Key.IsInstanceOfType(message))
                    {
                        try
                        {
                            handler.Value.Invoke(target, new[] { message });
                        }
                        catch (TargetInvocationException e) when (e.InnerException != null)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
            }
        }

        public void PublishOnUIThread(object message)
        {
            Execute.OnUIThread(() => Publish(message));
        }

        private class Subscription
        {
            public Subscription(IHandle subscriber)
            {
                Target = new WeakReference(subscriber);
                Handlers = subscriber.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>))
                    .ToDictionary(i => i.GetGenericArguments()[0], i => i.GetMethod("Handle"));
            }

            public WeakReference Target { get; }

            public Dictionary<Type, MethodInfo> Handlers { get; }
        }
    }
}
