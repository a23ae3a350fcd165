// Stand-in for UnityEngine's Animator and audio components: parameters, state names and play state only; nothing animates or sounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This stub always gives an empty array, unlike Unity, which lists the clips the controller
    /// uses.
    /// </summary>
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips => new AnimationClip[0]; }
    public class AnimationClip : Object { public float length { get; set; } = 1f; public float frameRate { get; set; } = 60f; public bool isLooping { get; set; } }

    public struct AnimatorStateInfo
    {
        internal string state; internal float started, len, spd; internal bool loops;
        public int fullPathHash => Animator.StringToHash(state ?? "");
        public int shortNameHash => Animator.StringToHash(state ?? "");
        public int nameHash => shortNameHash;
        public float length => len;
        public float speed => spd;
        public float speedMultiplier => 1f;
        public bool loop => loops;
        public float normalizedTime => len > 0 ? (Time.time - started) * spd / len : 1f;
        // Matches "State" and "Layer.State" as the engine's names do.
        public bool IsName(string name) => state != null && name != null && (name == state || name.EndsWith("." + state) || state.EndsWith("." + name));
        /// <summary>
        /// This stub always gives false, unlike Unity, which tests the tag set on the current
        /// state.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    // Keeps parameters and the name of the state last played; a state lasts one second of animation time.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parms = new Dictionary<int, object>();
        string state; float stateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized => true;
        public int layerCount => 1;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public static int StringToHash(string name)
        {
            unchecked { uint h = 2166136261; foreach (char c in name ?? "") { h ^= c; h *= 16777619; } return (int)h; }
        }
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime; }
        public void Play(int stateNameHash) { state = stateNameHash.ToString(); stateStart = Time.time; }
        /// <summary>
        /// The fade duration is ignored and the state switches at once, unlike Unity, which blends
        /// over the duration.
        /// </summary>
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer);
        public void CrossFadeInFixedTime(string stateName, float duration) => Play(stateName);
        /// <summary>
        /// This stub always reports a length of 1 for the state, unlike Unity, which gives the
        /// playing clip's length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state, started = stateStart, len = 1f, spd = speed };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public void SetTrigger(string name) => parms[StringToHash(name)] = true;
        public void SetTrigger(int id) => parms[id] = true;
        public void ResetTrigger(string name) => parms[StringToHash(name)] = false;
        public void ResetTrigger(int id) => parms[id] = false;
        public void SetBool(string name, bool v) => parms[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => parms[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parms.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int v) => parms[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => parms[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parms.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float v) => parms[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => parms[id] = v;
        /// <summary>
        /// The damping arguments are ignored and the value is set at once, unlike Unity, which
        /// eases toward it.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parms.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void Rebind() { parms.Clear(); state = null; }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which steps the animation by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    // Play state follows the clip's length in real time; a clip of unknown length (0) plays until stopped.
    public class AudioSource : Behaviour
    {
        bool playing, paused; float startedAt, pausedAt, delayUntil;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        static float Now => Time.realtimeSinceStartup;
        public float time
        {
            get { if (!isPlaying && !paused) return 0f; float t = ((paused ? pausedAt : Now) - startedAt) * Math.Abs(pitch); float len = clip != null ? clip.length : 0f; return len > 0 && loop ? t % len : t; }
            set { startedAt = (paused ? pausedAt : Now) - value / Math.Max(0.0001f, Math.Abs(pitch)); }
        }
        public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set => time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (Now < delayUntil) return true;
                float len = clip != null ? clip.length : 0f;
                if (!loop && len > 0 && (Now - startedAt) * Math.Abs(pitch) >= len) playing = false;
                return playing;
            }
        }
        public void Play() { if (clip == null) return; playing = true; paused = false; startedAt = Now; delayUntil = 0; }
        public void Play(ulong delaySamples) => PlayDelayed(clip != null && clip.frequency > 0 ? (float)delaySamples / clip.frequency : 0f);
        public void PlayDelayed(float delay) { if (clip == null) return; playing = true; paused = false; delayUntil = Now + delay; startedAt = delayUntil; }
        public void PlayScheduled(double time) => Play();
        /// <summary>
        /// This stub plays nothing and leaves isPlaying unchanged, unlike Unity, which plays the
        /// clip once over whatever is playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Now; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Now - pausedAt; } }
        /// <summary>
        /// This stub does nothing, unlike Unity, which makes a temporary object at the position to
        /// play the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
