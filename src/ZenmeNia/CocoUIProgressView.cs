using UnityEngine;

namespace ZenmeNia
{
    /// <summary>A progress bar: it keeps a value from 0 to 1 (nothing is drawn).</summary>
    public class CocoUIProgressView : MonoBehaviour
    {
        private float m_Value;

        public float GetValue()
        {
            return m_Value;
        }

        /// <summary>Sets the value, clamped to 0..1; with no art the animated form sets it at once.</summary>
        public void SetValue(float value, bool animate = true)
        {
            m_Value = Mathf.Clamp01(value);
        }

        public void Reset()
        {
            m_Value = 0f;
        }
    }
}
