// Stand-in for the publisher SDK's back button service (TabTale.IBackButtonService): the newest listener gets the press first.
using System.Collections.Generic;

namespace TabTale
{
    public interface IBackButtonListener
    {
        /// <summary>Returns true if the press was handled; false passes it on to the next older listener.</summary>
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
        bool HandleBackButton();
    }

    /// <summary>
    /// Keeps listeners newest last. The host calls <see cref="HandleBackButton"/> on the back key
    /// (Escape): listeners are asked newest first until one returns true.
    /// </summary>
    public class BackButtonService : IBackButtonService
    {
        private readonly List<IBackButtonListener> listeners = new List<IBackButtonListener>();

        /// <summary>Adds the listener as the newest; adding it again moves it to the newest place.</summary>
        public void AddListener(IBackButtonListener listener)
        {
            if (listener == null)
            {
                return;
            }
            listeners.Remove(listener);
            listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>Returns true if a listener handled the press. Destroyed components are dropped.</summary>
        public bool HandleBackButton()
        {
            IBackButtonListener[] snapshot = listeners.ToArray();
            for (int i = snapshot.Length - 1; i >= 0; i--)
            {
                IBackButtonListener listener = snapshot[i];
                if (!listeners.Contains(listener))
                {
                    continue;
                }
                if (listener is UnityEngine.Object obj && obj == null)
                {
                    listeners.Remove(listener);
                    continue;
                }
                if (listener.HandleBackButtonPress())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
