/*
 * Runs the Recording studio through GameSession and reads its live state from
 * RecordingStudioData.curRsData. allMusicAudioDic holds one audio source for each RSInsType, and
 * allMusicUiDic holds the matching button image. Audible counts a track as heard when its volume
 * is 1 and it is not muted, so toggles are checked through volume and mute rather than isPlaying.
 * Takes are checked through recordVideoList, whose JSON strings map back to RSVideoData, and
 * through the screenshot files under DataDir/persistent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CocoPlay;
using Game;
using LitJson;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using ZenmeNia;

/// <summary>The Recording studio's jobs, from the start as the console host runs them.</summary>
public class RecordingStudioJobsTests
{
    /// <summary>
    /// Enters the studio and waits 0.5 s so the entry setup has run before any check.
    /// </summary>
    private static GameSession InStudio()
    {
        var game = new GameSession();
        game.Run("scene RecordingStudio", "wait 0.5");
        return game;
    }

    /// <summary>
    /// The data is static and is read anew on each use. It becomes null once the scene is left, as
    /// the last test checks.
    /// </summary>
    private static RecordingStudioData Data => RecordingStudioData.curRsData;

    private static List<string> Videos => CocoRoot.GetInstance<CommonVideoStateModel>().recordVideoList;

    /// <summary>
    /// The dictionary indexer throws if the type has no source. A volume just under 1 counts as
    /// silent.
    /// </summary>
    private static bool Audible(RSInsType type) => Data.allMusicAudioDic[type].volume == 1 && !Data.allMusicAudioDic[type].mute;

    [Fact]
    public void EntryStopsTheBgMusicShowsOneRoleAndPlaysOnlyTheDrums()
    {
        using var game = new GameSession();
        // Map music is started first so the test can show that entering the studio stops it.
        CocoAudio.PlayBgMusic("bg_map");
        game.Run("scene RecordingStudio", "wait 0.5");
        Assert.Null(CocoAudio.CurrentBgMusic);
        // The player is the role placed at the local origin. Single fails if no role stands there
        // or if several do.
        var player = CocoRoot.GetInstance<CocoRoleControl>().GetRoles().Single(r => r.transform.localPosition == Vector3.zero);
        Assert.Contains(player.RoleId, new[] { "Cheer", "Share", "Harmoney" });
        Assert.Equal("reocrdingAnim_player", player.Animation.animator.runtimeAnimatorController.name);
        var singing = game.Find("SingingParent_" + player.RoleId).transform.GetChild(0);
        Assert.StartsWith("singing_00", singing.name);
        Assert.Equal("reocrdingAnim_singing", singing.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.True(Audible(RSInsType.drums));
        // Only the drums are heard on entry. The five other tracks listed here exist but are muted
        // or turned down.
        Assert.All(new[] { RSInsType.piano, RSInsType.guitar, RSInsType.trumpet, RSInsType.player, RSInsType.bgMusic }, t => Assert.False(Audible(t)));
        Assert.Equal("recording_btn_drums_xz", Data.allMusicUiDic[RSInsType.drums].sprite.name);
        Assert.Contains("[hand tip] 0 shown at (0.0, 0.0, 0.0)", game.Output);

        // The drums are stopped by hand. After 7.6 s they are playing again, and on this first
        // visit no idle tip 1 appears.
        Data.allMusicAudioDic[RSInsType.drums].Stop();
        game.Run("wait 7.6");
        Assert.True(Data.allMusicAudioDic[RSInsType.drums].isPlaying);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 1"));

        // On a second visit, idle tip 1 appears between 4 and 5.2 s after entry.
        game.Run("scene Map", "wait 0.5", "scene RecordingStudio", "wait 4");
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[hand tip] 1"));
        game.Run("wait 1.2");
        Assert.Contains("[hand tip] 1 shown at (0.0, 0.0, 0.0)", game.Output);
    }

    [Fact]
    public void InstrumentButtonsToggleTheirLoopAndThePlayerButtonTheVocalsAndAnimations()
    {
        using var game = InStudio();
        // Turning the piano on sets its selected sprite and logs the Keyboard click. The next
        // three clicks turn the piano off, the drums off and bgMusic on.
        game.Run("click RecordPiano");
        Assert.True(Audible(RSInsType.piano));
        Assert.Equal("recording_btn_paino_xz", Data.allMusicUiDic[RSInsType.piano].sprite.name);
        Assert.True(game.Printed("[event] Recording_Studio_Clicks {Clicks: Keyboard}"));
        game.Run("click RecordPiano", "click RecordDrums", "click RecordBgm");
        Assert.False(Audible(RSInsType.piano));
        Assert.Equal("recording_btn_paino", Data.allMusicUiDic[RSInsType.piano].sprite.name);
        Assert.False(Audible(RSInsType.drums));
        Assert.True(Audible(RSInsType.bgMusic));

        // The player button switches the vocals and the animator. When on, the animator plays one
        // of play01 to play03; when off, it returns to standby.
        var player = CocoRoot.GetInstance<CocoRoleControl>().GetRoles().Single(r => r.transform.localPosition == Vector3.zero).Animation.animator;
        game.Run("click RecordPlayer");
        Assert.True(Audible(RSInsType.player));
        Assert.Contains(new[] { "play01", "play02", "play03" }, state => player.GetCurrentAnimatorStateInfo(0).IsName(state));
        game.Run("click RecordPlayer");
        Assert.False(Audible(RSInsType.player));
        Assert.True(player.GetCurrentAnimatorStateInfo(0).IsName("standby"));
    }

    [Fact]
    public void ThePitchSliderSetsTheMixersPitch()
    {
        using var game = InStudio();
        // A 20 px drag over MusicUiParent sets the slider to 0.7 and the mixer's masterPitch to
        // 1.2. The pitch is read by reflection from the mixer's non-public instance field
        // parameters.
        game.Run("drag MusicUiParent 20 0");
        Assert.Equal(0.7f, Data.pitchSlider.value, 3);
        AudioMixer mixer = Data.allMusicAudioDic[RSInsType.piano].outputAudioMixerGroup.audioMixer;
        var parameters = (Dictionary<string, float>)typeof(AudioMixer).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mixer);
        Assert.Equal(1.2f, parameters["masterPitch"], 3);
        Assert.True(game.Printed("[event] Recording_Studio_Clicks {Clicks: Pitch changed}"));
    }

    [Fact]
    public void ATakeIsSavedWithItsScreenshotWhenStoppedOrAtTheLoopsEnd()
    {
        using var game = InStudio();
        var redTip = game.Find<RecordingStudioSceneManager>().redTip;
        // Starting a take swaps the button to open_02 and shows the red tip. After 1 s, the fill
        // image of the button's first child has passed 0.1.
        game.Run("click RecordStart");
        Assert.Equal("recording_btn_open_02", Data.allMusicUiDic[RSInsType.recordStart].sprite.name);
        Assert.True(redTip.activeSelf);
        game.Run("wait 1");
        Assert.True(Data.allMusicUiDic[RSInsType.recordStart].transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount > 0.1f);
        // Stopping at about 4 s saves the take. The popup shows, the sprite and red tip reset, and
        // the entry is named RecordingStudio_0 with a length of 4 to 4.2 s. A screenshot file is
        // written, and curVideoJson names the same video.
        game.Run("wait 3", "click RecordStart");
        Assert.True(game.Printed("[popup] CommonVideoSavedPopup shown"));
        Assert.Equal("recording_btn_open_01", Data.allMusicUiDic[RSInsType.recordStart].sprite.name);
        Assert.False(redTip.activeSelf);
        var video = JsonMapper.ToObject<RSVideoData>(Videos.Single());
        Assert.Equal("RecordingStudio_0", video.videoName);
        Assert.Equal(CocoSceneID.RecordingStudio, video.sceneID);
        Assert.InRange(video.totalTime, 4f, 4.2f);
        Assert.True(File.Exists(Path.Combine(game.DataDir, "persistent", "RecordingStudio_0.png")));
        Assert.Equal(video.videoName, JsonMapper.ToObject<CommonVideoData>(game.GlobalData.curVideoJson).videoName);

        // The second take is not stopped by a click. After 8.5 s recording is off, with a length
        // of 7.9 to 8.1 s, and the numbering moves on to RecordingStudio_1.
        game.Run("click Popup_Close", "click RecordStart", "wait 8.5");
        Assert.Equal(2, Videos.Count);
        Assert.False(Data.enableRecording);
        Assert.InRange(JsonMapper.ToObject<RSVideoData>(Videos[1]).totalTime, 7.9f, 8.1f);
        Assert.True(File.Exists(Path.Combine(game.DataDir, "persistent", "RecordingStudio_1.png")));
        // A new model instance sees both entries, so the list is written out and read back.
        Assert.Equal(2, new CommonVideoStateModel().recordVideoList.Count);
    }

    [Fact]
    public void ATakeOfThreeSecondsOrLessIsNotSaved()
    {
        using var game = InStudio();
        // A 2.5 s take is dropped: no list entry, no popup and no list file.
        game.Run("click RecordStart", "wait 2.5", "click RecordStart");
        Assert.False(Data.enableRecording);
        Assert.Empty(Videos);
        Assert.False(game.Printed("[popup] CommonVideoSavedPopup shown"));
        Assert.False(File.Exists(CommonVideoStateModel.FilePath));
    }

    [Fact]
    public void ClapAndTurntablesSoundAndAreRecordedInOrderDuringATake()
    {
        using var game = InStudio();
        // The clap plays one of two clips, so either source may be the one playing.
        game.Run("click RecordPiano", "click RecordClap");
        Assert.True(Data.allMusicAudioDic[RSInsType.clap].isPlaying || Data.allMusicAudioDic[RSInsType.clapCheer].isPlaying);
        // Sequence: wait 1.5 s, set the pitch by a drag, start the take, then after 0.5 s add
        // guitar, a tap on the clap and a tap on the left disk.
        game.Run("wait 1.5", "drag MusicUiParent -10 0", "click RecordStart", "wait 0.5", "click RecordGuitar", "tap RecordClap", "tap LeftDisk");
        Assert.True(Data.allMusicAudioDic[RSInsType.leftDisk].isPlaying);
        var rightDisk = game.Find("RightDisk").GetComponent<RecordingStudioDiskControl>();
        // Pointer events are called directly with null data. Down makes the right disk audible,
        // and up silences it.
        rightDisk.OnPointerDown(null);
        Assert.True(Audible(RSInsType.rightDisk));
        rightDisk.OnPointerUp(null);
        Assert.False(Audible(RSInsType.rightDisk));
        // The left disk's z angle changes over 3.5 s, so it keeps turning while its sound plays.
        float angle = game.Find("LeftDisk").transform.localEulerAngles.z;
        game.Run("wait 3.5");
        Assert.NotEqual(angle, game.Find("LeftDisk").transform.localEulerAngles.z);
        game.Run("click RecordStart");

        // The first three entries record the state at take start: pitch 0.4, piano on and drums
        // on. The tapped clap gives three entries (press down, press up, click), and each disk
        // gives two.
        var ops = JsonMapper.ToObject<RSVideoData>(Videos.Single()).insOperateRecordList;
        Assert.Equal(new[] { RSInsType.pitchSlider, RSInsType.piano, RSInsType.drums, RSInsType.guitar, RSInsType.clap, RSInsType.clap, RSInsType.clap, RSInsType.leftDisk, RSInsType.leftDisk, RSInsType.rightDisk, RSInsType.rightDisk },
            ops.Select(o => o.operationType));
        Assert.Equal(0.4f, ops[0].pitchValue, 3);
        Assert.True(ops[4].pressDown && ops[5].pressUp && ops[6].clicked);
        Assert.StartsWith("button_click_cheering_0", ops[6].animParaName);
        Assert.StartsWith("Sounds/recording_scratch_0", ops[8].animParaName);
        // Entries are stored in non-decreasing time order. Guitar, added 0.5 s after the start, is
        // stamped between 0.45 and 0.6.
        Assert.Equal(ops.OrderBy(o => o.operationTime).Select(o => o.operationTime), ops.Select(o => o.operationTime));
        Assert.InRange(ops[3].operationTime, 0.45f, 0.6f);
    }

    [Fact]
    public void AdsMuteAndUnmuteTheStudioAndLeavingAbandonsARunningTake()
    {
        using var game = InStudio();
        // An ad shown mutes every studio source, and an ad closed unmutes them all.
        game.Run("ad shown");
        Assert.All(Data.allMusicAudioDic.Values, s => Assert.True(s.mute));
        game.Run("ad closed");
        Assert.All(Data.allMusicAudioDic.Values, s => Assert.False(s.mute));

        // Leaving 4 s into a take and waiting 9 s, past the point where the earlier take ended by
        // itself, clears curRsData. Nothing is saved and no exception is logged.
        game.Run("click RecordStart", "wait 4", "scene Map", "wait 9");
        Assert.Null(RecordingStudioData.curRsData);
        Assert.Empty(Videos);
        Assert.False(game.Printed("[popup] CommonVideoSavedPopup shown"));
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[exception]"));
    }
}
