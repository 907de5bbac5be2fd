/*
 * Plays game audio through Unity AudioSources: a background-music source, a looping climate source
 * and a looping environment source, all added to the main camera, plus a "SoundEffect" GameObject
 * whose AudioSources are reused or added to for effects. The constructor reads the sound_db JSON
 * table and sizes a SoundData cache indexed by id. LoadSoundAsync and LoadSoundAsyncBGM fill that
 * cache from asset bundles and queue callbacks until LoadClipAsync finishes. When a Close* flag is
 * true, the matching Play method returns early; the flags come from config through LoadConfigSound
 * or from property setters that also save them. checkFadeBGM and checkTimeCilmate advance by
 * Time.deltaTime on each call.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Service;

namespace Service
{
    public class SoundResource
    {
        /// <summary>
        /// The sound_db id of the player's jump.
        /// </summary>
        public const int EFEECT_JUMP = 1014;

        /// <summary>
        /// Raw rows of the "sound" array from sound_db; each row is a Hashtable with a numeric "id"
        /// decoded as double, plus "name" and "type". GetData scans it linearly.
        /// </summary>
        private ArrayList mDataList;

        /// <summary>
        /// True means silenced. These fields are public, so writing them directly skips the
        /// property setters that stop playback and save config.
        /// </summary>
        public bool mCloseSoundBG = false;

        public bool mCloseSoundEffect = false;
        private float mVolumSoundBG = 1f;

        private float mVolumSoundEF = 1f;

        public bool mCloseClimate = false;

        public bool mCloseEnvironment = false;

        private AudioSource mSoundBg;

        private AudioSource mSoundClimate;

        private AudioSource mSoundEnvironment;

        private AudioClip mAudioClipBG;

        private AudioClip[] mSound;

        /// <summary>
        /// Cache indexed directly by sound id and sized max_id+1 so the largest id fits; for
        /// example, ids 3 and 1014 give a 1015-slot array that is mostly null. An entry is created
        /// once and then returned to every caller, even while it is still loading.
        /// </summary>
        private SoundData[] mSoundData;

        /// <summary>
        /// Effect clips loaded from Resources under "Sound/", keyed by name. Reset unloads them
        /// from memory; ClearAudioClipEffect only drops the references.
        /// </summary>
        private Dictionary<string, AudioClip> mAudioClipList;
        private GameObject mSoundEffect;
        /// <summary>
        /// Name of the clip last started on the BG source. PlaySoundBG and PlaySoundBGM compare
        /// against it, so asking for the same track again does not restart it. Empty means no
        /// track.
        /// </summary>
        private string mLastSoundBgName = string.Empty;

        private string mLastSoundClimateName = string.Empty;

        private string mLastSoundEnvironment = string.Empty;
        /// <summary>
        /// Step counter for checkFadeBGM; starting a new clip in PlaySoundBGM resets it to 0.
        /// </summary>
        private int BGMround;
        public SoundResource()
        {
            // The effects object starts with one AudioSource; OnSoundActive adds more when every
            // existing one is busy and the clip is already loaded.
            mSoundEffect = new GameObject("SoundEffect");
            mSoundEffect.AddComponent<AudioSource>();
            // The first instance constructed becomes the static Instance, and later instances do
            // not replace it.
            if (Instance == null)
            {
                Instance = this;
            }

            // SystemResource.Instance and its "sound_db" data must exist before construction. The
            // JSON decoder yields numbers as double, hence the (int)(double) casts here and in
            // GetData.
            Hashtable ht = (Hashtable)Libraries.JSON.JsonDecode(SystemResource.Instance.GetFileDbData("sound_db"));

            mDataList = (ArrayList)ht["sound"];

            int max_id = 0;
            foreach (Hashtable soundData in mDataList)
            {
                int id = (int)(double)soundData["id"];
                if (id > max_id) max_id = id;
            }

            mSoundData = new SoundData[max_id + 1];
            mAudioClipList = new Dictionary<string, AudioClip>();

            // Camera.main must exist here; all three sources are added to the camera's GameObject.
            mSoundBg = Camera.main.gameObject.AddComponent<AudioSource>();
            // BG is not set to loop; checkFadeBGM replays it each time it stops.
            mSoundBg.loop = false;
            mSoundBg.volume = 0.2f;


            mSoundClimate = Camera.main.gameObject.AddComponent<AudioSource>();
            mSoundClimate.loop = true;
            mSoundClimate.volume = 0.2f;

            mSoundEnvironment = Camera.main.gameObject.AddComponent<AudioSource>();
            mSoundEnvironment.loop = true;
            mSoundEnvironment.volume = 0.85f;



        }


        public static SoundResource Instance { get; set; }

        /// <summary>
        /// Linear scan over mDataList that returns null when no row has the id.
        /// </summary>
        private Hashtable GetData(int id)
        {
            foreach (Hashtable data in mDataList)
            {
                int did = (int)(double)data["id"];

                if (id == did) return data;
            }
            return null;
        }

        /// <summary>
        /// Unloads every cached effect clip and empties the cache, so later LoadAudioClipEffect
        /// calls load from Resources again.
        /// </summary>
        public void Reset()
        {
            foreach (KeyValuePair<string, AudioClip> kv in mAudioClipList)
            {
                Resources.UnloadAsset(kv.Value);
            }

            mAudioClipList.Clear();
        }

        /// <summary>
        /// Ignores audioName and returns whatever clip LoadAudioClipBG last loaded, or null if
        /// none.
        /// </summary>
        public AudioClip GetAudioClipBG(string audioName)
        {
            return mAudioClipBG;
        }

        public AudioClip GetAudioClipEffect(string audioName)
        {
            // Throws KeyNotFoundException for a name never loaded through LoadAudioClipEffect.
            return mAudioClipList[audioName];
        }



        public void PlaySoundBG(string audioName)
        {
            if (mCloseSoundBG)
                return;


            // LoadAudioClipBG unloads the previous BG clip before loading, even when the same name
            // is requested.
            AudioClip bg = LoadAudioClipBG(audioName);
            if (bg != null)
            {
                // Restarts only when the clip name changes; a request for the current track leaves
                // it playing.
                if (mLastSoundBgName != bg.name)
                {
                    mLastSoundBgName = bg.name;
                    mSoundBg.clip = bg;
                    mSoundBg.time = 0f;

                    if (mCloseSoundBG == false)
                        mSoundBg.Play();
                }
            }
            else
            {
                // A null clip, such as a missing resource, stops the BG source and clears its
                // clip.
                mLastSoundBgName = string.Empty;
                StopSoundBG();
            }
        }

        public void PlaySoundBGM(AudioClip clip)
        {
            if (mCloseSoundBG)
                return;

            if (clip != null)
            {
                if (mLastSoundBgName != clip.name)
                {
                    mLastSoundBgName = clip.name;
                    mSoundBg.clip = clip;
                    mSoundBg.time = 0f;
                    // Resets volume to 0.2 and BGMround to 0, which cancels any fade checkFadeBGM
                    // has in progress.
                    mSoundBg.volume = 0.2f;
                    BGMround = 0;
                    if (mCloseSoundBG == false)
                        mSoundBg.Play();
                }
            }
            else
            {
                mLastSoundBgName = string.Empty;
                StopSoundBG();
            }
        }

        public void PlaySoundClimate(AudioClip clip)
        {
            if (mCloseClimate == true)
                return;
            if (clip != null)
            {
                // Unlike BG and environment, climate has no same-name check, so every call
                // restarts the clip from 0.
                mLastSoundClimateName = clip.name;
                mSoundClimate.clip = clip;
                mSoundClimate.time = 0f;

                if (mCloseClimate == false)
                    mSoundClimate.Play();

            }
            else
            {
                mLastSoundClimateName = string.Empty;
                StopSoundClimate();
            }
        }

        public void PlaySoundEnvironment(AudioClip clip)
        {
            if (mCloseEnvironment == true)
                return;
            if (clip != null)
            {
                if (mLastSoundEnvironment != clip.name)
                {
                    mLastSoundEnvironment = clip.name;
                    mSoundEnvironment.clip = clip;
                    mSoundEnvironment.time = 0f;

                    if (mCloseEnvironment == false)
                        mSoundEnvironment.Play();
                }

            }
            else
            {
                mLastSoundEnvironment = string.Empty;
                StopSoundEnvironment();
            }
        }

        /// <summary>
        /// Clears the clip and name so that the next request for any track starts fresh. The
        /// climate and environment stop methods keep their clip.
        /// </summary>
        public void StopSoundBG()
        {
            mSoundBg.Stop();
            mSoundBg.clip = null;
            mLastSoundBgName = string.Empty;
        }
        public void StopSoundClimate()
        {
            mSoundClimate.Stop();
        }

        public void StopSoundEnvironment()
        {
            mSoundEnvironment.Stop();
        }

        /// <summary>
        /// Overrides only the flags whose keys exist in config; missing keys leave the current
        /// values. Sources that are already playing are not stopped.
        /// </summary>
        public void LoadConfigSound()
        {
            string key = "SoundBG";
            if (SystemResource.Instance.HasConfig(key)) mCloseSoundBG = SystemResource.Instance.GetConfigBool(key);

            key = "SoundEffect";
            if (SystemResource.Instance.HasConfig(key)) mCloseSoundEffect = SystemResource.Instance.GetConfigBool(key);

            key = "SoundClimate";
            if (SystemResource.Instance.HasConfig(key)) mCloseClimate = SystemResource.Instance.GetConfigBool(key);

            key = "SoundEnvironment";
            if (SystemResource.Instance.HasConfig(key)) mCloseEnvironment = SystemResource.Instance.GetConfigBool(key);
        }

        private AudioClip LoadAudioClipBG(string audioName)
        {
            if (mAudioClipBG != null) Resources.UnloadAsset(mAudioClipBG);

            mAudioClipBG = Resources.Load<AudioClip>("Sound/" + audioName);


            return mAudioClipBG;
        }

        /// <summary>
        /// The first request for an id creates the cache entry marked Loading, queues the callback
        /// and loads bundle "sound/sfx/&lt;name&gt;". It then runs LoadClipAsync on BaseGame's
        /// coroutine runner. Later requests get the same entry: the callback is queued while
        /// loading, or else invoked synchronously before returning. The id must lie inside
        /// mSoundData's bounds.
        /// </summary>
        public SoundData LoadSoundAsync(int id, Action<SoundData> callback = null)
        {
            SoundData sound = mSoundData[id];
            if (sound != null)
            {
                if (callback != null)
                {
                    if (sound.Loading) sound.callbacks += callback;
                    else callback(sound);
                }

                return sound;
            }

            Hashtable data = GetData(id);
            string name = (string)data["name"];
            string type = (string)data["type"];
            
            sound = mSoundData[id] = new SoundData();
            sound.Id = id;
            sound.Name = name;
            sound.Type = type;
            sound.Loading = true;
            if (callback != null) sound.callbacks += callback;


            SystemResource.Instance.LoadAssetBundleAsync("sound/sfx/" + name, (asset) =>
            {
                BaseGame.BaseGame.Instance.StartCoroutine(LoadClipAsync(name, sound, asset));
            });

            return sound;
        }

        /// <summary>
        /// Same flow as LoadSoundAsync but loads from "sound/bgm/". It shares the mSoundData cache,
        /// so an id already loaded by either method is returned by the other without loading again.
        /// </summary>
        public SoundData LoadSoundAsyncBGM(int id, Action<SoundData> callback = null)
        {
            SoundData sound = mSoundData[id];
            if (sound != null)
            {
                if (callback != null)
                {
                    if (sound.Loading) sound.callbacks += callback;
                    else callback(sound);
                }

                return sound;
            }

            Hashtable data = GetData(id);
            string name = (string)data["name"];
            string type = (string)data["type"];

            sound = mSoundData[id] = new SoundData();
            sound.Id = id;
            sound.Name = name;
            sound.Type = type;
            sound.Loading = true;
            if (callback != null) sound.callbacks += callback;


            SystemResource.Instance.LoadAssetBundleAsync("sound/bgm/" + name, (asset) =>
            {
                BaseGame.BaseGame.Instance.StartCoroutine(LoadClipAsync(name, sound, asset));
            });

            return sound;
        }

        /// <summary>
        /// Sets Sound and clears Loading before Call, so queued callbacks see a finished entry. The
        /// bundle is freed only after that.
        /// </summary>
        private IEnumerator LoadClipAsync(string name, SoundData clip, AssetBundle asset)
        {
            AssetBundleRequest loader = asset.LoadAssetAsync<AudioClip>(name);
            yield return loader;

            clip.Sound = (AudioClip)loader.asset;
            clip.Loading = false;
            clip.Call();

            SystemResource.Instance.FreeAssetBundle(asset);
        }

        /// <summary>
        /// When the clip is already cached, the callback runs synchronously inside LoadSoundAsync
        /// and plays on the first idle source, setting isSetSoundAble. If all sources are busy, a
        /// new AudioSource is added and plays the clip. While the clip is still loading, the
        /// callback runs later on whichever source is idle then, and no source is added.
        /// </summary>
        public void OnSoundActive(int soundId)
        {
            if (mCloseSoundEffect)
                return;
            AudioSource[] audio = mSoundEffect.GetComponents<AudioSource>();
            bool isSetSoundAble = false;
            SoundData data = Instance.LoadSoundAsync(soundId, (sound) =>
            {
                int i = 0;
                // The scan stops at the last index so that audio[i] stays in range; if every
                // source is busy, i is the last one and the check below fails.
                while (i < audio.Length - 1 && audio[i].isPlaying)
                {
                    i++;
                }
                if (!audio[i].isPlaying)
                {
                    audio[i].clip = sound.Sound;


                    audio[i].Play();
                    isSetSoundAble = true;
                }
            });
            if (!isSetSoundAble && !data.Loading)
            {
                AudioSource tempAudio = mSoundEffect.AddComponent<AudioSource>();
                Instance.LoadSoundAsync(soundId, (sound) =>
                {
                    tempAudio.clip = sound.Sound;
                    tempAudio.Play();
                });
            }

        }

        public AudioClip LoadAudioClipEffect(string audioName, Action<SoundData> callback = null)
        {
            Debug.Log(audioName);
            // Loads each name once from "Sound/<name>" and caches the result, including null when
            // the asset is missing.
            if (!mAudioClipList.ContainsKey(audioName)) mAudioClipList[audioName] = Resources.Load<AudioClip>("Sound/" + audioName);
            return mAudioClipList[audioName];
        }

        public void ClearAudioClipEffect()
        {
            
            // Drops cached references without unloading the clips, unlike Reset.
            mAudioClipList.Clear();
        }

        /// <summary>
        /// Setting stops or resumes the BG source immediately and saves "SoundBG" to config; true
        /// means muted.
        /// </summary>
        public bool CloseSoundBG
        {
            get
            {
                return mCloseSoundBG;
            }
            set
            {
                mCloseSoundBG = value;
                if (mCloseSoundBG == true)
                    mSoundBg.Stop();
                else
                {
                    mSoundBg.Play();
                }

                SystemResource.Instance.SetConfig("SoundBG", value);
                SystemResource.Instance.SaveConfig();
            }
        }

        /// <summary>
        /// Like CloseSoundBG but for the climate source, saved under "SoundClimate".
        /// </summary>
        public bool CloseSoundClimate
        {
            get
            {
                return mCloseClimate;
            }
            set
            {
                mCloseClimate = value;
                if (mCloseClimate == true)
                    mSoundClimate.Stop();
                else
                    mSoundClimate.Play();
                SystemResource.Instance.SetConfig("SoundClimate", value);
                SystemResource.Instance.SaveConfig();
            }
        }

        /// <summary>
        /// Applies the value directly to the BG source and mirrors it into ConfigResource's sound
        /// data; it is not saved here.
        /// </summary>
        public float VolumeSoundBG
        {
            get
            {
                return mVolumSoundBG;
            }
            set
            {
                mVolumSoundBG = value;
                mSoundBg.volume = value;
                ConfigResource.Instance.GetSound().VolumeSoundBG = value;
            }
        }

        /// <summary>
        /// Only stored and mirrored to ConfigResource; no effect AudioSource volume is changed in
        /// this class.
        /// </summary>
        public float VolumeSoundEF
        {
            get
            {
                return mVolumSoundEF;
            }
            set
            {
                mVolumSoundEF = value;
                ConfigResource.Instance.GetSound().VolumeSoundEF = value;
            }
        }

        public bool CloseSoundEffect
        {
            get { return mCloseSoundEffect; }
            set
            {
                mCloseSoundEffect = value;
                SystemResource.Instance.SetConfig("SoundEffect", value);
                SystemResource.Instance.SaveConfig();
            }
        }
        /// <summary>
        /// Trace: a new BGM starts at step 0. Each time playback ends, the step rises and the clip
        /// replays, through steps 1, 2 and 3. In step 2, during the last 7 s, volume drops by
        /// deltaTime/40, or 0.025 per second, so about 0.175 in total: from 0.2 to about 0.025. In
        /// step 3, after 30 s the step becomes 4 and the clip restarts. In step 4, volume rises at
        /// the same rate until it reaches 0.2, then the step returns to 0.
        /// </summary>
        public void checkFadeBGM()
        {
            if (mCloseSoundBG)
                return;
            if (!mSoundBg.isPlaying)
            {
                BGMround++;
                mSoundBg.Play();
            }
            else if (mSoundBg.isPlaying && BGMround == 2)
            {
                if (mSoundBg.time > mSoundBg.clip.length - 7)
                {
                    mSoundBg.volume -= Time.deltaTime / 40;
                }
            }
            else if (mSoundBg.isPlaying && BGMround == 3)
            {
                if (mSoundBg.time > 30)
                {
                    BGMround++;
                    mSoundBg.Play();
                }

            }
            else if (mSoundBg.isPlaying && BGMround == 4)
            {
                if (mSoundBg.volume < 0.2)
                {
                    mSoundBg.volume += Time.deltaTime / 40;
                }
                else
                {
                    BGMround = 0;
                }
            }
        }
        public void checkTimeCilmate()
        {
            if(mSoundClimate.isPlaying)
            {
                // While playing, any time before 2 s or within the last second jumps to 2 s, so
                // the looping climate clip skips its first two seconds and its last second.
                if (mSoundClimate.time < 2 ||mSoundClimate.time > mSoundClimate.clip.length -1)
                {
                    mSoundClimate.time = 2;
                }
            }
            
        }

        /// <summary>
        /// Goes through the property setters, so BG may stop or resume and config is saved twice.
        /// The climate and environment flags are not touched.
        /// </summary>
        public void SetSoundConfig(ConfigSoundData data)
        {
            CloseSoundBG = data.CloseSoundBG;
            CloseSoundEffect = data.CloseSoundEffect;
            VolumeSoundBG = data.VolumeSoundBG;
            VolumeSoundEF = data.VolumeSoundEF;
        }
    }

    /// <summary>
    /// Cache entry shared by every requester of one id; Sound stays null until Loading is cleared.
    /// </summary>
    public class SoundData
    {
        public int Id;
        public string Name;
        public string Type;
        public AudioClip Sound;
        public bool Loading;

        /// <summary>
        /// Starts as a no-op so that Call never invokes a null delegate.
        /// </summary>
        public event Action<SoundData> callbacks = id => { };

        /// <summary>
        /// Runs the queued callbacks once, then resets to a no-op so that a later Call does not
        /// repeat them.
        /// </summary>
        public void Call()
        {
            callbacks(this);
            callbacks = id => { };
        }
    }
}
