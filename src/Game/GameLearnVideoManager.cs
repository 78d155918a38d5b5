/*
 * Replays a recorded learning session of a song, either full screen or drawn into a popup's
 * texture when globalData.curVideoRawImage is set. On start it parses globalData.curVideoJson,
 * writes the parsed record back into the matching entry of the recorded video list, and loads the
 * song and its background music. From then on Update measures time from learnData.beginTime. It
 * dispatches recorded operations when they come due and spawns notes slightly ahead of their time.
 * Key effect signals add score and spawn effect items. OnClosePopup clears the shared learn data
 * and destroys the view; it runs from the close button, the popup-close signal or the end of the
 * song.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Game;

namespace Game
{
	public class GameLearnVideoManager : TabTale.GameView, TabTale.IBackButtonListener
	{
		[UnityEngine.SerializeField]
		private GameObject NoteParent;
		[UnityEngine.SerializeField]
		private GameObject Camera_UI;
		[UnityEngine.SerializeField]
		private Camera UICamera;
		/// <summary>
		/// Copy of the song's notes, consumed from the front by Update; only the head is compared
		/// with the clock, so notes are expected in ascending time order.
		/// </summary>
		private List<MusicNote> notelist;
		private bool isPlaySong = false;

		public GameObject btnPause;
		public GameObject btnPlay;
		public GameObject btnReturn;

		public CocoUIProgressView progress;
		private float curScore;
		
		private GameLearnVideoData videoData;

		[Inject]
		public GameLearnNoteTipSignal noteTipSignal { get; set; }

		[Inject]
		public GameLearnKeyEffectSignal keyEffectSignal { get; set; }
		
		[Inject]
		public GameLearnVideoOperateSignal operateSignal { get; set; }

		[Inject]
		public GameLearnData learnData { get; set; }
		[Inject]
		public GameGlobalData globalData { get; set; }

		[Inject]
		public ZenmeNia.CocoUIButtonClickSignal buttonClickSignal { get; set; }
		[Inject]
		public TabTale.IBackButtonService backButtonService{ get; set; }
		[Inject]
		public CommonVideoStateModel videoStateModel{ get; set; }
		
		protected override void AddListeners()
		{
			base.AddListeners();
			keyEffectSignal.AddListener(OnKeyEffectHandler);
			buttonClickSignal.AddListener(OnButtonClick);

			globalData.signalVideoPopupClose.AddListener(OnClosePopup);
		}
		
		protected override void RemoveListeners()
		{
			base.RemoveListeners();

			keyEffectSignal.RemoveListener(OnKeyEffectHandler);
			buttonClickSignal.RemoveListener(OnButtonClick);

			globalData.signalVideoPopupClose.RemoveListener(OnClosePopup);
		}
		
		protected override void Start()
		{
			base.Start();	
			learnData.isPlayVideo = true;

			// A raw image means popup mode: pause and return buttons are hidden, the back button
			// is ignored, and the UI camera renders into that image's texture.
			isPopupFrame = globalData.curVideoRawImage != null;

			btnPlay.SetActive(false);
			btnPause.SetActive( ! isPopupFrame);
			btnReturn.SetActive( ! isPopupFrame);

			SubscribeToBackButtonEvent();

			StartCoroutine(OnStartGame());
		}

		private bool isPopupFrame = false;

		private IEnumerator OnStartGame()
		{
			yield return new WaitForEndOfFrame();

			if(string.IsNullOrEmpty(globalData.curVideoJson))
			{
				Debug.LogError("globalData.curVideoJson empty ");
				yield break;
			}

			videoData = LitJson.JsonMapper.ToObject<GameLearnVideoData>(globalData.curVideoJson);

			// Only a full-screen viewing clears isNew; a popup viewing writes the record back
			// unchanged.
			if( ! isPopupFrame)
			{
				videoData.isNew = false;
			}

			// Each stored entry is JSON parsed until its videoName matches; the first match is
			// replaced by the reserialized record, and with no match nothing is written.
			for(int i = 0; i < videoStateModel.recordVideoList.Count; i++)
			{
				string str = videoStateModel.recordVideoList[i];
				CommonVideoData data2 = LitJson.JsonMapper.ToObject<CommonVideoData>(str);
				string str2 = data2.videoName;
				
				if (videoData.videoName == str2)
				{
					videoStateModel.SetVideoByIndex(i, LitJson.JsonMapper.ToJson(videoData));
					break;
				}
			}
			curScore = 0;

			Song s = learnData.getSongByType(videoData.type);
			learnData.curSong = s;
			progress.Reset();

			// Zero point of the timeline that Update uses for both operation records and note
			// spawning.
			learnData.beginTime = Time.time;
			Debug.LogError("play song : " + s.midi);
				
			notelist = new List<MusicNote>();
			notelist.AddRange(s.noteList);

			ZenmeNia.CocoAudio.PlayOnTarget(gameObject, s.backgroundMusic,false);
			isPlaySong = true;
			
			// World space in popup mode lets UICamera draw the canvas into the render texture;
			// full screen uses screen space with the camera.
			transform.GetComponentInChildren <UnityEngine.UI.CanvasScaler>().GetComponent<Canvas>().renderMode =
				isPopupFrame ? RenderMode.WorldSpace : RenderMode.ScreenSpaceCamera;

			yield return new WaitForEndOfFrame();

			if(isPopupFrame)
			{
				UICamera.targetTexture = (RenderTexture)globalData.curVideoRawImage.texture;
				// In popup mode the camera only feeds the texture; full screen it gets depth 95 so
				// it draws after cameras with lower depth.
				UICamera.depth = -1;
			}else{
				UICamera.depth = 95;
			}
		}


		/// <summary>
		/// Perfect, Cool and Good add the song's matching score and any other effect adds 0;
		/// progress shows curScore / 100, so with a scorePerfect of 5, twenty Perfects reach 1.
		/// </summary>
		private void OnKeyEffectHandler(NoteKey key,KeyEffect effect,float y)
		{
			Song s = learnData.curSong;
			
			float scroe = 0;
			if(effect == KeyEffect.Perfect)
			{
				scroe = s.scorePerfect;
			}
			else if(effect == KeyEffect.Cool)
			{
				scroe = s.scoreCool;
			}
			else if(effect == KeyEffect.Good)
			{
				scroe = s.scoreGood;
			}
			curScore += scroe;
			progress.SetValue(curScore / 100f);
			
			GameObject obj = ZenmeNia.CocoLoad.Instantiate("KeyEffectItem",NoteParent.transform,ZenmeNia.CocoLoad.TransStayOption.Non);
			GameLearnKeyEffectItemView item = obj.GetComponent<GameLearnKeyEffectItemView>();
			// The item is spawned under NoteParent and is given the progress bar's world position
			// along with the key, effect and height.
			item.SetData(key,effect,y,progress.transform.position);
		}
		
		private void OnButtonClick(ZenmeNia.CocoUINormalButton pButton)
		{
			// Only buttons identified by key string are handled here; ID-based buttons are
			// ignored.
			if (!pButton.UseButtonID)
			{
				switch (pButton.ButtonKey)
				{
				case "btnLearnPause":
					setIsPause(true);
					break;
				case "btnLearnPlay":
					setIsPause(false);
					break;
				case "btnLearnVideoClose":
					OnClosePopup();
					break;
				}
			}
		}

		private void Update()
		{
			if(videoData == null)
			{
				return;
			}

			float curTime = Time.time - learnData.beginTime;

			// Runs before the isPlaySong check, so recorded operations keep firing after the last
			// note until the view closes; at most one record is dispatched per frame.
			if(videoData.operateRecordList != null && videoData.operateRecordList.Count > 0)
			{
				LearnVideoOperateData operateData = videoData.operateRecordList[0];

				if(operateData.time <= curTime)
				{
					videoData.operateRecordList.RemoveAt(0);
					operateSignal.Dispatch(operateData);
				}
			}
			if(!isPlaySong)
			{
				return;
			}
			if(notelist.Count > 0)
			{
				MusicNote n = notelist[0];
				Song s = learnData.curSong;
				// A note is spawned noteLineTime seconds before its time, e.g. a note at 5 s with
				// noteLineTime 2 appears once 3 s have passed; one note per frame at most.
				if(n.time <= curTime + s.noteLineTime)
				{
					notelist.RemoveAt(0);
					CreateNote(n);
				}
			}else{
				// Clearing isPlaySong first keeps the end coroutine from starting again on later
				// frames.
				isPlaySong = false;
				
				StartCoroutine(OnPlayEndGame());
			}
		}

		private IEnumerator OnPlayEndGame()
		{
			Song s = learnData.curSong;
			// Waits noteLiveTime plus 1.5 s after the last note is spawned before closing.
			yield return new WaitForSeconds(s.noteLiveTime + 1.5f);
			OnClosePopup();
		}

		private void CreateNote(MusicNote m_note)
		{
			GameObject obj = ZenmeNia.CocoLoad.Instantiate("NoteItem",NoteParent.transform,ZenmeNia.CocoLoad.TransStayOption.Non);
			GameLearnNoteItemView item = obj.GetComponent<GameLearnNoteItemView>();
			item.SetData(m_note);
			// Every note is registered by key and appended to noteTiplist; only a note arriving
			// while that list is empty triggers the tip signal for its key.
			learnData.AddNotebyKey(m_note.key,obj);
			if(learnData.noteTiplist.Count == 0)
			{
				noteTipSignal.Dispatch(m_note.key,true);
			}
			learnData.noteTiplist.Add(obj);
		}

		private void setIsPause(bool pause)
		{
			// Repeating the current state is ignored, so audio and game pause or resume once per
			// change.
			if(mCurrentPause == pause)
			{
				return;
			}

			mCurrentPause = pause;

			if(pause)
			{
				ZenmeNia.CocoAudio.PauseOnTarget(gameObject,true);
				ZenmeNia.CocoMainController.Instance.PauseGame();
			}
			else
			{
				ZenmeNia.CocoAudio.PauseOnTarget(gameObject,false);
				ZenmeNia.CocoMainController.Instance.ResumeGame();
			}
			btnPlay.SetActive(pause);
			btnPause.SetActive(!pause);
		}
		
		private bool mCurrentPause = false;

		private void OnClosePopup()
		{
			//隐藏弹出框
			if(isPopupFrame)
			{
				globalData.EnableVideoPopup(false);
			}

			// Resumes the game if closing while paused, so the global pause is not left in place
			// after this view is gone.
			if(mCurrentPause == true)
			{
				ZenmeNia.CocoMainController.Instance.ResumeGame();
			}
			
			if(learnData.curSong != null)
			{
				ZenmeNia.CocoAudio.StopOnTarget(gameObject);
			}

			UnSubscribeFromBackButtonEvent();
			
			globalData.curVideoJson = null;
			
			learnData.noteTiplist.Clear();
			learnData.screenShotTexture = null;
			learnData.videoData = null;
			
			NoteParent = null;
			Camera_UI = null;
			btnPause = null;
			btnPlay = null;
			progress = null;
			videoData = null;

			learnData.isPlayVideo = false;
			// Destroys the parent when there is one, so the whole popup hierarchy goes away rather
			// than only this object.
			if(transform.parent != null)
			{
				GameObject.Destroy(transform.parent.gameObject);
			}
			else
			{
				GameObject.Destroy(gameObject);
			}
			Resources.UnloadUnusedAssets();
		}



	#region Back Button

		public void SubscribeToBackButtonEvent()
		{
			backButtonService.AddListener(this);
		}

		public void UnSubscribeFromBackButtonEvent()
		{
			backButtonService.RemoveListener(this);
		}

		public bool HandleBackButtonPress()
		{
			// Returning false leaves the press unhandled in popup mode; full screen it toggles
			// pause and consumes it.
			if(isPopupFrame)
			{
				return false;
			}
			setIsPause(!mCurrentPause);
			return true;
		}

	#endregion
	}
}
