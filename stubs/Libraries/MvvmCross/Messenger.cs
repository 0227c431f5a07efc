// Replacement for MvvmCross 5's Messenger plugin (IMvxMessenger, MvxMessage, MvxSubscriptionToken)
// (stand-in, see README). Subscriptions are weak by default: the hub holds the delivery action
// weakly and the token holds it strongly, so a subscription lives as long as its token.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform.Core;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public enum MvxReference { Weak, Strong }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _disposeMe;
        // Keeps the delivery action alive while the token lives.
        readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; }

        public void Dispose() => _disposeMe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        class Subscription
        {
            public Guid Id;
            public object Strong;
            public WeakReference Weak;
            public bool OnMainThread;

            public Delegate Action => (Delegate)(Strong ?? Weak.Target);
        }

        readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        /// <summary>
        /// The tag argument is ignored in this stub, unlike MvvmCross, which stores the tag with
        /// the subscription so that subscriptions can be listed by tag; delivery does not depend on
        /// the tag in either case.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, reference, true);

        MvxSubscriptionToken Add(Type messageType, Delegate deliveryAction, MvxReference reference, bool onMainThread)
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                Strong = reference == MvxReference.Strong ? deliveryAction : null,
                Weak = new WeakReference(deliveryAction),
                OnMainThread = onMainThread
            };
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var byId))
                    _subscriptions[messageType] = byId = new Dictionary<Guid, Subscription>();
                byId[subscription.Id] = subscription;
            }
            return new MvxSubscriptionToken(subscription.Id, () => Remove(messageType, subscription.Id), deliveryAction);
        }

        void Remove(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId)) byId.Remove(id);
            }
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
            => Remove(typeof(TMessage), subscriptionToken.Id);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage => Publish((MvxMessage)message);

        /// <summary>Delivers to the subscribers of the message's own type; dead weak subscriptions are dropped.</summary>
        public void Publish(MvxMessage message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            var type = message.GetType();
            List<(Subscription, Delegate)> live;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(type, out var byId)) return;
                live = byId.Values.Select(s => (s, s.Action)).ToList();
                foreach (var (s, action) in live.Where(p => p.Item2 == null)) byId.Remove(s.Id);
            }
            foreach (var (s, action) in live.Where(p => p.Item2 != null))
            {
                if (s.OnMainThread) MainThread.Run(() => action.DynamicInvoke(message));
                else action.DynamicInvoke(message);
            }
        }
    }
}
