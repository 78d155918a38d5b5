// Stand-in for the publisher SDK's modal popup component (TabTale.AppModalView): Close() tells listeners and destroys the popup.
using System;
using UnityEngine;

namespace TabTale
{
    public class AppModalView : MonoBehaviour
    {
        /// <summary>Raised once, by the first Close(), before the popup object is destroyed.</summary>
        public event Action<AppModalView> closed;

        public bool isClosed { get; private set; }

        public void Close()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;
            closed?.Invoke(this);
            Destroy(gameObject);
        }
    }
}
