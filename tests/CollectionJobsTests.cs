/*
 * Drives the Collection scene through a GameSession host and checks the wall of fifteen bears, the
 * counts and progress, the full-set celebration, bears tapped forward, the photo button and the
 * luck bag. Most tests enter through InCollection, which can seed the saved collection record
 * before the scene loads. Assertions read scene objects, the static GameCollectionData.Instance
 * and the lines the host prints. A second session given an earlier DataDir reads the record the
 * first one saved, which is how the tests check what lasts across runs.
 */
using System;
using System.IO;
using System.Linq;
using Game;
using TabTale;
using UnityEngine;
using Xunit;
using ZenmeNia;

/// <summary>The Collection's jobs, from the start as the console host runs them.</summary>
public class CollectionJobsTests
{
    /// <summary>
    /// With counts null no seed is passed, so the session reads whatever its data directory holds.
    /// Otherwise the record is written as JSON, e.g. counts [2,0,…], addIndex 7 and showedFull
    /// false give {"isShowedFull":false,"recordList":[2,0,…],"addIndex":7}. The one-second wait
    /// lets the scene's entry work finish before any assertion.
    /// </summary>
    private static GameSession InCollection(int[] counts = null, int addIndex = -1, bool showedFull = false, string dataDir = null)
    {
        // ToLower is needed because bool.ToString gives "False" or "True", which are not JSON
        // literals.
        var game = new GameSession(dataDir, counts == null ? null : r => r.SetData(GameCollectionData.KEY_COLLECTION,
            "{\"isShowedFull\":" + showedFull.ToString().ToLower() + ",\"recordList\":[" + string.Join(",", counts) + "],\"addIndex\":" + addIndex + "}"));
        game.Run("scene Collection", "wait 1");
        return game;
    }

    /// <summary>
    /// Returns fifteen counts, zero except the given pairs, e.g. (0,2),(7,1) sets counts[0]=2 and
    /// counts[7]=1. An index outside 0–14 throws IndexOutOfRangeException.
    /// </summary>
    private static int[] Counts(params (int index, int count)[] owned)
    {
        var counts = new int[15];
        foreach (var o in owned) counts[o.index] = o.count;
        return counts;
    }

    private static GameCollectionData Data => GameCollectionData.Instance;

    /// <summary>
    /// Maps a bear index back to its wall transform through allBears; Single throws unless exactly
    /// one entry has that index.
    /// </summary>
    private static Transform Wall(int index) => Data.allBears.Single(p => p.Value == index).Key;

    /// <summary>A tap on the screen point of a wall bear.</summary>
    private static void TapWall(GameSession game, int index)
    {
        // The tap is sent at the bear's pixel on the main camera, and the one-second wait lets the
        // tap's reaction play out.
        Vector3 p = Camera.main.WorldToScreenPoint(Wall(index).position);
        game.Run($"down {p.x} {p.y}", $"up {p.x} {p.y}", "wait 1");
    }

    /// <summary>A part of the scene by name, shown or hidden.</summary>
    private static GameObject Part(GameSession game, string name) =>
        game.Find<GameCollectionSceneManage>().GetComponentsInChildren<Transform>(true).Concat(game.Find<CollectionLuckBagControl>().GetComponentsInChildren<Transform>(true))
            .First(t => t.name == name).gameObject;

    /// <summary>
    /// Assumes the children of countUIParent are ordered by bear index.
    /// </summary>
    private static string Label(GameSession game, int index) =>
        game.Find("countUIParent").transform.GetChild(index).GetComponentInChildren<UnityEngine.UI.Text>().text;

    [Fact]
    public void EntryShowsTheWallWithCountsProgressAndTheAddedBear()
    {
        // Three kinds are owned with counts 2, 1 and 3, so progress is "3/15" and 3/15 = 0.2.
        // Progress counts kinds, not the total of six.
        using var game = InCollection(Counts((0, 2), (7, 1), (14, 3)), addIndex: 7);
        Assert.Equal(15, Data.allBears.Count);
        Assert.Equal("x2", Label(game, 0));
        Assert.Equal("x0", Label(game, 1));
        Assert.Equal("3/15", game.Find("txtProgress").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0.2f, game.Find("progress").GetComponent<CocoUIProgressView>().GetValue(), 3);
        Assert.True(Part(game, "Shadow0").activeSelf);
        Assert.False(Part(game, "Shadow1").activeSelf);
        // StartsWith is used because renderer.material returns an instance whose name carries an "
        // (Instance)" suffix.
        Assert.StartsWith("statue_grey_02", Wall(1).GetComponent<MeshRenderer>().material.name);
        // The added bear comes forward at once, grey on the wall behind it.
        Assert.True(game.Printed("[sound] bear_popup"));
        Assert.Equal(BearStatus.Show, Data.bearStatus);
        Assert.False(Part(game, "Shadow7").activeSelf);
        // The saved addIndex drops to -1 once the added bear is shown, so it does not come forward
        // again on the next entry.
        Assert.Contains("\"addIndex\":-1", game.Record.GetString(GameCollectionData.KEY_COLLECTION));
        Assert.False(game.Printed("[popup] Prefabs/Panel_CollectionFull shown"));
    }

    [Fact]
    public void TheFullSetIsCelebratedOnceWithThePhotoPopup()
    {
        string dir = null;
        // One of each bear completes the set, and showedFull is left false, so the full popup is
        // due.
        int[] all = Enumerable.Repeat(1, 15).ToArray();
        using (var game = InCollection(all))
        {
            dir = game.DataDir;
            Assert.True(game.Printed("[popup] Prefabs/Panel_CollectionFull shown"));
            // Four seconds cover the firework, the close of the full popup and the photo popup.
            game.Run("wait 4");
            Assert.True(game.Printed("[sound] button_click_09_firework"));
            Assert.True(game.Printed("[popup] Panel_CollectionFull closed"));
            Assert.True(game.Printed("[popup] UIPrefabs/PhotoStudio_Photo_Prefab shown"));
            Assert.Equal(BearStatus.Hide, Data.bearStatus);
        }
        // No counts are seeded, so this session reads the first run's record, and the full popup
        // does not come back.
        using (var again = InCollection(dataDir: dir))
        {
            Assert.Equal("15/15", again.Find("txtProgress").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(again.Printed("[popup] Prefabs/Panel_CollectionFull shown"));
        }
    }

    [Fact]
    public void ATappedBearComesForwardTurnsWithADragAndGoesBack()
    {
        using var game = InCollection(Counts((3, 1)));
        // Bear 1 is not owned, so tapping it logs no click and nothing comes forward.
        TapWall(game, 1);
        Assert.False(game.Printed("[event] Collection_Clicks {Clicks: Bear}"));
        Assert.Equal(BearStatus.Hide, Data.bearStatus);

        TapWall(game, 3);
        Assert.True(game.Printed("[event] Collection_Clicks {Clicks: Bear}"));
        // The drag hint shows on the first bear brought forward; the last line checks it is not
        // shown again.
        Assert.True(game.Printed("[hand tip] 0 shown at (50.0, -55.0, 0.0)"));
        Assert.Equal(BearStatus.Show, Data.bearStatus);
        var bear = Part(game, "Funshine");
        Assert.True(bear.activeSelf);
        Assert.Equal(new Vector3(0, 0.04f, 0.4f), bear.transform.localPosition);
        Assert.True(Part(game, "arrowRotate").activeSelf);
        // A 40-pixel drag hides the rotate arrow.
        game.Run("down 700 600", "move 740 600");
        Assert.False(Part(game, "arrowRotate").activeSelf);
        float turned = bear.transform.localEulerAngles.y;
        game.Run("move 780 600", "up 780 600", "wait 0.1");
        // The second 40-pixel move turns the bear by −20 degrees. Adding 340 and taking the
        // remainder by 360 keeps the expected angle in 0–360, e.g. turned 10 gives 350.
        Assert.Equal((turned + 340) % 360, bear.transform.localEulerAngles.y, 2);
        Assert.Equal(BearStatus.Show, Data.bearStatus);

        // Tapping the wall slot of the bear already forward sends it back and shows its shadow
        // again.
        TapWall(game, 3);
        Assert.True(game.Printed("[sound] bear_return"));
        Assert.Equal(BearStatus.Hide, Data.bearStatus);
        Assert.False(bear.activeSelf);
        Assert.True(Part(game, "Shadow3").activeSelf);
        TapWall(game, 3);
        Assert.Equal(1, game.Output.Count(l => l.StartsWith("[hand tip] 0 shown")));
    }

    [Fact]
    public void ThePhotoButtonSavesThePictureAndThePopupCloses()
    {
        foreach (var scene in new[] { "Collection", "Photo" })
        {
            using var game = new GameSession();
            game.Run("scene " + scene, "wait 1", "click Photo_ScreenShot", "wait 2");
            Assert.True(game.Printed("[popup] UIPrefabs/PhotoStudio_Photo_Prefab shown"));
            // Single requires exactly one shot in the temporary cache; its bytes must match the
            // copy in the Album folder.
            string shot = Directory.GetFiles(Application.temporaryCachePath, "shot_*.png").Single();
            Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(shot))));
            Assert.True(game.Printed("[toast] Saved to your photos."));
            game.Run("tap mCloseBtnImage", "wait 1");
            Assert.False(CocoMainController.isPopupShowing);
            Assert.Null(game.Find("mCloseBtnImage"));
        }
    }

    [Fact]
    public void TheLuckBagOpensOnlyWhenBoughtOrUnlocked()
    {
        // Without a purchase the bag is hidden, so the host reports the tap target missing.
        using (var game = InCollection())
        {
            Assert.False(Part(game, "luckBag").activeSelf);
            game.Run("tap luckBag");
            Assert.True(game.Printed("[input] luckBag is not in the scene"));
        }
        StoreService.MarkPurchasedForTest("NoAds");
        // The bag time is an hour ahead, so the bag is timer-locked. Tapping it opens the mini
        // store for the full version instead of the bag.
        using (var game = new GameSession(seed: r => r.luckBagTime = DateTime.Now.AddHours(1)))
        {
            StoreService.MarkPurchasedForTest("NoAds");
            game.Run("scene Collection", "wait 1");
            Assert.True(game.Printed("[event] Bag_timerlocked_impression"));
            Assert.True(Part(game, "timeCountParent").activeSelf);
            game.Run("tap luckBag");
            Assert.True(game.Printed("[popup] Store_Mini_FullVersion shown"));
            Assert.Equal(CocoStoreID.FullVersion, MiniStoreManager.MiniStoreID);
            Assert.False(Part(game, "grayMask").activeSelf);
        }
        // A bag time one second in the past leaves the bag open to a tap, which shows the gray
        // mask.
        using (var game = new GameSession(seed: r => r.luckBagTime = DateTime.Now.AddSeconds(-1)))
        {
            StoreService.MarkPurchasedForTest("NoAds");
            game.Run("scene Collection", "wait 1", "tap luckBag", "wait 1");
            Assert.True(Part(game, "grayMask").activeSelf);
        }
    }

    [Fact]
    public void TheOpenedBagGrantsABearThatIsSavedAcrossRuns()
    {
        string dir;
        using (var game = new GameSession())
        {
            dir = game.DataDir;
            StoreService.MarkPurchasedForTest("FullVersion");
            game.Run("scene Collection", "wait 1");
            Assert.True(Part(game, "luckBag").activeSelf);
            // The tap shows the bag, the small drag opens it, and four seconds let the granted
            // bear appear.
            game.Run("tap luckBag", "wait 1", "drag 5 0", "wait 4");
            // Exactly one bear has count 1, and it is one of the first five.
            int index = Enumerable.Range(0, 15).Single(i => Data.GetCollectionCount(i) == 1);
            Assert.InRange(index, 0, 4);
            Assert.True(game.Printed("[event] Collection_Progress {Collected: 1, Type: Unique, Source: Main}"));
            // Tapping the screen puts the granted bear away. After that its wall count and the
            // progress show it, and the next bag time is pushed more than three hours ahead.
            game.Run("down 600 500", "up 600 500", "wait 1.5");
            Assert.Equal("x1", Label(game, index));
            Assert.Equal("1/15", game.Find("txtProgress").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(game.Record.luckBagTime > DateTime.Now.AddHours(3));
            Assert.Equal(BearStatus.Hide, Data.bearStatus);
        }
        using (var again = InCollection(dataDir: dir))
        {
            Assert.Equal(1, Data.GetToatalCollectionTypeCount());
            Assert.Equal("1/15", again.Find("txtProgress").GetComponent<UnityEngine.UI.Text>().text);
        }
    }

    [Fact]
    public void BackOpensTheBagAndPutsTheBearAwayAndLaterGesturesGrantNoMoreBears()
    {
        using var game = new GameSession();
        StoreService.MarkPurchasedForTest("FullVersion");
        // Escape while the bag is shown opens it and grants one bear; a second Escape puts the
        // bear away.
        game.Run("scene Collection", "wait 1", "tap luckBag", "wait 1", "key Escape", "wait 4");
        Assert.Equal(1, Data.GetToatalCollectionTypeCount());
        game.Run("key Escape", "wait 1.5");
        Assert.Equal(BearStatus.Hide, Data.bearStatus);
        int returns = game.Output.Count(l => l == "[sound] bear_return");
        // With the bag time cleared, a later drag and a tap on an unowned wall bear must add no
        // bear, play no extra return sound and leave the bag time untouched.
        game.Record.luckBagTime = System.DateTime.MinValue;
        game.Run("drag 5 0", "wait 4");
        TapWall(game, Enumerable.Range(0, 15).First(i => Data.GetCollectionCount(i) == 0));
        Assert.Equal(1, Enumerable.Range(0, 15).Sum(Data.GetCollectionCount));
        Assert.Equal(returns, game.Output.Count(l => l == "[sound] bear_return"));
        Assert.Equal(System.DateTime.MinValue, game.Record.luckBagTime);
    }
}
