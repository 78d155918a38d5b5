/*
 * Keeps the player's progress in memory as a Record read once from the JSON file in the
 * constructor, and rewrites the whole file on every change. Most values are strings in the data
 * dictionary. They are written through SetData and read back by GetString, GetInt, GetBool or
 * GetTime, which give a default for a missing or unparseable value. Roles and per-scene entry
 * counts have dictionaries of their own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The player's saved progress, kept in one JSON file under Application.persistentDataPath and
    /// written at each change: roles, the first-time guide step, daily and luck-bag times, counters,
    /// scene entries and keyed values.
    /// </summary>
    public class GameRecordStateModel
    {
        /// <summary>
        /// The serialized shape: LitJson maps these three public fields to the file's JSON object
        /// and back.
        /// </summary>
        public class Record
        {
            public Dictionary<string, string> data = new Dictionary<string, string>();
            public Dictionary<string, string> roles = new Dictionary<string, string>();
            public Dictionary<string, int> sceneEnter = new Dictionary<string, int>();
        }

        private readonly Record record;

        public static string FilePath => Path.Combine(Application.persistentDataPath, "record.json");

        public GameRecordStateModel()
        {
            // A missing file starts an empty record; errors from reading or parsing an existing
            // file are not caught here.
            record = File.Exists(FilePath) ? JsonMapper.ToObject<Record>(File.ReadAllText(FilePath)) : new Record();
        }

        private void Save()
        {
            // Serializes the entire record each time, so every setter, UpdateRoleData and
            // AddSceneEnterNum costs one full file write.
            File.WriteAllText(FilePath, JsonMapper.ToJson(record));
        }

        public string curRoleId
        {
            get { return GetString("curRoleId"); }
            set { SetData("curRoleId", value); }
        }

        public Dictionary<string, string> roleDataDic
        {
            // The live dictionary: entries changed through it stay unsaved until some later call
            // runs Save.
            get { return record.roles; }
        }

        public void UpdateRoleData(string roleId, string roleJson)
        {
            record.roles[roleId] = roleJson;
            Save();
        }

        public int guideIndex
        {
            get { return GetInt("guideIndex"); }
            set { SetData("guideIndex", value); }
        }

        public int invitationNum
        {
            get { return GetInt("invitationNum"); }
            set { SetData("invitationNum", value); }
        }

        public int showTimes
        {
            get { return GetInt("showTimes"); }
            set { SetData("showTimes", value); }
        }

        public int showCompletedTimes
        {
            get { return GetInt("showCompletedTimes"); }
            set { SetData("showCompletedTimes", value); }
        }

        public DateTime nextDailyTime
        {
            get { return GetTime("nextDailyTime"); }
            // The "o" round-trip text keeps the DateTimeKind, which GetTime restores by parsing
            // with RoundtripKind.
            set { SetData("nextDailyTime", value.ToString("o", CultureInfo.InvariantCulture)); }
        }

        public DateTime luckBagTime
        {
            get { return GetTime("luckBagTime"); }
            set { SetData("luckBagTime", value.ToString("o", CultureInfo.InvariantCulture)); }
        }

        public int GetSceneEnterNum(CocoSceneID sceneId)
        {
            int num;
            return record.sceneEnter.TryGetValue(sceneId.ToString(), out num) ? num : 0;
        }

        /// <summary>All scene entries counted so far.</summary>
        public int sceneEntryCount
        {
            get { return record.sceneEnter.Values.Sum(); }
        }

        public void AddSceneEnterNum(CocoSceneID sceneId)
        {
            // Counts from 0 for an unseen scene, so the first entry stores 1.
            record.sceneEnter[sceneId.ToString()] = GetSceneEnterNum(sceneId) + 1;
            Save();
        }

        public bool HasKey(string key)
        {
            return record.data.ContainsKey(key);
        }

        public void SetData(string key, object value)
        {
            // Values are kept as invariant-culture text: 3 becomes "3" and true becomes "True",
            // which bool.TryParse reads back.
            record.data[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Save();
        }

        public string GetString(string key, string defaultValue = null)
        {
            string value;
            return record.data.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            // A missing key gives null, which fails to parse and returns defaultValue, as does
            // text such as "abc".
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            bool value;
            return bool.TryParse(GetString(key), out value) ? value : defaultValue;
        }

        private DateTime GetTime(string key)
        {
            DateTime value;
            // An unset or unparseable time is DateTime.MinValue, earlier than any real time.
            return DateTime.TryParse(GetString(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value) ? value : DateTime.MinValue;
        }
    }
}
