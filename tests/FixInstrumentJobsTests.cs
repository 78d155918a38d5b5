/*
 * Plays the repair shop scene through GameSession's console commands and checks the whole job. On
 * entry, the items are queued and a role asks for one; the tool button then opens that item's
 * room. Each room's tools do their work, and a repaired item is finished before the fireworks and
 * the return to the map. Work holds the drags and waits that finish every tool of a room, built
 * with Repeat. Field and Queue read private state of the scene manager by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CocoPlay;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

/// <summary>The repair shop's jobs, from the start as the console host runs them.</summary>
public class FixInstrumentJobsTests
{
    private static GameSession Enter()
    {
        var game = new GameSession();
        game.Run("scene FixInstrument", "wait 2.5");
        return game;
    }

    /// <summary>
    /// Reads any instance field, public or not, by name. A missing name makes GetField return null,
    /// so the call throws at GetValue; a field of another type throws at the cast.
    /// </summary>
    private static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    /// <summary>An object of the scene manager, active or not (e.g. "DrumRoom", "DrumRoom/Hammer").</summary>
    private static GameObject Part(GameSession game, string path) => game.Find<GameRepairShopSceneManager>().transform.Find(path).gameObject;

    private static List<RepairShopItemId> Queue(GameSession game) => Field<List<RepairShopItemId>>(game.Find<GameRepairShopSceneManager>(), "enterRoomList");

    /// <summary>The host's drags and nut turns that do the work of each tool of the item's room.</summary>
    private static readonly Dictionary<RepairShopItemId, string[]> Work = new Dictionary<RepairShopItemId, string[]>
    {
        [RepairShopItemId.Drum] = Repeat(6, "drag Hammer 5 5", "wait 0.7").Concat(new[] { "wait 2" }).Concat(Repeat(9, "drag Needle 5 5", "wait 0.3")).ToArray(),
        [RepairShopItemId.Guitar] = new[] { "drag Strings 5 5", "wait 1", "down 100 100" }.Concat(Repeat(3, "move 150 100", "wait 1.2")).Concat(new[] { "up 150 100" }).ToArray(),
        [RepairShopItemId.Piano] = Repeat(4, "drag Paint 5 5", "wait 0.3"),
    };

    /// <summary>
    /// Flattens times copies of the command list. For example, Repeat(2, "drag Hammer 5 5", "wait
    /// 0.7") gives drag, wait, drag, wait. The drum's work is therefore 12 hammer commands, one
    /// "wait 2", then 18 needle commands.
    /// </summary>
    private static string[] Repeat(int times, params string[] commands) => Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();

    [Fact]
    public void EntryQueuesTheItemsAndARoleAsksForARandomItem()
    {
        using var game = Enter();
        Assert.Equal(new[] { RepairShopItemId.Drum, RepairShopItemId.Guitar, RepairShopItemId.Piano }, Queue(game));
        var roles = CocoRoot.GetInstance<CocoRoleControl>().GetRoles();
        Assert.All(roles, r => Assert.Equal("RepairShopAnimController", r.Animation.animator.runtimeAnimatorController.name));
        // Single requires exactly one role whose name appears in a printed currentRoleIndex line,
        // which is the role now asking.
        var role = roles.Single(r => game.Printed("[error] currentRoleIndex:" + r.name));
        var clip = role.name == "Grumpy" ? new[] { "exclusive_grumpy_1" } : new[] { "common_unhappy01", "common_unhappy02" };
        Assert.Contains(clip, c => role.Animation.animator.GetCurrentAnimatorStateInfo(0).IsName(c));
        var button = Part(game, "ToolButton").GetComponent<CocoUINormalButton>();
        Assert.Equal("RepairShop_" + button.ButtonKey, Part(game, "ToolButton/Icon").GetComponent<Image>().sprite.name);
        // The head bone's position is carried from the main camera's view into the UI camera's.
        // The tool animation must sit 2.2 above it, to three decimals.
        Vector3 head = CocoRay.ConvertCameraPos(role.Body.GetBone(CocoRoleBoneID.Head).position, Camera.main, CocoMainController.UICamera);
        Assert.Equal(head.y + 2.2f, Part(game, "toolAnimation").transform.position.y, 3);
    }

    [Fact]
    public void TheToolButtonOpensItsRoomAndTheRoleMovesAway()
    {
        using var game = Enter();
        string key = Part(game, "ToolButton").GetComponent<CocoUINormalButton>().ButtonKey;
        game.Run("tap ToolButton", "wait 1");
        // Only the room named by the button's key is open a second after the tap.
        foreach (var id in new[] { "Drum", "Guitar", "Piano" })
            Assert.Equal(id == key, Part(game, id + "Room").activeSelf);
        var role = CocoRoot.GetInstance<CocoRoleControl>().GetRoles().Single(r => game.Printed("[error] currentRoleIndex:" + r.name));
        // The asking role has moved to local y -0.5 by then.
        Assert.Equal(-0.5f, role.transform.localPosition.y, 3);
        game.Run("tap ToolButton");
        Assert.Equal(2, game.Output.Count(l => l == "[sound] button_click_01"));
    }

    [Fact]
    public void TheAutomaticClickIsHeldWhileTheSceneIsUnbought()
    {
        using (var game = Enter())
        {
            game.Run("wait 6");
            Assert.DoesNotContain(new[] { "DrumRoom", "GuitarRoom", "PianoRoom" }, r => Part(game, r).activeSelf);
        }
        using (var game = new GameSession())
        {
            // Marking the scene bought before it loads lets the automatic click run: no room is
            // open at 3.5 seconds after the scene command, and one is open by 5.
            StoreService.MarkPurchasedForTest("FixIns");
            game.Run("scene FixInstrument", "wait 3.5");
            Assert.DoesNotContain(new[] { "DrumRoom", "GuitarRoom", "PianoRoom" }, r => Part(game, r).activeSelf);
            game.Run("wait 1.5");
            Assert.Contains(new[] { "DrumRoom", "GuitarRoom", "PianoRoom" }, r => Part(game, r).activeSelf);
        }
    }

    [Theory]
    [InlineData(RepairShopItemId.Drum, "repair_hammer_01", "repair_bubble")]
    [InlineData(RepairShopItemId.Guitar, "repair_string_01", "repair_screw_02")]
    [InlineData(RepairShopItemId.Piano, "repair_mist spray", "button_click_08_star")]
    public void EachToolDoesItsWorkAndTheReleaseFinishesIt(RepairShopItemId item, string sound, string laterSound)
    {
        using var game = Enter();
        // Opens the item's room and waits a second before the work starts.
        game.Run("click " + item, "wait 1");
        // Every RepairBasicItem in the room counts as a tool, and each must end disabled with its
        // finishObj shown.
        var tools = Part(game, item + "Room").GetComponentsInChildren<RepairBasicItem>();
        Assert.All(tools, t => Assert.False(t.finishObj.activeSelf));
        game.Run(Work[item]);
        // Both the row's sound and its laterSound must have been printed by the end of the work.
        Assert.True(game.Printed("[sound] " + sound));
        Assert.True(game.Printed("[sound] " + laterSound));
        game.Run("wait 2.6");
        Assert.All(tools, t => Assert.False(t.enabled));
        Assert.All(tools, t => Assert.True(t.finishObj.activeSelf));
    }

    [Fact]
    public void ToolsShowTheirHandTipWhileHeld()
    {
        using var game = Enter();
        game.Run("click Piano", "wait 1");
        // Calls OnPointerDown directly, with no release, so the paint tool counts as held; 0.6
        // seconds later hand tip 2 must show.
        Part(game, "PianoRoom/Paint").GetComponent<RepairDrumPaintItem>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        game.Run("wait 0.6");
        Assert.Contains(game.Output, l => l.StartsWith("[hand tip] 2 shown"));
    }

    /// <summary>
    /// Sample always returns 0, so every draw made through it is the lowest it can be.
    /// </summary>
    private sealed class ZeroRandom : System.Random { protected override double Sample() => 0; }

    [Fact]
    public void PaintHandTipPointsOnlyAtScratchesLeft()
    {
        using var game = Enter();
        game.Run("click Piano", "wait 1");
        // Scratch 1 and 2 and their tips lie away from Scratch 0, under which the tool is dragged.
        foreach (var name in new[] { "Scratch1", "ScratchTip1", "Scratch2", "ScratchTip2" })
            Part(game, "PianoRoom/" + name).transform.localPosition = Vector3.right * (name.EndsWith("1") ? 100 : -100);
        // The paint is dragged only over Scratch0, and the single star sound shows that exactly
        // one scratch was painted.
        game.Run(Work[RepairShopItemId.Piano]);
        Assert.Single(game.Output, l => l == "[sound] button_click_08_star");
        // Swaps the static rng field of UnityEngine.Random for ZeroRandom. The finally block puts
        // the old value back, so later tests keep their own draws.
        var rng = typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
        var saved = rng.GetValue(null);
        rng.SetValue(null, new ZeroRandom());
        try
        {
            Part(game, "PianoRoom/Paint").GetComponent<RepairDrumPaintItem>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            game.Run("wait 0.6");
            Vector3 tip = CocoRay.ConvertCameraPos(Part(game, "PianoRoom/ScratchTip1/Hand").transform.position, Camera.main, CocoMainController.UICamera);
            // Hand tip 1 must point at ScratchTip1's Hand, converted into UI camera space and
            // shifted by -1 on x and y.
            Assert.Equal("[hand tip] 1 shown at " + new Vector3(tip.x - 1, tip.y - 1, tip.z), game.Output.Last(l => l.StartsWith("[hand tip] 1 shown")));
        }
        finally { rng.SetValue(null, saved); }
    }

    [Fact]
    public void ADrumIsRepairedOnlyWhenAllItsToolsAre()
    {
        using var game = Enter();
        game.Run("click Drum", "wait 1");
        // Take(13) runs the six hammer strokes and the "wait 2", but no needle drag.
        game.Run(Work[RepairShopItemId.Drum].Take(13).ToArray());
        game.Run("wait 3");
        // The hammer is done, yet the drum stays queued and no unlock sound has played while its
        // needle work is still open.
        Assert.False(Part(game, "DrumRoom/Hammer").GetComponent<RepairDrumHammerItem>().enabled);
        Assert.Contains(RepairShopItemId.Drum, Queue(game));
        Assert.False(game.Printed("[sound] button_click_10_unlock"));
        // Skip(13) runs the 18 needle commands. 2.1 seconds later the drum has left the queue, its
        // finished model shows at the given local position, and the room has closed.
        game.Run(Work[RepairShopItemId.Drum].Skip(13).ToArray());
        game.Run("wait 2.1");
        Assert.DoesNotContain(RepairShopItemId.Drum, Queue(game));
        Assert.True(game.Printed("[sound] button_click_10_unlock"));
        Assert.True(Part(game, "DrumFinish").activeSelf);
        Assert.False(Part(game, "DrumRoom").activeSelf);
        Assert.Equal(new Vector3(0.079f, 0f, -0.026f), Part(game, "DrumFinish").transform.localPosition);
        game.Run("wait 7");
        // Seven seconds later a second role has been announced.
        Assert.Equal(2, game.Output.Count(l => l.StartsWith("[error] currentRoleIndex:")));
    }

    [Fact]
    public void AfterTheLastItemFireworksThenTheSceneGoesBack()
    {
        using var game = Enter();
        var muted = new List<string>();
        game.GlobalData.enableRoleAudioByIdSignal.AddListener((id, on) => { if (!on) muted.Add(id); });
        // Repairs the items in the reverse of the queue order, waiting 8 seconds before each one.
        foreach (var item in new[] { RepairShopItemId.Piano, RepairShopItemId.Guitar, RepairShopItemId.Drum })
        {
            game.Run("wait 8", "click " + item, "wait 1");
            game.Run(Work[item]);
            game.Run("wait 2.6");
        }
        // Over the three repairs, the audio of two distinct roles was switched off.
        Assert.Equal(2, muted.Distinct().Count());
        Assert.False(game.Printed("[sound] button_click_09_firework"));
        game.Run("wait 5");
        // The firework sound comes only 5 seconds after the last repair's wait, and 5.5 seconds
        // after that the last scene line is the map.
        Assert.True(game.Printed("[sound] button_click_09_firework"));
        Assert.True(Part(game, "finishParObj").activeSelf);
        Assert.False(game.Printed("[scene] Map entered") && game.Output.LastIndexOf("[scene] Map entered") > game.Output.IndexOf("[scene] FixInstrument entered"));
        game.Run("wait 5.5");
        Assert.Equal("[scene] Map entered", game.Output.Last(l => l.StartsWith("[scene]")));
    }

    [Fact]
    public void DebugKeysFinishTheirItemAndFPlacesTheCurrentOne()
    {
        using (var game = Enter())
        {
            // Key S finishes the drum: the drum leaves the queue and DrumFinish shows, while the
            // piano stays unfinished.
            game.Run("key S", "wait 0.1");
            Assert.Equal(new[] { RepairShopItemId.Guitar, RepairShopItemId.Piano }, Queue(game));
            Assert.True(Part(game, "DrumFinish").activeSelf);
            Assert.False(Part(game, "PianoFinish").activeSelf);
            // Keys A and D, 7 seconds apart, finish the rest; 10.5 seconds after the last key the
            // scene has gone back to the map.
            game.Run("wait 7", "key A", "wait 7", "key D", "wait 10.5");
            Assert.Equal("[scene] Map entered", game.Output.Last(l => l.StartsWith("[scene]")));
        }
        using (var game = Enter())
        {
            // Key F shows the open guitar as finished but takes nothing off the queue, which keeps
            // its three items.
            game.Run("click Guitar", "wait 1", "key F", "wait 0.1");
            Assert.Equal(3, Queue(game).Count);
            Assert.True(Part(game, "GuitarFinish").activeSelf);
        }
    }
}
