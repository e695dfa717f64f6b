// Stand-in for the Unity engine: time, input devices fed by the host, cursor, console and quit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The fixed length of every frame, set by the host.
        /// </summary>
        public static float deltaTime { get; set; } = 0.02f;
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        /// <summary>
        /// True only in the frame after the host pressed the key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// Stand-in only: the host holds an axis ("Mouse X", "Horizontal", ...) at a value.
        /// </summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>
        /// Stand-in only: the key goes down in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame() => keysDown.Clear();

        internal static void Clear()
        {
            axes.Clear();
            keysDown.Clear();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Stops the player loop after the current frame.
        /// </summary>
        public static void Quit() => PlayerLoop.quit = true;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// Keeps the parameters that scripts set; plays nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;

        public float GetFloat(string name) => parameters.TryGetValue(name, out float value) ? value : 0;
    }
}
