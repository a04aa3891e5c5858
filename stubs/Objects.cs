// Stand-in for the Unity engine, not the engine: objects, components, behaviours and transforms,
// with only the members that the scripts of src/ and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// The required type is never added here; in Unity, adding a script that carries this attribute
    /// also adds the required component if the object lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public enum FindObjectsSortMode { None }

    public class Object
    {
        internal static int count;
        internal int id = ++count;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? b && ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        /// <summary>Clones the original's object, its children and their components with their field
        /// values; the copy is woken at once and gets Start before its first frame.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            Engine.building++;
            var copy = source.Copy(null);
            Engine.building--;
            // Only the position is set and the rotation argument is ignored, since transforms here
            // have no rotation; Unity applies both to the copy.
            copy.transform.position = position;
            Engine.Awaken();
            return original is Component c ? (T)(Object)copy.components[source.components.IndexOf(c)] : (T)(Object)copy;
        }

        /// <summary>Removes a GameObject at the end of the frame; from now on it gets no messages.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted, and a component passed in throws at this cast;
            // Unity's Destroy also takes a component and removes just that component.
            var go = (GameObject)obj;
            if (go && !go.doomed)
            {
                go.Doom();
                Engine.doomed.Add(go);
            }
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component =>
            Engine.objects.SelectMany(go => go.components.OfType<T>()).ToArray();

        public static T FindAnyObjectByType<T>() where T : Component => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        internal readonly bool inScene;
        internal bool kept, doomed;

        public GameObject(string name = "GameObject") : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            if (inScene)
                Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>Stand-in's own: a prefab, kept outside every scene; it gets no messages, its
        /// instances do.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>Calls the method of that name, private ones too, on every script of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                Engine.Send(behaviour, methodName, value);
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (inScene)
                Engine.Created(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { layer = layer };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
                copy.Attach(component.Copy());
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Doom()
        {
            doomed = true;
            foreach (var child in transform.children)
                child.gameObject.Doom();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            copy.id = ++count;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in Engine.coroutines.Where(c => c.owner == this))
                coroutine.done = true;
        }
    }

    /// <summary>Position and scale, without rotation; a child's position is its parent's plus its
    /// local position.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                var keep = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keep;
            }
        }

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Vector3 up => new Vector3(0, 1, 0);
    }
}
