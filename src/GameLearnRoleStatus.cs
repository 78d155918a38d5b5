/*
 * While the Learn scene is locked in globalData, stages a display under this object: a temporary
 * role playing a piano animation, a piano dress item and the note particle. It then rechecks on
 * every store update and destroys itself once the scene is unlocked.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using ZenmeNia;
using Game;

public class GameLearnRoleStatus : GameView {

    /// <summary>
    /// 音符粒子的显示
    /// </summary>
    public GameObject noteParticle;
    [Inject]
    public GameGlobalData globalData { get; set; }
    [Inject]
    public TallenorRoleControl roleControl { get; set; }
    [Inject]
    public TallenorStoreUpdateStateSignal storeUpdateSignal { get; set; }

    protected override void Start()
    {
        base.Start();
        CheckLockStatus();
        // Subscribed here in Start and removed in RemoveListeners.
        storeUpdateSignal.AddListener(UpdateLockStatus);
    }
    protected override void OnUnRegister()
    {
        // Drops the particle reference when the view unregisters.
        noteParticle = null;
        base.OnUnRegister();
    }
    protected override void RemoveListeners()
    {
        storeUpdateSignal.RemoveListener(UpdateLockStatus);
        base.RemoveListeners();
    }

    /// <summary>
    /// 检查角色鎖的状态
    /// </summary>
    private void CheckLockStatus()
    {
        TallenorRoleEntity player = null;

        // Hidden first, so the particle shows only in the locked case.
        noteParticle.SetActive(false);
        if (globalData.IsSceneLock(TallenorSceneID.Learn))
        {
            player = roleControl.CreateTempRole("Harmoney", "Harmoney", null, false);

            player.gameObject.SetActive(true);
            player.transform.localPosition = new Vector3(-0.0688f, 1.777f, 6.4296f);
            player.transform.localEulerAngles = new Vector3(17f,12f,0);
            // SetParent keeps the world pose by default, so the pose set just before it is kept in
            // world terms rather than reapplied relative to this object.
            player.transform.SetParent(this.transform);
            player.Animation.animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/PlayerAnimator_piano");
            player.Animation.animator.Play("play");
            player.Shadow.EnableFollowFreezeY(0f);
            player.Shadow.ShadowSize = Vector3.one;
            player.Shadow.ShadowStrength = 0.5f;

            //添加钢琴
            string pianoDressItemId = "piano_002_001";

            var go = new GameObject("PianoParent_" + pianoDressItemId);


            var pianoLoader = go.AddComponent<TallenorDressItemLoader>();
            var idList = new List<string> { pianoDressItemId };
            // The load callback does nothing, so the placement below does not depend on it.
            pianoLoader.LoadItemDict(idList, (itemGoDict) =>
                {
                }, string.Empty);

            pianoLoader.transform.localPosition = new Vector3(-0.0688f, 1.777f, 6.4296f);
            pianoLoader.transform.localEulerAngles = new Vector3(17f, 12f, 0);
            pianoLoader.transform.SetParent(this.transform);

            noteParticle.SetActive(true);
            noteParticle.transform.localPosition = new Vector3(-0.0688f, 1.7896f, 6.4296f);


            // Moving this object afterwards carries the role, piano and particle with it.
            this.transform.localPosition = Vector3.up * 0.02f;
        }
    }

    /// <summary>
    /// Called on each store update; destroying this object also removes the staged role and piano
    /// beneath it.
    /// </summary>
    private void UpdateLockStatus()
    {
        if (!globalData.IsSceneLock(TallenorSceneID.Learn))
        {
            Destroy(this.gameObject);
        }
    }

}
