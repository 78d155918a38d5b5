/*
 * Runs a recording-studio scene in which a randomly chosen role and a singing model play along
 * with looping instrument tracks. The player can toggle instruments, move a pitch slider and
 * record a session. While recording, each toggle, pitch change, animation change and disk
 * operation is added to an RSVideoData, timed from startTime. A coroutine fills a progress ring,
 * grabs one screenshot and ends the take when the loop length runs out. Takes longer than 3
 * seconds are saved to the video state model as JSON along with the screenshot. The shared
 * RecordingStudioData is read from RecordingStudioData.curRsData, which the module at the end
 * creates in InitDatas and clears in CleanDatas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using Stores;
using TabTale;
using System;
using strange.extensions.mediation.impl;
using UnityEngine.Events;

namespace Game
{
	public class RecordingStudioSceneManager : GameGenericSceneBase
	{
		[Inject]
		public CommonVideoStateModel  videoStateModel{ get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		/// <summary>
		/// Dress item id of the singing model, chosen in InitSingingModel and saved as the video's
		/// instrumentId.
		/// </summary>
		private string curSingingId = string.Empty;

		private Animator playerAnimator;
		private Animator singingAnimator;

		/// <summary>
		/// Replaced in initCharacter by a random pick from three role names; it selects which role
		/// becomes the player and is saved as roleId.
		/// </summary>
		private string curRoleId = "Cheer";
		private RecordingStudioData rsData{ get;set; }

		private RSVideoData curVideoData;
		private ZenmeNia.CocoRoleEntity curRoleEntity;

		public GameObject redTip;

		private Image recordingImage;
		private float currentTime;

		public GameObject environmentParent;
		/// <summary>
		/// Time.time when the current take began; every recorded operationTime and the 3-second
		/// save threshold are measured from it.
		/// </summary>
		private float startTime;

		/// <summary>
		/// Stays null until StartRecording captures a frame; it is reset at each take start and at
		/// scene end.
		/// </summary>
		private Texture2D screenshotTexture;

		/// <summary>
		/// Kept so PlayEnd can stop an unfinished take's coroutine.
		/// </summary>
		private Coroutine recordingCoro;
		public Camera musicCamera;

		private List<bool> randomPosList = new List<bool> ();

		protected override void initCharacter ()
		{
			base.initCharacter ();
			rsData = RecordingStudioData.curRsData;

			ZenmeNia.CocoAudio.StopBgMusic ();

			string[] allRoleIDs = new string[3]{ "Cheer", "Share", "Harmoney" };
			// Random.Range with ints excludes the upper bound, so the index is 0, 1 or 2 and each
			// name is equally likely.
			this.curRoleId = allRoleIDs [UnityEngine.Random.Range (0, allRoleIDs.Length)];

			// Every role is shown and shifted left by 0.25; the role whose GameObject name equals
			// curRoleId is moved back to zero and supplies playerAnimator, so one role must carry
			// that name.
			for (var i = 0; i < this.m_Roles.Length; i++) {
				m_Roles [i].gameObject.SetActive (true);
				m_Roles [i].transform.localPosition = Vector3.left * 0.25f;
				if (this.m_Roles [i].name == this.curRoleId) {
					this.playerAnimator = this.m_Roles [i].Animation.animator;
					this.m_Roles [i].transform.localPosition = Vector3.zero;
					this.playerAnimator.transform.localPosition = Vector3.zero;
					this.playerAnimator.transform.localEulerAngles = Vector3.zero;
					this.curRoleEntity = this.m_Roles [i];
				}
			}

			this.playerAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (this.rsData.playerAnimPath);

			this.InitSingingModel ();

			// These listeners are removed again in PlayEnd before CleanMusicUis.
			this.rsData.InitMusicUis (this.gameObject);
			this.rsData.pitchSlider.onValueChanged.AddListener (this.OnPitchSliderChanged);
			this.rsData.recordUiOperateSignal.AddListener (this.AddDiskRecordOperate);

			// Instruments stay muted until OnLoadingFinished unmutes them, and only if effect
			// audio is on.
			this.rsData.MuteAllIns (true);
			this.curVideoData = new RSVideoData ();

			// On the first visit (enter count below 1) a hand tip points at the record button.
			if (this.recordStateModel.GetSceneEnterNum (CocoSceneID.RecordingStudio) < 1) {
				CommonHandTip.showComHandTipSignal.Dispatch (0, false, new Vector3[1]{ this.rsData.allMusicUiDic [RSInsType.recordStart].transform.position });
			}
			this.redTip.SetActive (false);

			// Sets the starting mix: only drums are on. Each status must match its EnableLoopMusic
			// call, because SelectInsLoopMusic flips the stored status.
			this.rsData.insEnableStatus [RSInsType.piano] = false;
			this.rsData.EnableLoopMusic (RSInsType.piano, false);
			this.rsData.insEnableStatus [RSInsType.guitar] = false;
			this.rsData.EnableLoopMusic (RSInsType.guitar, false);
			this.rsData.insEnableStatus [RSInsType.trumpet] = false;
			this.rsData.EnableLoopMusic (RSInsType.trumpet, false);
			this.rsData.insEnableStatus [RSInsType.drums] = true;
			this.rsData.EnableLoopMusic (RSInsType.drums, true);
			this.rsData.insEnableStatus [RSInsType.player] = false;
			this.rsData.EnableLoopMusic (RSInsType.player, false);
			this.rsData.insEnableStatus [RSInsType.bgMusic] = false;
			this.rsData.EnableLoopMusic (RSInsType.bgMusic, false);
			this.rsData.insEnableStatus [RSInsType.rightDisk] = false;
			this.rsData.EnableLoopMusic (RSInsType.rightDisk, false);

			// Calls PlayAllMusics at once and then every allMusicsLength seconds, restarting all
			// loops together; because it is invoked by string name, renaming that method stops the
			// calls. CancelInvoke in PlayEnd ends it.
			InvokeRepeating ("PlayAllMusics", 0, (float)this.rsData.allMusicsLength);

			// The record button's first child Image serves as the progress ring that
			// StartRecording fills.
			this.recordingImage = this.rsData.allMusicUiDic [RSInsType.recordStart].transform.GetChild (0).GetComponent<Image> ();
			this.recordingImage.fillAmount = 0;
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();

		}

		protected override void PlayEnd ()
		{
			// EnableRecording acts as a toggle (see the RecordStart case), so leaving mid-take
			// turns recording off without running the save branch.
			if (this.rsData.enableRecording) {
				this.rsData.EnableRecording ();

				if (this.recordingCoro != null) {
					this.StopCoroutine (this.recordingCoro);
				}
			}

			if (this.redTipCoro != null) {
				this.StopCoroutine (this.redTipCoro);
				this.redTip.SetActive (false);
			}

			this.screenshotTexture = null;
			this.gameGlobalData.curVideoScreenShot = null;

			this.redTip = null;
			this.rsData.recordUiOperateSignal.RemoveListener (this.AddDiskRecordOperate);
			this.rsData.pitchSlider.onValueChanged.RemoveListener (this.OnPitchSliderChanged);
			this.rsData.CleanMusicUis ();

			if (this.singingAnimator != null) {
				this.singingAnimator.runtimeAnimatorController = null;
				this.singingAnimator = null;
			}

			if (this.playerAnimator != null) {
				this.playerAnimator.runtimeAnimatorController = null;
				this.playerAnimator = null;
			}

			CancelInvoke ();
			base.PlayEnd ();

		}


		/// <summary>
		/// On visits after the first, a delayed instrument hand tip starts; insTipCoro is kept so
		/// HideInsHandTip can cancel it.
		/// </summary>
		protected override void OnLoadingFinished ()
		{
			base.OnLoadingFinished ();

			if (this.recordStateModel.GetSceneEnterNum (CocoSceneID.RecordingStudio) > 0) {
				this.insTipCoro = StartCoroutine (this.ShowInsHandTip ());
			}

			if (GlobalData.effectAudioOn) {
				this.rsData.MuteAllIns (false);
			}
		}

		private void Update ()
		{
			if (this.playerAnimator == null) {
				return; 
			}

			// While the player instrument is on and not in standby, a clip nearing its end
			// (normalizedTime above 0.99) is followed by another random play state; Play restarts
			// at time 0, so the check resets.
			if (this.rsData.insEnableStatus [RSInsType.player]) {
				if (!this.playerAnimator.GetCurrentAnimatorStateInfo (0).IsName ("standby")) {
					
					if (this.playerAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.99f) {
						PlayRecordingAnim ();
					}
				}
			}
		}

		private void InitSingingModel ()
		{
			// Uses the role's instrument when its id contains "singing"; otherwise it builds a
			// random id. For example, Range(1,4)=2 and Range(1,6)=4 give "singing_002_004", one of
			// 15 combinations.
			string instrumentId = this.gameGlobalData.getRoleData (this.curRoleId).instrumentId;

			curSingingId = "singing_001_001";

			if (instrumentId.Contains ("singing") == false) {
				this.curSingingId = "singing_00" + (UnityEngine.Random.Range (1, 4)) + "_00" + (UnityEngine.Random.Range (1, 6));
			} else {
				
				this.curSingingId = instrumentId;
			}

			string parentName = "SingingParent_" + this.curRoleId;
			var spObj = new GameObject (parentName);

			var loader = spObj.AddComponent<CocoDressItemLoader> ();
			// singingAnimator is assigned only inside this callback; each loaded object gets an
			// Animator (added if missing) and the singing controller, and the last object handled
			// is the one kept.
			loader.LoadItemDict (new List<string>(){ this.curSingingId }, f => {
				foreach (var gos in f.Values) {
					gos.ForEach (t => {
						this.singingAnimator = t.GetComponent<Animator> ();
						if (this.singingAnimator == null) {
							this.singingAnimator = t.AddComponent<Animator> ();
						}
						this.singingAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (this.rsData.singingAnimPath);
					});
				}
			});
			spObj.transform.SetParent (environmentParent.transform);
		}

		protected override void ProcessLocationShowEvent ()
		{
			base.ProcessLocationShowEvent ();

	
			// While another location is shown, the instruments are muted.
			if (this.rsData != null) {
				this.rsData.MuteAllIns (true);
			}
		}

		protected override void ProcessLocationCloseEvent ()
		{
			base.ProcessLocationCloseEvent ();

		
			// Unmutes only when no video is playing and effect audio is enabled.
			if (!GlobalData.isPlayingVideo && GlobalData.effectAudioOn && this.rsData != null) {
				this.rsData.MuteAllIns (false);
			}
		}
		#region Button Action

		protected override void OnButtonClickWithButtonName (CocoUINormalButton button, string pButtonName)
		{
			switch (pButtonName) {
			case "RecordStart":
				this.rsData.EnableRecording ();
				// A true value after the toggle means a take has just started; false means it has
				// just ended.
				if (this.rsData.enableRecording) {
					ButtonClickFlurry ("Video Started");
					CommonHandTip.hideComHandTipSignal.Dispatch (0);

					// On a first visit, the tip moves on to the piano button, whose case hides it.
					if (this.recordStateModel.GetSceneEnterNum (CocoSceneID.RecordingStudio) < 1) {
						CommonHandTip.showComHandTipSignal.Dispatch (0, false, new Vector3[1]{ this.rsData.allMusicUiDic [RSInsType.piano].transform.position });
					}
					this.recordingCoro = StartCoroutine (StartRecording ());
					this.redTipCoro = StartCoroutine (StartRedTipEffect ());
				} else {
					if (this.redTipCoro != null) {
						this.StopCoroutine (this.redTipCoro);
						this.redTip.SetActive (false);
					}

					// Short takes are discarded: a take started at 10.0 and stopped at 12.5 lasts
					// 2.5 seconds and is not saved.
					if (Time.time - startTime > 3) {
						ButtonClickFlurry ("Video Saved");

						this.gameGlobalData.curVideoScreenShot = this.screenshotTexture;
						this.curVideoData.sceneID = CocoSceneID.RecordingStudio;
						// The name joins the scene id's string form, "_" and the current number of
						// saved videos, for example suffix "_2" when two exist; the screenshot is
						// stored under the same name.
						this.curVideoData.videoName = this.curVideoData.sceneID.ToString () + "_" + this.videoStateModel.recordVideoList.Count;
						this.curVideoData.screenShotPath = this.curVideoData.videoName;
						this.curVideoData.dataTime = DateTime.Now.ToString ();
						this.curVideoData.totalTime = Time.time - startTime;
						this.curVideoData.roleId = this.curRoleId;
						this.curVideoData.instrumentId = this.curSingingId;
						this.curVideoData.allDressIdsList = new List<string> (this.curRoleEntity.Dress.GetAllDressIds ());

						// The same JSON is kept as the current video and appended to the saved
						// list.
						string curVideoDataJson = LitJson.JsonMapper.ToJson (this.curVideoData);
						this.gameGlobalData.curVideoJson = curVideoDataJson;
						this.videoStateModel.AddVideoByString (curVideoDataJson);

						this.videoStateModel.SaveTextureToPersistence (this.screenshotTexture, this.curVideoData.videoName);
						CocoMainController.ShowPopup ("CommonVideoSavedPopup", IModalMaskType.NonMasked, CocoAudioID.None);
					}
				}
				break;
			case "RecordPiano":
				ButtonClickFlurry ("Keyboard");
				SelectInsLoopMusic (RSInsType.piano);
				CommonHandTip.hideComHandTipSignal.Dispatch (0);
				break;
			case "RecordGuitar":
				ButtonClickFlurry ("Guitar");
				SelectInsLoopMusic (RSInsType.guitar);
				break;
			case "RecordTrumpet":
				ButtonClickFlurry ("Trumpet");
				SelectInsLoopMusic (RSInsType.trumpet);
				break;
			case "RecordDrums":
				ButtonClickFlurry ("Drums");
				SelectInsLoopMusic (RSInsType.drums);
				break;
			case "RecordPlayer":
				SelectInsLoopMusic (RSInsType.player);

				// The player toggle also drives animation: switched on, it starts a random play
				// state; switched off, it returns both animators to standby and logs that state.
				if (this.rsData.insEnableStatus [RSInsType.player]) {
					PlayRecordingAnim ();
				} else {
					AddAnimRecordingValue ("standby");
					PlayAnimByState ("standby");
				}
				break;
			
			case "RecordBgm":
				SelectInsLoopMusic (RSInsType.bgMusic);
				break;
			default:
				base.OnButtonClickWithButtonName (button, pButtonName);
				break;
			}




		}

		/// <summary>
		/// Flips one instrument, applies the new state to its loop and logs the instrument with its
		/// current clip index whether it was turned on or off.
		/// </summary>
		private void SelectInsLoopMusic (RSInsType pType)
		{
			HideInsHandTip ();
			this.rsData.insEnableStatus [pType] = !this.rsData.insEnableStatus [pType];
			this.rsData.EnableLoopMusic (pType, this.rsData.insEnableStatus [pType]);
			AddMusicRecordValue (pType, this.rsData.insClipIndex [pType]);
		}

		IEnumerator StartRecording ()
		{
			// Each take starts with fresh data; the screenshot is taken once, at a random moment
			// between 0.1 and 3 seconds.
			this.curVideoData = new RSVideoData ();
			this.startTime = Time.time;
			// SetAudiosPitchValue reads the slider itself, so this logs the current pitch as the
			// take's first entry.
			this.SetAudiosPitchValue (0);
			this.screenshotTexture = null;
			float pCaptureTime = UnityEngine.Random.Range (0.1f, 3f);
			float pTimeCount = Time.time + this.rsData.allMusicsLength;
			// Fill added per second: with a 20-second loop the ring grows by 0.05 per second and
			// is full when the time limit is reached.
			float pDeltaValue = 1 / this.rsData.allMusicsLength;
			this.recordingImage.fillAmount = 0;

			// Logs every instrument already on at take start so the recorded mix begins in the
			// same state.
			if (this.rsData.insEnableStatus [RSInsType.piano]) {
				AddMusicRecordValue (RSInsType.piano, this.rsData.insClipIndex [RSInsType.piano]);
			}
			if (this.rsData.insEnableStatus [RSInsType.guitar]) {
				AddMusicRecordValue (RSInsType.guitar, this.rsData.insClipIndex [RSInsType.guitar]);
			}
			if (this.rsData.insEnableStatus [RSInsType.trumpet]) {
				AddMusicRecordValue (RSInsType.trumpet, this.rsData.insClipIndex [RSInsType.trumpet]);
			}
			if (this.rsData.insEnableStatus [RSInsType.drums]) {
				AddMusicRecordValue (RSInsType.drums, this.rsData.insClipIndex [RSInsType.drums]);
			}
			if (this.rsData.insEnableStatus [RSInsType.bgMusic]) {
				AddMusicRecordValue (RSInsType.bgMusic, this.rsData.insClipIndex [RSInsType.bgMusic]);
			}
			if (this.rsData.insEnableStatus [RSInsType.player]) {
				AddMusicRecordValue (RSInsType.player, this.rsData.insClipIndex [RSInsType.player]);

				string pAnimName = this.singingAnimator.GetCurrentAnimatorClipInfo (0) [0].clip.name;
				// Modulo 1 keeps only the position within the current loop, for example 2.3
				// becomes 0.3.
				float pNormalizedTime = this.singingAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime % 1;
				AddAnimRecordingValue (pAnimName, pNormalizedTime);
			}

			this.curVideoData.audioStartTimeByPlayer = this.rsData.allMusicAudioDic [RSInsType.player].time;
			while (this.rsData.enableRecording) {
				yield return new WaitForEndOfFrame ();
				if (this.screenshotTexture == null) {

					if (Time.time - startTime > pCaptureTime) {
						screenshotTexture = this.videoStateModel.GetVideoScreenShot (Camera.main, this.musicCamera);
					}
				}
				// When the loop length has passed, pressing RecordStart is simulated; that turns
				// recording off and ends this loop at its next check.
				if (pTimeCount < Time.time && this.rsData.enableRecording) {
					OnButtonClickWithButtonName (null, "RecordStart");
				}
				this.recordingImage.fillAmount = Mathf.Clamp (this.recordingImage.fillAmount + Time.deltaTime * pDeltaValue, 0, 1);


			}
			this.recordingImage.fillAmount = 0;
		}

		private void AddAnimRecordingValue (string pValue, float pNormalizedTime = 0)
		{
			// Animation changes are logged only during a take; outside one this returns at once.
			if (!this.rsData.enableRecording) {
				return;
			}
			Debug.LogError ("DDDD " + pValue + " " + pNormalizedTime);
			RSInsOperateData func = new RSInsOperateData ();
			func.operationType = RSInsType.animState;
			func.operationTime = Time.time - startTime;
			func.animState = pValue;
			func.animTime = pNormalizedTime;
			this.curVideoData.insOperateRecordList.Add (func);
		}

		/// <summary>
		/// A pool drawn without replacement and refilled when empty, so each of the three play
		/// states appears once per round of three.
		/// </summary>
		List<string> randomAnimStates = new List<string> ();

		private void PlayRecordingAnim ()
		{
			if (this.randomAnimStates.Count < 1) {
				this.randomAnimStates = new List<string>(){ "play01", "play02", "play03" };
			}

			int pIndex = UnityEngine.Random.Range (0, this.randomAnimStates.Count);
			PlayAnimByState (this.randomAnimStates [pIndex]);
			AddAnimRecordingValue (this.randomAnimStates [pIndex]);
			this.randomAnimStates.RemoveAt (pIndex);
		}

		private void OnPitchSliderChanged (float pvalue)
		{
			ButtonClickFlurry ("Pitch changed");
			this.SetAudiosPitchValue (pvalue);
		}

		/// <summary>
		/// Logs and applies the slider's current value rather than the argument, during a take
		/// only.
		/// </summary>
		private void SetAudiosPitchValue (float pValue)
		{
			if (this.rsData.enableRecording) {
				RSInsOperateData func = new RSInsOperateData ();
				func.operationType = RSInsType.pitchSlider;
				func.operationTime = Time.time - startTime;
				func.pitchValue = this.rsData.pitchSlider.value;
				this.curVideoData.insOperateRecordList.Add (func);
			}

			rsData.SetPitchValue (this.rsData.pitchSlider.value);
		}

		private void AddMusicRecordValue (RSInsType pInsType, int pClipIndex)
		{
			if (this.rsData.enableRecording) {
				RSInsOperateData  func = new RSInsOperateData ();
				func.operationType = pInsType;
				func.operationTime = Time.time - startTime;
				func.clipIndex = pClipIndex;
				this.curVideoData.insOperateRecordList.Add (func);
			}
		}

		/// <summary>
		/// Stamps the incoming disk operation with the take-relative time before storing it.
		/// </summary>
		private void AddDiskRecordOperate (RSInsOperateData pData)
		{
			if (this.rsData.enableRecording) {
				pData.operationTime = Time.time - this.startTime;
				this.curVideoData.insOperateRecordList.Add (pData);
			}
		}

		/// <summary>
		/// Restarts all seven loops at the same moment on each repeat of the InvokeRepeating timer.
		/// </summary>
		private void PlayAllMusics ()
		{
			rsData.StartLoopMusic (RSInsType.piano);
			rsData.StartLoopMusic (RSInsType.guitar);
			rsData.StartLoopMusic (RSInsType.trumpet);
			rsData.StartLoopMusic (RSInsType.drums);
			rsData.StartLoopMusic (RSInsType.player);
			rsData.StartLoopMusic (RSInsType.bgMusic);
			rsData.StartLoopMusic (RSInsType.rightDisk);
		}

		/// <summary>
		/// Both animators jump to the same state at time 0, so the state must exist in both
		/// controllers and singingAnimator must already be loaded.
		/// </summary>
		private void PlayAnimByState (string pState, string pParaNam = "", float pParaValue = 0)
		{
			if (!string.IsNullOrEmpty (pParaNam)) {
				this.playerAnimator.SetFloat (pParaNam, pParaValue);
				this.singingAnimator.SetFloat (pParaNam, pParaValue);
			}
			this.playerAnimator.Play (pState, 0, 0f);
			this.singingAnimator.Play (pState, 0, 0f);
		}

		/// <summary>
		/// Renders the main camera and then the music camera into one 720x500 render texture, which
		/// stays active so ReadPixels copies the combined image; the render texture is released and
		/// destroyed afterwards.
		/// </summary>
		private void SetScreenShotTexture ()
		{
			int width = 720;
			int height = 500;
			RenderTexture cameraTargetTexture = new RenderTexture (width, height, 24);
			cameraTargetTexture.antiAliasing = 4;

			RenderTexture.active = cameraTargetTexture;
			Camera.main.targetTexture = cameraTargetTexture;
			Camera.main.Render ();
			Camera.main.targetTexture = null;

			this.musicCamera.targetTexture = cameraTargetTexture;
			this.musicCamera.Render ();
			this.musicCamera.targetTexture = null;

			this.screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
			screenshotTexture.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			screenshotTexture.Apply ();

			RenderTexture.active = null;
			cameraTargetTexture.Release ();
			GameObject.Destroy (cameraTargetTexture);
		}

		Coroutine redTipCoro;

		/// <summary>
		/// Blinks the red tip every 0.8 seconds until PlayEnd or the stop branch of RecordStart
		/// stops the coroutine.
		/// </summary>
		private IEnumerator StartRedTipEffect ()
		{
			this.redTip.SetActive (true);
			while (true) {
				yield return new WaitForSeconds (0.8f);
				this.redTip.SetActive (!this.redTip.activeSelf);
			}
		}

		Coroutine insTipCoro;

		private IEnumerator ShowInsHandTip ()
		{
			yield return new WaitForSeconds (5f);

			// Drums are not among the five candidates, since they start switched on.
			RSInsType[] pAllRandomTypes = new RSInsType[]{ RSInsType.player, RSInsType.bgMusic, RSInsType.piano, RSInsType.guitar, RSInsType.trumpet };
			var pPos = this.rsData.allMusicUiDic [pAllRandomTypes [UnityEngine.Random.Range (0, pAllRandomTypes.Length)]].transform.position;

			CommonHandTip.showComHandTipSignal.Dispatch (1, false, new Vector3[1]{ pPos });
		}

		private void HideInsHandTip ()
		{
			if (this.insTipCoro != null) {
				this.StopCoroutine (insTipCoro);
			}
			CommonHandTip.hideComHandTipSignal.Dispatch (1);
		}

		/// <summary>
		/// Sends one analytics event in which "Clicks" holds the given label.
		/// </summary>
		private void ButtonClickFlurry (string pInsName)
		{
			Dictionary<string, object> pValue = new Dictionary<string, object> ();
			pValue.Add ("Clicks", pInsName);
			ZenmeNia.CocoFlurry.LogEvent ("Recording_Studio_Clicks", pValue);
		}
		
		#endregion
	}
}

public class RecordingStudioSceneModule : CocoSceneModuleBase
{
	/// <summary>
	/// Each scene load gets a new RecordingStudioData, which initCharacter reads through curRsData.
	/// </summary>
	protected override void InitDatas ()
	{
		base.InitDatas ();

		var pCreateData = new RecordingStudioData ();
		RecordingStudioData.curRsData = pCreateData;
	}

	protected override void CleanDatas ()
	{
		// The static reference is cleared before base cleanup.
		RecordingStudioData.curRsData = null;

		base.CleanDatas ();
	}
}
