// Helper for the stand-in components: state held by reference that a clone made by Instantiate must not share.
using System;

namespace UnityEngine
{
    /// <summary>Instantiate copies every field of an engine component, so a list or event held in a field would be
    /// shared by the original and its clone. This holder remembers its owner: a clone gets its own value on first use
    /// (a copy of the original's, or a fresh one).</summary>
    internal struct Owned<T> where T : class
    {
        Component owner;
        T value;

        public T Get(Component c, Func<T> create, Func<T, T> copy = null)
        {
            if (!ReferenceEquals(owner, c))
            {
                value = value != null && copy != null ? copy(value) : create();
                owner = c;
            }
            return value;
        }

        public void Set(Component c, T v) { owner = c; value = v; }
    }
}
