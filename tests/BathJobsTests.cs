using Xunit;
using System.Collections.Generic;
using System.Linq;
using CocoPlay;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;

/// <summary>The Bath scene's jobs, from the start as the console host runs them.</summary>
public class BathJobsTests
{
    // A tool lies at the screen's bottom edge; dragged up by half the screen it is over the bear.
    private const string OntoBear = " 0 384";

    /// <summary>Enters Bath with the morph switches heard from the start; the bear is in by then.</summary>
    private static GameSession EnterBath(List<bool> morph)
    {
        var game = new GameSession();
        // The listener goes on before the scene starts, so the switch sent on entry is caught;
        // entry expects exactly one true.
        game.GlobalData.enableGrumpyMorphSignal.AddListener(morph.Add);
        game.Run("scene Bath", "wait 1.5");
        return game;
    }

    /// <summary>
    /// For tests that do not look at the morph switches.
    /// </summary>
    private static GameSession EnterBath() => EnterBath(new List<bool>());

    private static CocoRoleEntity Role(string id) => CocoRoot.GetInstance<CocoRoleControl>().GetRole(id);

    /// <summary>
    /// Gives the first of these names that animator layer 0 is in, or null when it is in none of
    /// them.
    /// </summary>
    private static string State(string roleId) =>
        new[] { "bathroom_enter", "du_standby", "du_grumpy_standby_in", "du_grumpy_standby", "bathroom_shower_start", "bathroom_shower_loop", "bathroom_shower_end" }
            .FirstOrDefault(s => Role(roleId).Animation.animator.GetCurrentAnimatorStateInfo(0).IsName(s));

    /// <summary>
    /// Reads the live list: finished items drop out of it, so the list shrinks as the bear is
    /// washed.
    /// </summary>
    private static List<BathItemId> ToDo(string roleId) => CocoRoot.GetInstance<GameBathData>().bearToUseBathItems[roleId];

    private static void Use(GameSession game, string tool, int times)
    {
        // Each use is one drag from the bottom edge onto the bear, with half a second between
        // uses.
        for (int i = 0; i < times; i++)
            game.Run("drag " + tool + OntoBear, "wait 0.5");
    }

    private static void WashAll(GameSession game)
    {
        // Four brush strokes, one per leaf on the head; then soap and shower once; then four dry
        // strokes. This finishes every item for the current bear.
        Use(game, "Brush", 4);
        Use(game, "Soap", 1);
        Use(game, "Shower", 1);
        Use(game, "Dry", 4);
    }

    [Fact]
    public void EntryParksTheRolesAndGivesEachBearItsToDoList()
    {
        var morph = new List<bool>();
        using var game = EnterBath(morph);
        // The current bear stands at the origin; the others are parked 100 units up.
        Assert.Equal(Vector3.up * 100, Role("Cheer").transform.position);
        Assert.Equal(Vector3.zero, Role("Harmoney").transform.position);
        Assert.IsType<GameGrumpyBathAnimationData>(Role("Grumpy").Animation.SceneAnimData);
        Assert.IsType<GameBathAnimationData>(Role("Share").Animation.SceneAnimData);
        Assert.Equal("BathAnimController", Role("Share").Animation.animator.runtimeAnimatorController.name);
        Assert.All(new[] { "Cheer", "Harmoney", "Grumpy", "Funshine", "Share" }, id => Assert.Equal(new[] { BathItemId.Brush, BathItemId.Soap, BathItemId.Shower, BathItemId.Dry }, ToDo(id)));
        Assert.Equal("du_standby", State("Harmoney"));
        Assert.True(game.Printed("[sound] bath_diving"));
        Assert.Equal(new[] { true }, morph);
        // There is one completion mark per bear, five in all, and none is shown on entry.
        Assert.Equal(5, game.Find<GameBathSceneManager>().bearBtnsParent.GetComponentsInChildren<Transform>(true).Count(t => t.name == "Com_Complete(Clone)" && !t.gameObject.activeSelf));
    }

    [Fact]
    public void BearButtonBringsTheBearInAndBlocksTheButtonsMeanwhile()
    {
        using var game = EnterBath();
        // Only 0.6 s after the Grumpy tap the switch is still running, so the Share tap is
        // refused.
        game.Run("tap BearBtn_Grumpy", "wait 0.6", "tap BearBtn_Share");
        Assert.True(game.Printed("[event] Bear_Selection {Bath: Grumpy}"));
        Assert.True(game.Printed("[input] BearBtn_Share does not take taps now"));
        Assert.Equal("Grumpy", game.Record.curRoleId);
        Assert.Equal(Vector3.up * 100, Role("Harmoney").transform.position);
        Assert.Equal(Vector3.zero, Role("Grumpy").transform.position);
        game.Run("wait 1");
        Assert.Equal("du_grumpy_standby_in", State("Grumpy"));
    }

    [Fact]
    public void ToolOnTheBearPlaysStartLoopAndEndAndReleaseStartsTheTipCountdown()
    {
        using var game = EnterBath();
        // The button's pointer handlers are called directly, so the animation state can be read
        // between press, drag and release.
        var shower = game.Find<GameBathSceneManager>().transform.Find("Shower").GetComponent<BathBasicItemButton>();
        // At y 0 the pointer is on the screen's bottom edge. Moving it to y 384, half the 768
        // height, puts the tool over the bear.
        var e = new PointerEventData(EventSystem.current) { position = new Vector2(512, 0) };
        shower.OnPointerDown(e);
        shower.OnBeginDrag(e);
        e.position = new Vector2(512, 384);
        shower.OnDrag(e);
        Assert.Equal("bathroom_shower_start", State("Harmoney"));
        // After 1.1 s the start clip has given way to the loop.
        game.Run("wait 1.1");
        Assert.Equal("bathroom_shower_loop", State("Harmoney"));
        shower.OnEndDrag(e);
        shower.OnPointerUp(e);
        Assert.Equal("bathroom_shower_end", State("Harmoney"));
        // Clearing the output means the tip found below comes after the release, within 5.1 s of
        // it.
        game.Output.Clear();
        game.Run("wait 5.1");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 1 shown"));
    }

    [Fact]
    public void BrushTipsEachLeafWhilePressedFliesALeafAwayPerStrokeAndTheLastCompletesIt()
    {
        using var game = EnterBath();
        var head = Role("Harmoney").Body.GetBone(CocoRoleBoneID.Head);
        // The head starts with four leaves, one for each brush stroke.
        Assert.Equal(4, head.childCount);
        var brush = game.Find<GameBathSceneManager>().transform.Find("Brush").GetComponent<BathBrushButton>();
        var e = new PointerEventData(EventSystem.current);
        brush.OnPointerDown(e);
        // A press shows the arrow on all four tips; the release hides them again.
        Assert.Equal(4, brush.tipObjs.Count(t => t.GetComponent<BathBrushTip>().arrowObj.activeSelf));
        brush.OnPointerUp(e);
        Assert.DoesNotContain(brush.tipObjs, t => t.GetComponent<BathBrushTip>().arrowObj.activeSelf);
        // Three strokes leave Brush on the list; the fourth removes it. Each of the four strokes
        // plays one click.
        Use(game, "Brush", 3);
        Assert.Contains(BathItemId.Brush, ToDo("Harmoney"));
        Use(game, "Brush", 1);
        Assert.Equal(4, game.Output.Count(l => l == "[sound] button_click_02"));
        Assert.Equal(0, head.childCount);
        Assert.DoesNotContain(BathItemId.Brush, ToDo("Harmoney"));
    }

    [Fact]
    public void BearIsCompletedOnlyWhenAllFourItemsAreDoneAndOnlyOnce()
    {
        using var game = EnterBath();
        Use(game, "Soap", 1);
        // One soap use leaves a count of 3; the shower brings it to 0.
        Assert.Equal(3, CocoRoot.GetInstance<GameBathData>().SoapCount);
        Use(game, "Dry", 4);
        Use(game, "Shower", 1);
        Assert.Equal(0, CocoRoot.GetInstance<GameBathData>().SoapCount);
        Use(game, "Dry", 4);
        // After soap, dry, shower and dry, only Brush is left, and the bear is not complete yet.
        Assert.Equal(new[] { BathItemId.Brush }, ToDo("Harmoney"));
        Assert.False(game.Printed("[event] Bear_Completed {Bath: Harmoney}"));
        Use(game, "Brush", 4);
        Assert.True(game.Printed("[event] Bear_Completed {Bath: Harmoney}"));
        Assert.True(game.Printed("[sound] button_click_10_unlock"));
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 10 shown"));
        game.Output.Clear();
        // Switching away and back does not bring the item list back, so further uses cannot
        // complete the bear a second time.
        game.Run("tap BearBtn_Cheer", "wait 3", "tap BearBtn_Harmoney", "wait 3");
        Use(game, "Soap", 1);
        Use(game, "Shower", 1);
        Assert.False(game.Printed("[event] Bear_Completed {Bath: Harmoney}"));
    }

    /// <summary>
    /// Maps each smash sound to the screen point of the object it breaks.
    /// </summary>
    private static readonly Dictionary<string, string> GlassAt = new Dictionary<string, string>
    {
        ["bath_glass_smash"] = "128 576", ["bath_flower_smash"] = "896 576", ["bath_cup_smash"] = "896 192",
    };

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SingingBreaksAnObjectAndATapRestoresItOnlyOnceBathIsBought(bool bought)
    {
        using var game = EnterBath();
        // Six seconds of singing break exactly one object. Its sound name picks the point to tap.
        game.Run("wait 6");
        string smash = game.Output.Single(l => l.EndsWith("_smash")).Substring("[sound] ".Length);
        if (bought)
            StoreService.MarkPurchasedForTest("Bath");
        game.Run("down " + GlassAt[smash], "up " + GlassAt[smash], "wait 0.1");
        Assert.Equal(bought, game.Printed("[sound] button_click_26"));
    }

    [Fact]
    public void DuckSqueaksAndAFloatingBubblePopsOnATap()
    {
        using var game = EnterBath();
        game.Run("down 128 192", "up 128 192");
        Assert.True(game.Printed("[sound] button_click_duck"));
        var bubble = game.Find<GameBathBubbleItem>();
        // The bubble floats, so its screen point is read just before the tap.
        Vector3 p = Camera.main.WorldToScreenPoint(bubble.transform.position);
        game.Run($"down {p.x} {p.y}", $"up {p.x} {p.y}", "wait 0.1");
        Assert.True(game.Printed("[sound] button_click_14"));
        // A destroyed Unity object converts to false.
        Assert.False(bubble);
    }

    [Fact]
    public void ExitCountsTheCompletedBearsAndPutsTheDressBack()
    {
        var morph = new List<bool>();
        using var game = EnterBath(morph);
        // One bear is fully washed before leaving, so the exit logs a count of 1.
        WashAll(game);
        game.Run("click Common_Back");
        Assert.True(game.Printed("[event] Bears_Completed_Count {Bath: 1}"));
        // Leaving sends false after the true sent on entry.
        Assert.Equal(new[] { true, false }, morph);
        Assert.True(Input.multiTouchEnabled);
    }

    [Fact]
    public void GrumpyGoesThroughItsStandbyCycleAndSingsInAPoseSlot()
    {
        using var game = EnterBath();
        // A fresh data object with singing on. Its first clip is the song, then the standby cycle:
        // in, twice standby, out.
        var data = new GameGrumpyBathAnimationData { isPlaySing = true };
        Assert.Equal("bathroom_sing", data.GetNextAnimData().AnimName);
        Assert.Equal(new[] { "du_grumpy_standby_in", "du_grumpy_standby", "du_grumpy_standby", "du_grumpy_standby_out" }, Enumerable.Range(0, 4).Select(i => data.GetNextAnimData().AnimName));
        // After the cycle comes one of the pose clips. With poses turned off, standby follows
        // instead.
        Assert.Contains(data.GetNextAnimData().AnimName, new[] { "du_pose01", "du_pose02", "du_pose03", "bathroom_pose" });
        data.SetPoseEnable(false);
        Assert.Equal("du_grumpy_standby", data.GetNextAnimData().AnimName);
    }
}
