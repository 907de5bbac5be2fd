// Engine stand-in: the animator keeps its parameters and the state last asked for; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animator controller asset; its states and parameters are not known here.</summary>
    public class RuntimeAnimatorController : Object
    {
        protected internal RuntimeAnimatorController() { }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }

        public override bool Equals(object o)
        {
            AnimatorControllerParameter other = o as AnimatorControllerParameter;
            return other != null && other.name == name && other.type == type;
        }

        public override int GetHashCode() { return (name ?? "").GetHashCode() ^ (int)type; }
    }

    public struct AnimatorStateInfo
    {
        internal int mFullPathHash;
        internal int mShortNameHash;
        internal float mNormalizedTime;
        internal float mLength;
        internal float mSpeed;
        internal bool mLoop;

        public int fullPathHash { get { return mFullPathHash; } }
        public int shortNameHash { get { return mShortNameHash; } }
        public float normalizedTime { get { return mNormalizedTime; } }
        public float length { get { return mLength; } }
        public float speed { get { return mSpeed; } }
        public bool loop { get { return mLoop; } }

        /// <summary>True for the state's own name or its path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == mFullPathHash || h == mShortNameHash);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The parameters and state; a copy made by Instantiate shares them until either side touches them.</summary>
        sealed class State
        {
            public Animator Owner;
            public readonly List<AnimatorControllerParameter> Order = new List<AnimatorControllerParameter>();
            public readonly Dictionary<int, AnimatorControllerParameter> ByHash = new Dictionary<int, AnimatorControllerParameter>();
            public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
            public readonly Dictionary<int, bool> Bools = new Dictionary<int, bool>();
            public readonly HashSet<int> Triggers = new HashSet<int>();
            public readonly List<string> Played = new List<string>();
            public string StateName;
            public int StateHash;
            public int FullPathHash;
            public float NormalizedTime;

            public State CopyFor(Animator owner)
            {
                State s = new State { Owner = owner, StateName = StateName, StateHash = StateHash, FullPathHash = FullPathHash, NormalizedTime = NormalizedTime };
                s.Order.AddRange(Order);
                foreach (var kv in ByHash) s.ByHash[kv.Key] = kv.Value;
                foreach (var kv in Floats) s.Floats[kv.Key] = kv.Value;
                foreach (var kv in Ints) s.Ints[kv.Key] = kv.Value;
                foreach (var kv in Bools) s.Bools[kv.Key] = kv.Value;
                foreach (int t in Triggers) s.Triggers.Add(t);
                s.Played.AddRange(Played);
                return s;
            }
        }

        /// <summary>Names and hashes seen by StringToHash, so a state played by hash can still be named.</summary>
        static readonly Dictionary<int, string> sNames = new Dictionary<int, string>();

        State mState;
        RuntimeAnimatorController mController;
        float mSpeed = 1f;

        public Animator() { }

        State S
        {
            get
            {
                if (mState == null) mState = new State { Owner = this };
                else if (!ReferenceEquals(mState.Owner, this)) mState = mState.CopyFor(this);
                return mState;
            }
        }

        /// <summary>The same hash the engine uses for a name (CRC-32 of the text).</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int h = unchecked((int)StandInCrc32.Of(name));
            lock (sNames) sNames[h] = name;
            return h;
        }

        static string NameOf(int hash)
        {
            string n;
            lock (sNames) return sNames.TryGetValue(hash, out n) ? n : null;
        }

        /// <summary>Setting a controller starts the animator afresh: no state played, no parameter values.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return mController; }
            set
            {
                mController = value;
                mState = new State { Owner = this };
            }
        }

        public float speed { get { return mSpeed; } set { mSpeed = value; } }

        /// <summary>The parameters the scripts have set (the controller's own list is not known here).</summary>
        public AnimatorControllerParameter[] parameters { get { return S.Order.ToArray(); } }
        public int parameterCount { get { return S.Order.Count; } }

        /// <summary>The name of the state last played (null before any Play), for a reader of the stand-in.</summary>
        public string CurrentStateName { get { return S.StateName; } }

        /// <summary>Every state name played so far, in order.</summary>
        public IList<string> PlayedStates { get { return S.Played.AsReadOnly(); } }

        /// <summary>True while the trigger is set and not yet reset (nothing consumes triggers here).</summary>
        public bool IsTriggerSet(string name) { return S.Triggers.Contains(StringToHash(name)); }

        void Declare(int hash, AnimatorControllerParameterType type)
        {
            State s = S;
            if (s.ByHash.ContainsKey(hash)) return;
            AnimatorControllerParameter p = new AnimatorControllerParameter { name = NameOf(hash) ?? hash.ToString(), type = type };
            s.ByHash[hash] = p;
            s.Order.Add(p);
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Declare(id, AnimatorControllerParameterType.Float); S.Floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return S.Floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Declare(id, AnimatorControllerParameterType.Int); S.Ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return S.Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Declare(id, AnimatorControllerParameterType.Bool); S.Bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return S.Bools.TryGetValue(id, out v) && v; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { Declare(id, AnimatorControllerParameterType.Trigger); S.Triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { S.Triggers.Remove(id); }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        /// <summary>Records the state; a name with a layer path ("Base Layer.Idle") or a full-path hash is taken as it is.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            State s = S;
            string name = NameOf(stateNameHash);
            string shortName = name;
            if (name != null && name.IndexOf('.') >= 0) shortName = name.Substring(name.LastIndexOf('.') + 1);
            s.StateName = shortName ?? stateNameHash.ToString();
            s.StateHash = shortName != null ? StringToHash(shortName) : stateNameHash;
            s.FullPathHash = shortName != null ? StringToHash("Base Layer." + shortName) : stateNameHash;
            s.NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            s.Played.Add(s.StateName);
        }

        /// <summary>The state last played on the layer (an empty one before any Play).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = S;
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (s.StateName == null) return info;
            info.mFullPathHash = s.FullPathHash;
            info.mShortNameHash = s.StateHash;
            info.mNormalizedTime = s.NormalizedTime;
            info.mLength = 1f;
            info.mSpeed = mSpeed;
            info.mLoop = true;
            return info;
        }

        /// <summary>No transition is ever running, so this is always the empty state (fullPathHash 0).</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
}
