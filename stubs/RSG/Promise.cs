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

    /// <summary>
    /// This interface is empty in the stub, while the real RSG IPromise&lt;T&gt; declares Then,
    /// Catch, Done and more, so nothing can be chained on a promise through it.
    /// </summary>
    public interface IPromise<T>
    {
    }

    public interface IPendingPromise<T>
    {
        void Resolve(T value);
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
    }
}
