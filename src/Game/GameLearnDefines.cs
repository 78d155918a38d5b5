using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace Game
{
    /// <summary>The twelve piano keys of one octave; a sharp is written with "_" (C_ = C#).</summary>
    public enum NoteKey
    {
        None,
        C,
        C_,
        D,
        D_,
        E,
        F,
        F_,
        G,
        G_,
        A,
        A_,
        B
    }

    /// <summary>The lesson songs, in the order of GameLearnData's song tables.</summary>
    public enum SongType
    {
        Song1,
        Song2,
        Song3
    }

    /// <summary>The rating of a key press by the note's distance to the beat line.</summary>
    public enum KeyEffect
    {
        None,
        Perfect,
        Cool,
        Good,
        Miss
    }

    /// <summary>What a recorded lesson step is: a player's key press, an auto-play press, or a rating.</summary>
    public enum LearnVideoOperateType
    {
        KeyClick,
        KeyAuto,
        Effect
    }

    /// <summary>One recorded step of a lesson, at its time since the lesson began.</summary>
    public class LearnVideoOperateData
    {
        public LearnVideoOperateType type;
        public NoteKey key;
        public bool isDown;
        public KeyEffect effect;
        public float locY;
        public float time;
    }

    /// <summary>A saved lesson: its song, its length and its recorded steps in time order.</summary>
    public class GameLearnVideoData : CommonVideoData
    {
        public SongType type;
        public float totalTime;
        public List<LearnVideoOperateData> operateRecordList = new List<LearnVideoOperateData>();
    }

    /// <summary>A key was pressed (its rating is asked of the notes on it).</summary>
    public class GameLearnKeyClickSignal : Signal<NoteKey>
    {
    }

    /// <summary>A key's focus highlight shows (true) or hides (false).</summary>
    public class GameLearnBgFoucsSignal : Signal<NoteKey, bool>
    {
    }

    /// <summary>The marker over the key of the next note shows (true) or hides (false).</summary>
    public class GameLearnNoteTipSignal : Signal<NoteKey, bool>
    {
    }

    /// <summary>A note on a key was rated, at the note's height.</summary>
    public class GameLearnKeyEffectSignal : Signal<NoteKey, KeyEffect, float>
    {
    }

    /// <summary>A recorded lesson step is played back.</summary>
    public class GameLearnVideoOperateSignal : Signal<LearnVideoOperateData>
    {
    }

    /// <summary>The guide hand shows (true) or hides (false).</summary>
    public class GameLearnGuideSignal : Signal<bool>
    {
    }
}
