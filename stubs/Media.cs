// Stand-in for the Unity engine: time, input, sound, animation, materials, UI and events. There is no
// screen or speaker: each sound started, animator state changed, scene load and the quit prints a line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// In this stub deltaTime is fixed at 1/60 s and writable; in Unity it is read-only and
        /// follows the real frame time.
        /// </summary>
        public static float deltaTime = 1 / 60f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { Return, Space, UpArrow, W, E }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => Host.pressed.Contains(button);
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print(message.ToString());
    }

    public static class Application
    {
        public static void Quit() { Host.Print("quit"); Host.Quit = true; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Volume is unclamped here, so it can fall below 0; Unity keeps volume between 0 and 1.
        /// </summary>
        public float volume = 1;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; Host.Print($"sound: {clip?.name} ({name})"); }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Host.Print($"sound: {clip.name} at {position}");

        internal void Tick()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (clip == null || time >= clip.length) { time = clip?.length ?? 0; isPlaying = false; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        string state;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (state != stateName) Host.Print($"animator {name}: {stateName}");
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Host.Print($"particles: {name}"); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : default;
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }
    public class Camera : Behaviour { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.sceneToLoad = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        float current;
        public float value { get => current; set => current = Math.Clamp(value, 0f, 1f); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}
