/*
 * Runs a bath scene where one bear at a time is brought into view, washed with four tools, and
 * marked as finished on its selector button. Signals from bathData and comData drive the scene.
 * Picking a bear starts SetCurRole, which parks the previous bear, resets the per-bear bath state
 * and plays the entry clip. Tool signals start and stop tool animation coroutines, and material
 * signals edit the stain and water materials on the current bear's body. The role's animation
 * callback, OnPlayAniamtion, reacts to the sing clip by breaking a random glass prop and to the
 * pose clip with water and bubble effects; tapping a broken prop plays its clip backwards. PlayEnd
 * stops the effects, logs analytics and restores dress renderers and multi-touch.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

namespace Game
{
    public class GameBathSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Injected scene-wide data: the bear button list and the button selection signal used to
        /// switch bears.
        /// </summary>
        [Inject]
        public CommonData comData{get;set;}
        [Inject]
        public GameBathData bathData{get; set;}
        private Camera mainCamera;

        public GameObject bearBtnsParent;
        public ParticleSystem enterParticle;
        private float currentTime;
        /// <summary>
        /// Tool whose animation is running, or None once StopToolAnimation has run; None turns
        /// later stop calls into no-ops.
        /// </summary>
        private BathItemId currItemId;
        /// <summary>
        /// playAnimCoroutine and stopAnimCoroutine are stopped together before either is started
        /// again, so a start/loop sequence and an end sequence never run on the bear at once.
        /// </summary>
        private Coroutine playAnimCoroutine;
        private Coroutine stopAnimCoroutine;
        /// <summary>
        /// Set only in PlayEnd; ends the SetSingState loop.
        /// </summary>
        private bool isPlayEnd;

        public ParticleSystem waterParticle;
        private Coroutine playPoseCoroutine;
        public ParticleSystem bubbleParticle;
        public GameObject bubblePerfab;
        /// <summary>
        /// Bubble instance parented under the current bear; destroyed by its shrink tween, or
        /// earlier when another clip, a bear switch or PlayEnd interrupts it.
        /// </summary>
        private GameObject bubbleObj;
        private Coroutine playBubbleCoroutine;

        private Coroutine bearTipCoro;
        private bool bearTipShowed;

        /// <summary>
        /// Props that can still break. A prop leaves this list when its break clip finishes and
        /// comes back when it has been restored.
        /// </summary>
        public List<Animation> glassAnimation;
        private Dictionary<Animation, bool> animationIsPlayed;
        /// <summary>
        /// Props that are broken or frozen mid-break; only these respond to PlayBrokenGlassBack.
        /// </summary>
        public List<Animation> brokenGlassAnimation;
        /// <summary>
        /// brokenPar and brokenBackPar are indexed 0, 1, 2 for props whose names contain "boli",
        /// "guanzi" and "beizi", in that order.
        /// </summary>
        public ParticleSystem[] brokenPar;
        public ParticleSystem[] brokenBackPar;
        /// <summary>
        /// False while SetCurRole is bringing a bear in; tool and bear-selection input is ignored
        /// until it is true again.
        /// </summary>
        private bool isCanPlayAnimation = true;
        /// <summary>
        /// Prop last chosen by PlayGlassAnimation; PauseGlassAnimation freezes or retires it.
        /// </summary>
        private Animation currentPlayAnimation;
        /// <summary>
        /// Props whose reverse clip is running, so a second tap cannot restart it.
        /// </summary>
        private List<GameObject> backObjList;
        /// <summary>
        /// Distinct names of props whose break clip ran to its end without being paused; the third
        /// name triggers ShowHandTip.
        /// </summary>
        public List<string> tempBrokenAnimName;
        private List<bool> randomPosList = new List<bool>();
        /// <summary>
        /// tipAnimName holds the prop the tap hint points at, and isPlayedTip stops that hint from
        /// showing twice in one scene.
        /// </summary>
        private string tipAnimName = string.Empty;
        private bool isPlayedTip;
        /// <summary>
        /// Guards the five-second hand-tip loop in showHandTip.
        /// </summary>
        private bool isCanCountDown = true;

        private Coroutine showHandTipCoroutine;
        /// <summary>
        /// Completion badge for each bear, keyed by button name and built in InitRoleCompleteUis.
        /// </summary>
        private Dictionary<string, GameObject> roleCompleteImageDic;
        /// <summary>
        /// Prepares every role, then selects the opening bear. Each role is activated but parked
        /// high above the scene and given bath animation data with poses off. Grumpy gets its own
        /// data type. Every bear's tool list gets all four tools. Selection goes through
        /// comBtnSelectSignal into OnCategoryBtnSelect and then SetCurRole, just like a player tap.
        /// </summary>
        protected override void initCharacter()
        {
            base.initCharacter ();
            // Replaced with an empty list, so anything assigned in the inspector is discarded; the
            // list fills only as props break.
            this.brokenGlassAnimation = new List<Animation> ();
			this.backObjList = new List<GameObject> ();
            this.InitGlassAnimation();
            bathData.bearToUseBathItems = new Dictionary<string, List<BathItemId>>();
            for (int i = 0; i < m_Roles.Length; i++)
            {
				m_Roles[i].gameObject.SetActive(true);
				// Parked at y = 100, out of view; SetCurRole moves only the chosen bear to the
				// origin.
				m_Roles [i].transform.position = Vector3.up * 100;
                if (m_Roles[i].name == "Grumpy")
                {
                    // The data type chosen here must match the casts made later by name; if a role
                    // named "Grumpy" got the other type, those "as" casts would yield null.
                    m_Roles[i].Animation.SetAnimationData(new GameGrumpyBathAnimationData());
                }
                else
                {
                    m_Roles[i].Animation.SetAnimationData(new GameBathAnimationData());
                }
                m_Roles[i].Animation.SetAnimatorController("BathAnimController");
                m_Roles[i].Shadow.ShadowSize = Vector3.zero;
                if (m_Roles[i].name == "Grumpy")
                {
                    (m_Roles[i].Animation.SceneAnimData as GameGrumpyBathAnimationData).SetPoseEnable(false);
                }
                else
                {
                    (m_Roles[i].Animation.SceneAnimData as GameBathAnimationData).SetPoseEnable(false);
                }
                // Dictionary.Add throws if two roles share a name.
                bathData.bearToUseBathItems.Add(m_Roles[i].name, new List<BathItemId>() { BathItemId.Brush, BathItemId.Soap, BathItemId.Shower, BathItemId.Dry });
            }
            tempBrokenAnimName = new List<string>();
            // Hides clothing for the bath; PlayEnd turns it back on.
            SetCharacterDressEnable(false);
            gameGlobalData.enableGrumpyMorphSignal.Dispatch(true);
            mainCamera = Camera.main;
            // Subscribed here rather than in AddListeners; RemoveListeners still unsubscribes it.
            comData.comBtnSelectSignal.AddListener(OnCategoryBtnSelect);
            for (int i = 0; i < comData.allBearBtnDataList.Count; i++)
            {
                // Only the first button matching curRoleId is selected; if none matches, no bear
                // enters.
                if (comData.allBearBtnDataList[i].buttonName == gameGlobalData.curRoleId)
                {
                    // Because the bear is added to washBearList before the dispatch, SetCurRole
                    // finds it already listed and does not dispatch addStainMatSignal for this
                    // opening bear.
                    bathData.washBearList.Add(comData.allBearBtnDataList[i].buttonName);
                    comData.comBtnSelectSignal.Dispatch(comData.allBearBtnDataList[i]);
                    break;
                }
            }

            StartCoroutine(SetSingState());
            this.InitRoleCompleteUis();
        }

        /// <summary>
        /// Turns the renderers of every dress item on or off, except items whose holder id contains
        /// "eyeball", "eyelash", "hair", "body" or "head". For example, an item id containing
        /// "hair" keeps its renderers as they are.
        /// </summary>
        private void SetCharacterDressEnable(bool isEnable)
        {
            for (int i = 0; i < m_Roles.Length; i++)
            {
                m_Roles[i].Dress.GetAllDressItems().ForEach(t =>
                    {
                        if (!t.ItemHolder.id.Contains("eyeball") && !t.ItemHolder.id.Contains("eyelash") && 
                            !t.ItemHolder.id.Contains("hair") && !t.ItemHolder.id.Contains("body") && !t.ItemHolder.id.Contains("head"))
                        {
                            t.ItemRenderers.ForEach(renders =>
                                {
                                    renders.enabled = isEnable;
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// Ignored while a bear is entering. Turns off the role's automatic clip switching so the
        /// tool clip is not replaced, stops both pending sequences, and freezes any glass break in
        /// progress. It then plays the tool's start clip followed by its loop clip. A value outside
        /// the four cases starts nothing but is still stored in currItemId.
        /// </summary>
        private void PlayToolAnimation(BathItemId itemid)
        {
            if (!isCanPlayAnimation)
            {
                return;
            }
            roleControl.CurRole.Animation.SetAutoSwithEnable(false);

			if (this.playAnimCoroutine != null) {
				base.StopCoroutine (this.playAnimCoroutine);
			}
			if (this.stopAnimCoroutine != null)
            {
				base.StopCoroutine(this.stopAnimCoroutine);
            }
            currItemId = itemid; 
            this.PauseGlassAnimation();
            switch (itemid)
            {
                case BathItemId.Brush:
					playAnimCoroutine = base.StartCoroutine(PlayToolAnimationList(bathData.brushStartAni, bathData.brushLoopAni));
                    break;
                case BathItemId.Soap:
					playAnimCoroutine = base.StartCoroutine(PlayToolAnimationList(bathData.soapStartAni, bathData.soapLoopAni));
                    break;
                case BathItemId.Shower:
                    playAnimCoroutine = base.StartCoroutine(PlayToolAnimationList(bathData.showerStartAni, bathData.showerLoopAni));
                    break;
                case BathItemId.Dry:
                    playAnimCoroutine = base.StartCoroutine(PlayToolAnimationList(bathData.towelStartAni, bathData.towelLoopAni));
                    break;
            }
        }

		/// <summary>
		/// Waits for the object returned by StartPlay to finish the first clip, then switches to
		/// the second; used for tool clips, entry clips and Grumpy's standby transition.
		/// </summary>
		private IEnumerator PlayToolAnimationList(CCAnimationData startAni,CCAnimationData nextAni)
        {
			yield return roleControl.CurRole.Animation.StartPlay(startAni);
            roleControl.CurRole.Animation.Play(nextAni);
        }

        /// <summary>
        /// Does nothing while a bear is entering or when no tool clip is active; otherwise it
        /// replaces any running sequence with the tool's end sequence.
        /// </summary>
        private void StopToolAnimation()
        {
            if (!isCanPlayAnimation)
            {
                return;
            }
            if (currItemId == BathItemId.None)
            {
                return;
            }
			if (this.playAnimCoroutine != null) {
				base.StopCoroutine (this.playAnimCoroutine);
			}
			if (this.stopAnimCoroutine != null) {
				base.StopCoroutine (this.stopAnimCoroutine);
			}
			this.stopAnimCoroutine = base.StartCoroutine (StopAllAnimation ());
			// StartCoroutine runs StopAllAnimation up to its first yield before returning, so its
			// switch has already read the tool before the tool is cleared here.
			this.currItemId = BathItemId.None;
        }

        /// <summary>
        /// Plays the end clip for the tool, then returns the bear to standby and turns automatic
        /// clip switching back on. Grumpy goes through an in-clip into its standby loop and has its
        /// standby list reset. With None, no end clip plays and the bear goes straight to standby.
        /// </summary>
        private IEnumerator StopAllAnimation()
        {
			switch (currItemId) {
			case BathItemId.Brush:
				yield return roleControl.CurRole.Animation .StartPlay(bathData.brushEndAni);
				break;
			case BathItemId.Soap:
				yield return roleControl.CurRole.Animation.StartPlay(bathData.soapEndAni);
				break;
			case BathItemId.Shower:
				yield return roleControl.CurRole.Animation.StartPlay(bathData.showerEndAni);
				break;
			case BathItemId.Dry:
				yield return roleControl.CurRole.Animation.StartPlay(bathData.towelEndAni);
				break;
			}
            if (roleControl.CurRole.name == "Grumpy")
            {
                StartCoroutine(PlayToolAnimationList(bathData.standByInGrumpyAni, bathData.standByGrumpyAni));
                (roleControl.CurRole.Animation.SceneAnimData as GameGrumpyBathAnimationData).InitNoInStandbyList();
            }
            else
            {
				roleControl.CurRole.Animation.Play(bathData.standByAni);
            }
            roleControl.CurRole.Animation.SetAutoSwithEnable(true);
        }

        /// <summary>
        /// Sets isPlaySing on the current bear's animation data right away and then every 20
        /// seconds, until PlayEnd sets isPlayEnd; the cast follows the same Grumpy rule as
        /// initCharacter.
        /// </summary>
        private IEnumerator SetSingState()
        {
            while (!isPlayEnd)
            {
                if (roleControl.CurRole.name == "Grumpy")
                {
                    (roleControl.CurRole.Animation.SceneAnimData as GameGrumpyBathAnimationData).isPlaySing = true;
                }
                else
                {
                    (roleControl.CurRole.Animation.SceneAnimData as GameBathAnimationData).isPlaySing = true;
                }
                yield return new WaitForSeconds(20);
            }
        }
        //动画播放回调
        private void OnPlayAniamtion(CCAnimationData data)
        {
			// Clips are matched by AnimName, not by object identity.
			if (data.AnimName == bathData.singAni.AnimName)
            {
				StartCoroutine(PlayGlassAnimation());
            }
            if (data.AnimName == bathData.bathPoseAni.AnimName)
            {
                playPoseCoroutine = StartCoroutine(PlayPosePaticle());
                playBubbleCoroutine = StartCoroutine(GenerateBubble());
            }
            else
            {
                if (playPoseCoroutine != null)
                {
                    StopCoroutine(playPoseCoroutine);
                    if (waterParticle != null)
                    {
                        waterParticle.Stop();
                    }
                }
                if (playBubbleCoroutine != null)
                {
                    StopCoroutine(playBubbleCoroutine);
                    if (bubbleParticle != null)
                    {
                        bubbleParticle.Stop();
                    }
                    if (bubbleObj != null)
                    {
                        GameObject.Destroy(bubbleObj);
                    }
                }
            }
        }

        /// <summary>
        /// Water starts 3.5 seconds after the pose clip is reported; a later clip stops this
        /// coroutine before then.
        /// </summary>
        private IEnumerator PlayPosePaticle()
        {
            yield return new WaitForSeconds(3.5f);
            waterParticle.Play();
        }

        /// <summary>
        /// Spawns the bubble prefab under the node found by that name below the body bone, at a
        /// fixed local offset and rotation. After 2.3 seconds it starts the bubble particle,
        /// shrinks the bubble to zero over 0.5 seconds and destroys it when the tween completes.
        /// </summary>
        private IEnumerator GenerateBubble()
        {
            Transform parent = roleControl.CurRole.Body.GetBone(TallenorRoleBoneID.Body).FindNode("Bip001 R Hand", true);
            bubbleObj = TallenorLoad.Instantiate(bubblePerfab, parent, TallenorLoad.TransStayOption.Local);
            bubbleObj.transform.localPosition = new Vector3(-0.0033f, 0.003300035f, 0.0003f);
            bubbleObj.transform.localEulerAngles = new Vector3(-0.824646f, 0.0001396998f, -16.5473f);
            yield return new WaitForSeconds(2.3f);
            bubbleParticle.Play();
            LeanTween.scale(bubbleObj, Vector3.zero, 0.5f).onComplete = delegate
            {
                Destroy(bubbleObj);
            };
        }
        //添加监听
        protected override void AddListeners()
        {
            base.AddListeners();
            bathData.playToolAnimationSignal.AddListener(PlayToolAnimation);
			bathData.stopToolAnimationSignal.AddListener(StopToolAnimation);
			bathData.playGlassAnimationSignal.AddListener(PlayBrokenGlassBack);
            bathData.countDownHandTipAfterFiveSecondsSignal.AddListener(CountDownHandTip);
            bathData.setRoleCompleteSignal.AddListener(SetRoleComplete);
            bathData.addStainMatSignal.AddListener(AddStainMat);
            bathData.addWaterMatSignal.AddListener(AddWaterMat);
            bathData.addWaterAlphaSignal.AddListener(AddWaterAlpha);
            bathData.reduceWaterAlphaSignal.AddListener(ReduceWaterAlpha);
        }
        //移除监听
        protected override void RemoveListeners()
        {
            comData.comBtnSelectSignal.RemoveListener(OnCategoryBtnSelect);
            bathData.playToolAnimationSignal.RemoveListener(PlayToolAnimation);
            bathData.stopToolAnimationSignal.RemoveListener(StopToolAnimation);
			bathData.playGlassAnimationSignal.RemoveListener (PlayBrokenGlassBack);
            bathData.countDownHandTipAfterFiveSecondsSignal.RemoveListener(CountDownHandTip);
            bathData.setRoleCompleteSignal.RemoveListener(SetRoleComplete);
            bathData.addStainMatSignal.RemoveListener(AddStainMat);
            bathData.addWaterMatSignal.RemoveListener(AddWaterMat);
            bathData.addWaterAlphaSignal.RemoveListener(AddWaterAlpha);
            bathData.reduceWaterAlphaSignal.RemoveListener(ReduceWaterAlpha);
            base.RemoveListeners();
            
        }

        // The current bear's bath materials on its body: the stain of its first wash, and the water
        // of its dive (alpha 1) that the shower adds to and the dryer takes away, one step a move.
        // Dried to nothing, the dryer's item is done.
        private const float waterAlphaStep = 0.25f;

        /// <summary>
        /// Called only for GetRoleMat's side effect, which appends the stain material to the body
        /// if it is missing.
        /// </summary>
        private void AddStainMat()
        {
            GetRoleMat("Bath_Stain");
        }

        private void AddWaterMat()
        {
            // Sets the water to full alpha; SetCurRole dispatches this on every bear entry.
            GetRoleMat("Bath_Water").color = new Color(1, 1, 1, 1);
        }

        private void AddWaterAlpha()
        {
            Material pWater = GetRoleMat("Bath_Water");
            // Example: alpha 0.5 becomes 0.75; at 1 the clamp keeps it at 1.
            pWater.color = new Color(1, 1, 1, Mathf.Clamp(pWater.color.a + waterAlphaStep, 0, 1));
        }

        /// <summary>
        /// Example: from alpha 1, four calls give 0.75, 0.5, 0.25 and then 0. The fourth call
        /// dispatches itemOnCompleteSignal with Dry. Later calls return at the first check, so the
        /// dispatch happens once until water is added again.
        /// </summary>
        private void ReduceWaterAlpha()
        {
            Material pWater = GetRoleMat("Bath_Water");
            if (pWater.color.a <= 0)
            {
                return;
            }
            pWater.color = new Color(1, 1, 1, Mathf.Clamp(pWater.color.a - waterAlphaStep, 0, 1));
            if (pWater.color.a <= 0)
            {
                bathData.itemOnCompleteSignal.Dispatch(BathItemId.Dry);
            }
        }

        /// <summary>
        /// Looks up a material by name among the body renderer's shared materials. If it is
        /// missing, the method clones the resource material of that name, names the clone to match
        /// and appends it to the array, so the next lookup finds the same instance. Each bear's
        /// body renderer therefore gets its own copy.
        /// </summary>
        private Material GetRoleMat(string pName)
        {
            Renderer pRenderer = roleControl.CurRole.Body.GetRenderer(CocoRoleRendererID.Body);
            Material pMat = Array.Find(pRenderer.sharedMaterials, t => t.name == pName);
            if (pMat == null)
            {
                pMat = new Material(Resources.Load<Material>(pName)) { name = pName };
                List<Material> pMats = new List<Material>(pRenderer.sharedMaterials) { pMat };
                pRenderer.sharedMaterials = pMats.ToArray();
            }
            return pMat;
        }

        /// <summary>
        /// Multi-touch is off for the whole scene; PlayEnd turns it back on.
        /// </summary>
        protected override void PlayStart()
        {
            base.PlayStart();
            Input.multiTouchEnabled = false;
        }

        /// <summary>
        /// Counts the visible completion badges and logs that count under the scene name. It stops
        /// the pose effects, plays Grumpy's out clip and detaches every role's callback. It then
        /// drops scene references, restores dress renderers and multi-touch, stops the sing loop
        /// and tells Grumpy's morph to turn off before base.PlayEnd.
        /// </summary>
        protected override void PlayEnd()
        {
            List<GameObject> tempObj = new List<GameObject>();
            foreach(GameObject item in roleCompleteImageDic.Values)
            {
                if (item.activeSelf)
                {
                    tempObj.Add(item);
                }
            }
            var dic = new Dictionary<string, object>();
            dic.Add(GlobalData.CurSceneID.GetFlurrySceneName(),tempObj.Count);
            TallenorFlurry.LogEvent("Bears_Completed_Count", dic);
            if (playPoseCoroutine != null)
            {
                StopCoroutine(playPoseCoroutine);
                waterParticle.Stop();
            }
            if (playBubbleCoroutine != null)
            {
                StopCoroutine(playBubbleCoroutine);
                bubbleParticle.Stop();
                if (bubbleObj != null)
                {
                    GameObject.Destroy(bubbleObj);
                }
            }

            for (int i = 0; i < m_Roles.Length; i++)
            {
                if (m_Roles[i].name == "Grumpy")
                {
                    m_Roles[i].Animation.Play(bathData.standByOutGrumpyAni);
                }
				// The empty callback replaces OnPlayAniamtion, so no clip can start effect
				// coroutines after teardown.
				m_Roles[i].Animation.m_OnPlayAnimation = (t) =>
				{
				};
            }
			this.bearBtnsParent = null;
            enterParticle = null;
            waterParticle = null;
            bubbleParticle = null;
            bubblePerfab = null;
            // Entries are set to null rather than removed, so the list counts stay the same.
            for (int i = 0; i < glassAnimation.Count; i++)
            {
                glassAnimation[i] = null;
            }
            for (int i = 0; i < brokenGlassAnimation.Count; i++)
            {
                brokenGlassAnimation[i] = null;
            }
			Input.multiTouchEnabled = true;
            SetCharacterDressEnable(true);
            // SetSingState sees this on its next wake-up and exits.
            isPlayEnd = true;
            gameGlobalData.enableGrumpyMorphSignal.Dispatch(false);
			base.PlayEnd ();
			

        }
        //切换角色
        private void OnCategoryBtnSelect(ComBtnData pData)
        {
            if (isCanPlayAnimation == false)
            {
                return;
            }
			switch (pData.groupName) 
			{
				case "Bear":
					StartCoroutine(SetCurRole(pData.buttonName));
					break;
			}
        }

        /// <summary>
        /// Blocks input through isCanPlayAnimation and the button group's raycasts, both restored
        /// at the end. When the chosen bear differs from the current one, the old bear is parked
        /// and stopped, its callback is cleared, glass is frozen, effects end and the choice is
        /// logged. The chosen bear is then placed at the origin and hooked to OnPlayAniamtion. Its
        /// bath state is reset and it plays its entry clip into standby before poses are turned on.
        /// Choosing the current bear again skips the parking step but still replays the entry and
        /// resets the state.
        /// </summary>
        private IEnumerator SetCurRole(string pBearName)
        {
            if (bearTipCoro != null)
            {
                StopCoroutine(bearTipCoro);
            }
            // Hides hand tip 10, the bear-switch hint shown by ShowChangeBearTip.
            CommonHandTip.hideComHandTipSignal.Dispatch(10);

            isCanPlayAnimation = false;
            bearBtnsParent.GetComponent<CanvasGroup>().blocksRaycasts = false;
			if (roleControl.CurRole.name != pBearName) 
			{
	            roleControl.CurRole.transform.position = Vector3.up * 100;
                if (roleControl.CurRole.name == "Grumpy")
                {
                    (roleControl.CurRole.Animation.SceneAnimData as GameGrumpyBathAnimationData).SetPoseEnable(false);
                }
                else
                {
                    (roleControl.CurRole.Animation.SceneAnimData as GameBathAnimationData).SetPoseEnable(false);
                }
                if (roleControl.CurRole.name == "Grumpy")
                {
                    roleControl.CurRole.Animation.Play(bathData.standByGrumpyAni);
                }
                else
                {
                    roleControl.CurRole.Animation.Play(bathData.standByAni);
                }
                
                roleControl.CurRole.Animation.m_OnPlayAnimation = (t) =>
				{
				};
                this.PauseGlassAnimation();
				if (playPoseCoroutine != null)
				{
					StopCoroutine(playPoseCoroutine);
					waterParticle.Stop();
				}
				if (playBubbleCoroutine != null)
				{
					StopCoroutine(playBubbleCoroutine);
					bubbleParticle.Stop();
					if(bubbleObj != null)
					{
						GameObject.Destroy(bubbleObj);
					}
				}
                // Logged only when the bear actually changes.
                var pFlurryDic = new Dictionary<string, object>();
                pFlurryDic.Add(GlobalData.CurSceneID.GetFlurrySceneName(), pBearName);
                TallenorFlurry.LogEvent("Bear_Selection", pFlurryDic);
			}
			roleControl.CurRole = roleControl.GetOrCreateMainRole (pBearName,pBearName);
			roleControl.CurRole.transform.position = Vector3.zero;
			roleControl.CurRole.Animation.m_OnPlayAnimation = OnPlayAniamtion;
			gameGlobalData.curRoleId = pBearName;
            // Stopping and then starting restarts the five-second hint timer from zero for the new
            // bear.
            this.CountDownHandTip(false);
            this.CountDownHandTip(true);
            bathData.setCompleteStateSignal.Dispatch();
            // Only a bear's first selection in this scene adds the stain material.
            if (!bathData.washBearList.Contains(pBearName))
            {
                bathData.washBearList.Add(pBearName);
                bathData.addStainMatSignal.Dispatch();
            }
            bathData.addLeafSignal.Dispatch();
            bathData.addWaterMatSignal.Dispatch();
            // Soap and shower progress are per visit, so switching bears clears them.
            bathData.SoapCount = 0;
            bathData.isSoap = false;
            bathData.isShowerComplete = false;
			bathData.resetBubbleStateSignal.Dispatch ();
            roleControl.CurRole.Animation.SetAutoSwithEnable(false);
            enterParticle.Play();
            // The diving sound starts 0.5 seconds after the entry clip begins.
            StartCoroutine(TallenorWait.WaitForTime(0.5f, () => TallenorAudio.PlaySound("bath_diving")));
            // A leftover end sequence would act on roleControl.CurRole, which is now the new bear,
            // so it is stopped before the entry clip.
            if (stopAnimCoroutine != null)
            {
                StopCoroutine(stopAnimCoroutine);
            }
            // Grumpy plays the entry clip first and then its own standby transition; other bears
            // go from the entry clip straight into the shared standby clip.
            if (roleControl.CurRole.name == "Grumpy")
            {
				yield return roleControl.CurRole.Animation.StartPlay(bathData.enterAni);
                yield return StartCoroutine(PlayToolAnimationList(bathData.standByInGrumpyAni, bathData.standByGrumpyAni));
                (roleControl.CurRole.Animation.SceneAnimData as GameGrumpyBathAnimationData).InitNoInStandbyList();
            }
            else
            {
				yield return StartCoroutine(PlayToolAnimationList (bathData.enterAni, bathData.standByAni));
            }
            
            roleControl.CurRole.Animation.SetAutoSwithEnable(true);
            if (roleControl.CurRole.name == "Grumpy")
            {
                (roleControl.CurRole.Animation.SceneAnimData as GameGrumpyBathAnimationData).SetPoseEnable(true);
            }
            else
            {
                (roleControl.CurRole.Animation.SceneAnimData as GameBathAnimationData).SetPoseEnable(true);
            }
            bearBtnsParent.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.isCanPlayAnimation = true;
        }

        /// <summary>
        /// Collects the bears whose badge is still hidden and points hand tip 10 at one of them at
        /// random, using the badge's parent, which is that bear's button. For example, with three
        /// unfinished bears Random.Range returns 0, 1 or 2. With none left, no tip is shown.
        /// </summary>
        private IEnumerator ShowChangeBearTip()
        {
            List<GameObject> pAllUnComplteImage = new List<GameObject>();
            foreach(GameObject pImage in roleCompleteImageDic.Values)
            {
                if (pImage.activeSelf == false)
                {
                    pAllUnComplteImage.Add(pImage);
                }
            }
            if (pAllUnComplteImage.Count < 1)
            {
                yield break;
            }
            Vector3 pTipPos = Vector3.zero;
            var pIndex = UnityEngine.Random.Range(0, pAllUnComplteImage.Count);
            pTipPos = pAllUnComplteImage[pIndex].transform.parent.position;
            CommonHandTip.showComHandTipSignal.Dispatch(10, false, pTipPos, pTipPos);
            yield break;
        }

        /// <summary>
        /// Starts every prop as not played; Dictionary.Add throws if the inspector list holds the
        /// same Animation twice.
        /// </summary>
        private void InitGlassAnimation()
        {
            this.animationIsPlayed = new Dictionary<Animation, bool> ();
            for (int i = 0; i < glassAnimation.Count; i++)
            {
                animationIsPlayed.Add(glassAnimation[i], false);
            }
        }

        /// <summary>
        /// Waits two seconds after the sing clip is reported and continues only if layer 0 is still
        /// in the "bathroom_sing" state. It then picks a random prop that is not reversing. An idle
        /// prop starts breaking from the beginning with its smash sound, particle and an end
        /// watcher. A prop that is still playing, because PauseGlassAnimation froze it, resumes at
        /// speed 1 with its particle and sound unpaused.
        /// </summary>
        private IEnumerator PlayGlassAnimation()
        {
            yield return new WaitForSeconds (2f);
            if(!this.roleControl.CurRole.Animation.animator.GetCurrentAnimatorStateInfo(0).IsName("bathroom_sing"))
            {
                yield break;
            }
            if(glassAnimation.Count <= 0)
            {
                yield break;
            }
            bool isCanPlayGlass = false;
            for (int i = 0; i < glassAnimation.Count; i++)
            {
                // Speed -1 marks a prop being restored by PlayBrokenGlassBack; such props are
                // skipped.
                if (glassAnimation[i]["Take 001"].speed != -1)
                {
                    isCanPlayGlass = true;
                }
            }
            if (!isCanPlayGlass)
            {
                yield break;
            }
            int randomIndex = UnityEngine.Random.Range(0, glassAnimation.Count);
            // The check above guarantees at least one candidate, so this retry loop ends.
            while (glassAnimation[randomIndex]["Take 001"].speed == -1)
            {
                randomIndex = UnityEngine.Random.Range(0, glassAnimation.Count);
            }
            if (!glassAnimation[randomIndex].isPlaying)
            {
                glassAnimation[randomIndex].Play();
                currentPlayAnimation = glassAnimation[randomIndex];
                currentPlayAnimation["Take 001"].speed = 1;
                this.StartCoroutine(CheckAnimationEnd(currentPlayAnimation));
                TallenorAudio.StopOnTarget(glassAnimation[randomIndex].gameObject);
                if (glassAnimation[randomIndex].name.Contains("boli"))
                {
                    brokenPar[0].gameObject.SetActive(true);
                    brokenPar[0].Play();
                    TallenorAudio.PlayOnTarget(glassAnimation[randomIndex].gameObject, "bath_glass_smash");
                }
                else if (glassAnimation[randomIndex].name.Contains("guanzi"))
                {
                    brokenPar[1].gameObject.SetActive(true);
                    brokenPar[1].Play();
                    TallenorAudio.PlayOnTarget(glassAnimation[randomIndex].gameObject, "bath_flower_smash");
                }
                else if (glassAnimation[randomIndex].name.Contains("beizi"))
                {
                    brokenPar[2].gameObject.SetActive(true);
                    brokenPar[2].Play();
                    TallenorAudio.PlayOnTarget(glassAnimation[randomIndex].gameObject, "bath_cup_smash");
                }
            }
            else
            {
                if (glassAnimation[randomIndex].name.Contains("boli"))
                {
                    brokenPar[0].gameObject.SetActive(true);
                    brokenPar[0].Play();
                }
                else if (glassAnimation[randomIndex].name.Contains("guanzi"))
                {
                    brokenPar[1].gameObject.SetActive(true);
                    brokenPar[1].Play();
                }
                else if (glassAnimation[randomIndex].name.Contains("beizi"))
                {
                    brokenPar[2].gameObject.SetActive(true);
                    brokenPar[2].Play();
                }
                glassAnimation[randomIndex]["Take 001"].speed = 1;
                TallenorAudio.PauseOnTarget(glassAnimation[randomIndex].gameObject, false);
            }
            currentPlayAnimation = glassAnimation[randomIndex];
        }

        /// <summary>
        /// Runs when a tool starts and when bears switch. If the current prop is still breaking, it
        /// freezes the clip at speed 0, hides and pauses its particle, pauses its sound and records
        /// the prop as broken so it can be tapped back. If its clip is no longer playing, the prop
        /// is recorded as broken, removed from the breakable list and forgotten.
        /// </summary>
        private void PauseGlassAnimation()
        {
            if(currentPlayAnimation == null)
            {
                return;
            }
            if(!glassAnimation.Contains(currentPlayAnimation))
            {
                return;
            }
            if (currentPlayAnimation.isPlaying)
            {
                currentPlayAnimation["Take 001"].speed = 0;
                if (currentPlayAnimation.name.Contains("boli"))
                {
                    brokenPar[0].gameObject.SetActive(false);
                    brokenPar[0].Pause();
                }
                else if (currentPlayAnimation.name.Contains("guanzi"))
                {
                    brokenPar[1].gameObject.SetActive(false);
                    brokenPar[1].Pause();
                }
                else if (currentPlayAnimation.name.Contains("beizi"))
                {
                    brokenPar[2].gameObject.SetActive(false);
                    brokenPar[2].Pause();
                }
                TallenorAudio.PauseOnTarget(currentPlayAnimation.gameObject, true);
                if (!brokenGlassAnimation.Contains(currentPlayAnimation))
                {
                    brokenGlassAnimation.Add(currentPlayAnimation);
                }
            }
            else
            {
                if (!brokenGlassAnimation.Contains(currentPlayAnimation))
                {
                	brokenGlassAnimation.Add(currentPlayAnimation);
                }
				glassAnimation.Remove(currentPlayAnimation);
                currentPlayAnimation = null;				
            }
        }

        /// <summary>
        /// Checks once per frame until the break clip stops, and gives up if the prop starts
        /// reversing, leaving that case to CheckBrokenBackAnimationEnd. A prop already recorded as
        /// broken, from an earlier pause, just leaves the breakable list. Otherwise it is recorded
        /// as broken and its name is collected. Example: after three props with different names
        /// have each broken through to the end, the count reaches 3 and ShowHandTip runs.
        /// </summary>
        private IEnumerator CheckAnimationEnd(Animation tempAni)
        {
            while (tempAni != null && tempAni.isPlaying)
            {
                if (tempAni ["Take 001"].speed == -1)
                {
                    yield break;
                }
                yield return new WaitForEndOfFrame();

            }
            if (this.brokenGlassAnimation.Contains(tempAni))
            {
                this.glassAnimation.Remove(tempAni);
                yield break;
            }
            else if (tempAni != null)
            {
                Debug.LogError("CheckAnimationEnd");
                if (!brokenGlassAnimation.Contains(tempAni))
                {
                    brokenGlassAnimation.Add(tempAni);
                }
                if (!this.tempBrokenAnimName.Contains(tempAni.name))
                {
                    tempBrokenAnimName.Add(tempAni.name);
                    if (this.tempBrokenAnimName.Count == 3)
                    {
                        ShowHandTip();
                    }
                }
                this.glassAnimation.Remove(tempAni);
            }
        }

        /// <summary>
        /// Tap handler that restores a broken prop. It ignores taps on a prop still breaking
        /// forward, on a prop that is not broken and on one already reversing. It plays the restore
        /// particle chosen by name and runs the clip backwards. A prop at speed 1 finished its
        /// break, so it is moved to the clip's end and replayed at speed -1. Otherwise the prop is
        /// frozen at speed 0 and reverses from its current frame.
        /// </summary>
        private void PlayBrokenGlassBack(GameObject tempObj)
        {
			if (tempObj.GetComponent<Animation> ().isPlaying && tempObj.GetComponent<Animation> () ["Take 001"].speed == 1) 
			{
				return;
			}
			Animation tempAni = tempObj.GetComponent<Animation> ();
			if (!brokenGlassAnimation.Contains (tempAni)) 
			{
				return;
			}
            if (backObjList.Contains(tempObj))
            {
                return;
            }
            this.backObjList.Add(tempObj);
			this.HideHandTip (tempAni.name);
            TallenorAudio.PlaySound("button_click_26");
            if (tempObj.name.Contains("boli"))
            {
                this.brokenBackPar[0].Play();
            }
            else if (tempObj.name.Contains("guanzi"))
            {
                this.brokenBackPar[1].Play();
            }
            else if (tempObj.name.Contains("beizi"))
            {
                this.brokenBackPar[2].Play();
            }
            if (tempAni["Take 001"].speed == 1)
            {
                tempAni["Take 001"].normalizedTime = 1;
                tempAni.Play(tempObj.GetComponent<Animation>().clip.name);
                tempAni["Take 001"].speed = -1;
                StartCoroutine(CheckBrokenBackAnimationEnd(false, tempAni));
            }
            else
            {
                tempAni["Take 001"].speed = -1;
                StartCoroutine(CheckBrokenBackAnimationEnd(true, tempAni));
            }
        }

        /// <summary>
        /// Waits until the reverse clip stops. It then sets the speed back to 1, moves the prop
        /// from the broken list back to the breakable list, clears the tap guard and samples the
        /// clip.
        /// </summary>
        private IEnumerator CheckBrokenBackAnimationEnd(bool isCanReplay,Animation tempAni)
        {
            while (tempAni!=null && tempAni.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            if (tempAni != null)
            {
                tempAni["Take 001"].speed = 1;
                this.brokenGlassAnimation.Remove(tempAni);
                if (!this.glassAnimation.Contains(tempAni))
                {
                    this.glassAnimation.Add(tempAni);
                }
                if (this.backObjList.Contains(tempAni.gameObject))
                {
                    this.backObjList.Remove(tempAni.gameObject);
                }
                tempAni.Sample(0f);
            }
        }

        /// <summary>
        /// Runs at most once per scene. It picks a random broken prop, remembers its name for
        /// HideHandTip and shows hand tip 0 at a fixed position chosen by the prop's name; a name
        /// matching none of the three substrings leaves the position at zero.
        /// </summary>
        private void ShowHandTip()
        {
            if (isPlayedTip)
            {
                return;
            }
            isPlayedTip = true;
            Vector3 tipPos = Vector3.zero;
            int rand = UnityEngine.Random.Range(0, this.brokenGlassAnimation.Count);
            tipAnimName = this.brokenGlassAnimation[rand].name;
            if (this.brokenGlassAnimation[rand].name.Contains("boli"))
            {
                tipPos = new Vector3(-216, 132, 0);
            }
            else if (this.brokenGlassAnimation[rand].name.Contains("guanzi"))
            {
                tipPos = new Vector3(353, -42, 0);
            }
            else if (this.brokenGlassAnimation[rand].name.Contains("beizi"))
            {
                tipPos = new Vector3(270, -60, 0);
            }
            CommonHandTip.showComHandTipSignal.Dispatch(0, true, tipPos);
        }

        /// <summary>
        /// Hides tip 0 only when the restored prop is the one the tip points at.
        /// </summary>
        private void HideHandTip(string name)
        {
            if (tipAnimName == name)
            {
				CommonHandTip.hideComHandTipSignal.Dispatch (0);
            }
        }

        /// <summary>
        /// True restarts the five-second loop from zero; false stops it. Besides SetCurRole,
        /// bathData's signal can call this from elsewhere.
        /// </summary>
        private void CountDownHandTip(bool countDown)
        {
            if (countDown)
            {
                isCanCountDown = true;
                if (showHandTipCoroutine != null)
                {
                    StopCoroutine(showHandTipCoroutine);
                }
                showHandTipCoroutine = StartCoroutine(showHandTip());
            }
            else
            {
                isCanCountDown = false;
                if (showHandTipCoroutine != null)
                {
                    StopCoroutine(showHandTipCoroutine);
                }
            }
        }

        /// <summary>
        /// Dispatches showHandTipAfterFiveSecondsSignal every five seconds. The flag is checked
        /// again after each wait so that clearing it during a wait suppresses that dispatch.
        /// </summary>
        private IEnumerator showHandTip()
        {
            while(isCanCountDown)
            {
                yield return new WaitForSeconds(5);
                if (isCanCountDown)
                {
                    bathData.showHandTipAfterFiveSecondsSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Adds a hidden completion badge to each child of bearBtnsParent and keys it by the button
        /// name at the same index in allBearBtnDataList. The child order must therefore match the
        /// list order, and the list needs at least as many entries as there are children.
        /// </summary>
        private void InitRoleCompleteUis()
        {
            roleCompleteImageDic = new Dictionary<string,GameObject>();
            GameObject pCompletePerfab = Resources.Load<GameObject>("Com_Complete");
            for (int i = 0; i < this.bearBtnsParent.transform.childCount; i++)
            {
                Transform pTran = this.bearBtnsParent.transform.GetChild(i);
                GameObject pImageObj = GameObject.Instantiate(pCompletePerfab) as GameObject;
                pImageObj.transform.SetParent(pTran);
                pImageObj.transform.localPosition = new Vector3(27, -27, 0f);
                pImageObj.transform.localScale = Vector3.one;
                pImageObj.transform.localEulerAngles = Vector3.zero;
                this.roleCompleteImageDic.Add(comData.allBearBtnDataList[i].buttonName, pImageObj);
                pImageObj.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the bear's badge. Only the first time does it play a particle for two seconds,
        /// play the unlock sound and log the completion. An unknown id skips the badge. Every call,
        /// known id or not, restarts the bear-switch hint so it points at a bear that is still
        /// unfinished.
        /// </summary>
        private void SetRoleComplete(string pRoleId)
        {
            if (roleCompleteImageDic.ContainsKey(pRoleId))
            {
                var pBoolState = roleCompleteImageDic[pRoleId].activeSelf;
                roleCompleteImageDic[pRoleId].SetActive(true);
                if (pBoolState == false)
                {
                    var pEffect = Resources.Load<GameObject>("particle_getfree");
                    pEffect = GameObject.Instantiate(pEffect) as GameObject;
                    pEffect.transform.SetParent(roleCompleteImageDic[pRoleId].transform);
                    pEffect.transform.localPosition = Vector3.zero;
                    pEffect.transform.localScale = new Vector3(130, 100, 1);
                    TallenorAudio.PlaySound("button_click_10_unlock");
                    GameObject.Destroy(pEffect, 2);
                    var pDic = new Dictionary<string, object>();
                    pDic.Add(GlobalData.CurSceneID.GetFlurrySceneName(), pRoleId);
                    TallenorFlurry.LogEvent("Bear_Completed", pDic);
                }
            }
            if (this.bearTipCoro != null)
            {
                this.StopCoroutine(this.bearTipCoro);
            }
            CommonHandTip.hideComHandTipSignal.Dispatch(10);
            this.bearTipCoro = StartCoroutine(ShowChangeBearTip());
        }
    }
}
