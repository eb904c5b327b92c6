// Stand-in for MvvmCross's Messenger plugin (MvvmCross.Plugin.Messenger): a working in-process hub.
// As in MvvmCross, a weak subscription lives as long as its token does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender) => Sender = sender;

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        internal readonly Action<object> Deliver;
        internal Action<MvxSubscriptionToken> Remove;

        internal MvxSubscriptionToken(Action<object> deliver) => Deliver = deliver;

        public void Dispose() => Remove?.Invoke(this);
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, List<(WeakReference<MvxSubscriptionToken> weak, MvxSubscriptionToken strong)>> _subscriptions =
            new Dictionary<Type, List<(WeakReference<MvxSubscriptionToken>, MvxSubscriptionToken)>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(m => deliveryAction((TMessage)m));
            token.Remove = t => Unsubscribe<TMessage>(t);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _subscriptions[typeof(TMessage)] = list = new List<(WeakReference<MvxSubscriptionToken>, MvxSubscriptionToken)>();
                list.Add((new WeakReference<MvxSubscriptionToken>(token), reference == MvxReference.Strong ? token : null));
            }
            return token;
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Subscribe(deliveryAction, reference, tag);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
        {
            lock (_subscriptions)
                if (_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    list.RemoveAll(s => !s.weak.TryGetTarget(out var t) || t == subscriptionId);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage => Publish(message, typeof(TMessage));

        public void Publish(MvxMessage message) => Publish(message, message.GetType());

        private void Publish(MvxMessage message, Type messageType)
        {
            List<MvxSubscriptionToken> tokens;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var list))
                    return;
                list.RemoveAll(s => !s.weak.TryGetTarget(out _));
                tokens = list.Select(s => s.weak.TryGetTarget(out var t) ? t : null).Where(t => t != null).ToList();
            }
            foreach (var token in tokens)
                token.Deliver(message);
        }
    }
}
