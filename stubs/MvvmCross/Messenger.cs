// Stand-in for MvvmCross 5's messenger plugin: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Xamarin.Forms;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        /// <summary>
        /// This stub ignores the sender and accepts null, whereas MvvmCross keeps it as the
        /// message's Sender and throws on a null sender.
        /// </summary>
        protected MvxMessage(object sender) { }
    }

    // Weak: the messenger holds the handler weakly, so it lives only while something else (the token) holds it.
    public enum MvxReference { Weak, Strong }

    // Keeps the handler alive while the token is held; disposing it unsubscribes.
    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Delegate _handler;
        readonly Action _unsubscribe;

        internal MvxSubscriptionToken(Delegate handler, Action unsubscribe)
        {
            _handler = handler;
            _unsubscribe = unsubscribe;
        }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    // Loading the plugin registers the messenger as a singleton.
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve(typeof(IMvxMessenger)))
                Mvx.RegisterSingleton<IMvxMessenger>(new MessengerHub());
        }
    }

    sealed class MessengerHub : IMvxMessenger
    {
        sealed class Subscription
        {
            public Delegate Strong;
            public WeakReference<Delegate> Weak;
            public bool OnMainThread;
            public Delegate Handler => Strong ?? (Weak.TryGetTarget(out var d) ? d : null);
        }

        readonly object _sync = new object();
        readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        /// <summary>
        /// In this stub the tag is dropped, whereas MvvmCross records it with the subscription so
        /// subscriptions can be counted by tag.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, reference, true);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
            => subscriptionId?.Dispose();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> targets;
            lock (_sync)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    return;
                list.RemoveAll(s => s.Handler == null);
                targets = list.ToList();
            }
            foreach (var s in targets)
            {
                if (!(s.Handler is Action<TMessage> handler))
                    continue;
                if (!s.OnMainThread)
                    handler(message);
                else
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (IsSubscribed(typeof(TMessage), s))
                            handler(message);
                    });
            }
        }

        MvxSubscriptionToken Add(Type messageType, Delegate handler, MvxReference reference, bool onMainThread)
        {
            var subscription = new Subscription { OnMainThread = onMainThread };
            if (reference == MvxReference.Strong)
                subscription.Strong = handler;
            else
                subscription.Weak = new WeakReference<Delegate>(handler);
            // The token holds the handler and the subscription, never the other way round.
            var token = new MvxSubscriptionToken(handler, () =>
            {
                lock (_sync)
                    if (_subscriptions.TryGetValue(messageType, out var l))
                        l.Remove(subscription);
            });
            lock (_sync)
            {
                if (!_subscriptions.TryGetValue(messageType, out var list))
                    _subscriptions[messageType] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return token;
        }

        bool IsSubscribed(Type messageType, Subscription s)
        {
            lock (_sync)
                return _subscriptions.TryGetValue(messageType, out var list) && list.Contains(s);
        }
    }
}
