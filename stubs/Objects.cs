// Stand-in for the Unity engine: scene objects, components, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything in a scene. A destroyed object equals null and is false.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool IsDestroyed => false;

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.IsDestroyed;

        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Equals is reference equality here; Unity's Object.Equals also treats a destroyed object
        /// as equal to null.
        /// </summary>
        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the whole hierarchy with its components and their field values; references to
        /// objects inside the copied hierarchy point at their copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            foreach (Object clone in copies.Values)
            {
                for (Type type = clone.GetType(); clone is Component && type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(clone) is Object value && copies.TryGetValue(value, out Object mapped))
                        {
                            field.SetValue(clone, mapped);
                        }
                    }
                }
            }

            copy.name = original.name + "(Clone)";
            copy.activeSelf = false;
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = false };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    // MemberwiseClone copies every field, private ones included, and leaves lists
                    // and arrays shared with the original. Unity's Instantiate copies only
                    // serialized fields and gives the copy its own lists.
                    var clone = (Component)component.MemberwiseClone();
                    clone.gameObject = copy;
                    clone.awoken = clone.started = false;
                    copy.components.Add(clone);
                    copies[component] = clone;
                }
            }

            foreach (Transform child in original.transform.children)
            {
                Transform childCopy = Copy(child.gameObject, copies).transform;
                childCopy.SetParent(copy.transform);
                childCopy.localPosition = child.localPosition;
                childCopy.localRotation = child.localRotation;
            }

            copy.activeSelf = original.activeSelf;
            return copy;
        }

        /// <summary>
        /// The object and its children leave the scene at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed here and a component passed in is ignored, while
            // Unity's Destroy removes just that component.
            if (obj is GameObject gameObject)
            {
                PlayerLoop.doomed.Add(gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal override bool IsDestroyed => destroyed;

        /// <summary>
        /// Activating wakes the components that have not had Awake yet.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            PlayerLoop.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            PlayerLoop.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// This object's components first, then its children's, depth first, active objects only.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject gameObject, List<T> found)
        {
            if (gameObject.activeInHierarchy)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }

                foreach (Transform child in gameObject.transform.children)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        /// <summary>
        /// The first active object with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in PlayerLoop.objects)
            {
                if (gameObject && gameObject.activeInHierarchy && gameObject.name == name)
                {
                    return gameObject;
                }
            }

            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal override bool IsDestroyed => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// Scripts: the player loop calls their Awake, Start, FixedUpdate, Update and trigger methods
    /// by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped; Unity's HeaderAttribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
