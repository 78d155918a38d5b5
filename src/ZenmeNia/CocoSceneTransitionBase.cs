using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The loading cover of a view that is being built: in shows the cover before the view is shown,
    /// out takes it away and then calls back.
    /// </summary>
    public class CocoSceneTransitionBase : MonoBehaviour
    {
        public IEnumerator TransitionInAsync()
        {
            gameObject.SetActive(true);
            yield return null;
        }

        public void TransitionOut(Action onFinished)
        {
            gameObject.SetActive(false);
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
