/*
 * Each test drives a `GameSession` through scripted commands (scene, wait, click, tap, drag, key)
 * to record a studio take, a show or a lesson. It then opens the Map TV popup, picks a saved item
 * and checks the replay manager, the saved video list, the new marks, `Time.timeScale` and the
 * printed output. Saved entries are read back through `Videos`, the JSON string list in
 * `CommonVideoStateModel`. One test opens a second session on the same data directory to check
 * that the list persists.
 */
using System.Collections.Generic;
using System.Linq;
using CocoPlay;
using Game;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

/// <summary>The saved videos' jobs: the Map TV's list and the three replays, from the start as the console host runs them.</summary>
public class VideoJobsTests
{
    private static List<string> Videos => CocoRoot.GetInstance<CommonVideoStateModel>().recordVideoList;

    /// <summary>
    /// Parses the entry afresh on each call, so a read reflects the list as it stands at that
    /// moment rather than an earlier object.
    /// </summary>
    private static T Saved<T>(int index) => JsonMapper.ToObject<T>(Videos[index]);

    /// <summary>A studio take of about four seconds with the piano on, a clap and a turntable scratch.</summary>
    private static void RecordTake(GameSession game)
    {
        // The two `RecordStart` clicks start and stop recording about 4.1 s apart (0.5 + 3.6).
        // `Popup_Close` then dismisses the popup left open after the stop.
        game.Run("scene RecordingStudio", "wait 0.5", "click RecordStart", "wait 0.5", "click RecordPiano", "tap RecordClap", "tap LeftDisk",
            "wait 3.6", "click RecordStart", "click Popup_Close");
    }

    /// <summary>
    /// Each call re-enters the Map scene and reopens the popup, so its items are rebuilt from the
    /// saved list.
    /// </summary>
    private static void OpenTv(GameSession game) => game.Run("scene Map", "wait 4", "click MapTV", "wait 0.1");

    /// <summary>
    /// Each popup child is named after its video, and the active state of its `New` child is that
    /// video's new mark.
    /// </summary>
    private static GameObject NewMark(GameSession game, string video) => game.Find<CommonVideoUiPopup>().transform.Find(video + "/New").gameObject;

    [Fact]
    public void TheTvListsTheSavedVideosWithTheirScreenshotsAndNewMarks()
    {
        using var game = new GameSession();
        OpenTv(game);
        Assert.True(game.Printed("[popup] CommonVideoUiPopup shown"));
        // With nothing saved, the popup has no items.
        Assert.Equal(0, game.Find<CommonVideoUiPopup>().transform.childCount);
        game.Run("click Popup_Close");
        Assert.True(game.Printed("[popup] CommonVideoUiPopup closed"));

        RecordTake(game);
        RecordTake(game);
        OpenTv(game);
        // Items appear in recording order. Each carries a `RawImage` whose texture is the
        // screenshot, so a non-zero width shows it was loaded.
        var items = game.Find<CommonVideoUiPopup>().transform.Cast<Transform>().Select(t => t.GetComponent<RawImage>()).ToArray();
        Assert.Equal(new[] { "RecordingStudio_0", "RecordingStudio_1" }, items.Select(i => i.name));
        Assert.All(items, i => Assert.True(i.texture.width > 0 && NewMark(game, i.name).activeSelf));
    }

    [Fact]
    public void ChoosingAVideoReplaysItFullScreenClearsItsNewMarkAndTheListPersists()
    {
        using (var game = new GameSession())
        {
            RecordTake(game);
            RecordTake(game);
            OpenTv(game);
            game.Run("click RecordingStudio_1", "wait 0.1");
            // Choosing a video stores its JSON in `curVideoJson`; the parsed name shows which one
            // was taken.
            Assert.Equal("RecordingStudio_1", JsonMapper.ToObject<CommonVideoData>(game.GlobalData.curVideoJson).videoName);
            Assert.NotNull(game.Find<RecordingStudioVideoManager>());
            // This click on `RecordingStudio_0` comes while take 1 is still replaying. It does not
            // start that take: take 0 keeps `isNew` and its mark below, and the one manager is
            // gone about 5 s after take 1 began.
            game.Run("click RecordingStudio_0", "wait 3.5");
            Assert.True(game.Find<RecordingStudioVideoManager>());
            game.Run("wait 1.5");
            Assert.Null(game.Find<RecordingStudioVideoManager>());
            // A take replay that ends on its own leaves `curVideoJson` empty, not null.
            Assert.Equal(string.Empty, game.GlobalData.curVideoJson);
            Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => Saved<CommonVideoData>(i).isNew));
            Assert.False(NewMark(game, "RecordingStudio_1").activeSelf);
            Assert.True(NewMark(game, "RecordingStudio_0").activeSelf);

            // The second session reads the list from the first one's data directory, so these
            // marks show that the cleared flag was persisted.
            using var again = new GameSession(game.DataDir);
            OpenTv(again);
            Assert.False(NewMark(again, "RecordingStudio_1").activeSelf);
            Assert.True(NewMark(again, "RecordingStudio_0").activeSelf);
        }
    }

    /// <summary>A show performed with effects 2 and 4 and saved, in a new session.</summary>
    private static GameSession RecordShow()
    {
        // The seed callback sets `guideIndex` in the saved state before the session starts.
        var game = new GameSession(seed: r => r.guideIndex = 5);
        game.Run("scene Show", "wait 0.5", "click Common_Ok", "wait 0.5");
        // Drags each of the five bears by an offset of 0, 200.
        for (int i = 0; i < 5; i++)
            game.Run("drag ArrangeBear" + i + " 0 200");
        // Effects 2 and 4 are pressed 0.5 s apart, and the 58 s wait lets the show run to its end
        // before the popup closes.
        game.Run("wait 0.1", "click btnArrangeOK", "wait 5.7", "click BtnEffect2", "wait 0.5", "click BtnEffect4", "wait 58", "click Popup_Close");
        return game;
    }

    [Fact]
    public void AShowReplaysItsStageBearsAndEffectsPausesAndCloses()
    {
        using var game = RecordShow();
        var saved = Saved<GameShowVideoData>(0);
        OpenTv(game);
        game.Run("click Show_0", "wait 0.5");
        var manager = game.Find<GameShowVideoManager>();
        Transform effects = manager.transform.Find("effectParent");
        Assert.Equal(5, manager.GetComponentsInChildren<CocoRoleEntity>().Length);
        // Both sides are sorted, so only the set of instrument ids must match the models loaded
        // under each dress loader.
        Assert.Equal(saved.instrumentIds.Values.OrderBy(i => i), manager.GetComponentsInChildren<CocoDressItemLoader>().Select(l => l.transform.GetChild(0).name).OrderBy(i => i));
        Assert.NotEmpty(manager.transform.Find("modelParent").GetComponentsInChildren<Transform>().Skip(1));
        // No effect has spawned 0.5 s in; after 2.1 s more, exactly one has.
        Assert.Equal(0, effects.childCount);
        game.Run("wait 2.1");
        Assert.Equal(1, effects.childCount);
        // Pausing sets `timeScale` to 0, so the 3 s wait spawns nothing. Escape resumes the
        // replay, and at least one more effect follows.
        game.Run("click btnShowVideoPause", "wait 3");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, effects.childCount);
        game.Run("key Escape", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(effects.childCount >= 2);
        Assert.False(Saved<CommonVideoData>(0).isNew);
        game.Run("click btnShowVideoClose", "wait 0.1");
        Assert.Null(game.Find<GameShowVideoManager>());
        // Closing a show replay leaves `curVideoJson` null, where an ended take replay leaves it
        // empty.
        Assert.Null(game.GlobalData.curVideoJson);
        // Re-entering the Show scene must still find the first music info selected.
        game.Run("key Escape", "scene Show", "wait 0.5");
        Assert.Equal(GameShowData.Instance.musicInfos[0], GameShowData.Instance.curSelectMusic);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void ALessonReplaysItsNotesAndRatedKeyPressesAndEndsWithTheSong()
    {
        // The seed sets `KEY_LEARN_GUIDE` before the session starts.
        using var game = new GameSession(seed: r => r.SetData("KEY_LEARN_GUIDE", true));
        // There is one key press, about 2 s into Song3, and the 19.5 s wait lets the lesson
        // finish.
        game.Run("scene Learn", "wait 1", "click Song3", "wait 2", "tap KeyC", "wait 19.5", "click btnLearnEndClose", "wait 1");
        OpenTv(game);
        game.Run("click Learn_0", "wait 1.5");
        var manager = game.Find<GameLearnVideoManager>();
        Assert.NotEmpty(manager.GetComponentsInChildren<GameLearnNoteItemView>());
        game.Run("wait 0.6");
        // The single recorded press replays as a perfect rating, and the progress value equals
        // `scorePerfect` / 100 to four decimal places.
        Assert.Equal(new[] { "txt_perfect" }, manager.GetComponentsInChildren<GameLearnKeyEffectItemView>().Select(v => v.GetComponent<Image>().sprite.name));
        Assert.Equal(GameLearnData.Instance.curSong.scorePerfect / 100f, manager.progress.GetValue(), 4);
        Assert.Equal("072", manager.transform.Find("KeyC").GetComponents<AudioSource>().Single(a => a.isPlaying).clip.name);
        // After Escape the replay outlives the 30 s wait, longer than the song. Only after
        // `btnLearnPlay` and a further 20 s is the manager destroyed.
        game.Run("key Escape", "wait 30");
        // Unity's bool conversion on the manager turns false once the object is destroyed.
        Assert.True(manager);
        game.Run("click btnLearnPlay", "wait 20");
        Assert.False(manager);
        Assert.False(Saved<CommonVideoData>(0).isNew);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void ATakeReplaysItsLoopsClapAndTurntableAndClosesOnBack()
    {
        using var game = new GameSession();
        RecordTake(game);
        OpenTv(game);
        game.Run("click RecordingStudio_0", "wait 0.4");
        RecordingStudioData data = RecordingStudioData.curRsData;
        // Piano volume is 0 at 0.4 s and 1 by 0.9 s, following the piano being switched on 0.5 s
        // into the take.
        Assert.Equal(0, data.allMusicAudioDic[RSInsType.piano].volume);
        game.Run("wait 0.5");
        Assert.Equal(1, data.allMusicAudioDic[RSInsType.piano].volume);
        // The clap may replay through either the clap or the clap-cheer source.
        Assert.True(data.allMusicAudioDic[RSInsType.clap].isPlaying || data.allMusicAudioDic[RSInsType.clapCheer].isPlaying);
        Assert.True(data.allMusicAudioDic[RSInsType.leftDisk].isPlaying);
        Assert.Equal("recording_btn_paino_xz", data.allMusicUiDic[RSInsType.piano].sprite.name);
        game.Run("click VideoPause", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        // Going back restores `timeScale` to 1, removes the manager and clears `curRsData`.
        game.Run("click VideoBack", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(game.Find<RecordingStudioVideoManager>());
        Assert.Null(RecordingStudioData.curRsData);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void ALessonSavedWithNoOperateRecordsStillEndsWithTheSong()
    {
        using var game = new GameSession(seed: r => r.SetData("KEY_LEARN_GUIDE", true));
        game.Run("scene Learn", "wait 1", "click Song3", "wait 21.5", "click btnLearnEndClose", "wait 1");
        // The saved lesson's `operateRecordList` is set to null before the TV is opened, so the
        // replay must still reach the song's end within 23 s.
        JsonData saved = JsonMapper.ToObject(Videos[0]);
        saved["operateRecordList"] = null;
        Videos[0] = saved.ToJson();
        OpenTv(game);
        game.Run("click Learn_0", "wait 1.5");
        var manager = game.Find<GameLearnVideoManager>();
        Assert.True(manager);
        game.Run("wait 23");
        Assert.False(manager);
    }

    [Fact]
    public void AShowReplayClosedBeforeItsRecordingIsReadCloses()
    {
        using var game = RecordShow();
        OpenTv(game);
        // Close is clicked in the same step as `Show_0`, with no wait between, so it lands before
        // the replay has read its recording.
        game.Run("click Show_0", "click btnShowVideoClose", "wait 0.1");
        Assert.Null(game.Find<GameShowVideoManager>());
        Assert.Null(game.GlobalData.curVideoJson);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }
}
