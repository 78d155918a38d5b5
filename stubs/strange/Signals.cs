// Stand-in for the StrangeIoC framework's signals (strange.extensions.signal.impl).
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Listener storage shared by every signal arity. Listeners run in the order they were added;
    /// adding the same delegate twice (with the same once-flag) is ignored. Dispatch walks a copy,
    /// so listeners may add or remove listeners while it runs; a listener removed during a dispatch
    /// is not called later in that same dispatch.
    /// </summary>
    public class BaseSignal
    {
        private sealed class Entry
        {
            public Delegate callback;
            public bool once;
            public bool removed;
        }

        private readonly List<Entry> entries = new List<Entry>();

        /// <summary>Raised after the listeners, with the dispatched values (used by the command binder).</summary>
        public event Action<object[]> dispatched;

        /// <summary>The declared types of the values this signal dispatches, in order.</summary>
        public virtual Type[] GetTypes() => Type.EmptyTypes;

        protected void Add(Delegate callback, bool once)
        {
            if (callback == null) return;
            foreach (Entry e in entries)
                if (e.once == once && e.callback.Equals(callback)) return;
            entries.Add(new Entry { callback = callback, once = once });
        }

        /// <summary>Removes the callback.</summary>
        protected void Remove(Delegate callback)
        {
            if (callback == null) return;
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                if (!entries[i].callback.Equals(callback)) continue;
                entries[i].removed = true;
                entries.RemoveAt(i);
            }
        }

        /// <summary>Calls <paramref name="invoke"/> for each live listener, then raises <see cref="dispatched"/>.</summary>
        protected void Fire<TDelegate>(Action<TDelegate> invoke, object[] values) where TDelegate : Delegate
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.removed) continue;
                if (e.once)
                {
                    e.removed = true;
                    entries.Remove(e);
                }
                invoke((TDelegate)e.callback);
            }
            dispatched?.Invoke(values);
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action callback) => Add(callback, false);
        public void RemoveListener(Action callback) => Remove(callback);
        public void Dispatch() => Fire<Action>(l => l(), new object[0]);
    }

    public class Signal<T> : BaseSignal
    {
        public override Type[] GetTypes() => new[] { typeof(T) };
        public void AddListener(Action<T> callback) => Add(callback, false);
        public void RemoveListener(Action<T> callback) => Remove(callback);
        public void Dispatch(T a) => Fire<Action<T>>(l => l(a), new object[] { a });
    }

    public class Signal<T, U> : BaseSignal
    {
        public override Type[] GetTypes() => new[] { typeof(T), typeof(U) };
        public void AddListener(Action<T, U> callback) => Add(callback, false);
        public void RemoveListener(Action<T, U> callback) => Remove(callback);
        public void Dispatch(T a, U b) => Fire<Action<T, U>>(l => l(a, b), new object[] { a, b });
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public override Type[] GetTypes() => new[] { typeof(T), typeof(U), typeof(V) };
        public void AddListener(Action<T, U, V> callback) => Add(callback, false);
        public void RemoveListener(Action<T, U, V> callback) => Remove(callback);
        public void Dispatch(T a, U b, V c) => Fire<Action<T, U, V>>(l => l(a, b, c), new object[] { a, b, c });
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public override Type[] GetTypes() => new[] { typeof(T), typeof(U), typeof(V), typeof(W) };
        public void AddListener(Action<T, U, V, W> callback) => Add(callback, false);
        public void RemoveListener(Action<T, U, V, W> callback) => Remove(callback);
        public void Dispatch(T a, U b, V c, W d) => Fire<Action<T, U, V, W>>(l => l(a, b, c, d), new object[] { a, b, c, d });
    }
}
