using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// A frame animation: shows its sprites one after another on the Image (or SpriteRenderer)
    /// of its object, one frame every frameTime seconds, looping or stopping on the last frame.
    /// </summary>
    public class SpriteChangeAnimation : MonoBehaviour
    {
        public Sprite[] sprites;
        public float frameTime = 0.1f;
        public bool loop = true;
        public bool playOnEnable = true;
        public bool ignoreTimeScale;

        private Image m_Image;
        private SpriteRenderer m_Renderer;
        private int m_Index;
        private float m_Elapsed;

        public bool IsPlaying { get; private set; }

        private void Awake()
        {
            // GetComponents finds only what the object has (a single lookup on a blank placeholder would add one).
            Image[] images = GetComponents<Image>();
            m_Image = images.Length > 0 ? images[0] : null;
            SpriteRenderer[] renderers = GetComponents<SpriteRenderer>();
            m_Renderer = renderers.Length > 0 ? renderers[0] : null;
        }

        private void OnEnable()
        {
            if (playOnEnable)
            {
                Play();
            }
        }

        public void Play()
        {
            m_Index = 0;
            m_Elapsed = 0f;
            IsPlaying = sprites != null && sprites.Length > 0;
            ShowFrame();
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        private void Update()
        {
            if (!IsPlaying || frameTime <= 0f)
            {
                return;
            }
            m_Elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            while (IsPlaying && m_Elapsed >= frameTime)
            {
                m_Elapsed -= frameTime;
                if (m_Index + 1 < sprites.Length)
                {
                    m_Index++;
                }
                else if (loop)
                {
                    m_Index = 0;
                }
                else
                {
                    IsPlaying = false;
                }
                ShowFrame();
            }
        }

        private void ShowFrame()
        {
            if (sprites == null || m_Index >= sprites.Length)
            {
                return;
            }
            if (m_Image != null)
            {
                m_Image.sprite = sprites[m_Index];
            }
            if (m_Renderer != null)
            {
                m_Renderer.sprite = sprites[m_Index];
            }
        }
    }
}
