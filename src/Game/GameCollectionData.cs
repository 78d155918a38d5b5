/*
 * Builds the collectible bear entries from fixed tables, keeps their owned counts in step with a
 * saved CollectionRecordData, and spawns posed bear figures. InitData reads the record under
 * KEY_COLLECTION and copies each recordList count into the matching CollectItemData.
 * SetCollectionCount writes both the item and the record, saves, and logs analytics events; the
 * count queries read only recordList. The CreateBear overload that takes a collider flag builds a
 * role entity and then calls the other overload, which relies on the tmphead object the first one
 * adds for Grumpy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TallenorPlay;
using LitJson;

namespace Game
{
	/// <summary>
	/// Holds the fifteen bear figurines and how many of each the player owns. The first access to
	/// Instance loads the saved record, so a GameRecordStateModel must already be available from
	/// TallenorRoot.
	/// </summary>
	public class GameCollectionData
	{
		public const string KEY_COLLECTION="record_key_collection_bears";
		
		public CollectionRecordData recordData;
		
		public readonly int MAX_BEAR_COUNT = 15;
		public BearStatus bearStatus;

		public strange.extensions.signal.impl.Signal<int> SignalGetADBear =new strange.extensions.signal.impl.Signal<int>();

		public strange.extensions.signal.impl.Signal hideBearSignal =new strange.extensions.signal.impl.Signal();
		
		public List<CollectItemData> collectItems;
		
		public Dictionary<Transform, int> allBears = new Dictionary<Transform, int>();
		
		public TallenorRoleEntity[] bearRoles;
		
		public GameCollectionData()
		{
			InitData();
		}
		
		private static GameCollectionData _instance = null;
		
		public static GameCollectionData Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameCollectionData();
				}
				return _instance;
			}
		}
		
		private void InitData()
		{
			// The record is read only here; after this, changes reach storage through
			// recordData.Save rather than by reloading.
			GameRecordStateModel stateModel =TallenorRoot.GetInstance<GameRecordStateModel>();
			
			if(stateModel.HasKey(KEY_COLLECTION))
			{
				string val=stateModel.GetString(KEY_COLLECTION);
				// Saved JSON is mapped back onto a new CollectionRecordData, so fields written by
				// Save come back here.
				recordData=JsonMapper.ToObject<CollectionRecordData>(val);
			}
			else
			{
				recordData =new CollectionRecordData();
			}

			string[] nameArr = new string[] {"Cheer", "Funshine", "Grumpy", "Harmoney", "Share"};

			int[] poseIndexArray = new int[] { 6, 5, 4, 10, 11, 15, 1, 2, 3, 7, 9, 8, 12, 14, 13 };

			Vector3[] endPosArr = new Vector3[]
			{
				new Vector3(0.12f , 0.0844f, 0.101f),
				new Vector3(0.1296f , 0.0117f, 0.0798f),
				new Vector3(0.1332f , -0.0656f, 0.0536f),
				new Vector3(0.0688f , 0.0875f, 0.0454f),
				new Vector3(0.065f , 0.0122f, 0.0844f),
				new Vector3(0.0682f , -0.0644f, 0.0678f),
				new Vector3(-0.0015f , 0.0855f, 0.0955f),
				new Vector3(0.0027f , 0.0122f, 0.0844f),
				new Vector3(0.0008f , -0.0604f, 0.0844f),
				new Vector3(-0.0682f , 0.0861f, 0.0844f),
				new Vector3(-0.0678f , 0.0122f, 0.0844f),
				new Vector3(-0.0657f , -0.06f, 0.0844f),
				new Vector3(-0.122f , 0.0884f, 0.1301f),
				new Vector3(-0.1286f , 0.0135f, 0.0844f),
				new Vector3(-0.1312f , -0.0607f, 0.0844f)
			};
			collectItems =new List<CollectItemData>();
			
			// The outer loop picks the name and the inner loop the variant, so index = 3*i + j:
			// i=1, j=2 gives index 5 and model path Collection/funshine_03.
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					CollectItemData item =new CollectItemData();
					item.index =collectItems.Count;
					item.bearName=nameArr[i];
					item.modelPath="Collection/"+item.bearName.ToLower()+"_0"+(j+1);
					item.matPath01=$"basic/Materials/{item.bearName.ToLower()}_00{(j+1)}_01";
					item.matPath02=$"basic/Materials/{item.bearName.ToLower()}_00{(j+1)}_02";
				
					// Indices 0 to 6 use statue_grey_02, indices 7 to 14 use statue_grey_01.
					item.greyMatPath=$"Collection/Materials/statue_grey_0{(item.index<7?2:1)}";


					//(0.15 , 0.1175 , 0)  0.075 0.085
					float x = 0.15F - 0.075F * i;
					float y = 0.1175F - 0.085F * j;
					// For example, i=2, j=1 gives (0, 0.0325, 0).
					item.modelPos =new Vector3(x,y,0);
					item.bearEndPos = endPosArr[item.index];
					// Only indices 1, 5 and 9 get an extra, a prefab path for 1 and 9 and a dress
					// ID for 5; the rest leave bearOtherItem null, which CreateBear skips.
					if(item.index==1)
					{
						item.bearOtherItemIsDressID=false;
						item.bearOtherItem="Collection/item_guitar";
					}else if(item.index==5)
					{
						item.bearOtherItemIsDressID=true;
						item.bearOtherItem="hats_006_001";
					}else if(item.index==9)
					{
						item.bearOtherItemIsDressID=false;
						item.bearOtherItem="Collection/item_singing";
					}
					// Count label grid: i=4, j=2 gives (400, -350, 0).
					float cx=-400+200*i;
					float cy=90-220*j;
					item.countUIPos=new Vector3(cx,cy,0);

					// recordList must hold at least 15 entries, because every index from 0 to 14
					// is read here.
					item.count=recordData.recordList[item.index];
					
					item.poseIndex=poseIndexArray[item.index];
					
					collectItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Returns null for an index at or past the end of the list instead of throwing.
		/// </summary>
		public CollectItemData GetCollectionItem(int index)
		{
			if(collectItems.Count>index)
				return collectItems[index];

			return null;
		}
		
		/// <summary>
		/// Sets rather than adds: count becomes the new total for that bear and is saved at once.
		/// Type is Unique for a count of 0 or 1 and Duplicated_(count-1) above that, so count 3
		/// gives Duplicated_2; only the Unique case also logs distinct-bear progress.
		/// </summary>
		public void SetCollectionCount(int index, int count, bool isRv = false)
		{
			CollectItemData item= collectItems[index];
			item.count =count;
			
			recordData.recordList[index] =count;
			recordData.Save();

			Dictionary<string, object> dict =new Dictionary<string, object>();
			// Taken after the record update, so this total already includes the new count.
			dict.Add("Collected", GetToatalCollectionTypeCount());
			string typeName = "Unique";
			if (count > 1)
			{
				typeName = "Duplicated_" +(count- 1);
			}else{
				Dictionary<string, object> dict2 =new Dictionary<string, object>();
				dict2.Add("Collected", GetCollectionTypeCount());
				TallenorFlurry.LogEvent("Unique_Collectibles_Progress", dict2);
			}
			dict.Add("Type", typeName);
			string sourceName = isRv ? "RV" : "Main";
			dict.Add("Source", sourceName);
			TallenorFlurry.LogEvent("Collection_Progress", dict);
		}
		
		public int GetCollectionCount(int index)
		{
			return recordData.recordList[index];
		}

		/// <summary>
		/// Counts distinct bears owned, meaning entries above zero: counts {2,0,1, rest 0} give 2.
		/// </summary>
		public int GetCollectionTypeCount()
		{
			int count = 0;
			for (int i = 0; i < recordData.recordList.Length; i++)
			{
				if (recordData.recordList[i] > 0)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Sums the copies of every bear: counts {2,0,1, rest 0} give 3.
		/// </summary>
		public int GetToatalCollectionTypeCount()
		{
			int count = 0;
			for (int i = 0; i < recordData.recordList.Length; i++)
			{
				if (recordData.recordList[i] > 0)
				{
					count += recordData.recordList[i];
				}
			}
			return count;
		}


		/// <summary>
		/// Until three copies are owned in total, the draw comes from a block of five indices
		/// picked by that total. The int overload of Random.Range excludes its max, so total 0
		/// gives 0 to 4, 1 gives 5 to 9 and 2 gives 10 to 14. From three copies on, any index from
		/// 0 to 14 can come up.
		/// </summary>
		public int CreateRandomIndex()
		{
			int total = 0;
			for (int i = 0; i < recordData.recordList.Length; i++)
			{
				if (recordData.recordList[i] > 0)
				{
					total += recordData.recordList[i];
				}
			}
			
			int index = -1;
			if (total < 3)
			{
				

				int avg = MAX_BEAR_COUNT/3; //随机公仔3组

				index = UnityEngine.Random.Range(total * avg, total * avg + avg);
			}
			else
			{
				index = UnityEngine.Random.Range(0, MAX_BEAR_COUNT);
			}

			 return index;    
		}
		
		/// <summary>
		/// Creates a role entity for the bear, swaps in the collection animator, removes the shadow
		/// and can add a capsule collider, then hands off to the shared setup overload.
		/// </summary>
		public TallenorRoleEntity CreateBear(CollectItemData item, bool isNeedCollider)
		{
			// Only the Grumpy branch uses this loaded object.
			GameObject role = TallenorLoad.Load("player@achievementX3");
			
			TallenorRoleControl roleControl = TallenorRoot.GetInstance<TallenorRoleControl>();
			TallenorRoleEntity entity = roleControl.CreateTempRole(item.bearName, item.bearName, null);
			entity.Animation.animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("CollectionAnimator");
			entity.Shadow.ShadowSize = Vector3.zero;
			if (isNeedCollider)
			{
				CapsuleCollider clider = entity.gameObject.AddComponent<CapsuleCollider>();
				clider.center = new Vector3(0, 0.025f, 0);
				clider.radius = 0.026f;
				clider.height = 0.06f;
				clider.direction = 1;
			}

			//eyelash
			if (item.bearName == "Grumpy")
			{
				List<TallenorDressItemModelSet> modelSetList = entity.Dress.GetDressItemsByCategory("basic");
				TallenorDressCoverLayer coverLayer = TallenorDressCoverLayer.Head_Skin | TallenorDressCoverLayer.Head_Hair;
				modelSetList.ForEach((modelSet) =>
				{
					if ((modelSet.ItemHolder.CoverLayer & coverLayer) != 0)
					{
						modelSet.IsActive = false;
					}
				});
				Transform eyelash = entity.transform.FindChild("player_0").FindChild("eyelash");
				if (eyelash != null)
				{
					eyelash.gameObject.SetActive(false);
				}
				role = UnityEngine.Object.Instantiate(role);
				entity.Dress.AddDressObject("tmphead", role);
				SkinnedMeshRenderer randerer = role.transform.FindChild("eyelash").GetComponent<SkinnedMeshRenderer>();
				if (randerer != null && eyelash != null)
				{
					randerer.material = eyelash.GetComponent<SkinnedMeshRenderer>().material;
				}
			}

			return CreateBear(item, entity);
		}

		/// <summary>
		/// Also usable on an existing role. It plays the animator state named poseIndex-1 at
		/// normalized time 0.5 and calls Update(0) so the pose shows at once: poseIndex 6 plays
		/// state 5.
		/// </summary>
		public TallenorRoleEntity CreateBear(CollectItemData item, TallenorRoleEntity role)
		{
			GameObject eyelash = role.Dress.GetDressObject("tmphead");
			role.Animation.animator.Play((item.poseIndex - 1).ToString(), 0, 0.5f);
			role.Animation.animator.Update(0);

			SkinnedMeshRenderer render = role.Body.GetRenderer(TallenorRoleRendererID.Body);
			if (render != null)
			{
				// Each bear gets cloned materials, so later changes to one figure leave the loaded
				// assets and the other bears unchanged.
				render.materials = new Material[2]
				{
					UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath01)),
					UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath02))
				};
			}

			// Grumpy's hair and head renderers come from the tmphead object, so that branch relies
			// on the first overload having added it.
			if (role.name != "Grumpy")
			{
				render = role.Body.GetRenderer(TallenorRoleRendererID.Head);
				if (render != null)
				{
					render.material = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath01));
				}

				render = role.Dress.GetRenderer("hair");
				if (render != null)
				{
					render.material = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath01));
				}
			}
			else
			{
				GameObject grunmpy = eyelash;
				render = grunmpy.transform.FindChild("hair").GetComponent<SkinnedMeshRenderer>();
				if (render != null)
				{
					render.material = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath01));
				}
				render = grunmpy.transform.FindChild("head").GetComponent<SkinnedMeshRenderer>();
				if (render != null)
				{
					render.material = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(item.matPath01));
				}
			}
			
			// Dress IDs go through the dress system; other values are prefab paths instantiated
			// under the role and renamed otherItem.
			if (!string.IsNullOrEmpty(item.bearOtherItem))
			{
				if (item.bearOtherItemIsDressID)
				{
					
					role.Dress.AddDressItem(item.bearOtherItem);
				}
				else
				{
					GameObject otherItem= TallenorLoad.InstantiateOrCreate(item.bearOtherItem, role.transform, TallenorLoad.TransStayOption.Non);
					otherItem.name = "otherItem";
				}
			}
			return role;
		}
	}
}
