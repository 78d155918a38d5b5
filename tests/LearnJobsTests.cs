/*
 * Plays the Learn scene through GameSession and checks songs loading with keys, sounds and scores,
 * and notes falling to the line. It checks that key presses are rated by distance, and that the
 * first-note guide holds the notes and shows only once. It also covers the end view's rating, each
 * lesson being saved as a video record, and the locked teaser. Helpers read the learn data
 * singleton, the live notes and the rating sprites left on screen.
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

/// <summary>The Learn scene's jobs, from the start as the console host runs them.</summary>
public class LearnJobsTests
{
    private static GameLearnData Data => GameLearnData.Instance;

    /// <summary>In the lesson with the song chosen; the guide already seen unless asked for.</summary>
    private static GameSession InLesson(string song, bool guideSeen = true, string dataDir = null)
    {
        // When guideSeen is set, the guide flag is stored in the record before boot. The song is
        // clicked a second after the scene command, and later waits count from there.
        var game = new GameSession(dataDir, r => { if (guideSeen) r.SetData("KEY_LEARN_GUIDE", true); });
        game.Run("scene Learn", "wait 1", "click " + song);
        return game;
    }

    private static GameObject Guide => Object.FindObjectOfType<GameLearnSceneManager>().guideView.gameObject;

    private static GameLearnNoteItemView[] Notes => Object.FindObjectsOfType<GameLearnNoteItemView>();

    /// <summary>
    /// Sprite names of every rating effect still on screen, such as txt_perfect.
    /// </summary>
    private static string[] Ratings => Object.FindObjectsOfType<GameLearnKeyEffectItemView>().Select(v => v.GetComponent<Image>().sprite.name).ToArray();

    private static GameObject Text(GameObject end, string name) => end.transform.Find(name).gameObject;

    [Fact]
    public void TheThreeSongsLoadWithKeysSoundsAndScores()
    {
        using var game = new GameSession();
        game.Run("scene Learn", "wait 1");
        // Song1 to Song3 hold 42, 48 and 45 notes.
        Assert.Equal(new[] { 42, 48, 45 }, new[] { SongType.Song1, SongType.Song2, SongType.Song3 }.Select(t => Data.getSongByType(t).noteList.Count));
        Song twinkle = Data.getSongByType(SongType.Song1);
        Assert.Equal(33.6f, twinkle.duration, 3);
        Assert.Equal(3f, twinkle.noteList[0].time);
        Assert.Equal(2.62f, twinkle.scorePerfect, 3);
        Assert.Equal(2.15f, twinkle.scoreCool, 3);
        Assert.Equal(NoteKey.G, twinkle.noteList[2].key);
        // A sharp such as A#5 is a black key, stored as NoteKey.A_ and drawn at x 385.
        MusicNote sharp = Data.getSongByType(SongType.Song3).noteList.First(n => n.name == "A#5");
        Assert.True(sharp.isBlackKey);
        Assert.Equal(NoteKey.A_, sharp.key);
        Assert.Equal(385, Data.GetPosXbyKey(NoteKey.A_));
        Assert.Equal(new[] { "072", "072_long", "084", "084_long" }, Data.getKeySoundByKey(NoteKey.C).Select(s => s.soundFile));
        Assert.True(game.Printed("[popup] Panel_LearnSelectSong shown"));
    }

    [Fact]
    public void NotesFallAndKeyPressesAreRatedWithTheGuideOnTheFirstNote()
    {
        using var game = InLesson("Song1", guideSeen: false);
        Assert.True(game.Printed("[popup] Panel_LearnSelectSong closed"));
        Assert.Equal(SongType.Song1, Data.curSong.type);
        Assert.Empty(Notes);
        // The first note appears 0.7 seconds into the lesson; at 3.1 seconds it reaches the line
        // at y -150 and the guide shows.
        game.Run("wait 0.7");
        Assert.Single(Notes);
        game.Run("wait 2.4");
        var first = Data.GetCurNotebyKey(NoteKey.C).GetComponent<GameLearnNoteItemView>();
        Assert.True(Guide.activeSelf);
        Assert.Equal(-150f, first.transform.localPosition.y);
        // A tap a second later still rates perfect while the guide holds the note. The tap hides
        // the guide, saves it as seen, scores scorePerfect, sets progress to score/100 and plays
        // clip 072.
        game.Run("wait 1", "tap KeyC");
        Assert.False(Guide.activeSelf);
        Assert.True(game.Record.GetBool(Data.KEY_LEARN_GUIDE));
        Assert.Equal(new[] { "txt_perfect" }, Ratings);
        Assert.Equal(Data.curSong.scorePerfect, Data.curScore);
        Assert.Equal(Data.curSong.scorePerfect / 100f, game.Find<GameLearnSceneManager>().progress.GetValue(), 4);
        Assert.True(game.Find("KeyC").GetComponents<AudioSource>().Single(a => a.clip.name == "072").isPlaying);
        // 1.2 seconds on, the first note is gone and a later note has been missed, leaving the
        // score unchanged.
        game.Run("wait 1.2");
        Assert.False(first);
        Assert.Contains("txt_miss", Ratings);
        Assert.Equal(Data.curSong.scorePerfect, Data.curScore);
        var clicks = Data.videoData.operateRecordList.Where(o => o.type == LearnVideoOperateType.KeyClick).ToList();
        // One tap records a key down, then a key up, beside the perfect effect on C.
        Assert.Equal(new[] { true, false }, clicks.Select(o => o.isDown));
        Assert.Contains(Data.videoData.operateRecordList, o => o.type == LearnVideoOperateType.Effect && o.effect == KeyEffect.Perfect && o.key == NoteKey.C);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void WhileTheGuideHoldsTheFirstNoteTheNotesBehindItHoldToo()
    {
        using var game = InLesson("Song3", guideSeen: false);
        game.Run("wait 2.3");
        Assert.True(Guide.activeSelf);
        // Four notes are on screen when the guide shows; three seconds later none has moved and
        // nothing is rated.
        var heights = Notes.Select(n => n.transform.localPosition.y).OrderBy(y => y).ToArray();
        Assert.Equal(4, heights.Length);
        game.Run("wait 3");
        Assert.Equal(heights, Notes.Select(n => n.transform.localPosition.y).OrderBy(y => y));
        Assert.Empty(Ratings);
    }

    [Fact]
    public void TheEndSavesTheVideoAndOkChoosesAgainWhileCloseGoesToTheMap()
    {
        using var game = InLesson("Song3");
        // With a tap 2 seconds in, the end panel must still be absent at 21 seconds and shown by
        // 21.3.
        game.Run("wait 2", "tap KeyC", "wait 19");
        Assert.False(game.Printed("[popup] Panel_LearnEnd shown"));
        game.Run("wait 0.3");
        Assert.True(game.Printed("[popup] Panel_LearnEnd shown"));
        var videos = CocoRoot.GetInstance<CommonVideoStateModel>().recordVideoList;
        // Exactly one video record, stored as JSON, names the lesson Learn_0, with a matching PNG
        // in the data folder's persistent folder.
        var saved = JsonMapper.ToObject<GameLearnVideoData>(Assert.Single(videos));
        Assert.Equal(CocoSceneID.Learn, saved.sceneID);
        Assert.Equal("Learn_0", saved.videoName);
        Assert.Equal(SongType.Song3, saved.type);
        Assert.True(File.Exists(Path.Combine(game.DataDir, "persistent", "Learn_0.png")));
        // Its operations are the effect, near 2 seconds, then key down and key up.
        Assert.Equal(new[] { LearnVideoOperateType.Effect, LearnVideoOperateType.KeyClick, LearnVideoOperateType.KeyClick }, saved.operateRecordList.Select(o => o.type));
        Assert.InRange(saved.operateRecordList[0].time, 1.9f, 2.1f);
        Assert.True(Text(game.Find<GameLearnEndView>().gameObject, "txtTryAgain").activeSelf);

        game.Run("click btnLearnEndOK", "wait 0.5");
        Assert.True(game.Output.FindLastIndex(l => l == "[popup] Panel_LearnSelectSong shown") > game.Output.IndexOf("[popup] Panel_LearnEnd closed"));
        game.Run("click Song2", "wait 0.5");
        Assert.Equal(SongType.Song2, Data.curSong.type);
        Assert.Equal(0, Data.curScore);
        // Song2 starts from score 0 and ends within 35.5 seconds; closing the panel saves Learn_1
        // and goes to the map.
        game.Run("wait 35.5", "click btnLearnEndClose", "wait 0.5");
        Assert.Equal("Learn_1", JsonMapper.ToObject<GameLearnVideoData>(videos[1]).videoName);
        Assert.True(game.Printed("[scene] Map entered") && game.Output.LastIndexOf("[scene] Map entered") > game.Output.IndexOf("[popup] Panel_LearnEnd closed"));
    }

    [Fact]
    public void TheLockedTeaserGoesWhenTheStoreSaysBought()
    {
        using var game = new GameSession();
        game.Run("wait 1");
        var teaser = game.Find<GameLearnRoleStatus>();
        Assert.Equal("Harmoney", teaser.transform.Find("Harmoney").name);
        Assert.True(teaser.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("play"));
        Assert.True(teaser.noteParticle.activeSelf);
        // A store update while the scene is unbought leaves the teaser in place; once Learn is
        // marked bought, the next update removes it.
        CocoRoot.GetInstance<CocoStoreUpdateStateSignal>().Dispatch();
        game.Run("wait 0.1");
        Assert.True(teaser);
        StoreService.MarkPurchasedForTest("Learn");
        CocoRoot.GetInstance<CocoStoreUpdateStateSignal>().Dispatch();
        game.Run("wait 0.1");
        Assert.False(teaser);
    }

    /// <summary>
    /// 30 above the line rates perfect, 60 below rates cool, 115 above rates good and 116 above is
    /// a miss.
    /// </summary>
    [Theory]
    [InlineData(30f, "txt_perfect")]
    [InlineData(-60f, "txt_cool")]
    [InlineData(115f, "txt_good")]
    [InlineData(116f, "txt_miss")]
    public void APressIsRatedByTheNotesDistanceToTheLine(float offset, string rating)
    {
        using var game = InLesson("Song1");
        game.Run("wait 1");
        var note = Data.GetCurNotebyKey(NoteKey.C);
        // Stopping the note's tween keeps it where it is placed, offset from the line at y -150.
        LeanTween.cancel(note);
        note.transform.localPosition = new Vector3(0, -150 + offset, 0);
        game.Run("tap KeyC");
        Assert.Equal(new[] { rating }, Ratings);
        // A miss leaves the note as the key's current note, while any hit takes it off.
        Assert.Equal(rating == "txt_miss", Data.GetCurNotebyKey(NoteKey.C) == note);
        Song song = Data.curSong;
        float[] scores = { song.scorePerfect, song.scoreCool, song.scoreGood, 0 };
        // The score rises by the rating's own amount, with 0 for a miss; for example, 60 below the
        // line rates cool and adds scoreCool.
        Assert.Equal(scores[new[] { "txt_perfect", "txt_cool", "txt_good", "txt_miss" }.ToList().IndexOf(rating)], Data.curScore);
    }

    /// <summary>
    /// A score of 90 gets Amazing and two particles, 89.99 and 75 get Very Nice with one, 60 gets
    /// Nice Try and 59.99 gets Try Again, all without particles below 75.
    /// </summary>
    [Theory]
    [InlineData(90f, "txtAmazing", 2)]
    [InlineData(89.99f, "txtVeryNice", 1)]
    [InlineData(75f, "txtVeryNice", 1)]
    [InlineData(60f, "txtNiceTry", 0)]
    [InlineData(59.99f, "txtTryAgain", 0)]
    public void TheEndViewRatesTheScore(float score, string text, int particles)
    {
        using var game = new GameSession();
        game.Run("scene Learn", "wait 1");
        Data.curScore = score;
        // The end panel is opened by hand with a set curScore, without playing a song.
        var end = CocoMainController.ShowPopup("Panel_LearnEnd", IModalMaskType.Masked, CocoAudioID.None);
        game.Run("wait 0.2");
        Assert.Equal(new[] { text }, new[] { "txtAmazing", "txtVeryNice", "txtNiceTry", "txtTryAgain" }.Where(t => Text(end, t).activeSelf));
        Assert.Equal(particles, end.GetComponent<GameLearnEndView>().particleParent.transform.childCount);
        Assert.Equal(score / 100, end.GetComponent<GameLearnEndView>().progress.GetValue(), 4);
    }

    [Fact]
    public void AKeyWithNoNoteOnItPlaysItsDefaultSoundAndRatesNothing()
    {
        using var game = InLesson("Song1");
        // D_ has no note yet, so its default clip 075 plays and nothing is rated or scored; the
        // one tap records two key clicks.
        game.Run("wait 1", "tap KeyD_");
        Assert.True(game.Find("KeyD_").GetComponents<AudioSource>().Single(a => a.clip.name == "075").isPlaying);
        Assert.Empty(Ratings);
        Assert.Equal(0, Data.curScore);
        Assert.Equal(2, Data.videoData.operateRecordList.Count(o => o.type == LearnVideoOperateType.KeyClick && o.key == NoteKey.D_));
        Assert.Single(Notes);
    }

    [Fact]
    public void TheGuideShowsOnlyOnce()
    {
        string dir;
        using (var game = InLesson("Song2", guideSeen: false))
        {
            dir = game.DataDir;
            // The first session hits the first note while the guide is up, which saves the flag to
            // its folder.
            game.Run("wait 2.2");
            Assert.True(Guide.activeSelf);
            game.Run("tap KeyG");
        }
        using (var game = InLesson("Song2", guideSeen: false, dataDir: dir))
        {
            // Reopening that folder with guideSeen false still gives no guide, so the first note
            // falls past the line and is missed.
            game.Run("wait 2.6");
            Assert.False(Guide.activeSelf);
            Assert.False(Data.isGuideing);
            Assert.Contains("txt_miss", Ratings);
        }
    }

    [Fact]
    public void ASongEndsOnTimeWhereTheDecimalSeparatorIsAComma()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // Clears GameLearnData's static _this so that data loaded by earlier tests is not
            // reused under this culture.
            typeof(GameLearnData).GetField("_this", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            using var game = InLesson("Song3");
            // Song3 must end by 21.5 seconds here as well, as it does by 21.3 under the default
            // culture.
            game.Run("wait 21.5");
            Assert.True(game.Printed("[popup] Panel_LearnEnd shown"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }
}
