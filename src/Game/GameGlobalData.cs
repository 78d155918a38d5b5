/*
 * Holds game-wide state, built once through its constructor and read by views such as the show
 * video player. Init takes the record and sound models from the root container and then seeds or
 * loads role data, so anything it reads must exist before construction. Role data lives both in an
 * in-memory dictionary and as JSON strings in the record model, and UpdateRoleData keeps the two
 * in step. It also maps scenes to store items for lock checks, and crops RawImage UVs to fill
 * their rect. It exposes signals for video popups, and properties that mute or unmute the sound
 * manager's music and effect layers.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using CocoPlay;
using TabTale;
using LitJson;
using System.Collections.Generic;

namespace Game
{
	public class GameGlobalData : CocoGlobalData
	{
		/// <summary>
		/// Reset by ClearRvRelease to 1 in the Coloring scene and 2 in any other scene.
		/// </summary>
		public int curRvWatchNum = 1;
		/// <summary>
		/// Keyed by roleId; filled by InitPlayer and replaced in place by UpdateRoleData.
		/// </summary>
		private Dictionary<string,CocoRoleData> allRoleDataDic=new Dictionary<string, CocoRoleData>();
		public Signal signalVideoPopupClose=new Signal();
		public Signal<bool> enableGrumpyMorphSignal=new Signal<bool>();
		public Signal<string,bool> enableRoleAudioByIdSignal=new Signal<string, bool> ();
		public int mapTrumpetEnableNum=2;
		public static Signal<ApplicationLocation> LocationClosedSignal = new Signal<ApplicationLocation>();
		public static bool isOpenShowPopup = false;

		public GameGlobalData ()
		{
			// Init runs inside the constructor, before any [Inject] property is set, so it may
			// only use instances taken from CocoRoot and not StoreControl or the injected signals.
			Init ();
		}

		[Inject] public CocoStoreControl StoreControl { get; set; }
		[Inject] public UpdateRvStatusSignal refreshRvSignal{ get; set; }
		private GameRecordStateModel recordStateModel;
		private Dictionary<CocoSceneID,CocoStoreID> m_SceneStoreData;

		/// <summary>
		/// Scenes missing from this map fall back to AllItems in GetSceneStoreID.
		/// </summary>
		private void InitStoreData()
		{
			m_SceneStoreData = new Dictionary<CocoSceneID, CocoStoreID>();
			m_SceneStoreData.Add(CocoSceneID.Learn, CocoStoreID.Learn);
			m_SceneStoreData.Add(CocoSceneID.FixInstrument, CocoStoreID.FixIns);
			m_SceneStoreData.Add(CocoSceneID.Bath, CocoStoreID.Bath);
			m_SceneStoreData.Add(CocoSceneID.Photo, CocoStoreID.CoverShoot);
			m_SceneStoreData.Add(CocoSceneID.Show, CocoStoreID.UltimateDance);
		}

		public CocoStoreID GetSceneStoreID(CocoSceneID sceneID)
		{
			if(m_SceneStoreData.ContainsKey(sceneID))
				return m_SceneStoreData[sceneID];
			else
				return CocoStoreID.AllItems;
		}
		/// <summary>
		/// Scenes not listed in the switch, and the Show scene, are never locked; the four listed
		/// paid scenes are locked until their store item is purchased.
		/// </summary>
		public bool IsSceneLock(CocoSceneID pSceneID)
		{
			bool pReturn = false;
			switch (pSceneID)
			{
			case CocoSceneID.Learn:
				pReturn=!IsPurchased(CocoStoreID.Learn);
				break;
			case CocoSceneID.FixInstrument:
				pReturn = !IsPurchased(CocoStoreID.FixIns);
				break;
			case CocoSceneID.Bath:
				pReturn = !IsPurchased(CocoStoreID.Bath);
				break;
			case CocoSceneID.Photo:
				pReturn = !IsPurchased(CocoStoreID.CoverShoot);
				break;
			case CocoSceneID.Show:
				pReturn = false;
				break;
			}
			return pReturn;
		}

		public bool IsPurchased(CocoStoreID storeID)
		{
			// Depends on StoreControl having been injected; calling this before injection
			// dereferences null.
			return StoreControl.IsPurchased(storeID);
		}

		public System.TimeSpan dailyRemaining {
			get {
				// Negative once nextDailyTime has passed, so callers see an overdue time as a
				// negative span.
				return recordStateModel.nextDailyTime - System.DateTime.Now;
			}
		}

		/// <summary>
		/// Starts a new six-hour cycle: the next daily time is now plus 6 hours, and the invitation
		/// count and scene-entered flag both start over.
		/// </summary>
		public void SetNextDailyTime()
		{
			this.insSceneEntered = false;
			recordStateModel.nextDailyTime = System.DateTime.Now.AddHours(6);
			recordStateModel.invitationNum = 0;
		}


		public bool showCompleted{ get; set; }

		public override void ClearRvRelease()
		{
			// The watch count is set before the base release runs and before listeners of
			// refreshRvSignal receive the dispatch, so they read the new value.
			curRvWatchNum = CurSceneID == CocoSceneID.Coloring ? 1:2;
			CocoRoot.GetInstance<CommonRvStateModel>().ClearTempUnlockFlags();
			CocoRoot.GetInstance<CocoDressStateModel>().ClearTempUnlockFlags();
			refreshRvSignal.Dispatch();
			base.ClearRvRelease();
		}

		public const string Cheer="Cheer";
		public const string Funshine="Funshine";
		public const string Grumpy="Grumpy";
		public const string Harmoney="Harmoney";
		public const string Share="Share";
		public const string inScene = "inScene";
		public const string genericLocation="genericLocation";

		private void Init ()
		{
			// recordStateModel must be assigned first, because InitPlayer reads curRoleId and
			// roleDataDic from it.
			this.recordStateModel = CocoRoot.GetInstance<GameRecordStateModel>();
			this.soundManager = CocoRoot.GetInstance<SoundManager>();

			InitPlayer ();
			InitStoreData();
			InitInstrumentsData ();
		}


		private void InitPlayer()
		{
			allRoleDataDic=new Dictionary<string, CocoRoleData> ();
			// An empty saved current role means first launch. Five default roles are created with
			// their default and current instruments, each is stored as JSON, and Harmoney becomes
			// the current role.
			if (string.IsNullOrEmpty(recordStateModel.curRoleId)) {
				var data = new CocoRoleData ();
				data.roleId = Cheer;
				data.roleName = Cheer;
				data.defaultInstd = "guitar_001_001";
				data.instrumentId = "guitar_001_001";

				allRoleDataDic.Add (data.roleId, data);
				recordStateModel.UpdateRoleData (data.roleId, JsonMapper.ToJson (data));

				 data = new CocoRoleData ();
				data.roleId = Harmoney;
				data.roleName = Harmoney;
				data.defaultInstd = "singing_001_001";
				data.instrumentId = "singing_001_001";

				allRoleDataDic.Add (data.roleId, data);
				recordStateModel.UpdateRoleData (data.roleId, JsonMapper.ToJson (data));


				data = new CocoRoleData ();
				data.roleId = Grumpy;
				data.roleName = Grumpy;
				data.defaultInstd = "trumpet_001_001";
				data.instrumentId = "trumpet_001_001";

				allRoleDataDic.Add (data.roleId, data);
				recordStateModel.UpdateRoleData (data.roleId, JsonMapper.ToJson (data));


				data = new CocoRoleData ();
				data.roleId = Funshine;
				data.roleName = Funshine;
				data.defaultInstd ="piano_001_001";
				data.instrumentId ="piano_001_001";

				allRoleDataDic.Add (data.roleId, data);
				recordStateModel.UpdateRoleData (data.roleId, JsonMapper.ToJson (data));


				data = new CocoRoleData ();
				data.roleId = Share;
				data.roleName = Share;
				data.defaultInstd = "drums_001_001";
				data.instrumentId = "drums_001_001";

				allRoleDataDic.Add (data.roleId, data);
				recordStateModel.UpdateRoleData (data.roleId, JsonMapper.ToJson (data));
				recordStateModel.curRoleId = Harmoney;

			} else {
				// Later launches rebuild the dictionary from the stored JSON values; Add throws if
				// two stored entries share a roleId.
				var ids = recordStateModel.roleDataDic.Values;
				foreach (var ai in ids) {
					var d = JsonMapper.ToObject<CocoRoleData> (ai);
				allRoleDataDic.Add (d.roleId, d);
				}
			}
		}

		public Dictionary<string,CocoRoleData> getAllRoleDataDic
		{
			get{ return allRoleDataDic; }
		}

		/// <summary>
		/// Reads and writes go straight to the record model, so the current role is stored there
		/// and not in this class.
		/// </summary>
		public string curRoleId {
			get { return recordStateModel.curRoleId; }
			set{ recordStateModel.curRoleId = value; }
		}

		public CocoRoleData curRoleData { 
			get{ return getRoleData (curRoleId); }
		}

		public CocoRoleData getRoleData(string pRoleId)
		{
			// An unknown id returns a new CocoRoleData with its field defaults. That object is not
			// added to the dictionary, so edits to it are lost unless passed to UpdateRoleData.
			if (allRoleDataDic.ContainsKey (pRoleId)) {
				return allRoleDataDic [pRoleId];
			} else {
				return new CocoRoleData ();
			}
		}

		public void UpdateRoleData(CocoRoleData pRoleData)
		{
			// An empty roleId is logged and ignored, so neither the dictionary nor the stored JSON
			// changes.
			if (string.IsNullOrEmpty (pRoleData.roleId)) {
				Debug.LogError ("UpdateRoleData Role Id Empty");
				return;
			}
			allRoleDataDic [pRoleData.roleId] = pRoleData;
			recordStateModel.UpdateRoleData (pRoleData.roleId, JsonMapper.ToJson (pRoleData));
		}


		public string curVideoJson{ get; set; }
		public Texture2D curVideoScreenShot{ get; set; }
		public RawImage curVideoRawImage{ get; set; }
		public RawImage curVideoRawImageUI{ get; set; }

		public void EnableVideoPopup(bool pEnable)
		{
			if (curVideoRawImage == null)
				return;
			// GetComponentInParent also checks the RawImage's own object, so the nearest
			// CanvasGroup from it upward is shown (alpha 1) or hidden (alpha 0).
			curVideoRawImage.GetComponentInParent<CanvasGroup>().alpha = (pEnable) ? 1 : 0;
		}

		public void EnableVideoPopupLoading(bool pEnable)
		{
			if (curVideoRawImage == null)
				return;
			// Toggles the loading indicator by scaling the RawImage's second child to one or zero;
			// the RawImage needs at least two children.
			curVideoRawImage.transform.GetChild(1).transform.localScale = (pEnable) ? Vector3.one : Vector3.zero  ;
		}

		public void SetRawImageAdjustUV(RawImage pRawImage)
		{
			// A RawImage with no texture is logged and left unchanged, because the crop needs the
			// texture's pixel size.
			if(pRawImage.texture==null)
			{
				Debug.LogError("SetRawImageAdjustUV Null "+pRawImage.name);
				return;
			}
			RectTransform rt = pRawImage.GetComponent<RectTransform>();
			Vector2 textureSize=new Vector2(pRawImage.texture.width,pRawImage.texture.height);
			Vector2 size=new Vector2(rt.GetWidth(),rt.GetHeight());
			pRawImage.uvRect=GetRawImageAdjustUv(textureSize,size);

		}

		//根据rawimage的size和图片skale计算UV
		public Rect GetRawImageAdjustUv(Vector2 pTextureSize, Vector2 pSize)
		{
			// The texture counts as landscape here when it is relatively taller than the rect. In
			// that case the full width is kept and the top and bottom are cropped; otherwise the
			// full height is kept and the sides are cropped. Example: a 1000x1000 texture in a
			// 400x200 rect scales to 400 high, giving height 200/400 = 0.5 and y = 0.25, so the
			// middle half is shown. A 2000x1000 texture in a 200x200 rect scales to 400 wide,
			// giving width 0.5 and x = 0.25.
			var landscape = (pTextureSize.y / pTextureSize.x) > (pSize.y / pSize.x);
			Rect pResult = new Rect(0,0,1,1);
			if (landscape)
			{
				float pImageNewHeight = (pSize.x / pTextureSize.x) * (pTextureSize.y);
				pResult.height = (pSize.y / pImageNewHeight);
				pResult.y = (Mathf.Abs(1 - pResult.height) / 2);
			}
			else
			{
				float pImageNewWidth = (pSize.y / pTextureSize.y) * (pTextureSize.x);
				pResult.width = (pSize.x / pImageNewWidth);
				pResult.x = (Mathf.Abs(1 - pResult.width) / 2);
			}
			return pResult;
		}

		void InitInstrumentsData()
		{

		}

		[Inject] public IRateUsService rateUsService{ get; set; }
		public bool ShowRateUs()
		{
			// Casts to the concrete service to read NeverShow; when it is set, no popup opens and
			// false is returned.
			var pService= (RateUsService)rateUsService;
			if (pService.NeverShow)
				return false;
			CocoMainController.ShowPopup("Panel_RateUSPop",IModalMaskType.NonMasked,CocoAudioID.None);
			return true;
		}


		public int curAlbumImageIndex { get; set; }
		public bool IsDebugMode { get { return false; } }
		public bool insSceneEntered{get;set;}

		private SoundManager soundManager { get; set; }

		/// <summary>
		/// True while the sound manager's Music layer is unmuted; setting it mutes or unmutes that
		/// layer.
		/// </summary>
		public bool bgMusicOn
		{
			get { return !soundManager.IsLayerMuted(SoundLayer.Music); }
			set 
			{
				if (value)
				{
					soundManager.UnMuteSoundLayer(SoundLayer.Music);
				}
				else
				{
					soundManager.MuteSoundLayer(SoundLayer.Music);
				}
			}
		}
		/// <summary>
		/// Same as bgMusicOn, but for the Main layer used for effects.
		/// </summary>
		public bool effectAudioOn
		{
			get { return !soundManager.IsLayerMuted(SoundLayer.Main); }
			set 
			{
				if (value)
				{
					soundManager.UnMuteSoundLayer(SoundLayer.Main);
				}
				else
				{
					soundManager.MuteSoundLayer(SoundLayer.Main);
				}
			}
		}

		/// <summary>
		/// Plain flags that nothing here ties to the sound manager, unlike bgMusicOn and
		/// effectAudioOn.
		/// </summary>
		public bool bgMusicMuted{ get; set; }
		public bool effectAudioMuted{ get; set; }

		public bool inviteInsPopupOkClicked { get; set; }
		public bool isPlayingVideo{ get; set; }
	}

	public class CocoRoleData
	{
		/// <summary>
		/// These field defaults are what getRoleData returns for an unknown id, and what JSON
		/// fields absent from stored data fall back to.
		/// </summary>
		public string roleId = "Cheer";
		public string roleName = "Cheer";
		public string defaultInstd = "guitar_001_001";
		public string instrumentId = "guitar_001_001";
	}
}
