// Stand-in for the engine's audio and animation types as the scripts use them: audio clips,
// sources and the global listener volume; animators with their parameters, played states and
// runtime controllers, override controllers that swap clips by name, and animation clips. No sound
// is made and nothing is animated; each keeps the state set on it so it can be read back. Written
// from how src/ calls it, not from the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // Play starts the clip (isPlaying stays true until Stop, or until the clip's length has passed
    // in scaled time when not looping). Play and PlayOneShot both record lastPlayedClip and add one
    // to playCount.
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_clip;
        [SerializeField] private float m_volume = 1f;
        [SerializeField] private float m_pitch = 1f;
        [SerializeField] private bool m_loop;
        [SerializeField] private bool m_mute;
        [System.NonSerialized] private bool m_playing;
        [System.NonSerialized] private float m_startTime;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public float pitch { get => m_pitch; set => m_pitch = value; }
        public bool loop { get => m_loop; set => m_loop = value; }
        public bool mute { get => m_mute; set => m_mute = value; }

        [field: System.NonSerialized] public AudioClip lastPlayedClip { get; private set; }
        [field: System.NonSerialized] public float lastOneShotVolumeScale { get; private set; }
        [field: System.NonSerialized] public int playCount { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_clip == null) return false;
                if (m_loop || m_pitch == 0f) return true;
                return Time.time - m_startTime < m_clip.length / System.Math.Abs(m_pitch);
            }
        }

        public void Play()
        {
            if (m_clip == null) return;
            m_playing = true;
            m_startTime = Time.time;
            lastPlayedClip = m_clip;
            playCount++;
        }
        public void Stop() => m_playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            lastPlayedClip = clip;
            lastOneShotVolumeScale = volumeScale;
            playCount++;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash => Animator.StringToHash(name);
    }

    // A controller here is its list of clips plus the parameters it declares (both settable).
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] m_clips = new AnimationClip[0];
        private AnimatorControllerParameter[] m_parameters = new AnimatorControllerParameter[0];

        public virtual AnimationClip[] animationClips
        {
            get => (AnimationClip[])m_clips.Clone();
            set => m_clips = value == null ? new AnimationClip[0] : (AnimationClip[])value.Clone();
        }
        public virtual AnimatorControllerParameter[] parameters
        {
            get => (AnimatorControllerParameter[])m_parameters.Clone();
            set => m_parameters = value == null ? new AnimatorControllerParameter[0] : (AnimatorControllerParameter[])value.Clone();
        }
    }

    // Overrides are keyed by the original clip of the wrapped controller. Wrapping an override
    // controller wraps the controller underneath it (overrides are not carried over). Setting an
    // override by a name that no original clip has logs a warning and changes nothing.
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController m_controller;
        // Replaced, never changed in place, so a copy made by Instantiate keeps its own overrides.
        private Dictionary<AnimationClip, AnimationClip> m_overrides = NewOverrides();
        static Dictionary<AnimationClip, AnimationClip> NewOverrides() => new Dictionary<AnimationClip, AnimationClip>(ReferenceEqualityComparer.Instance);

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_controller;
            set
            {
                while (value is AnimatorOverrideController o) value = o.m_controller;
                m_controller = value;
                m_overrides = NewOverrides();
            }
        }

        // The overriding clip, or the original clip when it has no override.
        public AnimationClip this[AnimationClip originalClip]
        {
            get => originalClip != null && m_overrides.TryGetValue(originalClip, out var c) && c != null ? c : originalClip;
            set
            {
                if (originalClip == null) return;
                var d = new Dictionary<AnimationClip, AnimationClip>(m_overrides, ReferenceEqualityComparer.Instance);
                if (value == null) d.Remove(originalClip); else d[originalClip] = value;
                m_overrides = d;
            }
        }
        public AnimationClip this[string name]
        {
            get { var o = FindOriginal(name); return o == null ? null : this[o]; }
            set
            {
                var o = FindOriginal(name);
                if (o == null) { Debug.LogWarning("AnimatorOverrideController: no clip named '" + name + "' to override"); return; }
                this[o] = value;
            }
        }

        AnimationClip FindOriginal(string name)
        {
            if (m_controller == null) return null;
            foreach (var c in m_controller.animationClips) if (c != null && c.name == name) return c;
            return null;
        }

        // The wrapped controller's clips with overrides applied.
        public override AnimationClip[] animationClips
        {
            get
            {
                if (m_controller == null) return new AnimationClip[0];
                var clips = m_controller.animationClips;
                for (int i = 0; i < clips.Length; i++) clips[i] = this[clips[i]];
                return clips;
            }
            set { }
        }
        public override AnimatorControllerParameter[] parameters
        {
            get => m_controller == null ? new AnimatorControllerParameter[0] : m_controller.parameters;
            set { }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public int shortNameHash { get; internal set; }
        public int fullPathHash => Animator.StringToHash("Base Layer." + m_name);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }

        // True when name is the state's name, or "Base Layer." followed by it.
        public bool IsName(string name) => m_name != null && (name == m_name || name == "Base Layer." + m_name);
    }

    // Parameters are stored by name as they are set (a trigger is stored as true until
    // ResetTrigger; GetBool reads it). `parameters` lists the controller's declared parameters, then
    // any others in the order they were first set, typed by the first setter used. Play records the
    // state per layer (layer -1 means 0) with its normalized time; the state does not advance.
    // Rebind clears the values and the played states. Changing the controller keeps the values.
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_controller;
        [SerializeField] private bool m_applyRootMotion;
        [System.NonSerialized] private float m_speed = 1f;
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private readonly List<AnimatorControllerParameter> m_setParameters = new List<AnimatorControllerParameter>();
        private readonly Dictionary<int, (string name, int hash, float time)> m_states = new Dictionary<int, (string, int, float)>();

        private static readonly Dictionary<int, string> s_hashNames = new Dictionary<int, string>();

        // FNV-1a over the string's UTF-16 code units; the name is remembered so Play(hash) can
        // recover it.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char ch in name ?? "") { h ^= ch; h *= 16777619; }
                int hash = (int)h;
                lock (s_hashNames) s_hashNames[hash] = name;
                return hash;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set => m_controller = value; }
        public float speed { get => m_speed; set => m_speed = value; }
        public bool applyRootMotion { get => m_applyRootMotion; set => m_applyRootMotion = value; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                var names = new HashSet<string>();
                if (m_controller != null)
                    foreach (var p in m_controller.parameters)
                        if (p != null && names.Add(p.name)) list.Add(p);
                foreach (var p in m_setParameters)
                    if (names.Add(p.name)) list.Add(p);
                return list.ToArray();
            }
        }

        AnimatorControllerParameter Declared(string name)
        {
            if (m_controller == null) return null;
            foreach (var p in m_controller.parameters) if (p != null && p.name == name) return p;
            return null;
        }
        void Note(string name, AnimatorControllerParameterType type)
        {
            foreach (var p in m_setParameters) if (p.name == name) return;
            m_setParameters.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        public void SetFloat(string name, float value) { Note(name, AnimatorControllerParameterType.Float); m_floats[name] = value; }
        public float GetFloat(string name) => m_floats.TryGetValue(name, out var v) ? v : (Declared(name)?.defaultFloat ?? 0f);
        public void SetInteger(string name, int value) { Note(name, AnimatorControllerParameterType.Int); m_ints[name] = value; }
        public int GetInteger(string name) => m_ints.TryGetValue(name, out var v) ? v : (Declared(name)?.defaultInt ?? 0);
        public void SetBool(string name, bool value) { Note(name, AnimatorControllerParameterType.Bool); m_bools[name] = value; }
        public bool GetBool(string name) => m_bools.TryGetValue(name, out var v) ? v : (Declared(name)?.defaultBool ?? false);
        public void SetTrigger(string name) { Note(name, AnimatorControllerParameterType.Trigger); m_bools[name] = true; }
        public void ResetTrigger(string name) { Note(name, AnimatorControllerParameterType.Trigger); m_bools[name] = false; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            lock (s_hashNames) s_hashNames.TryGetValue(stateNameHash, out name);
            if (layer < 0) layer = 0;
            if (float.IsNegativeInfinity(normalizedTime))
                normalizedTime = m_states.TryGetValue(layer, out var cur) && cur.hash == stateNameHash ? cur.time : 0f;
            m_states[layer] = (name, stateNameHash, normalizedTime);
        }

        // Current state name on a layer (null before any Play); a stand-in convenience.
        public string GetCurrentStateName(int layerIndex) => m_states.TryGetValue(layerIndex, out var s) ? s.name : null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var info = new AnimatorStateInfo { speed = 1f };
            if (m_states.TryGetValue(layerIndex, out var s))
            {
                info.m_name = s.name;
                info.shortNameHash = s.hash;
                info.normalizedTime = s.time;
                info.length = ClipFor(s.name)?.length ?? 0f;
            }
            return info;
        }

        AnimationClip ClipFor(string stateName)
        {
            if (stateName == null || m_controller == null) return null;
            // States are taken to be named after their original clip; an override swaps the clip.
            if (m_controller is AnimatorOverrideController o) return o[stateName];
            foreach (var c in m_controller.animationClips) if (c != null && c.name == stateName) return c;
            return null;
        }

        public void Rebind()
        {
            m_floats.Clear();
            m_ints.Clear();
            m_bools.Clear();
            m_states.Clear();
        }
    }
}
