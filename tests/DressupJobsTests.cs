/*
 * Drives the Dressup scene through a GameSession host and checks the entry, bear and category
 * buttons, wearing items, locked items, completing every bear, gestures on the bear, hint timing
 * and leaving. EnterDressup waits three seconds after loading and can record each value sent on
 * the grumpy morph signal. Role reads a role from CocoRoleControl, and State checks the role
 * animator's current state on layer 0. ItemButtons lists the item buttons in order.
 */
using System.Collections.Generic;
using System.Linq;
using CocoPlay;
using Game;
using TabTale;
using UnityEngine;
using Xunit;
using ZenmeNia;

/// <summary>The Dressup scene's jobs, from the start as the console host runs them.</summary>
public class DressupJobsTests
{
    private static GameSession EnterDressup(List<bool> morph = null)
    {
        var game = new GameSession();
        // The listener is added before the scene loads so the value sent on entry is caught.
        if (morph != null)
            game.GlobalData.enableGrumpyMorphSignal.AddListener(morph.Add);
        game.Run("scene Dressup", "wait 3");
        return game;
    }

    private static CocoRoleEntity Role(string id) => CocoRoot.GetInstance<CocoRoleControl>().GetRole(id);

    /// <summary>
    /// Returns the first given state name the animator is in, or null if none. So
    /// Assert.Equal(name, State(…, name)) checks that state, and Assert.Null checks the bear is not
    /// in it.
    /// </summary>
    private static string State(string roleId, params string[] states) =>
        states.FirstOrDefault(s => Role(roleId).Animation.animator.GetCurrentAnimatorStateInfo(0).IsName(s));

    private static List<string> ItemButtons(GameSession game) =>
        Enumerable.Range(0, game.Find("itemBtnsParent").transform.childCount).Select(i => game.Find("itemBtnsParent").transform.GetChild(i).name).ToList();

    [Fact]
    public void EntryDressesTheRolesBuildsTheButtonsAndMovesTheGuideOn()
    {
        var morph = new List<bool>();
        using var game = EnterDressup(morph);
        Assert.Equal("animControllerGrumpy", Role("Grumpy").Animation.animator.runtimeAnimatorController.name);
        Assert.Equal("animController", Role("Share").Animation.animator.runtimeAnimatorController.name);
        // After the three-second entry wait Share has left its entry state and is idle.
        Assert.Equal("Idle", State("Share", "in_0", "Idle"));
        Assert.Same(Role("Harmoney"), CocoRoot.GetInstance<CocoRoleControl>().CurRole);
        Assert.Equal(new[] { "suit", "bag", "hat", "shoes", "glasses" }, Enumerable.Range(0, 5).Select(i => game.Find("categoryBtnsParent").transform.GetChild(i).GetComponent<ComBtnView>().btnData.buttonName));
        Assert.Equal(new[] { "suit_001_001", "suit_002_001", "suit_003_001", "suit_004_001", "suit_005_001" }, ItemButtons(game));
        // There are five completion marks, one per bear, and all start hidden.
        Assert.All(game.Find<DressupSceneManager>().bearBtnsParent.GetComponentsInChildren<Transform>(true).Where(t => t.name == "Com_Complete(Clone)"), t => Assert.False(t.gameObject.activeSelf));
        Assert.Equal(5, game.Find<DressupSceneManager>().bearBtnsParent.GetComponentsInChildren<Transform>(true).Count(t => t.name == "Com_Complete(Clone)"));
        // Entry sends the morph signal once, with true.
        Assert.Equal(new[] { true }, morph);
        Assert.Equal(1, game.Record.guideIndex);
        Assert.True(game.Printed("[event] FirstTimeFlow_2_DU_Enter"));
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 0 shown"));
    }

    [Fact]
    public void BearButtonSwitchesTheBearAndBlocksTheButtonsUntilItIsIdle()
    {
        using var game = EnterDressup();
        game.Run("tap BearBtn_Share");
        Assert.True(game.Printed("[event] Bear_Selection {Dressing room: Share}"));
        // 0.6 seconds in, Harmoney is still leaving and Share arriving, so the Cheer tap is
        // refused and Share stays current.
        game.Run("wait 0.6", "tap BearBtn_Cheer");
        Assert.Equal("Share", game.Record.curRoleId);
        Assert.Same(Role("Share"), CocoRoot.GetInstance<CocoRoleControl>().CurRole);
        Assert.True(game.Printed("[input] BearBtn_Cheer does not take taps now"));
        Assert.Equal("out", State("Harmoney", "out"));
        Assert.Equal("in", State("Share", "in"));
        // After three more seconds the same tap is taken.
        game.Run("wait 3", "tap BearBtn_Cheer");
        Assert.True(game.Printed("[event] Bear_Selection {Dressing room: Cheer}"));
    }

    [Fact]
    public void CategoryButtonFramesTheCameraAndRebuildsTheItemsInOrder()
    {
        using var game = EnterDressup();
        game.Run("tap CategoryBtn_bag", "wait 1");
        // Ten bag items are listed in order; {i:000} pads the number, e.g. 1 becomes "001".
        Assert.Equal(Enumerable.Range(1, 10).Select(i => $"bags_{i:000}_001"), ItemButtons(game));
        Assert.Equal(0.1268261f, Camera.main.transform.localPosition.z, 4);
    }

    [Theory]
    [InlineData("Harmoney", "CategoryBtn_hat", "hats_001_001", "top")]
    [InlineData("Harmoney", "CategoryBtn_suit", "suit_001_001", "suit")]
    [InlineData("Harmoney", "CategoryBtn_shoes", "shoes_002_001", "bottom")]
    [InlineData("Harmoney", "CategoryBtn_bag", "bags_002_001", "du_package")]
    [InlineData("Harmoney", "CategoryBtn_bag", "bags_008_001", "du_belt")]
    [InlineData("Grumpy", "CategoryBtn_glasses", "glass_001_001", "topPre")]
    [InlineData("Grumpy", "CategoryBtn_bag", "bags_010_001", "du_beltPre")]
    public void WearingAnItemPlaysItsAnimationAndCompletesTheBear(string bear, string category, string item, string state)
    {
        using var game = EnterDressup();
        // The purchase lets any item in the rows be worn rather than opening the store.
        StoreService.MarkPurchasedForTest("AllItems");
        game.Run("tap BearBtn_" + bear, "wait 3", "tap " + category, "wait 1", "tap " + item);
        Assert.NotNull(Role(bear).Dress.GetDressItem(item));
        // Each row gives the animation state the worn item plays.
        Assert.Equal(state, State(bear, state));
        Assert.True(game.Printed("[event] Bear_Completed {Dressing room: " + bear + "}"));
        Assert.True(game.Printed("[sound] button_click_10_unlock"));
        Assert.True(game.Find("particle_getfree(Clone)").transform.parent.gameObject.activeSelf);
        // The item animation is over within 1.1 seconds, and the bear is back to Idle.
        game.Run("wait 1.1");
        Assert.Equal("Idle", State(bear, "Idle"));
        game.Run("wait 5");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
    }

    [Fact]
    public void LockedItemOpensTheStoreAndIsNotWorn()
    {
        using var game = EnterDressup();
        // Without a purchase hats_004_001 opens the store, and nothing is worn or completed.
        game.Run("tap CategoryBtn_hat", "tap hats_004_001");
        Assert.True(game.Printed("[popup] MainStorePopup shown"));
        Assert.Null(Role("Harmoney").Dress.GetDressItem("hats_004_001"));
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[event] Bear_Completed"));
    }

    [Fact]
    public void AllBearsCompleteShowsTheNextButtonWhichLeaves()
    {
        using var game = EnterDressup();
        foreach (var bear in new[] { "Cheer", "Harmoney", "Grumpy", "Funshine", "Share" })
            game.Run("tap BearBtn_" + bear, "wait 3", "tap suit_001_001", "wait 1");
        var next = game.Find<DressupSceneManager>().nextButton;
        Assert.True(next.activeSelf);
        // The last drag hint points at the Next button's position, written in Vector3's text form.
        Assert.Equal("[hand tip] 1 shown at " + next.transform.position, game.Output.Last(l => l.StartsWith("[hand tip] 1 shown")));
        game.Run("click Common_Ok");
        Assert.True(game.Printed("[event] Bears_Completed_Count {Dressing room: 5}"));
        // Leaving by Next logs no closed-to-map event, unlike leaving by Back.
        Assert.False(game.Printed("[event] FirstTimeFlow_3b_DU_ClosedToMap"));
        Assert.Equal("[scene] Map entered", game.Output.Last(l => l.StartsWith("[scene]")));
    }

    [Fact]
    public void GesturesTapRotatePanAndZoomTheBear()
    {
        using var game = EnterDressup();
        // A tap on the bear plays a click and takes it out of Idle.
        game.Run("wait 1", "tap");
        Assert.True(game.Printed("[sound] button_click_21"));
        Assert.Null(State("Harmoney", "Idle"));
        var model = Role("Harmoney").Animation.animator.transform;
        float yaw = model.localEulerAngles.y;
        // A 40-pixel drag right turns the model by −10 degrees, a quarter degree per pixel.
        game.Run("down 512 384", "move 532 384", "move 552 384", "up 552 384", "wait 0.1");
        Assert.Equal(yaw - 10, model.localEulerAngles.y, 3);
        var camera = Camera.main.transform;
        float farZ = camera.localPosition.z;
        // Each pinch moves the camera nearer, more than 0.02 in all over three pinches.
        game.Run("pinch 10", "pinch 10", "pinch 10");
        Assert.True(camera.localPosition.z < farZ - 0.02f);
        float y = camera.position.y;
        game.Run("down 512 384", "move 512 394", "move 512 404", "up 512 404", "wait 0.1");
        Assert.True(camera.position.y < y);
        // The pan stops where the zoomed view's edge meets the far view's: it never passes the limit.
        float panned = camera.position.y;
        // Twenty pans are enough to reach the limit; one more must not move the camera.
        for (int i = 0; i < 20; i++)
            game.Run("down 512 384", "move 512 404", "up 512 404");
        float stopped = camera.position.y;
        game.Run("down 512 384", "move 512 404", "up 512 404");
        Assert.True(stopped < panned && stopped == camera.position.y);
        float nearZ = camera.localPosition.z;
        // A pinch the other way moves the camera back out.
        game.Run("pinch -10");
        Assert.True(camera.localPosition.z > nearZ);
    }

    [Fact]
    public void ItemHintWaitsThreeSecondsOnTheFirstVisitAndSixAfter()
    {
        using var game = EnterDressup();
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 0 shown"));
        // On the second visit no hint shows within four seconds; after 6.1 seconds a second one
        // has shown.
        game.Run("scene Map", "wait 1", "scene Dressup", "wait 4");
        Assert.Single(game.Output, l => l.StartsWith("[hand tip] 0 shown"));
        game.Run("wait 2.1");
        Assert.Equal(2, game.Output.Count(l => l.StartsWith("[hand tip] 0 shown")));
    }

    [Fact]
    public void LeavingLogsTheCountsAndResetsTheRewardedVideoCount()
    {
        var morph = new List<bool>();
        using var game = EnterDressup(morph);
        game.Run("tap BearBtn_Share", "wait 3", "tap suit_002_001");
        // Wearing suit_002_001 on Share leaves the rewarded video count at 2.
        Assert.Equal(2, game.GlobalData.curRvWatchNum);
        // Back logs the progress and count events, resets the count to 0, and sends false on the
        // morph signal.
        game.Run("click Common_Back");
        Assert.True(game.Printed("[event] FirstTimeFlow_3b_DU_ClosedToMap"));
        Assert.True(game.Printed("[event] FirstTimeFlow_3a_DU_Progression {Bears_selected: 1}"));
        Assert.True(game.Printed("[event] Bears_Completed_Count {Dressing room: 1}"));
        Assert.Equal(0, game.GlobalData.curRvWatchNum);
        Assert.Equal(new[] { true, false }, morph);
    }
}
