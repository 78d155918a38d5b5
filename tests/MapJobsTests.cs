/*
 * Plays the Map scene through a GameSession and checks its log and its live objects. GameSession
 * takes console commands such as wait, tap, click, down, up and key through Run, and collects
 * printed lines in Output. Each test opens its own session. Most open through AtGuideStep, which
 * writes guideIndex into the record before the scene starts, so the guide begins at a chosen step.
 * The timeline the tests rely on is this: the entrance sound is heard by 0.2 s, the buildings have
 * flown in by 3.2 s, and the first hand tip comes after that. For this reason most checks first
 * wait 3.5 s.
 */
using System.IO;
using System.Linq;
using CocoPlay;
using Game;
using LitJson;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

/// <summary>The Map scene's jobs, from the start as the console host runs them.</summary>
public class MapJobsTests
{
    /// <summary>
    /// The seed runs on the record before the Map scene opens, so the guide reads the chosen step
    /// on entry. Many tests use step 5 because the step-four test moves the guide on to it, which
    /// puts them past the building invitations.
    /// </summary>
    private static GameSession AtGuideStep(int step) => new GameSession(seed: r => r.guideIndex = step);

    [Fact]
    public void FirstRunSeedsTheRolesAndTheSecondLoadsThem()
    {
        // dir is declared outside the first using block so that, after the first session is
        // disposed, the second session can reopen the same data directory.
        string dir;
        using (var game = new GameSession())
        {
            dir = game.DataDir;
            Assert.True(game.Printed("[scene] Map entered"));
            // A fresh record makes Harmoney the current role and holds five roles. Keys is
            // compared as a sequence, so the insertion order is part of the check.
            Assert.Equal("Harmoney", game.Record.curRoleId);
            Assert.Equal(new[] { "Cheer", "Harmoney", "Grumpy", "Funshine", "Share" }, game.Record.roleDataDic.Keys);
            Assert.Equal("drums_001_001", game.GlobalData.getRoleData("Share").defaultInstd);
        }
        // The saved file is edited between the two sessions. The Cheer entry becomes a JSON string
        // of a role data that holds only an instrument id, and the second session must read it
        // back.
        var saved = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dir, "persistent", "record.json")));
        saved["roles"]["Cheer"] = JsonMapper.ToJson(new CocoRoleData { instrumentId = "guitar_002_003" });
        File.WriteAllText(Path.Combine(dir, "persistent", "record.json"), saved.ToJson());
        // Passing dir loads the record already on disk instead of seeding a new one. A count of
        // five shows that loading the edited Cheer entry keeps the other four roles.
        using (var game = new GameSession(dir))
        {
            Assert.Equal("guitar_002_003", game.GlobalData.getRoleData("Cheer").instrumentId);
            Assert.Equal(5, game.GlobalData.getAllRoleDataDic.Count);
            Assert.True(game.Printed("[scene] Map entered"));
        }
    }

    [Fact]
    public void EntrancePlaysThenBuildingsFlyInThenTheGuideRuns()
    {
        using var game = new GameSession();
        // Every role is active straight away on entry, before any wait has run.
        Assert.All(CocoRoot.GetInstance<CocoRoleControl>().GetRoles(), r => Assert.True(r.gameObject.activeSelf));
        var trumpet = game.Find("TrumpetParent_Harmoney").transform.GetChild(0);
        Assert.StartsWith("trumpet_00", trumpet.name);
        Assert.NotNull(trumpet.GetComponent<Animator>());
        var building = game.Find("Dressup").GetComponent<MapSceneSwitchButton>();
        // At 0.2 s the trumpet sound has played and its animator is in sceneenter. The buildings
        // still have blocksRaycasts off, so a tap on one during the fly-in reaches nothing.
        game.Run("wait 0.2");
        Assert.True(game.Printed("[sound] player@trumpet_play01"));
        Assert.True(trumpet.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("sceneenter"));
        Assert.False(building.GetComponent<CanvasGroup>().blocksRaycasts);
        // At 3.2 s in total the fly-in has ended: raycasts are on and the move parent's scale has
        // reached at least 0.99.
        game.Run("wait 3");
        Assert.True(building.GetComponent<CanvasGroup>().blocksRaycasts);
        Assert.True(building.moveParent.localScale.x >= 0.99f);
        // No hand tip shows yet. It appears after 0.3 s more, at the origin, because no button was
        // moved.
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip]"));
        game.Run("wait 0.3");
        Assert.Contains("[hand tip] 0 shown at (0.0, 0.0, 0.0)", game.Output);
    }

    [Theory]
    [InlineData(0, "duMapButton", "FirstTimeFlow_1_DU_Invite")]
    [InlineData(1, "insMapButton", "FirstTimeFlow_4a_InstrumentShop_Invite")]
    [InlineData(2, "showMapButton", null)]
    public void FirstThreeGuideStepsPointAtTheirBuilding(int step, string button, string flurryEvent)
    {
        // Moving the button to (3, 2, 0) before the tip shows proves that tip 0 is placed at that
        // button's position. For step 2 the expected flag is false, so the event line must not be
        // printed.
        using var game = AtGuideStep(step);
        game.Find(button).transform.position = new Vector3(3, 2, 0);
        game.Run("wait 3.5");
        Assert.Contains("[hand tip] 0 shown at (3.0, 2.0, 0.0)", game.Output);
        Assert.Equal(flurryEvent != null, game.Printed("[event] " + flurryEvent));
        Assert.True(game.Find<MapSceneManager>().grayMask.activeSelf);
        Assert.True(game.Find<MapSceneManager>().shieldImage.activeSelf);
        // After 11 s more, the idle tip 1 has still not appeared and guideIndex still equals step,
        // so showing these tips does not move the guide on.
        game.Run("wait 11");
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 1"));
        Assert.Equal(step, game.Record.guideIndex);
    }

    [Fact]
    public void StepThreeEndsTheFirstTimeFlowAndPointsAtCollection()
    {
        // Step 3 points tip 2 at the collection button, marks the first-time flow as over, moves
        // guideIndex to 4 and turns the shield image off.
        using var game = AtGuideStep(3);
        game.Find("collectionButton").transform.position = new Vector3(5, 0, 0);
        game.Run("wait 3.5");
        Assert.Contains("[hand tip] 2 shown at (5.0, 0.0, 0.0)", game.Output);
        Assert.True(CocoRoot.GetInstance<CocoGlobalRecordModel>().FirstTimeFlowOver);
        Assert.Equal(4, game.Record.guideIndex);
        Assert.False(game.Find<MapSceneManager>().shieldImage.activeSelf);
    }

    [Fact]
    public void AfterAFinishedShowTheRateUsPopupShowsThenTheTipPointsAtVideo()
    {
        // With showCompleted set, the rate popup comes first and no tip shows while it is open.
        // Closing it brings tip 2 at the video button and clears the flag.
        using var game = AtGuideStep(3);
        game.GlobalData.showCompleted = true;
        game.Find("videoButton").transform.position = new Vector3(0, 4, 0);
        game.Run("wait 3.5");
        Assert.True(game.Printed("[popup] Panel_RateUSPop shown"));
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip]"));
        game.Run("click Popup_Close", "wait 0.2");
        Assert.Contains("[hand tip] 2 shown at (0.0, 4.0, 0.0)", game.Output);
        Assert.False(game.GlobalData.showCompleted);
    }

    [Fact]
    public void StepFourPointsAtVideoOnlyWhenBackFromCollection()
    {
        // At step 4, leaving FrontSceneID unchanged shows no tip 2 and keeps the index at 4.
        // Setting it to Collection shows tip 2 and advances the index to 5.
        using (var game = AtGuideStep(4))
        {
            game.Run("wait 3.5");
            Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 2"));
            Assert.Equal(4, game.Record.guideIndex);
        }
        using (var game = AtGuideStep(4))
        {
            game.GlobalData.FrontSceneID = CocoSceneID.Collection;
            game.Run("wait 3.5");
            Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 2 shown"));
            Assert.Equal(5, game.Record.guideIndex);
        }
    }

    [Fact]
    public void IdleTipShowsAfterTenSecondsATouchHidesItAndTheReleaseRestartsTheWait()
    {
        using var game = AtGuideStep(5);
        // After the 3.5 s entrance and 9 s more, the idle tip is still hidden. It shows 1.2 s
        // later, so the wait ends between 9 and 10.2 s after the entrance.
        game.Run("wait 3.5", "wait 9");
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 1"));
        game.Run("wait 1.2");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
        // A touch down hides the tip. Output is then cleared, so the checks that follow see only
        // lines printed after this point.
        game.Run("down 10 10");
        Assert.Contains("[hand tip] 1 hidden", game.Output);
        game.Output.Clear();
        // The 5 s spent holding the touch do not count. Timed from the release, the tip again
        // stays hidden at 9 s and shows by 10.2 s.
        game.Run("wait 5", "up 10 10", "wait 9");
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
        game.Run("wait 1.2");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
    }

    [Fact]
    public void TappingABuildingEntersItsSceneThroughTheSwitchSignal()
    {
        using var game = AtGuideStep(5);
        CocoSceneID switched = CocoSceneID.None;
        CocoRoot.GetInstance<MapSceneData>().mapSwitchSceneSignal.AddListener(id => switched = id);
        // A tap during the entrance is refused with an input line. After the entrance, the tap
        // sends Dressup through mapSwitchSceneSignal and that scene loads.
        game.Run("tap Dressup");
        Assert.Contains("[input] Dressup does not take taps now", game.Output);
        game.Run("wait 3.5", "tap Dressup");
        Assert.Equal(CocoSceneID.Dressup, switched);
        Assert.True(game.Printed("[scene] Dressup entered"));
    }

    [Fact]
    public void LockedBuildingsAreGreyUntilBought()
    {
        using var game = AtGuideStep(5);
        Color Tint(string building) => game.Find(building).GetComponentInChildren<Image>().color;
        // Locked buildings carry a grey tint of 167/255 on the red, green and blue channels with
        // full alpha. Open buildings carry plain white.
        var grey = new Color(167f / 255, 167f / 255, 167f / 255, 1);
        foreach (var locked in new[] { "Learn", "FixInstrument", "Bath", "Photo" })
            Assert.Equal(grey, Tint(locked));
        foreach (var open in new[] { "Dressup", "InstrumentShop", "Show", "Coloring", "RecordingStudio" })
            Assert.Equal(Color.white, Tint(open));
        // The purchase is marked and the store update signal is dispatched by hand. Learn then
        // turns white while Bath stays grey.
        StoreService.MarkPurchasedForTest("Learn");
        CocoRoot.GetInstance<CocoStoreUpdateStateSignal>().Dispatch();
        Assert.Equal(Color.white, Tint("Learn"));
        Assert.Equal(grey, Tint("Bath"));
    }

    [Fact]
    public void ShowOpensTheLimitPopupUntilTheInstrumentShopWasEntered()
    {
        using (var game = AtGuideStep(5))
        {
            // At step 5 without insSceneEntered, the Show tap opens the limit popup. Its
            // instrument sprite name starts with one of five instrument names, and the popup logs
            // an impression event. Closing it logs a close event and clears isPopupShowing.
            game.Run("wait 3.5", "tap Show");
            Assert.True(game.Printed("[popup] Map_ShowLImitPopup shown"));
            Assert.True(game.Printed("[event] Instrument_Invite_PopUp_Impression"));
            var popup = game.Find<MapLimitShowPopup>();
            Assert.Matches("^(drums|guitar|piano|singing|trumpet)_", popup.insImage.sprite.name);
            game.Run("click Popup_Close");
            Assert.True(game.Printed("[event] Instrument_Invite_PopUp_Closed"));
            Assert.True(game.Printed("[popup] Map_ShowLImitPopup closed"));
            Assert.False(CocoMainController.isPopupShowing);
        }
        using (var game = AtGuideStep(5))
        {
            // Once insSceneEntered is set, the same tap goes straight into Show.
            game.GlobalData.insSceneEntered = true;
            game.Run("wait 3.5", "tap Show");
            Assert.False(game.Printed("[popup] Map_ShowLImitPopup shown"));
            Assert.True(game.Printed("[scene] Show entered"));
        }
        using (var game = AtGuideStep(2))
        {
            // At guide step 2 the Show tap enters the scene even though insSceneEntered was never
            // set.
            game.Run("wait 3.5", "tap Show");
            Assert.True(game.Printed("[scene] Show entered"));
        }
    }

    [Theory]
    [InlineData("MapStore", "[popup] MainStorePopup shown")]
    [InlineData("MapTV", "[popup] CommonVideoUiPopup shown")]
    [InlineData("MapCollection", "[scene] Collection entered")]
    public void NamedButtonsWorkOnlyAfterTheEntrance(string button, string result)
    {
        using var game = AtGuideStep(5);
        // A click during the entrance gives no result. After 3.5 s it does. Only the collection
        // button logs its click event, and none of the three buttons buys the full version.
        game.Run("click " + button);
        Assert.False(game.Printed(result));
        game.Run("wait 3.5", "click " + button);
        Assert.True(game.Printed(result));
        Assert.Equal(button == "MapCollection", game.Printed("[event] Collection_Button_Clicked"));
        Assert.False(game.GlobalData.IsPurchased(CocoStoreID.FullVersion));
    }

    [Theory]
    [InlineData("InvitationOk", "Show")]
    [InlineData("ShowLimitOk", "InstrumentShop")]
    public void PopupOkButtonsCloseThePopupAndEnterTheirScene(string button, string scene)
    {
        using var game = AtGuideStep(5);
        game.Run("wait 3.5");
        // The invitation popup is opened directly, without a mask. Each OK button closes it and
        // enters its scene, and only ShowLimitOk sets inviteInsPopupOkClicked.
        CocoMainController.ShowPopup("InvitationPopup", IModalMaskType.NonMasked);
        game.Run("click " + button);
        Assert.True(game.Printed("[popup] InvitationPopup closed"));
        Assert.Contains(game.Output, l => l.StartsWith("[scene] " + scene + " "));
        Assert.Equal(button == "ShowLimitOk", game.GlobalData.inviteInsPopupOkClicked);
    }

    [Fact]
    public void KeyTSpawnsTheLuckBag()
    {
        // This session has the default guide. The T key spawns a LuckBag clone into the scene.
        using var game = new GameSession();
        game.Run("key T");
        Assert.NotNull(game.Find("LuckBag(Clone)"));
    }
}
