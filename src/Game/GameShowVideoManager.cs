/*
 * Replays a recorded stage show described by the JSON in globalData.curVideoJson. When the global
 * RawImage is set, it renders into that image's texture as a popup; otherwise it runs full-screen
 * behind a loading transition. OnRegister picks the mode, and Start runs OnStartGame, which saves
 * the video entry, rebuilds stage models, starts music and launches CreateCharacterModel for the
 * roles, instruments and animators. Update then fires recorded effect packs as their times pass
 * and closes when the music's duration is reached. OnClosePopup undoes the shared state, resetting
 * GameShowData and curVideoJson, and destroys the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using LitJson;
using CocoPlay;
using strange.extensions.signal.impl;
using UnityEngine.Experimental.Director;

using Animator = UnityEngine.Animator;



namespace Game
{ 
  public class GameShowVideoManager : TabTale.GameView,TabTale.IBackButtonListener
  {
		[Inject] public CocoRoleControl roleControl { get; set; }
		[Inject] public GameGlobalData globalData { get; set; }
		[Inject] public CocoUIButtonClickSignal buttonClickSignal { get; set; }
		[Inject] public IBackButtonService backButtonService{ get; set; }
		[Inject] public CommonVideoStateModel videoStateModel { get; set; }

		/// <summary>
		/// Shared singleton: stage selection and current music set here stay visible elsewhere
		/// until OnClosePopup resets them.
		/// </summary>
		private GameShowData showData = GameShowData.Instance;
		private GameShowVideoData videoData;

		public GameObject btnPause;
		public GameObject btnPlay;
		private string loadingPrefab="GameCommonTransition";

		[SerializeField] private GameObject cameraParent;
		[SerializeField] private GameObject cameraTarget;
		[SerializeField] private GameObject cameraMain;
		public Animator cameraAnimator;
		[SerializeField] private Camera videoCamera;

		[SerializeField]	private GameObject effectParent;
		[SerializeField] private Transform modelParent;
		[SerializeField] private Transform[] bearsPos;

		/// <summary>
		/// Set when playback starts; Update measures recorded operation times against Time.time
		/// minus this.
		/// </summary>
		private float beginTime;
		private bool isPlaying;

		public GameObject[] hideParents;

		private CocoSceneTransitionBase sceneTransition;
		private GameObject loadingUi;
		/// <summary>
		/// True when a popup RawImage was registered in globalData before this view registered;
		/// this choice decides the render target, the loading UI and the back-button behaviour.
		/// </summary>
		private bool isPopupFrame=false;
		private List<Animator> animators;
		/// <summary>
		/// Lets setIsPause ignore repeated requests, and tells OnClosePopup whether the game must
		/// be resumed.
		/// </summary>
		private bool mCurrentPause=false;

		protected override void OnRegister ()
		{
			base.OnRegister ();

			this.SubscribeToBackButtonEvent ();
			globalData.signalVideoPopupClose.AddListener (OnClosePopup);
			transform.SetLocal_X (100);
			isPopupFrame = globalData.curVideoRawImage != null;
			// Full-screen mode loads the transition prefab from Resources and hides every
			// hideParents entry until the transition in finishes. Popup mode only hides the second
			// entry.
			if (!isPopupFrame) {
				loadingUi = Resources.Load<GameObject>(loadingPrefab);
				if (loadingUi != null) {
					loadingUi = Instantiate (loadingUi);
					sceneTransition = loadingUi.GetComponentInChildren<CocoSceneTransitionBase> ();
				}
				ShowHideTargets (false);
			} else {
				hideParents[1].SetActive (false);
			}
		}

		protected override void Start ()
		{
			base.Start ();
			buttonClickSignal.AddListener (OnButtonClick);
			StartCoroutine (OnStartGame ());
		}

		void ShowHideTargets(bool isShow)
		{
			for (int i = 0; i < hideParents.Length; i++) {
				hideParents [i].SetActive (isShow);
			}
		}

		IEnumerator OnStartGame() {
			if(!isPopupFrame)
			{
				if (sceneTransition != null) {
					yield return StartCoroutine (sceneTransition.TransitionInAsync ());
				}
				ShowHideTargets (true);
			}else
				videoCamera.targetTexture = globalData.curVideoRawImage.texture as RenderTexture;
			
			yield return new WaitForEndOfFrame ();
			// Without JSON the loading UI fades out and the coroutine ends; videoData stays null,
			// so Update does nothing.
			if (string.IsNullOrEmpty (globalData.curVideoJson)) {
				Debug.LogError ("globalData.curVideoJson empty ");
				if(sceneTransition!=null)
				{
					sceneTransition.TransitionOut (()=>{
						Destroy(loadingUi);
					});
				}
				yield break;
			}
			showData = GameShowData.Instance;
			videoData= JsonMapper.ToObject<GameShowVideoData> (globalData.curVideoJson);
			if (!isPopupFrame) {
				videoData.isNew = false;
			}

			// Writes the current data, including the cleared isNew flag, back over the first saved
			// entry whose videoName matches; later duplicates are left alone.
			for (int i = 0; i < videoStateModel.recordVideoList.Count; i++) {
				var savedVideoString = videoStateModel.recordVideoList [i];
				savedVideoString=JsonMapper.ToObject<CommonVideoData>(savedVideoString).videoName;
				if (videoData.videoName == savedVideoString)
				{
					videoStateModel.SetVideoByIndex (i,JsonMapper.ToJson(videoData));
					break;
				}
			}
			// A fresh selection map is built from the recorded design indices, and the stage is
			// rebuilt from it below.
			showData.curSelectModels = new Dictionary<StageDesignType, int> ();
			showData.curSelectModels [StageDesignType.Background] = videoData.designBgIndex;
			showData.curSelectModels [StageDesignType.Floor] = videoData.designFloorIndex;
			showData.curSelectModels [StageDesignType.Light] = videoData.designLightIndex;
			showData.curSelectModels [StageDesignType.Music] = videoData.designMusicIndex;
			showData.curSelectModels [StageDesignType.Sound] = videoData.designSoundIndex;
			yield return new WaitForEndOfFrame ();
			modelParent.localScale = Vector3.one;
			modelParent.RemoveAllChildren ();
			// Only design types whose stage data has isUpdateModel spawn props. Every model id at
			// the chosen index is created under modelParent and scaled to 0.75 of its own size.
			foreach (KeyValuePair<StageDesignType,int> kv in showData.curSelectModels) {
				var data = showData.stageDatas [kv.Key];
				if (data.isUpdateModel) {
					Dictionary<StageDesignType, List<GameObject>> usedModels = showData.curUseModels;
					var modelsId = data.models [kv.Value];
					for (int i = 0; i < modelsId.Length; i++) {
						var itemId = modelsId [i];
						GameObject stageObject = CocoLoad.InstantiateOrCreate ("Models/" + itemId, modelParent,CocoLoad.TransStayOption.Local);
						stageObject.transform.localScale *= 0.75f;
					}
				}
			}
			btnPlay.SetActive (false);
			btnPause.SetActive (true);
			// The chosen track's duration later sets when Update ends the show.
			showData.curSelectMusic = showData.musicInfos [videoData.designMusicIndex];
			CocoAudio.PlayOnTarget (gameObject, showData.curSelectMusic.musicName);

			yield return new WaitForEndOfFrame ();

			if(sceneTransition!=null)
			{
				sceneTransition.TransitionOut (()=>{
					Destroy(loadingUi);
				});
			}
			// Characters are built in a separate coroutine. The playback clock starts 0.2 s later,
			// while that coroutine waits one frame plus 0.3 s before it starts the animators.
			StartCoroutine  (CreateCharacterModel());
			yield return new WaitForSeconds (0.2f);

			beginTime = Time.time;
			isPlaying = true;

			// The main camera is moved under the animated parent and aimed at the target before
			// the camera animation plays.
			CocoLoad.SetParent (cameraMain.gameObject, cameraParent.transform, CocoLoad.TransStayOption.Non);
			cameraMain.transform.LookAt (cameraTarget.transform.position);
			cameraAnimator.Play ("play01");
		}

		protected IEnumerator CreateCharacterModel()
		{
			yield return new WaitForEndOfFrame ();
			animators = new List<Animator> ();
			// The array has one slot per stored role and is filled in dictionary order; bearsPos
			// must have at least that many entries, because slot i is placed at bearsPos[i].
			CocoRoleEntity[] m_Roles = new CocoRoleEntity[globalData.getAllRoleDataDic.Values.Count];
			int m_Count = 0;
			foreach (CocoRoleData pData in globalData.getAllRoleDataDic.Values) {
				m_Roles [m_Count] = roleControl.CreateTempRole (pData.roleId, pData.roleName, null, false);
				m_Roles [m_Count].transform.localPosition = Vector3.zero;
				m_Roles [m_Count].transform.localEulerAngles = Vector3.zero;
				m_Roles [m_Count].Shadow.EnableFollowFreezeY (0.0015f);
				m_Roles [m_Count].Shadow.ShadowSize = Vector3.one * 0.55f;
				m_Roles [m_Count].Shadow.ShadowStrength = 0.5f;
				m_Roles [m_Count].Shadow.FollowTarget = m_Roles [m_Count].Body.GetBone (CocoRoleBoneID.Body);

				if (pData.roleName == "Grumpy") {
					GrumpyMorphControl pMorph = CocoLoad.GetOrAddComponent<GrumpyMorphControl> (m_Roles [m_Count].Body.GetRenderer (CocoRoleRendererID.Head).gameObject);
				}

				// allDressIdsList must hold every roleId, or the lookup throws. ForEach runs at
				// once, so the lambda sees the current m_Count.
				videoData.allDressIdsList [pData.roleId].ForEach (f => m_Roles [m_Count].Dress.AddDressItem (f));
				m_Count++;
			}

						{
							for (int i = 0; i < m_Roles.Length; i++) {
								CocoLoad.SetParent (m_Roles [i], bearsPos [i], CocoLoad.TransStayOption.Non);
								// The role id is read back from the created object's name, so that
								// name must equal the roleId, and instrumentIds must contain it.
								var roleid = m_Roles [i].transform.gameObject.name;
								var roleData = globalData.getRoleData (roleid);
								string insId = this.videoData.instrumentIds [roleid];
								var playerAnimControllerPath = this.showData.GetPlayerAnimControllerByInsId (insId);
								// The body animator controller is chosen by the role's recorded
								// instrument, so the dance matches the instrument.
								m_Roles [i].Animation.animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(playerAnimControllerPath);
								animators.Add (m_Roles [i].Animation.animator);
								var insModel = new GameObject ("InstrumentParent_" + roleid);
								var loader = insModel.AddComponent<CocoDressItemLoader> ();
								// Each loaded instrument object gets an Animator if it has none,
								// plus its own controller, and is added to the same list as the
								// bodies.
								loader.LoadItemDict (new List<string> { insId }, (f) => {
									foreach(var l in f.Values)
									{
										l.ForEach(t=>{
											UnityEngine.Animator a = t.GetComponent<Animator>();
											if (a == null) {
												a = t.AddComponent<Animator>();
											}
											var insAnimController = this.showData.GetInsAnimControllerByInsId (insId);
											a.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (insAnimController);
											animators.Add (a);
											
										});
									}
								}, string.Empty);
								CocoLoad.SetParent (insModel, bearsPos [i], CocoLoad.TransStayOption.Non);
							}
						}
			yield return new WaitForSeconds (0.3f);

			// Every animator in the list at this moment restarts state "play" on layer 0 at time
			// 0, so bodies and instruments start together.
			foreach (Animator an in animators) {
				an.Play ("play", 0, 0f);
			}
		}


    void Update ()
    {
			if (videoData == null || videoData.recordOperateList == null) {
				return; 
			}
        if (isPlaying)
        {
				var time = Time.time -beginTime;
				// Only the head of the list is checked, so at most one operation fires per frame,
				// and the list must be sorted by time for operations to fire in order.
				if (videoData.recordOperateList.Count > 0) {
					var op = videoData.recordOperateList [0];

					if (op.time <= time) {
						videoData.recordOperateList.RemoveAt (0);
						// The operation's pack index selects a list of particle names, and each is
						// played under effectParent.
						string[] pack = showData.effectPackInfo [op.effectPackIndx];
						foreach (string s in pack) {
							var ps = showData.playStageParticle (s, effectParent.gameObject);
						}
					}
				}
				// Playback ends once the elapsed time reaches the track's duration; for example, a
				// 30-second track closes on the first frame at or past 30 s.
				if (showData.curSelectMusic.duration <= time) {
					isPlaying = false;
					OnClosePopup();
				}
        }
    }


		void OnButtonClick(CocoUINormalButton pButton)
		{
			// Only buttons identified by key are handled here; buttons using a button ID are
			// ignored.
			if(!pButton.UseButtonID)
			{
				switch(pButton.ButtonKey)
				{
				case "btnShowVideoPause":
					setIsPause(true);
					break;
				case "btnShowVideoPlay":
					setIsPause(false);
					break;
				case "btnShowVideoClose":
					OnClosePopup ();
					break;
				}
			}
		}
		private void setIsPause(bool pause)
		{
			if(mCurrentPause==pause)
				return;
			mCurrentPause = pause;
			// Pausing pauses this object's audio before pausing the game, and resuming reverses
			// that order; the Play and Pause buttons then swap visibility.
			if(pause)
			{
				
				CocoAudio.PauseOnTarget(gameObject, true);
				CocoMainController.Instance.PauseGame();
			}
			else
			{
				CocoMainController.Instance.ResumeGame();
				CocoAudio.PauseOnTarget(gameObject, false);
			}
			btnPlay.SetActive(pause);
			btnPause.SetActive(!pause);
		}

    void OnClosePopup()
    {
			// Playback stops first, so Update fires no more effects during teardown.
			isPlaying = false;
			if(isPopupFrame)
			{
				globalData.EnableVideoPopup (false);
			}

			buttonClickSignal.RemoveListener (OnButtonClick);
			// If the game was paused through this view, it is resumed so it does not stay paused
			// after the view is destroyed.
			if (mCurrentPause) {
				CocoMainController.Instance.ResumeGame(); 
			}
			if (showData.curSelectMusic != null) {
				CocoAudio.StopOnTarget (gameObject);
			}
			cameraAnimator.Stop ();
			UnSubscribeFromBackButtonEvent ();
			// Resets the shared show selection, music and video JSON, so the next show cannot pick
			// up this one's state.
			showData.setDefaultSelect ();
			showData.curSelectMusic = null;
			globalData.curVideoJson = null;
			cameraParent = null;
			cameraTarget = null;
			cameraAnimator = null;
			// The parent is destroyed when there is one, which removes the containing object along
			// with this view.
			if (transform.parent != null) {
				Destroy (transform.parent.gameObject);
			} else {
				Destroy (gameObject);
			}

			Resources.UnloadUnusedAssets ();
			return;		
    }

		protected override void OnUnRegister ()
		{
			base.OnUnRegister ();
			// Removes the close-signal listener added in OnRegister.
			this.globalData.signalVideoPopupClose.RemoveListener (OnClosePopup);
		}

		public void SubscribeToBackButtonEvent()
		{
			this.backButtonService.AddListener(this);
		}

		public void UnSubscribeFromBackButtonEvent()
		{
			this.backButtonService.RemoveListener(this);
		}

		public bool HandleBackButtonPress()
		{			
			// In popup mode the back button is not consumed; in full-screen mode it toggles pause
			// and is reported as handled.
			if (isPopupFrame) {
				return false;
			} else {
				setIsPause (!mCurrentPause);
			}
			return true;
		}
  }
}
