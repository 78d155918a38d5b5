/*
 * Ties a popup to the shared button-click signal and the back-button service, which AddListeners
 * subscribes and RemoveListeners unsubscribes. Clicks from buttons inside the popup go to virtual
 * handlers, by id or by key. The close button and the default back-key handling both go through
 * CloseBtnClick to ClosePopup, which has the main controller close it. One frame after Start,
 * OnShowFinished gives subclasses a hook.
 */
using System.Collections;
using Game;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A popup shown by CocoMainController.ShowPopup: it hears the clicks of the buttons inside it
    /// and closes on Popup_Close unless a subclass handles that button itself. While it shows, the
    /// back key comes to it first and closes it unless a subclass handles the back key itself.
    /// </summary>
    public class CocoGenericPopupBase : GameView, IBackButtonListener
    {
        public string popupName;

        [Inject]
        public CocoUIButtonClickSignal popupButtonClickSignal { get; set; }

        [Inject]
        public IBackButtonService popupBackButtonService { get; set; }

        protected CocoMainController m_MainController
        {
            get { return CocoMainController.Instance; }
        }

        protected override void Start()
        {
            base.Start();
            StartCoroutine(ShowFinished());
        }

        private IEnumerator ShowFinished()
        {
            // Yielding null puts OnShowFinished off to the next frame instead of running it inside
            // Start.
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
            popupBackButtonService.AddListener(this);
        }

        protected override void RemoveListeners()
        {
            popupButtonClickSignal.RemoveListener(OnPopupButtonClick);
            popupBackButtonService.RemoveListener(this);
            base.RemoveListeners();
        }

        private void OnPopupButtonClick(CocoUINormalButton button)
        {
            // Only buttons inside this popup's hierarchy are handled. Clicks from any other button
            // on the signal are ignored.
            if (!button.transform.IsChildOf(transform))
                return;
            // A button reports either an enum id or a string key, so the handler is chosen by
            // UseButtonID.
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

        public bool HandleBackButtonPress()
        {
            return OnBackButtonPress();
        }

        protected virtual bool OnBackButtonPress()
        {
            CloseBtnClick();
            // Returning true reports the back press as handled by this popup.
            return true;
        }
    }
}
