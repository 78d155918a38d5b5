/*
 * Holds the show's configuration and shared selection state. This covers stage design categories
 * with their child counts, name prefixes, model names and lock types, plus particle effect packs
 * and music tracks with durations. The constructor fills these tables and then resets the
 * selections, so every new instance starts with each selected category at 0. Instance lazily
 * creates one object on first access, and the views in these files receive one through injection.
 * ArrangeBearPosDict records bear placement, and its helpers find free bears or slots. The class
 * also resolves animator paths from an instrument id and spawns named particle effects.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;
using System;
using DG.Tweening;
namespace Game
{
	public enum ShowState
	{
		Non,
		Expla,
		Design,
		LuckBag,
		Game,
		Arrange,
		Video,
		Over
	}
	public enum StageDesignType
	{
		Background,//背景0
		Sound,//环绕物1
		Floor,//地板2
		Encore,//二次表演
		Light,//灯光
		Music//音乐
	}

	/// <summary>
	/// Configuration for one design category. In InitData, models and lockTypes hold childCount
	/// entries each, with models[i] listing the names for child i. Music is the exception: its
	/// models list stays null.
	/// </summary>
	public class StageDesignData
	{
		public StageDesignType type;
		public int childCount;
		public string childNamePrefix;
		public List<string[]> models;
		public bool isUpdateModel;
		public bool isFade;
		public CocoLockType[] lockTypes;
	}

	public class MusicData
	{
		public int index;
		public float duration;
		public string musicName;
	}
	public class GameShowData {
		private static GameShowData _this = null;
		public static GameShowData Instance
		{
			get
			{
				if (_this == null)
				{
					_this = new GameShowData ();
				}
				return _this;
			}
		}

		public ShowState state;
		public Dictionary<int, string[]> effectPackInfo;
		public Dictionary<string, string> effectPackBtnName;
		public List<MusicData> musicInfos;

		public Dictionary<StageDesignType, StageDesignData> stageDatas;

		public Dictionary<StageDesignType, List<GameObject>> curUseModels;//当前使用的model
		public Dictionary<StageDesignType, int> curSelectModels;//当前选择那些子模型
		public MusicData curSelectMusic;
		public bool isCanTouchUI = true;
		public GameShowVideoData videoData;
		public float playBeginTime;
		public int selectEffectIndex = -1;

		public readonly CocoLockType[] effectLockTypes = new CocoLockType[] {
			CocoLockType.Non,
			CocoLockType.RV,
			CocoLockType.RV,
			CocoLockType.IAP,
		};
		public readonly int PROGRESS_MAX = 2500;

		public GameShowData()
		{
			// InitData must run first; setDefaultSelect only fills selections and relies on
			// nothing else being set.
			InitData ();
			setDefaultSelect ();
		}
		void InitData()
		{
			curUseModels = new Dictionary<StageDesignType, List<GameObject>> ();
			stageDatas = new Dictionary<StageDesignType, StageDesignData> ();
			StageDesignData itemData = new StageDesignData ();
			itemData.type = StageDesignType.Background;
			itemData.childCount = 4;
			itemData.childNamePrefix = "back_00";
			itemData.isUpdateModel = true;
			itemData.isFade = true;
			itemData.lockTypes = new CocoLockType[]{
				CocoLockType.Non,
				CocoLockType.RV,
				CocoLockType.Non,
				CocoLockType.IAP
			};
			itemData.models = new List<string[]> ();
			itemData.models.Add (new string[]{ "stage_001_back" });
			itemData.models.Add (new string[]{ "stage_002_back" });
			// A child can have several models; this one adds a separate light model next to the
			// back.
			itemData.models.Add (new string[]{ "stage_003_back","stage_003_back_light"});
			itemData.models.Add (new string[]{ "stage_004_back" });
			stageDatas.Add (itemData.type, itemData);

			itemData = new StageDesignData ();
			itemData.type = StageDesignType.Sound;
			itemData.childCount = 4;
			itemData.childNamePrefix = "ornament_00";
			itemData.isUpdateModel = true;
			itemData.isFade = true;
			itemData.lockTypes = new CocoLockType[]{
				CocoLockType.Non,
				CocoLockType.RV,
				CocoLockType.Non,
				CocoLockType.IAP
			};
			itemData.models = new List<string[]> ();
			itemData.models.Add (new string[]{ "stage_001_ornament" });
			itemData.models.Add (new string[]{ "stage_002_ornament" });
			itemData.models.Add (new string[]{ "stage_003_ornament" });
			itemData.models.Add (new string[]{ "stage_004_ornament" });
			stageDatas.Add (itemData.type, itemData);

			itemData = new StageDesignData ();
			itemData.type = StageDesignType.Floor;
			itemData.childCount = 4;
			itemData.childNamePrefix = "ground_00";
			itemData.isUpdateModel = true;
			itemData.isFade = true;
			itemData.lockTypes = new CocoLockType[]{
				CocoLockType.Non,
				CocoLockType.RV,
				CocoLockType.Non,
				CocoLockType.IAP
			};
			itemData.models = new List<string[]> ();
			itemData.models.Add (new string[]{ "stage_001_ground" });
			itemData.models.Add (new string[]{ "stage_002_ground", "stage_002_ground_light" });
			itemData.models.Add (new string[]{ "stage_003_ground", "stage_003_ground_light" });
			itemData.models.Add (new string[]{ "stage_004_ground", "stage_004_ground_light"});
			stageDatas.Add (itemData.type, itemData);
			itemData = new StageDesignData ();
			itemData.type = StageDesignType.Light;
			itemData.childCount = 5;
			itemData.childNamePrefix = "light_00";
			// isFade is not set here, so Light keeps the default false, unlike the three
			// categories above.
			itemData.isUpdateModel = true;
			itemData.lockTypes = new CocoLockType[]{
				CocoLockType.Non,
				CocoLockType.RV,
				CocoLockType.Non,
				CocoLockType.IAP,
				CocoLockType.RV	
			};
			itemData.models = new List<string[]> ();
			// The first Light child has no model names at all.
			itemData.models.Add (new string[]{ });
			itemData.models.Add (new string[]{ "Light_scene_01" });
			itemData.models.Add (new string[]{ "Light_scene_02" });
			itemData.models.Add (new string[]{ "Light_scene_03"});
			itemData.models.Add (new string[]{ "Light_scene_04"});
			stageDatas.Add (itemData.type, itemData);
			itemData = new StageDesignData ();
			itemData.type = StageDesignType.Music;
			itemData.childCount = 5;
			itemData.childNamePrefix = "music_00";
			// Music builds no model list; its tracks are described by musicInfos below.
			itemData.isUpdateModel = false;
			itemData.lockTypes = new CocoLockType[]{
				CocoLockType.Non,
				CocoLockType.RV,
				CocoLockType.Non,
				CocoLockType.IAP,
				CocoLockType.RV	
			};
			stageDatas.Add (itemData.type, itemData);


			effectPackInfo = new Dictionary<int, string[]> ();
			effectPackBtnName = new Dictionary<string, string> ();

			// Packs are keyed 0 to 4. GameShowBtnEffect looks them up by its button index, and
			// GameShowEffectView uses key 3.
			effectPackInfo.Add(0, new string[]{"Particle_firework_01","Particle_block_001"});
			effectPackInfo.Add(1, new string[]{"Particle_seven_001","Particle_glowworm_01","Particle_somke_01"});
			effectPackInfo.Add(2, new string[]{"Particle_star_02"});
			effectPackInfo.Add(3, new string[]{"Particle_heart_01","Particle_heart_02"});
			effectPackInfo.Add(4, new string[]{"Particle_butterfly_01"});

			musicInfos = new List<MusicData> ();
			string[] names = new string[]{
				"show_1",
				"show_2",
				"show_3",
				"show_4",
				"show_5"
			};
			float[] durations = new float[]{
				57.292f,
				60.048f,
				47.784f,
				61.512f,
				53.928f
			};
			// names and durations are parallel arrays paired by position. For example, i = 2 gives
			// index 2, "show_3", 47.784.
			for (int i = 0; i < names.Length; i++)
			{
				var item = new MusicData ();
				item.index = i;
				item.musicName = names [i];
				item.duration = durations [i];
				musicInfos.Add (item);
			}

		}

		public void setDefaultSelect ()
		{
			// The dictionary is reused and cleared rather than replaced, so repeated calls don't
			// hit duplicate keys. Encore gets no entry, so looking it up would throw.
			if (curSelectModels == null)
			{
				curSelectModels = new Dictionary<StageDesignType, int> ();
			}
			else
			{
				curSelectModels.Clear ();
			}
			curSelectModels.Add (StageDesignType.Background, 0);
			curSelectModels.Add (StageDesignType.Sound, 0);
			curSelectModels.Add (StageDesignType.Floor, 0);
			curSelectModels.Add (StageDesignType.Light, 0);

			curSelectModels.Add (StageDesignType.Music, 0);

		}
		/// <summary>
		/// Returns "Animators/PlayerAnimator_" plus the first of the five instrument names that
		/// pInsId contains, or the literal "Null" when none match. For example, "bear_guitar_2"
		/// gives "Animators/PlayerAnimator_guitar". Matching is case-sensitive, and the array order
		/// decides which name wins when an id contains two of them.
		/// </summary>
		public string GetPlayerAnimControllerByInsId(string pInsId)
		{
			string timelineName = "Null";
			string[] animControllers = new string[]{ "drums","guitar","piano","singing","trumpet" };

			for(int i = 0; i < animControllers.Length;i++)
			{
				if (pInsId.Contains (animControllers [i]))
				{
					timelineName = "Animators/PlayerAnimator_" + animControllers [i];
					break;
				}
			}	

			return timelineName;
		}
		/// <summary>
		/// Uses the same matching as GetPlayerAnimControllerByInsId but returns the
		/// "Animators/InstrumentAnimator_" path.
		/// </summary>
		public string GetInsAnimControllerByInsId(string pInsId)
		{
			string timelineName = "Null";
			string[] animControllers = new string[]{ "drums","guitar","piano","singing","trumpet" };

			for(int i = 0; i < animControllers.Length;i++)
			{
				if (pInsId.Contains (animControllers [i]))
				{
					timelineName = "Animators/InstrumentAnimator_" + animControllers [i];
					break;
				}
			}	

			return timelineName;
		}
		/// <summary>
		/// Creates "Effect/" plus the name under the parent using local placement and attaches a
		/// GameShowParticleView. If the root has an Animation, its clip length becomes the view's
		/// delayTime. Returns the first ParticleSystem in the hierarchy, which callers use for its
		/// duration, or null if there is none.
		/// </summary>
		public ParticleSystem playStageParticle(string effectName, GameObject effectParent)
		{
			var itemP = CocoLoad.InstantiateOrCreate ("Effect/" + effectName, effectParent.transform, CocoLoad.TransStayOption.Local);
			var p = itemP.AddComponent<GameShowParticleView>();
			var animation = itemP.GetComponent<Animation> ();
			if (animation != null)
			{
				p.delayTime = animation.clip.length;
			}
			return itemP.GetComponentInChildren<ParticleSystem>();	
		}

		/// <summary>
		/// Keys are bear indexes and values are slot indexes, with -1 meaning the bear is currently
		/// unplaced.
		/// </summary>
		public Dictionary<int, int> ArrangeBearPosDict = new Dictionary<int, int>();

		/// <summary>
		/// Starts from candidates 0 to 4. In bear mode it removes every bear whose slot isn't -1;
		/// in slot mode it removes every slot value in use. It returns the lowest remaining
		/// candidate, or -1 if none is left. For example, {0:3, 1:-1, 2:0} gives 1 in bear mode and
		/// 1 in slot mode.
		/// </summary>
		public int getEmptyBearOrPosIndex(bool isBear)
		{
			int index = -1;
			var indexList = new List<int> (){0,1,2,3,4};
			ICollection<int> values;
			if (isBear)
			{
				values = ArrangeBearPosDict.Keys;
			}
			else
			{
				values = ArrangeBearPosDict.Values;
			}
			foreach (var value in values)
			{
				if (isBear)
				{
					if (ArrangeBearPosDict [value] != -1)
					{
						indexList.Remove (value);
					}
				}
				else
				{
					indexList.Remove (value);
				}
			}
			if (indexList.Count > 0)
			{
				index = indexList [0];
			}
			return index;
		}
		/// <summary>
		/// Returns the first bear whose slot equals posIndex, or -1 if none does. Passing -1
		/// returns some unplaced bear, and which one depends on the dictionary's enumeration order.
		/// </summary>
		public int getBearIndexByPosIndex(int posIndex)
		{
			foreach (var keyValue in ArrangeBearPosDict)
			{
				if (keyValue.Value == posIndex)
				{
					return keyValue.Key;
				}
			}
			return -1;
		}
	}
}
