using System.Collections;
using Game;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A popup shown by CocoMainController.ShowPopup: it hears the clicks of the buttons inside it
    /// and closes on Popup_Close unless a subclass handles that button itself.
    /// </summary>
    public class CocoGenericPopupBase : GameView
    {
        public string popupName;

        [Inject]
        public CocoUIButtonClickSignal popupButtonClickSignal { get; set; }

        protected override void Start()
        {
            base.Start();
            StartCoroutine(ShowFinished());
        }

        private IEnumerator ShowFinished()
        {
            yield return null;
            OnShowFinished();
        }

        protected virtual void OnShowFinished()
        {
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            popupButtonClickSignal.AddListener(OnPopupButtonClick);
        }

        protected override void RemoveListeners()
        {
            popupButtonClickSignal.RemoveListener(OnPopupButtonClick);
            base.RemoveListeners();
        }

        private void OnPopupButtonClick(CocoUINormalButton button)
        {
            if (!button.transform.IsChildOf(transform))
                return;
            if (button.UseButtonID)
                OnButtonClickWithButtonId(button.ButtonID);
            else
                OnButtonClickWithButtonName(button.ButtonKey);
        }

        protected virtual void OnButtonClickWithButtonId(CocoUIButtonID buttonID)
        {
            if (buttonID == CocoUIButtonID.Popup_Close)
                CloseBtnClick();
        }

        protected virtual void OnButtonClickWithButtonName(string buttonName)
        {
        }

        public void CloseBtnClick()
        {
            ClosePopup();
        }

        protected virtual void ClosePopup()
        {
            CocoMainController.Instance.ClosePopup(this);
        }
    }
}
