/*
 * Holds the user's sound settings, login fields and per-player shortcut slots, and stores them as
 * JSON text in the application's isolated storage. Save writes the sound and username tables to
 * Config\config.cfg. Load reads that file back into the same objects, if it exists, and passes the
 * sound settings on to SoundResource. Shortcuts live in a separate file for each player id.
 * LoadShotcut records the id, clears the slot array and refills it from that file. SaveShotcut
 * writes to the file named by the id last given to LoadShotcut; before any such call the id is 0,
 * so the file is Config/player0.cfg.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using UnityEngine;

namespace Service
{
    public class ConfigResource
    {
        #region public function

        public ConfigResource()
        {
            // Only the first constructed object becomes Instance; later objects keep their own
            // data but are not reachable through it.
            if (Instance == null) Instance = this;
            // These start with the field-initializer defaults: both sounds on, both volumes 1.0,
            // empty email and password. They keep those values until Load overwrites them.
            mSoundData = new ConfigSoundData();
            mUserName = new ConfigUserNameData();
        }

        public static ConfigResource Instance { get; set; }

        /// <summary>
        /// Returns the live array, so any change a caller makes to its elements is what SaveShotcut
        /// writes next.
        /// </summary>
        public ConfigShutcutData[] GetShotcuts()
        {
            return mShotcutData;
        }

        /// <summary>
        /// slot is a direct array index; an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ConfigShutcutData GetShotcut(int slot)
        {
            return mShotcutData[slot];
        }

        public ConfigSoundData GetSound()
        {
            return mSoundData;
        }

        public ConfigUserNameData GetUserName()
        {
            return mUserName;
        }

        public void Save()
        {
            // Builds {"sound":{...},"username":{...}}; the key names here must match the ones Load
            // reads.
            var dataCfg = new Hashtable();
            var dataSound = new Hashtable();
            // Booleans are written as the numbers 1 and 0; Load turns them back with
            // Convert.ToBoolean, where any nonzero number gives true.
            dataSound["close_soundbg"] = mSoundData.CloseSoundBG ? 1 : 0;
            dataSound["close_soundeffect"] = mSoundData.CloseSoundEffect ? 1 : 0;
            dataSound["volume_soundbg"] = mSoundData.VolumeSoundBG;
            dataSound["volume_soundeffect"] = mSoundData.VolumeSoundEF;
            dataCfg.Add("sound", dataSound);

            var dataUserName = new Hashtable();
            dataUserName["email"] = mUserName.Email;
            dataUserName["password"] = mUserName.Password;
            dataCfg.Add("username", dataUserName);

            //write file
            var userStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Makes sure the Config folder exists before a stream is opened inside it.
            userStore.CreateDirectory("Config");
            // FileMode.Create truncates an existing file, so the new JSON fully replaces the old
            // content.
            using (var isoStream = new IsolatedStorageFileStream("Config\\config.cfg", FileMode.Create, userStore))
            using (var sWriter = new StreamWriter(isoStream))
            {
                sWriter.Write(Libraries.JSON.JsonEncode(dataCfg));
            }
        }

        public void Load()
        {
            string data = string.Empty;
            var userStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] directoryNames = userStore.GetDirectoryNames("Config");
            // If nothing has been saved yet, the method returns and the current values stay as
            // they are.
            if (directoryNames.Length <= 0)
                return;
            // The same early return applies when the folder exists but holds no config file.
            string[] fileNames = userStore.GetFileNames("Config\\config.cfg");
            if (fileNames.Length <= 0)
                return;
            using (var isoStream = new IsolatedStorageFileStream("Config\\config.cfg", FileMode.Open, userStore))
            {
                Debug.Log(isoStream);
                using (var sReader = new StreamReader(isoStream))
                {
                    data = sReader.ReadToEnd();
                }
            }

            //decode
            if (data != string.Empty)
            {
                // The casts expect the shape Save wrote. Numbers come back boxed, so Convert is
                // used instead of direct casts, and the volume goes through double before being
                // narrowed to float.
                var dataCfg = (Hashtable) Libraries.JSON.JsonDecode(data);
                var dataSound = (Hashtable) dataCfg["sound"];
                mSoundData.CloseSoundBG = Convert.ToBoolean(dataSound["close_soundbg"]);
                mSoundData.CloseSoundEffect = Convert.ToBoolean(dataSound["close_soundeffect"]);
                mSoundData.VolumeSoundBG = (float) Convert.ToDouble(dataSound["volume_soundbg"]);
                mSoundData.VolumeSoundEF = (float) Convert.ToDouble(dataSound["volume_soundeffect"]);
                // Applies the loaded sound settings at once; this needs SoundResource.Instance to
                // exist already.
                SoundResource.Instance.SetSoundConfig(mSoundData);

                var dataUserName = (Hashtable) dataCfg["username"];
                mUserName.Email = (string) dataUserName["email"];
                mUserName.Password = (string) dataUserName["password"];
            }
        }

        /// <summary>
        /// Serializes the filled slots into {"shotcuts":[...]}. SKILL entries also carry jobtype
        /// and stance, while other types carry only shotcut, type and slot.
        /// </summary>
        public void SaveShotcut()
        {
            // For example, mIdPlayer 7 gives "Config/player7.cfg".
            string cfg_path = "Config/player" + mIdPlayer + ".cfg";
            var data = new Hashtable();
            var dataShotcut = new ArrayList();

            foreach (var shotcut in mShotcutData)
            {
                // Empty slots are skipped, so the file lists only filled slots.
                if (shotcut == null)
                    continue;
                var dataSlot = new Hashtable();
                if (shotcut.Type == ConfigShotcutType.SKILL)
                {
                    dataSlot.Add("shotcut", shotcut.ShotcutId);
                    dataSlot.Add("type", (int) shotcut.Type);
                    dataSlot.Add("jobtype", shotcut.Jobtype);
                    dataSlot.Add("stance", shotcut.Stance);
                    dataSlot.Add("slot", shotcut.Slot);
                }
                else
                {
                    dataSlot.Add("shotcut", shotcut.ShotcutId);
                    dataSlot.Add("type", (int) shotcut.Type);
                    dataSlot.Add("slot", shotcut.Slot);
                }
                dataShotcut.Add(dataSlot);
            }
            data.Add("shotcuts", dataShotcut);

            //write file
            var userStore = IsolatedStorageFile.GetUserStoreForApplication();
            userStore.CreateDirectory("Config");
            using (var isoStream = new IsolatedStorageFileStream(cfg_path, FileMode.Create, userStore))
            using (var sWriter = new StreamWriter(isoStream))
            {
                sWriter.Write(Libraries.JSON.JsonEncode(data));
            }
        }

        public void LoadShotcut(int idPlayer)
        {
            string data = string.Empty;
            string cfg_path = "Config/player" + idPlayer + ".cfg";
            // Clears every slot first, so switching players never keeps the previous player's
            // shortcuts, even when the new player has no file.
            for (int i = 0, size = mShotcutData.Length; i < size; i++)
                mShotcutData[i] = null;
            // Remembered so that SaveShotcut writes back to this player's file.
            mIdPlayer = idPlayer;
            var userStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] directoryNames = userStore.GetDirectoryNames("Config");
            if (directoryNames.Length <= 0)
                return;
            string[] fileNames = userStore.GetFileNames(cfg_path);
            if (fileNames.Length <= 0)
                return;
            using (var isoStream = new IsolatedStorageFileStream(cfg_path, FileMode.Open, userStore))
            {
                Debug.Log(isoStream);
                using (var sReader = new StreamReader(isoStream))
                {
                    data = sReader.ReadToEnd();
                }
            }
            //decode
            if (data != string.Empty)
            {
                var dataCfg = (Hashtable) Libraries.JSON.JsonDecode(data);
                var dataShotcuts = (ArrayList) dataCfg["shotcuts"];
                foreach (var shotcut in dataShotcuts)
                {
                    var dataShotcut = (Hashtable) shotcut;
                    var shortcutData = new ConfigShutcutData();
                    shortcutData.ShotcutId = Convert.ToInt32(dataShotcut["shotcut"]);
                    shortcutData.Type = (ConfigShotcutType) Convert.ToInt32(dataShotcut["type"]);
                    // jobtype and stance are read only for SKILL entries, matching SaveShotcut;
                    // for other types those fields stay 0.
                    if (shortcutData.Type == ConfigShotcutType.SKILL)
                    {
                        shortcutData.Jobtype = Convert.ToInt32(dataShotcut["jobtype"]);
                        shortcutData.Stance = Convert.ToInt32(dataShotcut["stance"]);
                    }
                    shortcutData.Slot = Convert.ToInt32(dataShotcut["slot"]);

                    // Each entry goes to the index given by ShotcutId, not by Slot or by list
                    // order. If two entries share an id, the later one wins.
                    mShotcutData[shortcutData.ShotcutId] = shortcutData;
                }
            }
        }

        #endregion

        #region member variable

        private int mIdPlayer;
        private ConfigShutcutData[] mShotcutData;
        private ConfigSoundData mSoundData;
        private ConfigUserNameData mUserName;

        #endregion
    }

    /// <summary>
    /// One shortcut entry. Jobtype and Stance are saved and loaded only when Type is SKILL.
    /// </summary>
    public class ConfigShutcutData
    {
        public int ShotcutId;
        public ConfigShotcutType Type;

        public int Jobtype;
        public int Stance;

        public int Slot;
    }

    public class ConfigSoundData
    {
        public bool CloseSoundBG = false;
        public bool CloseSoundEffect = false;
        public float VolumeSoundBG = 1.0f;
        public float VolumeSoundEF = 1.0f;
    }

    public class ConfigUserNameData
    {
        public string Email = string.Empty;
        public string Password = string.Empty;
    }
}
