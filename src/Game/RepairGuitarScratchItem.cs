using UnityEngine;

namespace Game
{
    /// <summary>
    /// A scratch that the paint tool covers: each ReduceAlpha fades it by a step and returns the
    /// alpha left, 0 once it is gone. index picks its tip in the paint tool's tipObj.
    /// </summary>
    public class RepairGuitarScratchItem : MonoBehaviour
    {
        public int index;

        private const float ReduceStep = 0.25f;

        private float alpha = 1f;

        public float ReduceAlpha()
        {
            alpha = Mathf.Clamp01(alpha - ReduceStep);
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
            }
            return alpha;
        }
    }
}
