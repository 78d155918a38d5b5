/*
 * Runs a repair-shop scene in which roles enter one at a time. Each role is offered one randomly
 * chosen tool button, and each finished repair places that role and its instrument at one of three
 * fixed slots. Control cycles through SetCurrentRole, SetCurRole, InitButtonInformation, EnterRoom
 * and OnButtonClickWithButtonName. When repairShopData.repairFinishSignal fires, RepairFinish and
 * Finish call SetCurrentRole again. finishCount picks the slot and camera pose, enterRoomList
 * holds the items still to repair, and bearToRepairItemId keeps every mapped role looping its
 * instrument clips. When enterRoomList is empty, the next cycle plays a closing effect and returns
 * to BackSceneID.
 */
using System.Linq;

namespace Game
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using ZenmeNia;
	using TabTale;
	using UnityEngine;
	using UnityEngine.UI;

	public class GameRepairShopSceneManager : GameGenericSceneBase
	{
		[SerializeField]
		private Animation toolAnimation;

		[SerializeField]
		private GameObject[] toolObj;

		[SerializeField]
		private Sprite[] toolButtonSprite;

		/// <summary>
		/// Role indices not yet used. SetCurrentRole removes one at random on each call, so each
		/// role enters at most once.
		/// </summary>
		private List<int> bearIndexList;

		public GameObject finishParObj;

		/// <summary>
		/// The role that finished before the current one, or -1 until the first finish. Its name is
		/// added to muteAudioCharacterName on the next tool click.
		/// </summary>
		private int lastRoleIndex = -1;

		/// <summary>
		/// Stays -1 until the first role enters. SetCurRole uses -1 to skip the wrap-up of a
		/// previous role.
		/// </summary>
		private int currentRoleIndex = -1;

		/// <summary>
		/// Unhappy clip choice (0 or 1), picked only for the first role and never reassigned
		/// afterwards.
		/// </summary>
		private int lastIndex = -1;

		/// <summary>
		/// Names of roles whose audio is turned off through enableRoleAudioByIdSignal during a
		/// repair. SetCurRole and PlayEnd turn it back on.
		/// </summary>
		private List<string> muteAudioCharacterName;

		/// <summary>
		/// Handles of the standby and finish-loop coroutines, kept so that SetCurRole and
		/// PlayShowAnimation can stop old loops before starting new ones.
		/// </summary>
		private List<Coroutine> palyStandyCoroutine;

		private List<Coroutine> palyFinishCoroutine;

		private bool isRepaired = true;

		private List<CCAnimationData> m_pianoData;

		private List<CCAnimationData> m_guitarData;

		private List<CCAnimationData> m_drumsData;

		/// <summary>
		/// Per-item toggle read by GetNextAnimData: 1 means the next clip is the pose clip, 0 means
		/// the show clip.
		/// </summary>
		private Dictionary<RepairShopItemId, int> randomCountDic;

		/// <summary>
		/// Maps a role index to the item chosen for it. It is filled on each tool click and read in
		/// SetCurRole to restart every finish loop.
		/// </summary>
		private Dictionary<int, RepairShopItemId> bearToRepairItemId;

		/// <summary>
		/// The item being repaired. It is set on click and overwritten by RepairFinish, and it
		/// selects the clips in PlayShowAnimation and the instrument in Finish.
		/// </summary>
		private RepairShopItemId currentItemId;

		/// <summary>
		/// Blocks button clicks. It starts true, is cleared 1 second after the tool popup opens,
		/// and is set again by a valid click.
		/// </summary>
		private bool isPlaying = true;

		private bool isPlayEnd;

		/// <summary>
		/// Items still to repair. initCharacter fills it with three items and RepairFinish removes
		/// them; an empty list sends SetCurRole to its exit branch.
		/// </summary>
		private List<RepairShopItemId> enterRoomList = new List<RepairShopItemId>();

		/// <summary>
		/// Local positions of the three finish slots, indexed by finishCount for both the
		/// instrument and the role.
		/// </summary>
		private Vector3[] finisPos = new Vector3[]
		{
			new Vector3(0.079f, 0f, -0.026f),
			new Vector3(-0.079f, 0f, -0.026f),
			new Vector3(0f, 0, -0.026f)
		};

		/// <summary>
		/// Camera local position for each slot, using the same finishCount index and applied by
		/// Finish.
		/// </summary>
		private Vector3[] finisCameraPos = new Vector3[]
		{
			new Vector3(0.0401f, 0.0447f, 0.1112f),
			new Vector3(-0.0465f, 0.0447f, 0.1136f),
			new Vector3(0f, 0.0447f,0.114f)
		};

		private Vector3[] finisCameraRotation = new Vector3[]
		{
			new Vector3(5f,160f,0f),
			new Vector3(5f,-160f,0f),
			new Vector3(5f,180f,0f)
		};

		/// <summary>
		/// Count of Finish calls so far. It indexes the three-entry slot arrays and is incremented
		/// once per Finish.
		/// </summary>
		private int finishCount;
		/// <summary>
		/// Instrument objects by item, as used throughout: 0 piano, 1 guitar, 2 drum.
		/// </summary>
		public GameObject[] finishObj;

		/// <summary>
		/// Tool indices already offered, so InitButtonInformation never offers the same tool twice.
		/// </summary>
		private List<int> tempIndexList = new List<int>();

		[Inject]
		public GameRepairShopData repairShopData
		{
			get;
			set;
		}

		protected override void initCharacter()
		{
			base.initCharacter();

			// enterRoomList is rebuilt with the three repairable items.
			enterRoomList = new List<RepairShopItemId>();
			enterRoomList.Add(RepairShopItemId.Drum);
			enterRoomList.Add(RepairShopItemId.Guitar);
			enterRoomList.Add(RepairShopItemId.Piano);

			tempIndexList = new List<int>();

			bearIndexList = new List<int>();
			for (int i = 0; i < m_Roles.Length; i++)
			{
				bearIndexList.Add(i);
				m_Roles[i].gameObject.SetActive(true);
				m_Roles[i].transform.localPosition = new Vector3(-0.016f, 0f, 0.1f);
				m_Roles[i].Animation.SetAnimationData(new GameRepairShopAnimationData());
				m_Roles[i].Animation.SetAnimatorController("RepairShopAnimController");
				// Automatic clip switching is off because this scene starts every clip itself
				// through Play and StartPlay.
				m_Roles[i].Animation.SetAutoSwithEnable(false);
				m_Roles[i].Shadow.EnableFollowFreezeY(0.0001f);
			}

			// SetCurRole runs synchronously only up to its first yield. It reaches that yield
			// before touching the collections created on the next lines.
			SetCurrentRole();
			InitAnimationData();
			muteAudioCharacterName = new List<string>();
			bearToRepairItemId = new Dictionary<int, RepairShopItemId>();
		}

		private void SetCurrentRole()
		{


			// The coroutine receives the index value, so removing it from the list does not affect
			// it. Example: list {0,2,3} and Range(0,3) returns 1, so role 2 enters and the list
			// becomes {0,3}.
			var tempIndex = UnityEngine.Random.Range(0, bearIndexList.Count);
			StartCoroutine(SetCurRole(bearIndexList[tempIndex]));
			bearIndexList.Remove(bearIndexList[tempIndex]);
		}

		private IEnumerator SetCurRole(int index)
		{
			// Wrap-up of the role that just finished: show clip, a 5 s wait, then audio restored
			// and all finish loops restarted, including this role's loop.
			if (currentRoleIndex != -1)
			{
				PlayShowAnimation();
				yield return new WaitForSeconds(5f);
				lastRoleIndex = currentRoleIndex;
				for (int i = 0; i < muteAudioCharacterName.Count; i++)
				{
					gameGlobalData.enableRoleAudioByIdSignal.Dispatch(muteAudioCharacterName[i], true);
				}

				// The camera returns to the overview pose only if items remain; the exit branch
				// below sets its own pose.
				if (enterRoomList.Count > 0)
				{
					LeanTween.move(Camera.main.gameObject, new Vector3(0f, 0.065f, 0.2317f), 0.5f);
					LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(5f, 180, 0f), 0.5f);
				}
				// Stops the standby loop started by PlayShowAnimation, so after the 5 s show the
				// role switches to the pose/show finish loop.
				if (palyStandyCoroutine != null && palyStandyCoroutine.Count > 0)
				{
					for (int i = 0; i < palyStandyCoroutine.Count; i++)
					{
						StopCoroutine(palyStandyCoroutine[i]);
					}
				}
				if (palyFinishCoroutine != null && palyFinishCoroutine.Count > 0)
				{
					for (int i = 0; i < palyFinishCoroutine.Count; i++)
					{
						StopCoroutine(palyFinishCoroutine[i]);
					}
				}
				// Every mapped role, earlier ones included, restarts its loop from the pose clip
				// because PlayFinishAnimation resets the toggle.
				palyFinishCoroutine = new List<Coroutine>();
				foreach (KeyValuePair<int,RepairShopItemId> kvp in bearToRepairItemId)
				{
					palyFinishCoroutine.Add(StartCoroutine(PlayFinishAnimation(kvp.Key,kvp.Value)));
				}
			}

			// All items are repaired: a closing effect plays, then after 5 s the scene switches to
			// BackSceneID and no new role enters.
			if (enterRoomList.Count <= 0)
			{
				ZenmeNia.CocoAudio.PlaySound("button_click_09_firework", false);
				LeanTween.move(Camera.main.gameObject, new Vector3(0f, 0.0639f, 0.2657f), 0.5f);
				LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(7, 180, 0f), 0.5f);
				finishParObj.SetActive(true);
				yield return new WaitForSeconds(5f);
				CocoMainController.EnterScene(BackSceneID);
				yield break;
			}
			currentRoleIndex = index;
			// Waits for the enter clip to end before choosing the idle clip and showing the tool
			// button.
			yield return m_Roles[currentRoleIndex].Animation.StartPlay(repairShopData.enterAni);
			Debug.LogError("currentRoleIndex:" + m_Roles[currentRoleIndex].name);
			if (m_Roles.Length > currentRoleIndex && m_Roles[currentRoleIndex] != null && m_Roles[currentRoleIndex].Animation != null)
			{
				if (m_Roles[currentRoleIndex].name.Equals("Grumpy"))
				{
					m_Roles[currentRoleIndex].Animation.Play(repairShopData.exclusiveAni);
				}
				else
				{
					// The first role picks 0 or 1 at random. Because lastIndex is never changed
					// afterwards, every later role plays the other clip. Example: a first pick of
					// 1 plays unhappy02, and all later roles play unhappy01.
					if (lastIndex == -1)
					{
						var index1 = UnityEngine.Random.Range(0, 2);
						lastIndex = index1;
						if (index1 == 0)
						{
							m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("common_unhappy01", string.Empty, WrapMode.Loop));
						}
						else
						{
							m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("common_unhappy02", string.Empty, WrapMode.Loop));
						}
					}
					else
					{
						if (lastIndex == 0)
						{
							m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("common_unhappy02", string.Empty, WrapMode.Loop));
						}
						else
						{
							m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("common_unhappy01", string.Empty, WrapMode.Loop));
						}
					}
				}
			}

			InitButtonInformation();
		}

		private void PlayShowAnimation()
		{
			// Stops any earlier standby loop before the list is replaced, so at most one of these
			// handles is tracked.
			if (palyStandyCoroutine != null && palyStandyCoroutine.Count > 0)
			{
				for (int i = 0; i < palyStandyCoroutine.Count; i++)
				{
					StopCoroutine(palyStandyCoroutine[i]);
				}
			}
			palyStandyCoroutine = new List<Coroutine>();
			// Drum and guitar also restart their instrument's Animator at time 0 with the same
			// clip name; the piano gets no Animator call.
			switch (currentItemId)
			{
				case RepairShopItemId.Piano:
					m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("keyboards_show", string.Empty, WrapMode.Once));
					break;
				case RepairShopItemId.Drum:
					m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("drums_show", string.Empty, WrapMode.Once));
					finishObj[2].GetComponent<Animator>().Play("drums_show", 0, 0);
					break;
				case RepairShopItemId.Guitar:
					m_Roles[currentRoleIndex].Animation.Play(new CCAnimationData("guitar_show", string.Empty, WrapMode.Once));
					finishObj[1].GetComponent<Animator>().Play("guitar_show", 0, 0);
					break;
			}
			// SetCurRole stops this standby loop after its 5-second wait.
			palyStandyCoroutine.Add(StartCoroutine(PlayBearStandby(currentRoleIndex, currentItemId)));
		}

		private IEnumerator PlayBearStandby(int index, RepairShopItemId id)
		{
			// Gives the show clip one second to start before its normalized time is polled.
			yield return new WaitForSeconds(1f);
			while (isRepaired)
			{
				// Waits until the role's layer-0 state is past 99% of its length, then plays the
				// standby clip once. The cycle repeats while isRepaired is true.
				while (m_Roles[index].Animation.animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0.990f)
				{
					yield return new WaitForEndOfFrame();
				}
				switch (id)
				{
					case RepairShopItemId.Piano:
						yield return m_Roles[index].Animation.StartPlay(new CCAnimationData("keyboards_standby", string.Empty, WrapMode.Once));
						break;
					case RepairShopItemId.Drum:
						finishObj[2].GetComponent<Animator>().Play("drums_standby", 0, 0);
						yield return m_Roles[index].Animation.StartPlay(new CCAnimationData("drums_standby", string.Empty, WrapMode.Once));
						break;
					case RepairShopItemId.Guitar:
						finishObj[1].GetComponent<Animator>().Play("guitar_standby", 0, 0);
						yield return m_Roles[index].Animation.StartPlay(new CCAnimationData("guitar_standby", string.Empty, WrapMode.Once));
						break;
				}
			}
		}

		private void InitAnimationData()
		{
			// Each list holds the pose clip at 0 and the show clip at 1, the order GetNextAnimData
			// relies on.
			m_pianoData = new List<CCAnimationData>
			{
				new CCAnimationData("keyboards_pose", string.Empty, WrapMode.Once),
				new CCAnimationData("keyboards_show",string.Empty, WrapMode.Once),
			};

			m_guitarData = new List<CCAnimationData>
			{
				new CCAnimationData("guitar_pose", string.Empty, WrapMode.Once),
				new CCAnimationData("guitar_show", string.Empty, WrapMode.Once),
			};

			m_drumsData = new List<CCAnimationData>
			{
				new CCAnimationData("drums_pose", string.Empty, WrapMode.Once),
				new CCAnimationData("drums_show", string.Empty, WrapMode.Once),
			};

			randomCountDic = new Dictionary<RepairShopItemId, int>();
		}

		private IEnumerator PlayFinishAnimation(int roleIndex, RepairShopItemId tempItemId)
		{
			// Resets the toggle to 1 so each restarted loop begins with the pose clip. The key
			// must exist because GetNextAnimData indexes the dictionary directly.
			if (!randomCountDic.ContainsKey(tempItemId))
			{
				randomCountDic.Add(tempItemId, 1);
			}
			else
			{
				randomCountDic[tempItemId] = 1;
			}
			// Alternates pose and show clips until PlayEnd sets isPlayEnd. Each step waits for the
			// role's clip to end through StartPlay.
			while (!isPlayEnd)
			{
				var tempData = GetNextAnimData(tempItemId);
				switch (tempItemId)
				{
					case RepairShopItemId.Drum:
						finishObj[2].GetComponent<Animator>().Play(tempData.AnimName, 0, 0);
						break;
					case RepairShopItemId.Guitar:
						finishObj[1].GetComponent<Animator>().Play(tempData.AnimName, 0, 0);
						break;
				}
				yield return m_Roles[roleIndex].Animation.StartPlay(tempData);
			}
		}

		public CCAnimationData GetNextAnimData(RepairShopItemId tempItemId)
		{
			// Flips the item's toggle, returning the pose clip when it was 1 and the show clip
			// when it was 0. Example after a reset: pose (toggle now 0), then show (now 1), then
			// pose again. Any other item returns comPose01Ani without touching the dictionary.
			switch (tempItemId)
			{
				case RepairShopItemId.Piano:
					if (randomCountDic[tempItemId] == 1)
					{
						randomCountDic[tempItemId] = 0;
						return m_pianoData[0];
					}
					else
					{
						randomCountDic[tempItemId] = 1;
						return m_pianoData[1];
					}
				case RepairShopItemId.Guitar:
					if (randomCountDic[tempItemId] == 1)
					{
						randomCountDic[tempItemId] = 0;
						return m_guitarData[0];
					}
					else
					{
						randomCountDic[tempItemId] = 1;
						return m_guitarData[1];
					}
				case RepairShopItemId.Drum:
					if (randomCountDic[tempItemId] == 1)
					{
						randomCountDic[tempItemId] = 0;
						return m_drumsData[0];
					}
					else
					{
						randomCountDic[tempItemId] = 1;
						return m_drumsData[1];
					}
				default:
					return repairShopData.comPose01Ani;
			}
		}

		protected override void AddListeners()
		{
			base.AddListeners();
			// Single touch for the whole scene; PlayEnd turns multitouch back on.
			Input.multiTouchEnabled = false;
			// This signal drives RepairFinish, and through it Finish and the next role.
			repairShopData.repairFinishSignal.AddListener(RepairFinish);
		}

		protected override void RemoveListeners()
		{
			repairShopData.repairFinishSignal.RemoveListener(RepairFinish);
			base.RemoveListeners();
		}

		#region extra method list
		/// <summary>
		/// 初始化按钮信息
		/// </summary>
		private void InitButtonInformation()
		{
			var head = m_Roles[currentRoleIndex].Body.GetBone(CocoRoleBoneID.Head);
			//坐标世界转屏幕
			var pos = Camera.main.WorldToScreenPoint(head.position);

			//屏幕坐标转世界坐标
			var endPos = CocoMainController.UICamera.ScreenToWorldPoint(pos);

			// Fixed offset from the projected head point, in UI-camera world units.
			toolAnimation.transform.position = endPos + new Vector3(-1.8f, 2.2f, 0f);

			var random = UnityEngine.Random.Range(0, toolObj.Length);
			//随机出没有出现的道具
			while (tempIndexList.Contains(random))
			{
				random = UnityEngine.Random.Range(0, toolObj.Length);
			}
			//添加到列表中
			tempIndexList.Add(random);

			// toolObj[0] is the only button set up here. Its sprite and ButtonKey both come from
			// the random index, so toolButtonSprite order must follow the RepairShopItemId values.
			// Example: random 1 gives sprite 1 and the enum name for value 1.
			toolObj[0].transform.GetChild(0).GetComponent<Image>().sprite = toolButtonSprite[random];
			toolObj[0].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
			toolObj[0].GetComponentInParent<CocoUINormalButton>().ButtonKey = ((RepairShopItemId)random).ToString();
			toolAnimation.Play("OpenToolAnimation", true);
			// Clicks are accepted 1 s after the popup opens.
			StartCoroutine(CocoWait.WaitForTime(1, () =>
			{
				isPlaying = false;
			}));
			// If the player has already clicked, isPlaying is still true when EnterRoom fires, so
			// the automatic click is ignored.
			StartCoroutine(EnterRoom());
		}

		private IEnumerator EnterRoom()
		{
			// Polls once a second while the scene is locked, then waits 3 more seconds.
			while(GlobalData.IsSceneLock(GlobalData.CurSceneID))
			{
				yield return new WaitForSeconds(1);
			}

			yield return new WaitForSeconds(3f);

			// 自动点击了
			OnButtonClickWithButtonName(toolObj[0].GetComponentInParent<CocoUINormalButton>(), toolObj[0].GetComponentInParent<CocoUINormalButton>().ButtonKey);
		}

		/// <summary>
		/// 按钮按下的回调
		/// </summary>
		/// <param name="pButtonName">名称</param>
		protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
		{
			if (isPlaying)
			{
				return;
			}


			if (pButtonName.Equals(string.Empty))
			{
				return;
			}

			switch (pButtonName)
			{
				case "Piano":
				case "Guitar":
				case "Drum":
					// lastRoleIndex is -1 during the first role's turn, so nothing is muted then.
					if (lastRoleIndex != -1)
					{
						muteAudioCharacterName.Add(m_Roles[lastRoleIndex].name);
					}
					isPlaying = true;
					currentItemId = (RepairShopItemId)Enum.Parse(typeof(RepairShopItemId), pButtonName);
					// The key is new here because each role enters once from bearIndexList and
					// isPlaying blocks repeat clicks; Dictionary.Add would throw on a duplicate.
					bearToRepairItemId.Add(currentRoleIndex, currentItemId);
					repairShopData.leaveRoomSinal.Dispatch();
					repairShopData.enterRoomSignal.Dispatch(currentItemId);
					toolAnimation.Play("OpenToolAnimation", false);
					// Moves the role down to local y -0.5 over 0.5 s, only if it is not already
					// below 0.
					if (m_Roles[currentRoleIndex].transform.localPosition.y >= 0)
					{
						LeanTween.moveLocalY(m_Roles[currentRoleIndex].gameObject, -0.5f, 0.5f);
					}
					// Muting waits for the 0.5 s move. SetCurRole and PlayEnd undo it.
					StartCoroutine(CocoWait.WaitForTime(0.5f, () =>
					{
						for (int i = 0; i < muteAudioCharacterName.Count; i++)
						{
							gameGlobalData.enableRoleAudioByIdSignal.Dispatch(muteAudioCharacterName[i], false);
						}
					}
					));
					break;
				default:
					break;
			}
			// The base handler runs for every button name, including names not handled above.
			base.OnButtonClickWithButtonName(button, pButtonName);
		}

		private IEnumerator PlayToolOpenAnimation()
		{
			while (toolAnimation != null && toolAnimation.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
				Debug.LogError("PlayToolOpenAnimation");
			isPlaying = false;
		}

		/// <summary>
		/// A missing item is skipped without error. Finish places the instrument for currentItemId,
		/// which is set to tempItemId (a debug key finishes an item that no click chose).
		/// </summary>
		private void RepairFinish(RepairShopItemId tempItemId)
		{
			if (enterRoomList.Contains(tempItemId))
			{
				enterRoomList.Remove(tempItemId);
			}
			currentItemId = tempItemId;
			repairShopData.leaveRoomSinal.Dispatch();
			Finish();
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				RepairFinish(RepairShopItemId.Piano);
			}
			if (Input.GetKeyDown(KeyCode.S))
			{
				RepairFinish(RepairShopItemId.Drum);
			}
			if (Input.GetKeyDown(KeyCode.D))
			{
				RepairFinish(RepairShopItemId.Guitar);
			}
			// F runs Finish again for currentItemId without removing anything from enterRoomList.
			if (Input.GetKeyDown(KeyCode.F))
			{
				Finish();
			}
		}

		protected override void PlayEnd()
		{
			// Each PlayFinishAnimation loop ends at its next clip end.
			isPlayEnd = true;
			Input.multiTouchEnabled = true;

			for (int i = 0; i < muteAudioCharacterName.Count; i++)
			{
				gameGlobalData.enableRoleAudioByIdSignal.Dispatch(muteAudioCharacterName[i], true);
			}
			toolAnimation = null;
			for (int i = 0; i < toolObj.Length; i++)
			{
				toolObj[i] = null;
			}
			for (int i = 0; i < toolButtonSprite.Length; i++)
			{
				toolButtonSprite[i] = null;
			}
			base.PlayEnd();
		}

		private void Finish()
		{
			Transform particalPatent = null;
			string par = string.Empty;
			Vector3 pos = Vector3.zero;
			Vector3 rot = Vector3.zero;
			// Example with finishCount 0 and Drum: the drum moves to (0.079, 0, -0.026) with yaw
			// -20, and the drum particle goes on it at forward 0.019 with x rotation -90. The
			// third slot sets no yaw.
			switch (currentItemId)
			{
				case RepairShopItemId.Piano:
					finishObj[0].transform.localPosition = finisPos[finishCount];
					if (finishCount == 0)
						finishObj[0].transform.localEulerAngles = new Vector3(0, -20f, 0f);
					if (finishCount == 1)
						finishObj[0].transform.localEulerAngles = new Vector3(0, 20f, 0f);
					finishObj[0].SetActive(true);
					par = "CreateParticle_Piano";
					particalPatent = finishObj[0].transform;
					pos = new Vector3(0,0.0099f,0);
					rot = Vector3.left * 65;
					break;
				case RepairShopItemId.Guitar:
					finishObj[1].transform.localPosition = finisPos[finishCount];
					if (finishCount == 0)
						finishObj[1].transform.localEulerAngles = new Vector3(0, -20f, 0f);
					if (finishCount == 1)
						finishObj[1].transform.localEulerAngles = new Vector3(0, 20f, 0f);
					finishObj[1].SetActive(true);
					par = "CreateParticle_Guitar";
					// The guitar particle is parented to a bone found by name inside the guitar,
					// not to its root.
					particalPatent = finishObj[1].transform.FindNode("Bone001", true);
					pos = Vector3.left*0.008f;
					break;
				case RepairShopItemId.Drum:
					finishObj[2].transform.localPosition = finisPos[finishCount];
					if (finishCount == 0)
						finishObj[2].transform.localEulerAngles = new Vector3(0, -20f, 0f);
					if (finishCount == 1)
						finishObj[2].transform.localEulerAngles = new Vector3(0, 20f, 0f);
					finishObj[2].SetActive(true);
					par = "CreateParticle_Drums";
					particalPatent = finishObj[2].transform;
					pos = Vector3.forward * 0.019f;
					rot = Vector3.left * 90f;
					break;
			}

			GameObject obj = Resources.Load<GameObject>(par);
			obj = GameObject.Instantiate<GameObject>(obj);
			obj.transform.SetParent(particalPatent);
			obj.transform.localPosition = pos;
			obj.transform.localEulerAngles = rot;
			obj.transform.localScale = Vector3.one;
			ZenmeNia.CocoAudio.PlaySound("button_click_10_unlock", false);

			// The role takes the same yaw as its instrument in the first two slots; then the
			// camera and role snap to that slot's pose.
			if (finishCount == 0)
				m_Roles[currentRoleIndex].transform.localEulerAngles = new Vector3(0, -20f, 0f);
			if (finishCount == 1)
				m_Roles[currentRoleIndex].transform.localEulerAngles = new Vector3(0, 20f, 0f);
			Camera.main.transform.localPosition = finisCameraPos[finishCount];
			Camera.main.transform.localEulerAngles = finisCameraRotation[finishCount];
			m_Roles[currentRoleIndex].transform.localPosition = finisPos[finishCount];

			// SetCurrentRole is still called after the third item is removed, so it takes one more
			// role index and SetCurRole ends in its exit branch.
			finishCount++;
			SetCurrentRole();
		}
		#endregion
	}
}
