// Engine stand-in: audio sources keep their clip and settings and know whether they were started; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float mLength;

        /// <summary>A blank clip asset: its length is not known, so it reports 0 seconds.</summary>
        internal AudioClip() { }

        /// <summary>A clip of the given length, for a host that wants one.</summary>
        public static AudioClip Create(string name, float lengthSeconds)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.mLength = lengthSeconds;
            return c;
        }

        public float length { get { return mLength; } }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip mClip;
        float mVolume = 1f;
        bool mLoop;
        bool mMute;
        bool mPlaying;
        float mTime;

        public AudioSource() { }

        public AudioClip clip { get { return mClip; } set { mClip = value; } }
        public float volume { get { return mVolume; } set { mVolume = value < 0f ? 0f : (value > 1f ? 1f : value); } }
        public bool loop { get { return mLoop; } set { mLoop = value; } }
        public bool mute { get { return mMute; } set { mMute = value; } }

        /// <summary>True from Play until Stop or Pause (time does not run out, since nothing plays).</summary>
        public bool isPlaying { get { return mPlaying; } }

        /// <summary>The playback position in seconds; it stays where Play or a script put it.</summary>
        public float time { get { return mTime; } set { mTime = value < 0f ? 0f : value; } }

        /// <summary>Starts the clip from the beginning; without a clip nothing plays.</summary>
        public void Play()
        {
            if (mClip == null) return;
            mTime = 0f;
            mPlaying = true;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            mPlaying = false;
            mTime = 0f;
        }

        public void Pause() { mPlaying = false; }
    }
}
