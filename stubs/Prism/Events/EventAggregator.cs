// Stands in for Prism.Events (Prism Library): IEventAggregator, EventAggregator, EventBase,
// PubSubEvent, PubSubEvent<T>, SubscriptionToken and ThreadOption.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>Thread a subscriber is called on.</summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread.</summary>
        PublisherThread,
        /// <summary>Posted to the UI thread's synchronization context.</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>Identifies one subscription; disposing it unsubscribes.</summary>
    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token = Guid.NewGuid();
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            _unsubscribe = unsubscribeAction;
        }

        public bool Equals(SubscriptionToken other) => other != null && _token == other._token;

        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);

        public override int GetHashCode() => _token.GetHashCode();

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Holds one instance of each event type; events published from any thread.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        // The context of the thread that made the aggregator (the UI thread) serves UIThread subscribers.
        private SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    // Prism's aggregator keeps only the context that was current when the
                    // aggregator was made. This stub instead takes the context of the first
                    // GetEvent caller if it had none, so an aggregator made off the UI thread can
                    // still serve UIThread subscribers.
                    _syncContext ??= SynchronizationContext.Current;
                    var newEvent = new TEventType { SynchronizationContext = _syncContext };
                    _events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Keeps a delegate, weakly unless asked to keep its target alive.</summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _strong = @delegate;
            }
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.GetMethodInfo();
                _delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_strong != null)
                    return _strong;
                object target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }
        }

        public bool TargetEquals(Delegate other)
        {
            if (_strong != null)
                return _strong.Equals(other);
            return other != null && ReferenceEquals(_target.Target, other.Target) && _method.Equals(other.GetMethodInfo());
        }
    }

    internal sealed class Subscription
    {
        public SubscriptionToken Token;
        public DelegateReference Action;
        public DelegateReference Filter;
        public ThreadOption ThreadOption;
    }

    /// <summary>Base of every event: keeps the subscriptions and calls them on publish.</summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        internal SubscriptionToken AddSubscription(Delegate action, Delegate filter, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            // For a UIThread subscription, this stub falls back to the subscribing thread's
            // context. Prism throws InvalidOperationException whenever the event got no context
            // from its aggregator.
            if (threadOption == ThreadOption.UIThread)
                SynchronizationContext ??= SynchronizationContext.Current;
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
                throw new InvalidOperationException("To use the UIThread option for subscribing, the EventAggregator must be constructed on the UI thread.");
            var subscription = new Subscription
            {
                Token = new SubscriptionToken(Unsubscribe),
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        /// <summary>Calls every live subscriber whose filter accepts the payload; dead ones are dropped.</summary>
        internal void PublishCore(Action<Delegate> invoke, Func<Delegate, bool> accept)
        {
            List<(Delegate action, ThreadOption option)> toCall = new List<(Delegate, ThreadOption)>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var s = _subscriptions[i];
                    var action = s.Action.Target;
                    Delegate filter = null;
                    if (action == null || (s.Filter != null && (filter = s.Filter.Target) == null))
                    {
                        _subscriptions.RemoveAt(i);
                        continue;
                    }
                    if (filter == null || accept(filter))
                        toCall.Add((action, s.ThreadOption));
                }
            }
            // Reversing the list makes this stub call subscribers in the order they subscribed.
            // Prism walks its list from the end and calls the most recent subscriber first.
            toCall.Reverse();
            foreach (var (action, option) in toCall)
            {
                switch (option)
                {
                    case ThreadOption.UIThread:
                        SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.Token.Equals(token));
            }
        }

        internal void UnsubscribeDelegate(Delegate action)
        {
            lock (_subscriptions)
            {
                var s = _subscriptions.FirstOrDefault(x => x.Action.TargetEquals(action));
                if (s != null)
                    _subscriptions.Remove(s);
            }
        }

        internal bool ContainsDelegate(Delegate action)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(x => x.Action.TargetEquals(action));
            }
        }
    }

    /// <summary>An event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => AddSubscription(action, null, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish() => PublishCore(a => ((Action)a)(), _ => true);

        public virtual void Unsubscribe(Action subscriber) => UnsubscribeDelegate(subscriber);

        public virtual bool Contains(Action subscriber) => ContainsDelegate(subscriber);
    }

    /// <summary>An event carrying a payload of type <typeparamref name="TPayload"/>.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter) => Subscribe(action, ThreadOption.PublisherThread, false, filter);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => AddSubscription(action, filter, threadOption, keepSubscriberReferenceAlive);

        public virtual void Publish(TPayload payload) => PublishCore(a => ((Action<TPayload>)a)(payload), f => ((Predicate<TPayload>)f)(payload));

        public virtual void Unsubscribe(Action<TPayload> subscriber) => UnsubscribeDelegate(subscriber);

        public virtual bool Contains(Action<TPayload> subscriber) => ContainsDelegate(subscriber);
    }
}
