/*
 * Animates a guide hand by cycling through HandSprites. A repeating, time-scale-independent
 * LeanTween value runs from 0 to 0.3 s per sprite and feeds UpdateHand, which turns the elapsed
 * value into a frame index. The tween is cancelled when the object is disabled.
 */
using UnityEngine;
using TabTale;
using ZenmeNia;
using UnityEngine.UI;
using LitJson;
using Tweens;

namespace Game
{
    public class GameLearnGuideView : GameView
    {
        #region mono
        [SerializeField]
        Image MainImage;

        [SerializeField]
        Sprite[] HandSprites;

        int cur_index = 0;
        float timeDuration = 0.3f;

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameLearnData learnData { get; set; }

        [Inject]
        public GameLearnGuideSignal guideSignal { get; set; }
        #endregion

        protected override void Start()
        {
            base.Start();
            float ttime = timeDuration * HandSprites.Length;
            LeanTween.value(this.gameObject, UpdateHand, 0, ttime, ttime).setIgnoreTimeScale(true).setRepeat(-1);
        }

        void UpdateHand(float value)
        {
            // With four sprites the value spans 0 to 1.2, and a value of 0.65 gives index 2. The
            // final value yields index Length, which the bounds check skips.
            int t_index = Mathf.FloorToInt(value / timeDuration);
            if (cur_index != t_index && t_index < HandSprites.Length)
            {
                cur_index = t_index;
                MainImage.sprite = HandSprites[t_index];
                MainImage.SetNativeSize();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Cancels every tween on this object, including the repeating hand loop.
            LeanTween.cancel(gameObject);
        }
    }
}
