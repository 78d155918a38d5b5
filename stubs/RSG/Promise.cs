// Stand-in for RSG's C# promise library: a small real promise that settles once and runs its handlers.
using System;
using System.Collections.Generic;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise<T>
    {
        /// <summary>Runs onResolved with the value; the returned promise settles as this one after it (rejected if it throws).</summary>
        IPromise<T> Then(Action<T> onResolved);
        /// <summary>As Then(onResolved); a rejection handled by onRejected resolves the returned promise with default(T).</summary>
        IPromise<T> Then(Action<T> onResolved, Action<Exception> onRejected);
        /// <summary>Chains another promise made from the value.</summary>
        IPromise<TOut> Then<TOut>(Func<T, IPromise<TOut>> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
        /// <summary>Ends the chain: an unhandled rejection is printed.</summary>
        void Done();
        void Done(Action<T> onResolved);
        void Done(Action<T> onResolved, Action<Exception> onRejected);
    }

    public interface IPendingPromise<T>
    {
        void Resolve(T value);
        void Reject(Exception error);
    }

    public class Promise<T> : IPromise<T>, IPendingPromise<T>
    {
        readonly List<Action> handlers = new List<Action>();
        T value;
        Exception error;

        public PromiseState CurState { get; private set; }

        public Promise()
        {
        }

        /// <summary>Runs the resolver at once with this promise's Resolve and Reject; a throw rejects.</summary>
        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public static IPromise<T> Resolved(T value)
        {
            var p = new Promise<T>();
            p.Resolve(value);
            return p;
        }

        public static IPromise<T> Rejected(Exception error)
        {
            var p = new Promise<T>();
            p.Reject(error);
            return p;
        }

        public void Resolve(T value)
        {
            Settle(PromiseState.Resolved);
            this.value = value;
            Flush();
        }

        public void Reject(Exception error)
        {
            Settle(PromiseState.Rejected);
            this.error = error ?? new Exception("Promise rejected");
            Flush();
        }

        void Settle(PromiseState state)
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException($"Promise already {CurState}, cannot become {state}.");
            CurState = state;
        }

        void Flush()
        {
            var list = handlers.ToArray();
            handlers.Clear();
            foreach (var h in list) h();
        }

        void WhenSettled(Action handler)
        {
            if (CurState == PromiseState.Pending) handlers.Add(handler);
            else handler();
        }

        public IPromise<T> Then(Action<T> onResolved) => Then(onResolved, null);

        public IPromise<T> Then(Action<T> onResolved, Action<Exception> onRejected)
        {
            var next = new Promise<T>();
            WhenSettled(() =>
            {
                bool resolved = CurState == PromiseState.Resolved;
                if (!resolved && onRejected == null) { next.Reject(error); return; }
                try
                {
                    if (resolved) onResolved?.Invoke(value);
                    else onRejected(error);
                }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve(resolved ? value : default);
            });
            return next;
        }

        public IPromise<TOut> Then<TOut>(Func<T, IPromise<TOut>> onResolved)
        {
            var next = new Promise<TOut>();
            WhenSettled(() =>
            {
                if (CurState == PromiseState.Rejected) { next.Reject(error); return; }
                IPromise<TOut> inner;
                try { inner = onResolved(value); }
                catch (Exception e) { next.Reject(e); return; }
                if (inner == null) next.Resolve(default);
                else inner.Done(next.Resolve, next.Reject);
            });
            return next;
        }

        public IPromise<T> Catch(Action<Exception> onRejected) => Then(null, onRejected);

        public void Done() =>
            WhenSettled(() => { if (CurState == PromiseState.Rejected) UnityEngine.Debug.LogException(error); });

        public void Done(Action<T> onResolved) => Then(onResolved).Done();

        public void Done(Action<T> onResolved, Action<Exception> onRejected) => Then(onResolved, onRejected).Done();
    }
}
