/*
 * Plays the Show scene through the states that GameShowData.Instance.state reports: Design,
 * Arrange, Game, Video, LuckBag and Over. InShow seeds guideIndex, 5 by default, and enters the
 * scene. Arrange presses the design OK, waits 0.5 s for the arrange panel to slide in, then drags
 * bear icons up onto the stage positions. Perform then presses the arrange OK and waits 3.7 s,
 * during which four button_click_20 sounds play before the performance runs. Checks read both the
 * log and live objects: stage parents, animators, the progress view, saved video JSON, collection
 * data and the record.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocoPlay;
using Game;
using LitJson;
using UnityEngine;
using Xunit;
using ZenmeNia;

/// <summary>The Show scene's jobs, from the start as the console host runs them.</summary>
public class ShowJobsTests
{
    private static GameShowData Data => GameShowData.Instance;

    private static GameSession InShow(int guide = 5)
    {
        var game = new GameSession(seed: r => r.guideIndex = guide);
        game.Run("scene Show", "wait 0.5");
        return game;
    }

    /// <summary>
    /// Transform.Find searches under the scene manager. A missing name returns null, and reading
    /// gameObject from it throws.
    /// </summary>
    private static GameObject Part(GameSession game, string name) => game.Find<GameShowSceneManage>().transform.Find(name).gameObject;

    /// <summary>
    /// Bears are indexed in role list order. Bear 4 is the role whose instrument parent is
    /// InstrumentParent_Share.
    /// </summary>
    private static CocoRoleEntity Bear(int index) => CocoRoot.GetInstance<CocoRoleControl>().GetRoles()[index];

    /// <summary>Design done, then each bear i dragged straight up from its icon onto stage position i.</summary>
    private static void Arrange(GameSession game, int bears = 5)
    {
        // The design OK turns isCanTouchUI off until the panel has slid in, so the 0.5 s wait must
        // come before any bear drag.
        game.Run("click Common_Ok", "wait 0.5");
        for (int i = 0; i < bears; i++)
            game.Run("drag ArrangeBear" + i + " 0 200");
        game.Run("wait 0.1");
    }

    private static void Perform(GameSession game)
    {
        Arrange(game);
        // After the 3.7 s wait the state is Game. Later waits in these tests count from this
        // point.
        game.Run("click btnArrangeOK", "wait 3.7");
    }

    [Fact]
    public void EntryStartsTheDesignWithItsCameraUiMusicAndStepEvents()
    {
        var order = new List<string>();
        using var game = new GameSession(seed: r => r.guideIndex = 2);
        // The listener is added before the scene loads. On the first init signal it subscribes to
        // state changes, so the Design change is recorded between init False and init True.
        CocoRoot.GetInstance<CocoSceneInitFinishSignal>().AddListener(done =>
        {
            order.Add("init " + done);
            if (!done)
                CocoRoot.GetInstance<GameShowChangeStateSignal>().AddListener(state => order.Add(state.ToString()));
        });
        game.Run("scene Show", "wait 0.5");
        Assert.Equal(new[] { "init False", "Design", "init True" }, order);
        Assert.Equal(ShowState.Design, Data.state);
        Assert.Equal(new Vector3(0, 0.235f, 0.72f), Camera.main.transform.localPosition);
        Assert.Equal(new Vector3(10, 180, 0), Camera.main.transform.localEulerAngles);
        Assert.True(Part(game, "btnMap").activeSelf && Part(game, "designParent").activeSelf);
        Assert.False(Part(game, "arrangeParent").activeSelf || Part(game, "btnPause").activeSelf);
        Assert.True(game.Printed("[sound] show_1"));
        Assert.Contains(game.Output, l => l.StartsWith("[event] Show_StageDesign_entry_unlocked {Game_Duration: "));
        // Entering at guide step 2 moves the record on to step 3.
        Assert.Equal(3, game.Record.guideIndex);
    }

    [Fact]
    public void DesignDoneSlidesInTheArrangePanel()
    {
        using var game = InShow();
        // Right after the click the state is Arrange but touches are blocked. After 0.5 s the
        // design panel is gone, the arrange panel accepts touches, and tip 4 points at (−220, 60,
        // 0).
        game.Run("click Common_Ok");
        Assert.Equal(ShowState.Arrange, Data.state);
        Assert.False(Data.isCanTouchUI);
        game.Run("wait 0.5");
        Assert.False(Part(game, "designParent").activeSelf);
        Assert.True(Part(game, "arrangeParent").activeSelf && Data.isCanTouchUI);
        Assert.True(game.Printed("[event] Show_BearPlacing_Started"));
        Assert.True(game.Printed("[hand tip] 4 shown at (-220.0, 60.0, 0.0)"));
    }

    [Fact]
    public void ADroppedBearStandsOnTheNearestPositionWithItsInstrument()
    {
        using var game = InShow();
        Arrange(game, 0);
        // Bear 4 dropped at offset (−400, 190) lands on position 2, the nearest. Its role and its
        // Share instrument parent move under StagePos2 with drums animators and a shadow. After
        // bear 0 is placed, Cheer's instrument parent holds no shadow.
        game.Run("drag ArrangeBear4 -400 190", "wait 0.1");
        Assert.Equal(2, Data.ArrangeBearPosDict[4]);
        Assert.Equal("StagePos2", Bear(4).transform.parent.name);
        Assert.Equal("PlayerAnimator_drums", Bear(4).Animation.animator.runtimeAnimatorController.name);
        var drums = game.Find("InstrumentParent_Share").transform;
        Assert.Equal("StagePos2", drums.parent.name);
        Assert.Equal("InstrumentAnimator_drums", drums.Find("drums_001_001").GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.NotNull(drums.Find("Role_Shadow(Clone)"));
        game.Run("drag ArrangeBear0 0 200", "wait 0.1");
        Assert.Null(game.Find("InstrumentParent_Cheer").transform.Find("Role_Shadow(Clone)"));

        // A drop far from every position places nothing; a second bear on a taken one sends the first back.
        game.Run("drag ArrangeBear1 0 50", "wait 0.1");
        // Bear 1's drag of (0, 50) places nothing. Its drag to (200, 200) sends bear 4 back to −1
        // and hides both bear 4 and its drums. Re-dragging bear 4 puts it on position 4, with the
        // drums under StagePos4.
        Assert.False(Data.ArrangeBearPosDict.ContainsKey(1));
        game.Run("drag ArrangeBear1 200 200", "wait 0.1");
        Assert.Equal(-1, Data.ArrangeBearPosDict[4]);
        Assert.False(Bear(4).gameObject.activeSelf || drums.gameObject.activeSelf);
        game.Run("drag ArrangeBear4 0 200", "wait 0.1");
        Assert.Equal(4, Data.ArrangeBearPosDict[4]);
        Assert.True(Bear(4).gameObject.activeSelf && drums.gameObject.activeSelf);
        Assert.Equal("StagePos4", drums.parent.name);
    }

    [Fact]
    public void OkWorksOnlyWithAllFiveBearsPlaced()
    {
        using var game = InShow();
        Arrange(game, 4);
        // With four bears placed the OK ignores clicks and the state stays Arrange. The fifth bear
        // enables it and shows tip 5. Moving bear 4 again, to (−200, 200) from its icon, disables
        // it.
        var ok = game.Find("btnArrangeOK").GetComponent<CocoUINormalButton>();
        Assert.False(ok.handleClick);
        game.Run("click btnArrangeOK", "wait 1");
        Assert.Equal(ShowState.Arrange, Data.state);
        game.Run("drag ArrangeBear4 0 200", "wait 0.1");
        Assert.True(ok.handleClick);
        Assert.True(game.Printed("[hand tip] 5 shown at (0.0, 0.0, 0.0)"));
        game.Run("drag ArrangeBear4 -200 200", "wait 0.1");
        Assert.False(ok.handleClick);
    }

    [Fact]
    public void ThePerformancePlaysTheTrackOnceRecordsEffectsAndSavesTheVideo()
    {
        using var game = InShow();
        // Timeline from here: the effect 2 click at about 2 s is stamped 2 to 2.2. Progress reads
        // 0.03 to 0.06 at about 2.5 s, 0.55 to 0.65 at about 32.5 s, and 1 after about 58.5 s.
        Perform(game);
        Assert.Equal(ShowState.Game, Data.state);
        Assert.Equal(4, game.Output.Count(l => l == "[sound] button_click_20"));
        Assert.Equal("cameraParent", Camera.main.transform.parent.name);
        Assert.True(Part(game, "effectUIParent").activeSelf && Part(game, "btnPause").activeSelf);
        var progress = Part(game, "progressParent").GetComponentInChildren<CocoUIProgressView>();
        game.Run("wait 2", "click BtnEffect2", "wait 0.5", "click BtnEffect4");
        Assert.InRange(progress.GetValue(), 0.03f, 0.06f);
        Assert.NotEmpty(game.Find("BtnEffect2").transform.Find("effectParent").GetComponentsInChildren<GameShowParticleView>());
        game.Run("wait 30");
        Assert.InRange(progress.GetValue(), 0.55f, 0.65f);
        Assert.False(game.Printed("[popup] CommonVideoSavedPopup shown"));
        game.Run("wait 26");
        Assert.Equal(1f, progress.GetValue());
        Assert.Equal(ShowState.Video, Data.state);
        Assert.True(game.Printed("[event] Show_ShowMiniGame_Completed {ProgressStatus: 100%}"));
        Assert.True(game.Printed("[popup] CommonVideoSavedPopup shown"));

        var json = CocoRoot.GetInstance<CommonVideoStateModel>().recordVideoList.Single();
        var video = JsonMapper.ToObject<GameShowVideoData>(json);
        // The saved video's name, scene and screenshot path all use Show_0. It holds the two
        // effect indices in click order, Share's default drums, all five instruments, and bear 0's
        // dress ids under its role id.
        Assert.Equal(("Show_0", CocoSceneID.Show, "Show_0"), (video.videoName, video.sceneID, video.screenShotPath));
        Assert.Equal(new[] { 2, 4 }, video.recordOperateList.Select(o => o.effectPackIndx));
        Assert.InRange(video.recordOperateList[0].time, 2f, 2.2f);
        Assert.Equal("drums_001_001", video.instrumentIds["Share"]);
        Assert.Equal(Bear(0).Dress.GetAllDressIds(), video.allDressIdsList[Bear(0).RoleId]);
        Assert.Equal(5, video.instrumentIds.Count);
        Assert.True(File.Exists(Path.Combine(game.DataDir, "persistent", "Show_0.png")));
        Assert.Equal(json, game.GlobalData.curVideoJson);
    }

    [Fact]
    public void ClosingTheSavedPopupGivesTheLuckBagWhoseBearJoinsTheCollection()
    {
        // At guide 3, closing the saved popup starts the LuckBag state and sets showCompleted. It
        // also sets nextDailyTime more than 5 h ahead and logs the collectible impression.
        using var game = InShow(3);
        Perform(game);
        game.Run("wait 58.5");
        Assert.Equal(ShowState.Video, Data.state);
        game.Run("click Popup_Close");
        Assert.Equal(ShowState.LuckBag, Data.state);
        Assert.True(game.GlobalData.showCompleted);
        Assert.True(game.Record.nextDailyTime > System.DateTime.Now.AddHours(5));
        Assert.True(game.Printed("[event] FirstTimeFlow_9a_Show_Collectible_Impression"));
        // luckBagParent is hidden by 5 s. After 1.5 s more, Escape opens the bag: one collection
        // type is added, showCompletedTimes becomes 1, no achievement object is left at the root,
        // and the saved collection JSON carries the current addIndex.
        game.Run("wait 5");
        Assert.False(Part(game, "luckBagParent").activeSelf);
        game.Run("wait 1.5", "key Escape");
        Assert.True(game.Printed("[event] FirstTimeFlow_9b_Show_Collectible_Opened"));
        Assert.Equal(1, GameCollectionData.Instance.GetToatalCollectionTypeCount());
        Assert.Equal(1, game.Record.showCompletedTimes);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.parent == null && t.name.StartsWith("player@achievementX3"));
        Assert.Contains("\"addIndex\":" + GameCollectionData.Instance.recordData.addIndex, game.Record.GetString(GameCollectionData.KEY_COLLECTION));
        // After 7 s more the state is Over and Collection loads. Back on the Map, showCompleted
        // makes the rate popup appear.
        game.Run("wait 7");
        Assert.Equal(ShowState.Over, Data.state);
        Assert.True(game.Printed("[scene] Collection entered"));

        game.Run("scene Map", "wait 3.5");
        Assert.True(game.Printed("[popup] Panel_RateUSPop shown"));
    }

    [Fact]
    public void ATouchInTheLuckBagsFirstSecondStillLetsADragOpenIt()
    {
        using var game = InShow(3);
        Perform(game);
        // A tap 0.25 s after luckBagParent is hidden still lets the later 150 px drag open the bag
        // and reach Collection.
        game.Run("wait 58.5", "click Popup_Close", "wait 5.25", "tap", "wait 2", "drag 0 150", "wait 8");
        Assert.True(game.Printed("[scene] Collection entered"));
    }

    [Fact]
    public void ATapAfterTheRevealSendsTheBearToTheCollectionAtOnce()
    {
        using var game = InShow(3);
        Perform(game);
        // A tap after the reveal ends the show within 0.6 s. Over the next 5 s the firework plays
        // once, and the completion is counted once.
        game.Run("wait 58.5", "click Popup_Close", "wait 6.5", "key Escape", "wait 1.5", "tap", "wait 0.6");
        Assert.Equal(ShowState.Over, Data.state);
        game.Run("wait 5");
        Assert.Equal(1, game.Output.Count(l => l == "[sound] button_click_09_firework"));
        Assert.Equal(1, game.Record.showCompletedTimes);
    }

    [Fact]
    public void PauseStopsThePerformanceUntilPlayOrClose()
    {
        using var game = InShow();
        Arrange(game);
        // Before the performance, both the pause button and Escape are ignored. Once it runs,
        // pause opens the popup and sets timeScale to 0. Play closes the popup and restores
        // timeScale 1.
        game.Run("click btnShowPause", "key Escape");
        Assert.False(game.Printed("[popup] Panel_PuasePop shown"));
        game.Run("click btnArrangeOK", "wait 4", "click btnShowPause");
        Assert.True(game.Printed("[popup] Panel_PuasePop shown"));
        Assert.Equal(0f, Time.timeScale);
        float begin = Data.playBeginTime;
        game.Run("click Pause_Play");
        Assert.True(game.Printed("[popup] Panel_PuasePop closed"));
        Assert.Equal(1f, Time.timeScale);
        // The two Escape presses add exactly one more pause popup. Its close button restores
        // timeScale and clears isPopupShowing, and playBeginTime stays unchanged throughout.
        game.Run("key Escape", "key Escape");
        Assert.Equal(2, game.Output.Count(l => l == "[popup] Panel_PuasePop shown"));
        game.Run("click Pause_Popup_Close", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CocoMainController.isPopupShowing);
        Assert.Equal(begin, Data.playBeginTime);
    }

    [Fact]
    public void BackLeavesToTheSceneBeforeAndCountsThePlacedBears()
    {
        using var game = InShow();
        Arrange(game, 2);
        // Back with two bears placed logs a count of 2 and returns to the Map. It empties the
        // position dictionary and moves bear 0 back under Roles.
        game.Run("click Common_Back", "wait 0.5");
        Assert.True(game.Printed("[event] Show_BearPlacing_Exit {Bears_Placed: 2}"));
        Assert.Equal("Map", game.GlobalData.CurSceneID.ToString());
        Assert.Empty(Data.ArrangeBearPosDict);
        Assert.Equal("Roles", Bear(0).transform.parent.name);
    }
}
