// Stand-in for the Unity engine, not the engine: components that only hold state (nothing is drawn),
// the editor's Gizmos (they take the calls and draw nothing), the UI, the text and the input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class Camera : Component
    {
        public Rect rect = new(0, 0, 1, 1);
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>What an input action sends with its message, such as OnMove.</summary>
    public class InputValue
    {
        readonly object value;
        public InputValue(object value) { this.value = value; }
        public T Get<T>() => (T)value;
    }

    public class InputAction
    {
        internal static readonly List<InputAction> live = new();
        readonly string binding;

        public InputAction(string name = null, string binding = null) { this.binding = binding; }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!live.Contains(this))
                live.Add(this);
        }

        public void Disable() => live.Remove(this);

        /// <summary>Stand-in's own, for the host: a key press (a binding such as
        /// "&lt;Keyboard&gt;/escape") that every enabled action bound to it performs.</summary>
        public static void Press(string binding)
        {
            foreach (var action in live.Where(action => action.binding == binding).ToList())
                action.performed?.Invoke(new CallbackContext());
        }

        public struct CallbackContext { }
    }
}
