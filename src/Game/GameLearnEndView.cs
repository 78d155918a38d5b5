/*
 * Result popup for learn mode. After waiting for the end of the frame it reads
 * GameLearnData.Instance.curScore, picks one of four sprite and text tiers (the top two add
 * fireworks and a sound), and fills the progress bar with score/100. The OK button sets isClickOK,
 * while the close button and the back key clear it. Every route calls CloseBtnClick, and
 * ClosePopup then reopens song selection or goes to the map depending on that flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine.UI;

namespace Game
{
    public class GameLearnEndView : CocoGenericPopupBase
    {
        [SerializeField]
        Image MainImage;

        public Sprite sprAmazing;
        public Sprite sprVeryNice;
        public Sprite sprNiceTry;
        public Sprite sprTryAgain;

        /// <summary>
        /// Indexed 0 to 3 by tier, best first, so it needs at least four entries.
        /// </summary>
        [SerializeField]
        GameObject[] txtContents;

        public CocoUIProgressView progress;
        public GameObject particleParent;

        [Inject]
        public SoundManager soundManager { get; set; }

        bool isClickOK;

        protected override void Start()
        {
            base.Start();

            // Hides all tier texts first so that only the chosen tier's text ends up visible.
            foreach (GameObject obj in txtContents)
            {
                obj.SetActive(false);
            }

            isClickOK = false;

            StartCoroutine(initStart());
        }

        IEnumerator initStart()
        {
            yield return new WaitForEndOfFrame();

            float score = GameLearnData.Instance.curScore;
            // Thresholds are 90, 75 and 60: for example 80 gives VeryNice with one firework
            // effect, and 59.9 gives TryAgain.
            if (score >= 90)
            {
                MainImage.sprite = sprAmazing;
                CocoLoad.InstantiateOrCreate("particle_fireworks_01", particleParent.transform, CocoLoad.TransStayOption.Local);
                CocoLoad.InstantiateOrCreate("particle_flower_02", particleParent.transform, CocoLoad.TransStayOption.Local);
                soundManager.PlaySound(new List<string>() { "button_click_09_firework" }, SoundLayer.Main, false);
                txtContents[0].SetActive(true);
            }
            else if (score >= 75)
            {
                MainImage.sprite = sprVeryNice;
                CocoLoad.InstantiateOrCreate("particle_fireworks_01", particleParent.transform, CocoLoad.TransStayOption.Local);
                soundManager.PlaySound(new List<string>() { "button_click_09_firework" }, SoundLayer.Main, false);
                txtContents[1].SetActive(true);
            }
            else if (score >= 60)
            {
                txtContents[2].SetActive(true);
                MainImage.sprite = sprNiceTry;
            }
            else
            {
                txtContents[3].SetActive(true);
                MainImage.sprite = sprTryAgain;
            }

            // Converts the 0–100 score into the bar's 0–1 range, so 82 becomes 0.82.
            progress.SetValue(score / 100, true);
        }

        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            switch (buttonName)
            {
                case "btnLearnEndOK":
                    isClickOK = true;
                    CloseBtnClick();
                    break;
                case "btnLearnEndClose":
                    isClickOK = false;
                    CloseBtnClick();
                    break;
                default:
                    base.OnButtonClickWithButtonName(buttonName);
                    break;
            }
        }

        protected override void OnButtonClickWithButtonId(CocoUIButtonID buttonID)
        {
            switch (buttonID)
            {
                case CocoUIButtonID.Common_Back:
                    // The Common_Back button closes without touching isClickOK, so it keeps its
                    // current value, which is false unless OK was clicked.
                    CloseBtnClick();
                    break;
                default:
                    base.OnButtonClickWithButtonId(buttonID);
                    break;
            }
        }

        protected override void ClosePopup()
        {
            // The base close runs first, and navigation follows.
            base.ClosePopup();
            Debug.LogError("isClickOK:"+isClickOK);
            // True only after OK: return to song selection. Any other close goes back to the map.
            if (isClickOK)
            {
                CocoMainController.ShowPopup("Panel_LearnSelectSong", IModalMaskType.Masked, CocoAudioID.None);
            }
            else
            {
                CocoMainController.EnterScene(CocoSceneID.Map);
            }
        }

        protected override bool OnBackButtonPress()
        {
            // While touch is disabled the back key is still reported as handled, but nothing else
            // happens.
            if (!m_MainController.TouchEnable)
            {
                return true;
            }
            isClickOK = false;
            CloseBtnClick();
            return true;
        }
    }
}
