/*
 * Holds the recording studio's instrument state. InitMusicUis looks up the button images, audio
 * sources and pitch slider under a root object and fills per-instrument dictionaries keyed by
 * RSInsType, and the other methods then work on those dictionaries. Loop instruments are switched
 * on and off by volume and button sprite, disk sources play one-shot clips, and pitch is applied
 * through each source's audio mixer. EnableRecording flips the recording mode and announces it on
 * enableRecordingSignal, while the two RSInsOperateData signals carry disk touches out and
 * recorded operations back in. InitMusicUis has to run before any other method, and CleanMusicUis
 * empties the image and audio lookups again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using strange.extensions.signal.impl;
using ZenmeNia;
using System.Linq;
using System;

public class RecordingStudioData
{
    /// <summary>
    /// Carries the new recording state each time EnableRecording toggles it; the disk controls
    /// listen to it to start or stop their idle spin.
    /// </summary>
    public Signal<bool> enableRecordingSignal = new Signal<bool>();
    /// <summary>
    /// Raised by the disk controls on press, release and drag, with the disk type and either the
    /// rotation angle or the scratch clip name of that touch.
    /// </summary>
    public Signal<RSInsOperateData> recordUiOperateSignal = new Signal<RSInsOperateData>();
    /// <summary>
    /// The disk controls listen here and apply an RSInsOperateData to their own disk only when its
    /// operationType matches their type.
    /// </summary>
    public Signal<RSInsOperateData> operateUiByRecordSignal = new Signal<RSInsOperateData>();

    /// <summary>
    /// RecordingStudioDiskControl reads this in OnRegister and adds listeners to it at once, so it
    /// must refer to an instance before any disk registers.
    /// </summary>
    public static RecordingStudioData curRsData = null;

    /// <summary>The loop length in seconds: every loop restarts, and a take stops, after it.</summary>
    public float allMusicsLength = 8f;

    public string playerAnimPath
    {
        get
        {
            return "reocrdingAnim_player";
        }
    }
    public string singingAnimPath
    {
        get
        {
            return "reocrdingAnim_singing";
        }
    }

    public Dictionary<RSInsType, AudioSource> allMusicAudioDic;
    public Dictionary<RSInsType, Image> allMusicUiDic;
    public Slider pitchSlider;
    Transform musicAudioParent;
    Transform musicUiParent;

    /// <summary>
    /// Sprite names for the selected look of each button; EnableLoopMusic swaps sprites only for
    /// types present here, so rightDisk changes its sound without touching any image.
    /// </summary>
    Dictionary<RSInsType, string> selectUiNameDic;
    Dictionary<RSInsType, string> normalUiNameDic;

    /// <summary>
    /// Resources paths of the clips each loop instrument can cycle through; every list set up in
    /// InitMusicUis holds one path.
    /// </summary>
    Dictionary<RSInsType, List<string>> musicAudioClipList;
    /// <summary>
    /// On/off flag per loop instrument, written by EnableLoopMusic; its indexer assignment adds a
    /// key for a type not seeded here instead of throwing.
    /// </summary>
    public Dictionary<RSInsType, bool> insEnableStatus;
    /// <summary>
    /// Position of the current clip in each instrument's musicAudioClipList entry, advanced and
    /// wrapped by SetLoopMusicClip.
    /// </summary>
    public Dictionary<RSInsType, int> insClipIndex;

    /// <summary>
    /// insClipIndex is seeded before SetLoopMusicClip reads it, and allMusicAudioDic is filled
    /// before SetPitchSliderValue walks it, so the order of the blocks below matters.
    /// </summary>
    public void InitMusicUis(GameObject pRoot)
    {
        #region

        insEnableStatus = new Dictionary<RSInsType, bool>();
        insEnableStatus.Add(RSInsType.player, false);
        insEnableStatus.Add(RSInsType.bgMusic, false);
        insEnableStatus.Add(RSInsType.piano, false);
        insEnableStatus.Add(RSInsType.guitar, false);
        insEnableStatus.Add(RSInsType.trumpet, false);
        insEnableStatus.Add(RSInsType.drums, false);
        insEnableStatus.Add(RSInsType.rightDisk, false);

        insClipIndex = new Dictionary<RSInsType, int>();
        insClipIndex.Add(RSInsType.player, 0);
        insClipIndex.Add(RSInsType.bgMusic, 0);
        insClipIndex.Add(RSInsType.piano, 0);
        insClipIndex.Add(RSInsType.guitar, 0);
        insClipIndex.Add(RSInsType.trumpet, 0);
        insClipIndex.Add(RSInsType.drums, 0);
        insClipIndex.Add(RSInsType.rightDisk, 0);

        musicAudioParent = pRoot.transform.FindNode("MusicAudioParent").transform;
        musicUiParent = pRoot.transform.FindNode("MusicUiParent").transform;
        // The first Slider found under the UI parent is taken as the pitch control.
        pitchSlider = musicUiParent.GetComponentInChildren<Slider>();
        pitchSlider.value = 0.5f;

        allMusicUiDic = new Dictionary<RSInsType, Image>();

        Image singleUi = musicUiParent.FindNode("Image_Record_Piano").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.piano, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Guitar").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.guitar, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Trumpet").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.trumpet, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Drums").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.drums, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Player").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.player, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Bgm").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.bgMusic, singleUi);

        singleUi = musicUiParent.FindNode("Image_Record_Start").GetComponent<Image>();
        allMusicUiDic.Add(RSInsType.recordStart, singleUi);

        selectUiNameDic = new Dictionary<RSInsType, string>();
        selectUiNameDic.Add(RSInsType.recordStart, "recording_btn_open_02");
        selectUiNameDic.Add(RSInsType.piano, "recording_btn_paino_xz");
        selectUiNameDic.Add(RSInsType.guitar, "recording_btn_guitar_xz");
        selectUiNameDic.Add(RSInsType.trumpet, "recording_btn_trumpet_xz");
        selectUiNameDic.Add(RSInsType.drums, "recording_btn_drums_xz");
        selectUiNameDic.Add(RSInsType.player, "recording_btn_bear_xz");
        selectUiNameDic.Add(RSInsType.bgMusic, "recording_btn_bgm_xz");

        normalUiNameDic = new Dictionary<RSInsType, string>();
        normalUiNameDic.Add(RSInsType.recordStart, "recording_btn_open_01");
        normalUiNameDic.Add(RSInsType.piano, "recording_btn_paino");
        normalUiNameDic.Add(RSInsType.guitar, "recording_btn_guitar");
        normalUiNameDic.Add(RSInsType.trumpet, "recording_btn_trumpet");
        normalUiNameDic.Add(RSInsType.drums, "recording_btn_drums");
        normalUiNameDic.Add(RSInsType.player, "recording_btn_bear");
        normalUiNameDic.Add(RSInsType.bgMusic, "recording_btn_bgm");
        #endregion

        // Clap, clapCheer and leftDisk get no clip list, so SetLoopMusicClip is never called for
        // them and they keep the clip set on their component.
        allMusicAudioDic = new Dictionary<RSInsType, AudioSource>();
        
        AudioSource insAudio = musicAudioParent.FindChild("MusicClap").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.clap, insAudio);
        insAudio = musicAudioParent.FindChild("MusicClapCheer").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.clapCheer, insAudio);

        insAudio = musicAudioParent.FindChild("MusicPiano").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.piano, insAudio);

        insAudio = musicAudioParent.FindChild("MusicGuitar").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.guitar, insAudio);

        insAudio = musicAudioParent.FindChild("MusicTrumpet").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.trumpet, insAudio);

        insAudio = musicAudioParent.FindChild("MusicDrums").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.drums, insAudio);

        insAudio = musicAudioParent.FindChild("MusicLeftDisk").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.leftDisk, insAudio);

        insAudio = musicAudioParent.FindChild("MusicRightDisk").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.rightDisk, insAudio);

        insAudio = musicAudioParent.FindChild("MusicPlayer").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.player, insAudio);

        insAudio = musicAudioParent.FindChild("MusicBg").GetComponent<AudioSource>();
        allMusicAudioDic.Add(RSInsType.bgMusic, insAudio);

        musicAudioClipList = new Dictionary<RSInsType, List<string>>();

        List<string> audioClipList = new List<string> { "Sounds/recording_piano" };
        musicAudioClipList.Add(RSInsType.piano, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_guitar_1" };
        musicAudioClipList.Add(RSInsType.guitar, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_trumpet" };
        musicAudioClipList.Add(RSInsType.trumpet, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_drums" };
        musicAudioClipList.Add(RSInsType.drums, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_vocals" };
        musicAudioClipList.Add(RSInsType.player, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_guitar_2" };
        musicAudioClipList.Add(RSInsType.bgMusic, audioClipList);

        audioClipList = new List<string> { "Sounds/recording_scratch" };
        musicAudioClipList.Add(RSInsType.rightDisk, audioClipList);

        // Each list has one entry, so every instrument starts on index 0 and loads that clip into
        // its source; playback is not started here.
        SetLoopMusicClip(RSInsType.piano);
        SetLoopMusicClip(RSInsType.guitar);
        SetLoopMusicClip(RSInsType.trumpet);
        SetLoopMusicClip(RSInsType.drums);
        SetLoopMusicClip(RSInsType.player);
        SetLoopMusicClip(RSInsType.bgMusic);
        SetLoopMusicClip(RSInsType.rightDisk);

        // 0.5 maps to pitch 1.0 in SetPitchValue, so the studio starts at normal pitch.
        SetPitchSliderValue(0.5f);
    }

    /// <summary>
    /// Drops the scene references and empties the image and audio lookups, but keeps the name,
    /// status and clip-index dictionaries. Any later call that indexes allMusicUiDic or
    /// allMusicAudioDic throws KeyNotFoundException until InitMusicUis runs again.
    /// </summary>
    public void CleanMusicUis()
    {
        musicAudioParent = null;
        musicUiParent = null;
        pitchSlider = null;
        allMusicUiDic.Clear();
        allMusicAudioDic.Clear();
    }

    public bool enableRecording { get; set; }
    public void EnableRecording()
    {
        // Toggles, so two calls return to the starting state; the button sprite is updated before
        // listeners hear the new value.
        enableRecording = !enableRecording;

        EnableRecordingBtnUi(enableRecording);
        enableRecordingSignal.Dispatch(enableRecording);

        // Leaving recording mode puts the slider back to 0.5, which is pitch 1.0.
        if (!enableRecording)
        {
            SetPitchSliderValue(0.5f);
        }
        else
        {
        }
    }

    public void EnableRecordingBtnUi(bool pEnable)
    {
        SetImageSprite(allMusicUiDic[RSInsType.recordStart], pEnable ? selectUiNameDic[RSInsType.recordStart] : normalUiNameDic[RSInsType.recordStart]);
    }

    /// <summary>
    /// Each clap source plays only when it is idle and its assigned clip is named pAudioName, so
    /// repeated calls while it sounds do not restart it; if both sources carry that clip name, both
    /// start.
    /// </summary>
    public void EnableClapAudio(string pAudioName)
    {
        if (!allMusicAudioDic[RSInsType.clap].isPlaying && allMusicAudioDic[RSInsType.clap].clip.name == pAudioName)
        {
            allMusicAudioDic[RSInsType.clap].Play();
        }
        if (!allMusicAudioDic[RSInsType.clapCheer].isPlaying && allMusicAudioDic[RSInsType.clapCheer].clip.name == pAudioName)
        {
            allMusicAudioDic[RSInsType.clapCheer].Play();
        }
    }

    public void EnableLoopMusic(RSInsType pType, bool pEnable)
    {
        // Types without a button sprite, such as rightDisk, skip the image swap and only have
        // their status and volume changed.
        if (selectUiNameDic.ContainsKey(pType))
        {
            string spriteName = pEnable ? selectUiNameDic[pType] : normalUiNameDic[pType];
            SetImageSprite(allMusicUiDic[pType], spriteName);

        }

        insEnableStatus[pType] = pEnable;

        // Only the volume changes and the playing state is left alone, so a source that is already
        // playing keeps its position while it is silent.
        allMusicAudioDic[pType].volume = pEnable ? 1 : 0;
    }

    public void StartLoopMusic(RSInsType pType, bool pLoop = true, float pStartTime = 0)
    {
        // The start time is set before Play so playback begins there; loop is set afterwards and
        // decides whether the clip repeats at its end.
        allMusicAudioDic[pType].time = pStartTime;
        allMusicAudioDic[pType].Play();
        allMusicAudioDic[pType].loop = pLoop;
    }

    public void SetLoopMusicClip(RSInsType pType, int pAddValue = 0)
    {
        // Wraps to the first clip once the index reaches the list length: with the single-entry
        // lists here, 0 plus 1 gives 1, which equals Count, so the index returns to 0. The clip is
        // reloaded from Resources on every call, including when pAddValue is 0.
        insClipIndex[pType] += pAddValue;
        if (insClipIndex[pType] >= musicAudioClipList[pType].Count)
        {
            insClipIndex[pType] = 0;
        }
        allMusicAudioDic[pType].clip = Resources.Load<AudioClip>(musicAudioClipList[pType][insClipIndex[pType]]);
    }

    //Disk
    public void PlayDiskAudio(RSInsType pType, string pAudioName = "")
    {
        // PlayOneShot layers the clip over whatever the source is playing without replacing its
        // assigned clip; the source's volume and mute still apply.
        allMusicAudioDic[pType].PlayOneShot(Resources.Load<AudioClip>(pAudioName));
    }
    /// <summary>
    /// Works like EnableLoopMusic's volume step, with no sprite or status change.
    /// </summary>
    public void EnableDiskAudio(RSInsType pType, bool pEnable)
    {
        allMusicAudioDic[pType].volume = pEnable ? 1f : 0;
    }

    //All Instrument Control
    public void MuteAllIns(bool pMute)
    {
        // Covers every source in allMusicAudioDic, the clap sources included.
        foreach (var ins in allMusicAudioDic.Values)
        {
            ins.mute = pMute;
        }
    }

    public void PauseAllIns(bool pPause)
    {
        if (pPause)
        {
            foreach (var ins in allMusicAudioDic.Values)
            {
                // Pause keeps each source's playback position, so UnPause resumes from where it
                // stopped.
                ins.Pause();
            }
        }
        else
        {
            foreach (var ins in allMusicAudioDic.Values)
            {
                ins.UnPause();
            }
        }
    }

    public void SetPitchSliderValue(float pValue)
    {
        // The visible slider and the mixer pitch take the same 0 to 1 value, so they stay in step.
        pitchSlider.value = pValue;

        SetPitchValue(pValue);
    }

    public void SetPitchValue(float pValue)
    {
        float pitchMax = 1.5f;
        float pitchMin = 0.5f;
        // Maps a 0 to 1 value linearly onto 0.5 to 1.5: 0 gives 0.5, 0.5 gives 1.0 and 1 gives
        // 1.5.
        pValue = (pitchMax - pitchMin) * pValue + pitchMin;

        foreach (var ins in allMusicAudioDic.Values)
        {
            // Sources not routed to a mixer group are skipped and keep their own pitch.
            if (ins.outputAudioMixerGroup == null)
            {
                continue;
            }
            // Pitch is a mixer parameter, so sources that share a mixer each set the same value,
            // and it affects everything routed through that mixer.
            ins.outputAudioMixerGroup.audioMixer.SetFloat("masterPitch", pValue);
        }
    }

    public void SetImageSprite(Image pImage, string pSpriteName)
    {
        // Loads the sprite by its Resources path, then SetNativeSize resizes the image's rect to
        // the sprite's own pixel size.
        pImage.sprite = Resources.Load<Sprite>(pSpriteName);
        pImage.SetNativeSize();
    }
}
