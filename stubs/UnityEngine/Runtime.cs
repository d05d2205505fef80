// A plain stand-in for the Unity engine, written from what src/ calls: input, time, logging, rendering and UI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { A, D, G, H, I, L, S, W, Tab, Space, LeftShift, LeftControl, Mouse0, Mouse1 }

    public enum CursorLockMode { None, Locked }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = held;
        static float mouseX, mouseY;

        /// <summary>Host call: the keys held and the mouse axes for the next frame.</summary>
        public static void Hold(IEnumerable<KeyCode> keys, float mouseXAxis, float mouseYAxis)
        {
            held = new HashSet<KeyCode>(keys);
            mouseX = mouseXAxis;
            mouseY = mouseYAxis;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);

        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);

        /// <summary>
        /// Horizontal and Vertical jump straight to -1, 0 or 1 here, while Unity's default keyboard
        /// axes ease toward those values.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.A),
            "Vertical" => Axis(KeyCode.W, KeyCode.S),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup.")
        };

        static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s here. In Unity, deltaTime varies per frame and equals the fixed step
        /// only inside FixedUpdate.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    public class Camera : Component
    {
        /// <summary>The camera on the active object tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>
    /// The attribute does nothing here. Unity adds the required component when a component that
    /// requires it is added.
    /// </summary>
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        /// <summary>Host call: the code that builds the scene with this build index.</summary>
        public static void Register(int sceneBuildIndex, Action build) => builders[sceneBuildIndex] = build;

        /// <summary>At the end of the frame every object is destroyed and the scene is built again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = builders[sceneBuildIndex];
    }
}

namespace UnityEngine.AI { }

namespace UnityEngine.Animations { }
