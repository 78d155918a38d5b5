using strange.extensions.signal.impl;
using UnityEngine;

namespace Game
{
    /// <summary>The show signal of the hand tip: a tip type, a flag and the points it points at.</summary>
    public class GameHandTipShowSignal : Signal<int, bool, Vector3[]>
    {
        public void Dispatch(int tipType, bool flag, params Vector3[] points)
        {
            base.Dispatch(tipType, flag, points);
        }
    }

    /// <summary>The hide signal of the hand tip, by tip type.</summary>
    public class GameHandTipHideSignal : Signal<int>
    {
    }

    /// <summary>
    /// The hand that points at what the player should tap. Any part of the game shows or hides it
    /// through the static signals, by tip type.
    /// </summary>
    public class CommonHandTip : MonoBehaviour
    {
        public static GameHandTipShowSignal showComHandTipSignal = new GameHandTipShowSignal();
        public static GameHandTipHideSignal hideComHandTipSignal = new GameHandTipHideSignal();

        private GameObject hand;

        private void Awake()
        {
            hand = new GameObject("Hand");
            hand.transform.SetParent(transform, false);
            hand.SetActive(false);
            showComHandTipSignal.AddListener(Show);
            hideComHandTipSignal.AddListener(Hide);
        }

        private void OnDestroy()
        {
            showComHandTipSignal.RemoveListener(Show);
            hideComHandTipSignal.RemoveListener(Hide);
        }

        private void Show(int tipType, bool flag, Vector3[] points)
        {
            hand.transform.position = points.Length > 0 ? points[0] : Vector3.zero;
            hand.SetActive(true);
            Engine.Print("[hand tip] " + tipType + " shown at " + hand.transform.position);
        }

        private void Hide(int tipType)
        {
            if (!hand.activeSelf)
                return;
            hand.SetActive(false);
            Engine.Print("[hand tip] " + tipType + " hidden");
        }
    }
}
