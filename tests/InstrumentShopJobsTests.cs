/*
 * Enters the instrument shop scene through GameSession and checks its jobs. It covers the
 * categories, instruments and badges built on entry, sliding to another bear, and category buttons
 * that move the camera and list items. It also covers picking free and locked instruments, drag
 * and pinch, hand tips, and choices being saved for the map and the next run. Helpers find a
 * bear's role, animator and shown instrument, and list a parent's children by name in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CocoPlay;
using Game;
using UnityEngine;
using Xunit;
using ZenmeNia;

/// <summary>The Instrument shop scene's jobs, from the start as the console host runs them.</summary>
public class InstrumentShopJobsTests
{
    /// <summary>
    /// The seed writes the guide step into the record before boot. Passing dataDir lets a second
    /// session reopen a first session's saves.
    /// </summary>
    private static GameSession EnterShop(int guideStep = 0, string dataDir = null)
    {
        var game = new GameSession(dataDir, r => r.guideIndex = guideStep);
        game.Run("scene InstrumentShop", "wait 3");
        return game;
    }

    private static CocoRoleEntity Role(string id) => CocoRoot.GetInstance<CocoRoleControl>().GetRole(id);

    private static Animator Player(string id) => Role(id).Animation.animator;

    /// <summary>
    /// The instrument shown for a bear is the first child under its InstrumentParent_ object.
    /// </summary>
    private static Transform Instrument(GameSession game, string roleId) => game.Find("InstrumentParent_" + roleId).transform.GetChild(0);

    private static List<string> Children(GameSession game, string parent) =>
        Enumerable.Range(0, game.Find(parent).transform.childCount).Select(i => game.Find(parent).transform.GetChild(i).name).ToList();

    /// <summary>
    /// Passing true includes inactive objects, so badges not yet shown are counted too.
    /// </summary>
    private static IEnumerable<Transform> Badges(GameSession game) =>
        game.Find("bearBtnsParent").GetComponentsInChildren<Transform>(true).Where(t => t.name == "Com_Complete(Clone)");

    private static string InstrumentOf(GameSession game, string roleId) => game.GlobalData.getRoleData(roleId).instrumentId;

    /// <summary>Every draw is 0.5: a pick restarts "show" only above 0.75, so the instrument copies the bear's state, and the
    /// standby loop's draws play "show".</summary>
    private sealed class HalfRandom : System.Random { protected override double Sample() => 0.5; }

    [Fact]
    public void EntryBuildsTheCategoriesTheInstrumentsAndTheBadgesAndMovesTheGuideOn()
    {
        using var game = EnterShop(1);
        // Entering at guide step 1 moves the record on to step 2.
        Assert.Equal(2, game.Record.guideIndex);
        Assert.Equal(new[] { "guitar", "piano", "drums", "singing", "trumpet" }, Enumerable.Range(0, 5).Select(i => game.Find("categoryBtnsParent").transform.GetChild(i).GetComponent<ComBtnView>().btnData.buttonName));
        var kinds = new Dictionary<string, string> { ["Cheer"] = "guitar", ["Harmoney"] = "singing", ["Grumpy"] = "trumpet", ["Funshine"] = "piano", ["Share"] = "drums" };
        foreach (var pair in kinds)
        {
            // Each bear starts with the first item of its kind and that kind's instrument
            // animator; for example, Cheer starts with guitar_001_001.
            Assert.Equal(pair.Value + "_001_001", Instrument(game, pair.Key).name);
            Assert.Equal("InstrumentAnimator_" + pair.Value, Instrument(game, pair.Key).GetComponent<Animator>().runtimeAnimatorController.name);
            // Only drums and piano get a shadow under the instrument.
            Assert.Equal(pair.Value == "drums" || pair.Value == "piano", game.Find("InstrumentParent_" + pair.Key).transform.Find("Role_Shadow(Clone)") != null);
        }
        Assert.Same(Role("Harmoney"), CocoRoot.GetInstance<CocoRoleControl>().CurRole);
        Assert.Equal("PlayerAnimator_singing", Player("Harmoney").runtimeAnimatorController.name);
        // Harmoney, the current bear, stands at x 0 and Cheer at x -0.25.
        Assert.Equal(-0.25f, Role("Cheer").transform.localPosition.x, 4);
        Assert.Equal(0f, Role("Harmoney").transform.localPosition.x, 4);
        // Harmoney's kind is singing, so the list holds its 15 items: sets 1 to 3 with five items
        // each, from singing_001_001 to singing_003_005.
        Assert.Equal(Enumerable.Range(1, 3).SelectMany(s => Enumerable.Range(1, 5).Select(i => $"singing_00{s}_00{i}")), Children(game, "itemBtnsParent"));
        Assert.Equal(5, Badges(game).Count());
        Assert.All(Badges(game), t => Assert.False(t.gameObject.activeSelf));
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[event] Bear_Selection"));
        // Entry sends no bear selection event, and the entry hand tip points at the second singing
        // item.
        Assert.Equal("[hand tip] 0 shown at " + game.Find("singing_001_002").transform.position, game.Output.Last(l => l.StartsWith("[hand tip] 0 shown")));
    }

    [Fact]
    public void BearButtonSlidesTheBearsOverAndTakesNoTapsMeanwhile()
    {
        using var game = EnterShop();
        // The Cheer tap comes 0.2 seconds into the slide and is refused while Harmoney is still
        // moving off.
        game.Run("tap BearBtn_Share", "wait 0.2", "tap BearBtn_Cheer");
        Assert.True(game.Printed("[event] Bear_Selection {Instrument shop: Share}"));
        Assert.True(game.Printed("[input] BearBtn_Cheer does not take taps now"));
        Assert.True(Role("Harmoney").transform.localPosition.x > 0.05f);
        game.Run("wait 1");
        Assert.Equal("Share", game.Record.curRoleId);
        Assert.Same(Role("Share"), CocoRoot.GetInstance<CocoRoleControl>().CurRole);
        Assert.Equal("PlayerAnimator_drums", Player("Share").runtimeAnimatorController.name);
        // After the slide, Share is current, plays show on the drums animator, stands at x 0 and
        // lists drums items.
        Assert.True(Player("Share").GetCurrentAnimatorStateInfo(0).IsName("show"));
        Assert.Equal(0f, Role("Share").transform.localPosition.x, 4);
        Assert.StartsWith("drums_", Children(game, "itemBtnsParent")[0]);
    }

    [Theory]
    [InlineData("guitar", true)]
    [InlineData("singing", true)]
    [InlineData("trumpet", true)]
    [InlineData("piano", false)]
    [InlineData("drums", false)]
    public void CategoryButtonMovesTheCameraNearOrFarAndListsItsItemsInOrder(string category, bool near)
    {
        using var game = EnterShop();
        game.Run("tap CategoryBtn_" + category, "wait 1");
        // Guitar, singing and trumpet put the camera at the near z of 0.1698; piano and drums put
        // it at the far z of 0.2438.
        Assert.Equal(near ? 0.1698f : 0.2438f, Camera.main.transform.localPosition.z, 4);
        Assert.Equal(Enumerable.Range(1, 3).SelectMany(s => Enumerable.Range(1, 5).Select(i => $"{category}_00{s}_00{i}")), Children(game, "itemBtnsParent"));
    }

    [Fact]
    public void PickingAnInstrumentCompletesTheBearOnceAndOpensTheShowBuilding()
    {
        using var game = EnterShop();
        game.Run("tap CategoryBtn_piano", "wait 1", "tap piano_001_002");
        // A first pick completes Harmoney and plays two unlock sounds.
        Assert.True(game.Printed("[event] Bear_Completed {Instrument shop: Harmoney}"));
        Assert.Equal(2, game.Output.Count(l => l == "[sound] button_click_10_unlock"));
        Assert.True(game.Find("particle_getfree(Clone)").transform.parent.gameObject.activeSelf);
        Assert.Equal("piano_001_002", InstrumentOf(game, "Harmoney"));
        Assert.Equal("PlayerAnimator_piano", Player("Harmoney").runtimeAnimatorController.name);
        Assert.True(game.Find<InstrumentsSceneManager>().nextButton.activeSelf);
        Assert.True(game.GlobalData.insSceneEntered);
        Assert.True(game.Find("piano_001_002").GetComponent<ComBtnView>().selectedImage.activeSelf);
        // A second pick a second later swaps the model and turns the bear to yaw -28. It sends no
        // second completion and adds one unlock sound.
        game.Run("wait 1", "tap piano_001_003", "wait 0.1");
        Assert.Equal("piano_001_003", Instrument(game, "Harmoney").name);
        Assert.Equal(-28f, Player("Harmoney").transform.parent.localEulerAngles.y, 3);
        Assert.Single(game.Output, l => l.StartsWith("[event] Bear_Completed"));
        Assert.Equal(3, game.Output.Count(l => l == "[sound] button_click_10_unlock"));
        // Back goes to the map, where the Show button now enters the show scene with no limit
        // popup.
        game.Run("click Common_Back", "wait 4", "tap Show");
        Assert.False(game.Printed("[popup] Map_ShowLImitPopup shown"));
        Assert.StartsWith("[scene] Show", game.Output.Last(l => l.StartsWith("[scene]")));
    }

    [Fact]
    public void AfterTheSecondPickTheBearGoesOnInItsStandbyLoopAndReplaysShow()
    {
        // Swaps the engine's static random source for HalfRandom; the finally block restores it
        // even if an assertion fails.
        var rng = typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
        var saved = rng.GetValue(null);
        rng.SetValue(null, new HalfRandom());
        try
        {
            using var game = EnterShop();
            game.Run("tap CategoryBtn_trumpet", "wait 1", "tap trumpet_001_003", "wait 1", "tap trumpet_001_004", "wait 0.1");
            // Right after the second pick, bear and instrument are both in standby. 2.3 seconds
            // on, the loop's draw plays show, and a second later standby returns.
            Assert.True(Player("Harmoney").GetCurrentAnimatorStateInfo(0).IsName("standby"));
            Assert.True(Instrument(game, "Harmoney").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("standby"));
            game.Run("wait 2.3");
            Assert.True(Player("Harmoney").GetCurrentAnimatorStateInfo(0).IsName("show"));
            game.Run("wait 1");
            Assert.True(Player("Harmoney").GetCurrentAnimatorStateInfo(0).IsName("standby"));
        }
        finally { rng.SetValue(null, saved); }
    }

    [Fact]
    public void LockedInstrumentOpensTheStoreAndIsNotGiven()
    {
        using var game = EnterShop();
        // drums_002_001 is locked: the store opens, and Harmoney keeps singing_001_001 with no
        // completion.
        game.Run("tap CategoryBtn_drums", "wait 1", "tap drums_002_001");
        Assert.True(game.Printed("[popup] MainStorePopup shown"));
        Assert.Equal("singing_001_001", InstrumentOf(game, "Harmoney"));
        Assert.False(game.GlobalData.insSceneEntered);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[event] Bear_Completed"));
    }

    [Fact]
    public void DragTurnsBearInstrumentAndStagePinchZoomsAndTipsPointOn()
    {
        using var game = EnterShop();
        var manager = game.Find<InstrumentsSceneManager>();
        // A 40-pixel drag to the right turns the bear, its instrument and the stage alike to yaw
        // -10.
        game.Run("down 512 384", "move 532 384", "move 552 384", "up 552 384", "wait 0.1");
        float yaw = Player("Harmoney").transform.parent.localEulerAngles.y;
        Assert.Equal(-10f, yaw, 3);
        Assert.Equal(yaw, game.Find("InstrumentParent_Harmoney").transform.localEulerAngles.y, 3);
        Assert.Equal(yaw, manager.stageParent.transform.localEulerAngles.y, 3);
        // A pinch of -10 moves the camera beyond the near z, and two pinches of 10 bring it back
        // in.
        game.Run("pinch -10");
        float z = Camera.main.transform.localPosition.z;
        Assert.True(z > 0.1698f + 0.001f);
        game.Run("pinch 10", "pinch 10");
        Assert.True(Camera.main.transform.localPosition.z < z);
        // After a pick, hand tip 1 shows within 5.1 seconds.
        game.Run("tap singing_001_003", "wait 5.1");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
    }

    [Fact]
    public void ItemTipStaysOnTheTopItemWhenNoFreeItemFollowsIt()
    {
        using var game = new GameSession();
        // At 0.03 seconds no item tip has shown yet.
        game.Run("scene InstrumentShop", "wait 0.03");
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 0 shown"));
        // The list is scrolled to its end, so its last (locked) item is the one nearest the top.
        var list = game.Find("itemBtnsParent").transform;
        var last = game.Find("singing_003_005").transform;
        // Shifts the list up by the gap between the item's y and a point 250 above the list's
        // parent, which puts singing_003_005 at that height.
        list.localPosition += Vector3.up * (list.parent.TransformPoint(Vector3.up * 250f).y - last.position.y);
        game.Run("wait 1");
        Assert.Equal("[hand tip] 0 shown at " + last.position, game.Output.Last(l => l.StartsWith("[hand tip] 0 shown")));
    }

    [Fact]
    public void TheChosenInstrumentsAreReadByTheMapAndOnTheNextRun()
    {
        string dir;
        using (var game = EnterShop())
        {
            dir = game.DataDir;
            // Picks a trumpet and confirms with Common_Ok; the count event and the map's
            // TrumpetParent_Harmoney then show the pick.
            game.Run("tap CategoryBtn_trumpet", "wait 1", "tap trumpet_001_003", "wait 1", "click Common_Ok", "wait 1");
            Assert.True(game.Printed("[event] Bears_Completed_Count {Instrument shop: 1}"));
            Assert.Equal("trumpet_001_003", game.Find("TrumpetParent_Harmoney").transform.GetChild(0).name);
        }
        // A new session on the same folder loads the saved trumpet into the record, the model, the
        // item list and the animator.
        using (var game = EnterShop(0, dir))
        {
            Assert.Equal("trumpet_001_003", InstrumentOf(game, "Harmoney"));
            Assert.Equal("trumpet_001_003", Instrument(game, "Harmoney").name);
            Assert.StartsWith("trumpet_", Children(game, "itemBtnsParent")[0]);
            Assert.Equal("PlayerAnimator_trumpet", Player("Harmoney").runtimeAnimatorController.name);
        }
    }
}
