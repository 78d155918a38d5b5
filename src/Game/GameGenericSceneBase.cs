using System.Collections;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Publishing;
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
        public CocoStoreControl storeControl { get; set; }

        [Inject]
        public CocoUIButtonClickSignal buttonClickSignal { get; set; }

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public CocoMainController mainController { get; set; }

        [Inject]
        public LocationShownSignal locationShownSignal { get; set; }

        [Inject]
        public LocationClosedSignal locationClosedSignal { get; set; }

        protected CocoRoleEntity[] m_Roles;

        /// <summary>The scene's bear in front, if any.</summary>
        protected CocoRoleEntity m_CurRole;

        /// <summary>The button that leaves the scene once its task is done; hidden until then.</summary>
        public GameObject nextButton;

        private bool sceneLeft;

        public GameGlobalData GlobalData
        {
            get { return gameGlobalData; }
        }

        protected CocoMainController m_MainController
        {
            get { return mainController; }
        }

        /// <summary>The app-wide record of this session.</summary>
        protected CocoGlobalRecordModel GlobalRecordModel
        {
            get { return CocoRoot.GetInstance<CocoGlobalRecordModel>(); }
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
            // The scene works on the current bear, as this scene's role of it.
            roleControl.CurRole = roleControl.GetRole(gameGlobalData.curRoleId);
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
            locationShownSignal.AddListener(OnLocationShown);
            locationClosedSignal.AddListener(OnLocationClosed);
        }

        protected override void RemoveListeners()
        {
            buttonClickSignal.RemoveListener(OnButtonClick);
            mainController.popupCloseSignal.RemoveListener(OnPopupClose);
            backButtonService.RemoveListener(this);
            locationShownSignal.RemoveListener(OnLocationShown);
            locationClosedSignal.RemoveListener(OnLocationClosed);
            base.RemoveListeners();
        }

        private void OnLocationShown(LocationResult result)
        {
            ProcessLocationShowEvent();
        }

        private void OnLocationClosed(LocationResult result)
        {
            ProcessLocationCloseEvent();
        }

        /// <summary>Something of the publisher (an ad) started showing over the scene.</summary>
        protected virtual void ProcessLocationShowEvent()
        {
        }

        /// <summary>What showed over the scene has closed.</summary>
        protected virtual void ProcessLocationCloseEvent()
        {
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Pause(pauseStatus);
        }

        /// <summary>The app went to the background (true) or came back (false).</summary>
        protected virtual void Pause(bool isPause)
        {
        }

        private void OnApplicationQuit()
        {
            SendAppClosed();
        }

        /// <summary>The app is closing in this scene.</summary>
        protected virtual void SendAppClosed()
        {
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

        /// <summary>The back and next buttons leave the scene.</summary>
        protected virtual void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
            if (buttonID == CocoUIButtonID.Common_Back || buttonID == CocoUIButtonID.Common_Ok)
                CocoMainController.EnterScene(BackSceneID);
        }

        /// <summary>The scene the back button goes to.</summary>
        protected CocoSceneID BackSceneID
        {
            get { return CocoSceneID.Map; }
        }

        protected void SetNextButtonStatus(bool pEnable)
        {
            nextButton.SetActive(pEnable);
        }

        /// <summary>Turns the object about Y, over pTime seconds (0: at once), until it faces the target.</summary>
        protected IEnumerator MakeTransFaceTarget(Transform pTrans, Transform pTarget, float pTime)
        {
            Vector3 pDir = pTarget.position - pTrans.position;
            float pStartY = pTrans.eulerAngles.y;
            float pEndY = Mathf.Atan2(pDir.x, pDir.z) * Mathf.Rad2Deg;
            float pTurn = Mathf.Repeat(pEndY - pStartY + 180f, 360f) - 180f;
            for (float t = 0; t < pTime; t += Time.deltaTime)
            {
                pTrans.eulerAngles = new Vector3(0, pStartY + pTurn * t / pTime, 0);
                yield return null;
            }
            pTrans.eulerAngles = new Vector3(0, pEndY, 0);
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
