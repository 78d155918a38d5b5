using System.Collections;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The base of every scene manager. Once injected it runs initScene, initUI, initCharacter,
    /// AddListeners and PlayStart, then OnLoadingFinished when the scene switch is over; leaving the
    /// scene runs PlayEnd, RemoveListeners and cleanScene. Button clicks reach
    /// OnButtonClickWithButtonName or OnButtonClickWithButtonId, closed popups OnPopupClose.
    /// </summary>
    public class GameGenericSceneBase : GameView, IBackButtonListener
    {
        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public CocoRoleControl roleControl { get; set; }

        [Inject]
        public GameFingerGestureControl fingerGestureControl { get; set; }

        [Inject]
        public CocoAssetControl cocoAssetControl { get; set; }

        [Inject]
        public CocoUIButtonClickSignal buttonClickSignal { get; set; }

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public CocoMainController mainController { get; set; }

        protected CocoRoleEntity[] m_Roles;

        private bool sceneLeft;

        public GameGlobalData GlobalData
        {
            get { return gameGlobalData; }
        }

        /// <summary>The scene that was left to enter this one.</summary>
        protected CocoSceneID BackSceneID
        {
            get { return gameGlobalData.FrontSceneID; }
        }

        /// <summary>Closes the newest popup.</summary>
        protected Signal removePopupSignal
        {
            get { return mainController.removePopupSignal; }
        }

        protected override void OnRegister()
        {
            initScene();
            initUI();
            initCharacter();
            base.OnRegister();
            PlayStart();
            StartCoroutine(WaitLoadingFinished());
        }

        private IEnumerator WaitLoadingFinished()
        {
            while (CocoMainController.sceneSwitchControl != null)
            {
                yield return null;
            }
            AdvanceGuide();
            OnLoadingFinished();
        }

        /// <summary>
        /// The first-time guide points at Dressup, then InstrumentShop, then Show: entering the scene
        /// it points at moves it on.
        /// </summary>
        private void AdvanceGuide()
        {
            int step = recordStateModel.guideIndex;
            CocoSceneID sceneID = gameGlobalData.CurSceneID;
            if ((step == 0 && sceneID == CocoSceneID.Dressup) || (step == 1 && sceneID == CocoSceneID.InstrumentShop)
                || (step == 2 && sceneID == CocoSceneID.Show))
            {
                recordStateModel.guideIndex = step + 1;
            }
        }

        /// <summary>Called by the main controller when the scene is left.</summary>
        public void LeaveScene()
        {
            if (sceneLeft)
                return;
            sceneLeft = true;
            PlayEnd();
            RemoveListeners();
            cleanScene();
        }

        protected override void OnUnRegister()
        {
            LeaveScene();
        }

        protected virtual void initScene()
        {
        }

        protected virtual void initUI()
        {
        }

        protected virtual void initCharacter()
        {
            m_Roles = roleControl.GetRoles();
        }

        protected virtual void cleanCharacter()
        {
        }

        protected virtual void PlayStart()
        {
        }

        protected virtual void OnLoadingFinished()
        {
        }

        protected virtual void PlayEnd()
        {
        }

        protected virtual void cleanScene()
        {
            cleanCharacter();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            buttonClickSignal.AddListener(OnButtonClick);
            mainController.popupCloseSignal.AddListener(OnPopupClose);
            backButtonService.AddListener(this);
        }

        protected override void RemoveListeners()
        {
            buttonClickSignal.RemoveListener(OnButtonClick);
            mainController.popupCloseSignal.RemoveListener(OnPopupClose);
            backButtonService.RemoveListener(this);
            base.RemoveListeners();
        }

        private void OnButtonClick(CocoUINormalButton button)
        {
            if (button.UseButtonID)
                OnButtonClickWithButtonId(button, button.ButtonID);
            else
                OnButtonClickWithButtonName(button, button.ButtonKey);
        }

        protected virtual void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
        }

        protected virtual void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
        }

        protected virtual void OnPopupClose(string key)
        {
        }

        public bool HandleBackButtonPress()
        {
            return OnBackButtonPress();
        }

        /// <summary>The back key closes the newest popup; with none open it is passed on.</summary>
        protected virtual bool OnBackButtonPress()
        {
            if (!CocoMainController.isPopupShowing)
                return false;
            removePopupSignal.Dispatch();
            return true;
        }
    }
}
