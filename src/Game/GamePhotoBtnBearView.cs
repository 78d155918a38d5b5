/*
 * Toggle button that shows or hides one bear by sending GamePhotoShowHideBearSignal with its index
 * and new state. The button with index 0 starts selected and announces this at Start. Each click
 * flips the state, updates the sprite and check mark, and locks further clicks until a timed
 * coroutine re-enables them.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    public class GamePhotoBtnBearView : GameView, IPointerClickHandler
    {
        [Inject]
        public GamePhotoShowHideBearSignal showHideSignal { get; set; }

        private bool isCanClick = true;

        [SerializeField]
        private Image ImageBg;

        [SerializeField]
        private Sprite SpriteSelectBg;

        [SerializeField]
        private Sprite SpriteDefaultBg;

        [SerializeField]
        private GameObject ImageSelect;

        private bool isSelect;

        public int index = 0;

        protected override void Start() 
        {
            base.Start();
            
            if (index == 0) {
                isSelect = true;
                showHideSignal.Dispatch(index, isSelect);
                isCanClick = false;
                StartCoroutine(buttonEnable());
            }

            // Stacks the buttons 120 units apart going down: index 0 at y 190, index 1 at 70 and
            // index 2 at -50.
            float posY = 190 - 120 * index;
            transform.SetLocal_Y(posY);

            UpdateImage();
        }
            
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isCanClick) {
                return;
            }
            isSelect = !isSelect;
            UpdateImage();

            showHideSignal.Dispatch(index, isSelect);
            isCanClick = false;

            StartCoroutine(buttonEnable());

            CocoAudio.PlaySound(CocoAudioID.Button_Normal);
        }

        private IEnumerator buttonEnable()
        {
            // Selecting locks input for 1.5 s and deselecting locks it for 1.13 s.
            float time = isSelect ? 1.5f : 1.13f;
            yield return new WaitForSeconds(time);
            isCanClick = true;
        }
        private void UpdateImage()
        {
            ImageBg.sprite = isSelect ? SpriteSelectBg : SpriteDefaultBg;
            ImageSelect.SetActive(isSelect);
        }
    }
}
