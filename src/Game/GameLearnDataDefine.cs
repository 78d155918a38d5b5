/*
 * Holds the learn-mode data that the views share. Its lazily created singleton builds three songs
 * from JSON text assets, a table of horizontal key positions and per-key sound lists, and then
 * keeps per-key queues of on-screen note objects along with score, recording and guide state. Each
 * parsed note becomes a MusicNote whose key and black-key flag are resolved from its name only
 * when first read. CreateAutoData turns the first song's notes into a timed script of presses and
 * releases. All loading happens in the constructor, so every referenced resource must exist before
 * Instance is first read.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using TabTale;

namespace Game
{
    public class GameLearnData
    {
        #region common
        /// <summary>
        /// Backing field for Instance: created on the first read and reused after that.
        /// </summary>
        private static GameLearnData _this = null;

        public static GameLearnData Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new GameLearnData();
                }
                return _this;
            }
        }

        /// <summary>
        /// The constructor is public, so code can create instances apart from Instance, and each
        /// one runs Init again and reloads every resource.
        /// </summary>
        public GameLearnData()
        {
            Init();
        }

        /// <summary>
        /// Builds a playback script for Song1 only. Each note gives a KeyAuto press at the note's
        /// time and a release a fixed 0.25 s later, so a note at 1.5 s yields down at 1.5 and up at
        /// 1.75. Songs 2 and 3 are never used here.
        /// </summary>
        public GameLearnVideoData CreateAutoData()
        {
            Song song = songsDict[SongType.Song1];
            GameLearnVideoData data = new GameLearnVideoData();
            data.totalTime = song.duration;
            data.type = song.type;
            // The hold length ignores the note's own duration; long and short notes release after
            // the same delay.
            float noteWait = 0.25f;
            for (int i = 0; i < song.noteList.Count; i++)
            {
                MusicNote note = song.noteList[i];

                LearnVideoOperateData dataDown = new LearnVideoOperateData();
                dataDown.isDown = true;
                dataDown.type = LearnVideoOperateType.KeyAuto;
                dataDown.key = note.key;
                dataDown.time = note.time;
                // Each note's press and release are appended one after the other, so the list is
                // in note order, not sorted by event time.
                data.operateRecordList.Add(dataDown);

                dataDown = new LearnVideoOperateData();
                dataDown.isDown = false;
                dataDown.type = LearnVideoOperateType.KeyAuto;
                dataDown.key = note.key;
                dataDown.time = note.time + noteWait;
                data.operateRecordList.Add(dataDown);
            }

            return data;
        }

        #endregion

        /// <summary>
        /// Local X offset of each of the 12 keys, read by the focus and effect views so they line
        /// up with the keyboard.
        /// </summary>
        private Dictionary<NoteKey, int> noteKeyPos;

        /// <summary>
        /// Filled once in Init and keyed by SongType; the key views and the end flow reach songs
        /// through it.
        /// </summary>
        public Dictionary<SongType, Song> songsDict;

        /// <summary>
        /// For each key, the note objects currently registered in the order they were added; a key
        /// press targets the first one.
        /// </summary>
        private Dictionary<NoteKey, List<GameObject>> keyActiveNotes;
        public List<GameObject> noteTiplist;

        /// <summary>
        /// For each key, the sound entries that a key view turns into AudioSources when it
        /// registers.
        /// </summary>
        private Dictionary<NoteKey, List<KeySound>> keySoundList;

        private void Init()
        {
            //song data
            songsDict = new Dictionary<SongType, Song>();

            // These arrays and the two below run in parallel by index j: entry j of each describes
            // the same song, so all must stay the same length as midis.
            string[] midis = new string[] { "midi/midi_twinkle", "midi/midi_head_and_shoulders", "midi/midi_if_youre_happy" };
            string[] backgroundMusics = new string[] { "twinkle_playback", "head_and_shoulders_playback", "if_youre_happy_playback" };
            SongType[] types = new SongType[] { SongType.Song1, SongType.Song2, SongType.Song3 };
            // Live time and long-note limit both shrink from Song1 to Song3.
            float[] noteLiveTimes = new float[] { 3f, 2f, 1.6f };
            float[] noteLimitTimes = new float[] { 1f, 0.5f, 0.3f };

            for (int j = 0; j < midis.Length; j++)
            {
                Song song = new Song();
                song.backgroundMusic = backgroundMusics[j];
                song.midi = midis[j];
                song.type = types[j];
                song.noteLiveTime = noteLiveTimes[j];
                song.longLimit = noteLimitTimes[j];
                // The line time is 80% of the live time, for example 3 s gives 2.4 s for Song1.
                song.noteLineTime = song.noteLiveTime * 0.8f;

                // The song is added before its notes are loaded; a repeated SongType would make
                // Add throw.
                songsDict.Add(song.type, song);

                // If the asset is missing, Load returns null and reading text throws, so building
                // the singleton fails.
                TextAsset twinkleAs = Resources.Load<TextAsset>(song.midi);
                JsonData rootJson = JsonMapper.ToObject(new JsonReader(twinkleAs.text));
                JsonData tracks = rootJson["tracks"];
                // Notes are read from the second entry (index 1) of the tracks array.
                JsonData notes = tracks[1]["notes"];

                song.noteList = new List<MusicNote>();
                // The duration is a string in the JSON and is parsed with the invariant culture,
                // so a decimal point reads the same under any device locale.
                song.duration = float.Parse((string)rootJson["duration"], System.Globalization.CultureInfo.InvariantCulture);

                for (int i = 0; i < notes.Count; i++)
                {
                    // Each note is round-tripped through JSON text so LitJson can map its fields
                    // by name onto MusicNote.
                    MusicNote tmpNote = JsonMapper.ToObject<MusicNote>(JsonMapper.ToJson(notes[i]));
                    // A note lasting longer than the song's limit counts as long, which later
                    // selects the "_long" sound. With Song2's 0.5 s limit, a 0.6 s note is long.
                    tmpNote.isLong = tmpNote.duration > song.longLimit;
                    // The note at index 0 is parsed but dropped; only notes from index 1 on are
                    // kept.
                    if (i > 0)
                    {
                        song.noteList.Add(tmpNote);
                    }
                }

                int songNoteNum = song.noteList.Count;
                // Splits 110, 90 and 70 points across all notes and rounds up to two decimals.
                // With 30 notes, 110/30 = 3.6667, times 100 = 366.67, ceiling 367, giving 3.67. A
                // song with no kept notes divides by zero, which gives Infinity in float.
                song.scorePerfect = Mathf.Ceil(110f / songNoteNum * 100) / 100;
                song.scoreCool = Mathf.Ceil(90f / songNoteNum * 100) / 100;
                song.scoreGood = Mathf.Ceil(70f / songNoteNum * 100) / 100;
            }

            //init KEY
            NoteKey[] keys = new NoteKey[] { NoteKey.C, NoteKey.C_, NoteKey.D, NoteKey.D_, NoteKey.E, NoteKey.F, NoteKey.F_, NoteKey.G, NoteKey.G_, NoteKey.A, NoteKey.A_, NoteKey.B };

            noteKeyPos = new Dictionary<NoteKey, int>();
            // Offsets follow the order of keys and run symmetrically from -470 to 470, about 85
            // apart.
            int[] poss = new int[] { -470, -385, -300, -214, -129, -43, 43, 129, 215, 300, 385, 470 };
            for (int i = 0; i < keys.Length; i++)
            {
                noteKeyPos.Add(keys[i], poss[i]);
            }

            //init sound List
            keySoundList = new Dictionary<NoteKey, List<KeySound>>();
            // Entry i lists the sound files for keys[i], in the same order as keys; C and D have
            // two files each and every other key has one.
            string[][] soundFiles = new string[][] { new string[]{"072","084"}, new string[] { "073" }, new string[]{"074","086"}, new string[] { "075" }, new string[] { "076" }, new string[] { "077" }, new string[] { "078" }, new string[] { "079" }, new string[] { "080" }, new string[] { "081" }, new string[] { "082" }, new string[] { "083" } };
            for (int i = 0; i < keys.Length; i++)
            {
                List<KeySound> tmpList = new List<KeySound>();
                for (int j = 0; j < soundFiles[i].Length; j++)
                {
                    KeySound tmpData = new KeySound();
                    tmpData.soundFile = soundFiles[i][j];
                    // Only the first plain file of a key is its default, never a "_long" entry.
                    tmpData.isDefault = (j == 0);
                    tmpData.key = keys[i];
                    tmpList.Add(tmpData);

                    tmpData = new KeySound();
                    // Each file also gets a "_long" companion, so a key with one file has two
                    // entries and C and D have four.
                    tmpData.soundFile = soundFiles[i][j]+"_long";
                    tmpData.isDefault = false;
                    tmpData.key = keys[i];
                    tmpList.Add(tmpData);
                }
                keySoundList.Add(keys[i], tmpList);
            }

            //init noteList
            keyActiveNotes = new Dictionary<NoteKey, List<GameObject>>();
            noteTiplist = new List<GameObject>() ;

        }


        #region interface
        /// <summary>
        /// Returns 0 (the centre) for any key missing from the table, such as NoteKey.None.
        /// </summary>
        public int GetPosXbyKey(NoteKey key)
        {
            if (noteKeyPos.ContainsKey(key))
            {
                return noteKeyPos[key];
            }

            return 0;
        }

        /// <summary>
        /// Returns null for an unknown type instead of throwing.
        /// </summary>
        public Song getSongByType(SongType type)
        {
            if (songsDict.ContainsKey(type))
            {
                return songsDict[type];
            }
            return null;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a key that has no sound list, for example
        /// NoteKey.None.
        /// </summary>
        public List<KeySound> getKeySoundByKey(NoteKey key)
        {
            return keySoundList[key];
        }

        /// <summary>
        /// Returns the earliest-added note still registered for the key, or null when there is
        /// none; key presses use this note's sound.
        /// </summary>
        public GameObject GetCurNotebyKey(NoteKey key)
        {
            if (keyActiveNotes.ContainsKey(key))
            {
                List<GameObject> noteList = keyActiveNotes[key];
                if (noteList.Count > 0)
                {
                    return noteList[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the key's list on first use; nothing stops the same object being added twice.
        /// </summary>
        public void AddNotebyKey(NoteKey key, GameObject noteObj)
        {
            if (!keyActiveNotes.ContainsKey(key))
            {
                keyActiveNotes.Add(key, new List<GameObject>());
            }
            keyActiveNotes[key].Add(noteObj);
        }

        public void RemoveNotebyKey(NoteKey key, GameObject noteObj)
        {
            // Throws if the key never had a note added; List.Remove deletes only the first
            // matching entry.
            keyActiveNotes[key].Remove(noteObj);
        }

        public void Clear()
        {
            // Empties the per-key queues only; the note GameObjects themselves are not destroyed
            // here.
            keyActiveNotes.Clear();
        }
        #endregion


        #region score
        /// <summary>
        /// Read by the end popup, which compares it against 90, 75 and 60 and divides it by 100, so
        /// it is on a 0–100 scale.
        /// </summary>
        public float curScore;
        #endregion

        #region record
        /// <summary>
        /// Time.time when recording started; recorded key events store their time relative to it.
        /// </summary>
        public float beginTime;
        public Texture2D screenShotTexture;
        /// <summary>
        /// While this or curSong is null, key presses are not recorded.
        /// </summary>
        public GameLearnVideoData videoData;
        #endregion

        public Song curSong;

        public bool isAutoPlay = false;

        /// <summary>
        /// Decides which focus highlight responds: highlights with isUseVideo set also respond
        /// while this is true.
        /// </summary>
        public bool isPlayVideo = false;

        /// <summary>
        /// Storage key that a key view sets to true once the guide ends.
        /// </summary>
        public readonly string KEY_LEARN_GUIDE = "KEY_LEARN_GUIDE";
        public Vector3 guidePos;
        /// <summary>
        /// Cleared by the first key press, which also hides the guide.
        /// </summary>
        public bool isGuideing;

    }

    /// <summary>
    /// A note as loaded from JSON: name, midi, time, velocity and duration are filled by field
    /// name, and the key and black-key flag are derived from name only when first read.
    /// </summary>
    public class MusicNote
    {
        public string name;
        public int midi;
        public float time;
        public bool isLong;
        public float velocity;

        public float duration;

        /// <summary>
        /// Reading this resolves the key if it is not yet known; white keys leave the flag false.
        /// </summary>
        public bool isBlackKey
        {
            get
            {
                if (m_key == NoteKey.None)
                {
                    dealKey();
                }
                return m_isBlackKey;
            }
        }

        public string soundFile
        {
            get
            {
                // Prefixes the midi number with "0" and adds "_long" for long notes, so midi 76
                // long gives "076_long", the same form as the key views' sound names.
                return isLong ? "0" + midi + "_long" : "0" + midi;
            }
        }

        /// <summary>
        /// NoteKey.None means the key is not resolved yet.
        /// </summary>
        NoteKey m_key = NoteKey.None;

        bool m_isBlackKey;

        public NoteKey key
        {
            get
            {
                if (m_key == NoteKey.None)
                {
                    dealKey();
                }
                return m_key;
            }
        }

        /// <summary>
        /// Drops the last character of name and matches the rest, so "C#4" becomes "C#", giving C_
        /// and marking the note black. Any other spelling leaves m_key at None, so every later read
        /// parses again and returns None. An empty name makes Substring throw.
        /// </summary>
        void dealKey()
        {
            if (m_key == NoteKey.None)
            {
                string tmpName = name.Substring(0, name.Length - 1);
                switch (tmpName)
                {
                    case "A":
                        m_key = NoteKey.A;
                        break;
                    case "A#":
                        m_key = NoteKey.A_;
                        m_isBlackKey = true;
                        break;
                    case "B":
                        m_key = NoteKey.B;
                        break;
                    case "C":
                        m_key = NoteKey.C;
                        break;
                    case "C#":
                        m_key = NoteKey.C_;
                        m_isBlackKey = true;
                        break;
                    case "D":
                        m_key = NoteKey.D;
                        break;
                    case "D#":
                        m_key = NoteKey.D_;
                        m_isBlackKey = true;
                        break;
                    case "E":
                        m_key = NoteKey.E;
                        break;
                    case "F":
                        m_key = NoteKey.F;
                        break;
                    case "F#":
                        m_key = NoteKey.F_;
                        m_isBlackKey = true;
                        break;
                    case "G":
                        m_key = NoteKey.G;
                        break;
                    case "G#":
                        m_key = NoteKey.G_;
                        m_isBlackKey = true;
                        break;
                }
            }
        }


    }

    /// <summary>
    /// Settings for one song from Init plus its parsed notes; noteList leaves out the first note in
    /// the JSON.
    /// </summary>
    public class Song
    {
        public SongType type;

        public List<MusicNote> noteList;

        /// <summary>
        /// Points added for each Perfect, Cool or Good hit, worked out in Init from the note count.
        /// </summary>
        public float scorePerfect;
        public float scoreCool;
        public float scoreGood;

        public string backgroundMusic;
        public string midi;

        public float noteLiveTime;
        public float noteLineTime;
        public float longLimit;

        public float duration;
    }

    /// <summary>
    /// One playable sound for a key; Init makes a plain and a "_long" entry for each file name.
    /// </summary>
    public class KeySound
    {
        public string soundFile;

        public NoteKey key;

        public int midi
        {
            get
            {
                // int.Parse gives a number only for plain names; a "_long" name throws
                // FormatException.
                return int.Parse(soundFile);
            }
        }

        /// <summary>
        /// Init sets this explicitly for every entry, so this default applies only to instances
        /// made elsewhere.
        /// </summary>
        public bool isDefault = true;
    }
}
