// Stand-in for Unity's Animator, audio, Renderer, ParticleSystem, UI (Text, Image, Sprite) and
// UnityEvent: plain state holders with only the members the game's scripts use. Nothing is drawn
// or played; a played clip is counted.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animator, audio and particle classes only record calls and flags; nothing animates, plays or
    /// draws.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int timesPlayed;
        public void Play() { timesPlayed++; }
        /// <summary>
        /// The clip argument is ignored; only the count rises.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { timesPlayed++; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine
{
    public class Sprite : Object { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}
