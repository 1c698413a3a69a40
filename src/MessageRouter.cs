using System;
using System.Collections.Generic;

namespace Welderix.Util
{
    /// <summary>
    /// One router for the whole game. A Handler registers callbacks for message types, and
    /// SendMessage calls, right away and in registration order, every callback registered for the
    /// message's type.
    /// </summary>
    public class MessageRouter
    {
        private class Registration
        {
            public Handler Owner;
            public Action<Message> Callback;
            public bool Removed;
        }

        private static MessageRouter _instance;

        private Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();

        public static MessageRouter Instance
        {
            get
            {
                if (_instance == null) _instance = new MessageRouter();
                return _instance;
            }
        }

        protected MessageRouter() { }

        public void SendMessage(Message msg)
        {
            List<Registration> list;
            if (!_registrations.TryGetValue(msg.GetType(), out list)) return;

            // Delivered from a copy, since a callback may add or remove handlers; one removed
            // during delivery is not called any more.
            foreach (Registration r in list.ToArray())
            {
                if (!r.Removed) r.Callback(msg);
            }
        }

        private void add(Type type, Handler owner, Action<Message> callback)
        {
            List<Registration> list;
            if (!_registrations.TryGetValue(type, out list))
            {
                list = new List<Registration>();
                _registrations[type] = list;
            }
            list.Add(new Registration { Owner = owner, Callback = callback });
        }

        private void removeAll(Handler owner)
        {
            foreach (List<Registration> list in _registrations.Values)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].Owner == owner)
                    {
                        list[i].Removed = true;
                        list.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// A listener's set of callbacks. RemoveAll takes them all off the router, as owners do
        /// in OnDestroy.
        /// </summary>
        public class Handler
        {
            public void AddHandler<T>(Action<T> callback) where T : Message
            {
                Instance.add(typeof(T), this, delegate(Message m) { callback((T)m); });
            }

            public void RemoveAll()
            {
                Instance.removeAll(this);
            }
        }
    }
}
