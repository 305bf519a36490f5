// Plain stand-in for the Unity engine's objects and components, not the engine: only the members
// that src/ calls, plus the few that the host needs (marked "host"). Host.cs plays the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's objects, game objects and components. A destroyed object compares equal to
    /// null. Each game object owns a component list that starts with its Transform, and it
    /// registers itself with Host.scene when constructed. AddComponent adds the required components
    /// first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>Puts the method in the component's context menu in the editor.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    public enum Space { World, Self }

    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Host.Instantiate(original, null, t => { t.position = position; t.rotation = rotation; });
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Host.Instantiate(original, parent, t => { });
        }

        public static void Destroy(Object obj) => Host.destroyQueue.Add(obj);

        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object =>
            Host.Components<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.scene.Add(this);
        }

        /// <summary>host: active itself and under every parent.</summary>
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the components it requires first; null UnityEvent and array fields that the
        /// serializer would write come filled and empty.
        /// </summary>
        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(r.m_Type0.IsInstanceOfType))
                {
                    AddComponent(r.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type);
            foreach (var f in Host.Fields(type).Where(Host.Serialized))
            {
                if (f.GetValue(c) == null && f.FieldType.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.GetValue(c) == null && f.FieldType == typeof(Events.UnityEvent))
                {
                    f.SetValue(c, new Events.UnityEvent());
                }
            }
            return Attach(c);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag => owner.tag;
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();

        /// <summary>This object's and its descendants', active or not.</summary>
        public T[] GetComponentsInChildren<T>() =>
            owner.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>Runs the routine up to its first yield; the host advances it each frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity's StartCoroutine returns a Coroutine handle, but this stub returns nothing.
            // StopAllCoroutines here only marks the owner's routines as stopped.
            var r = new Host.Routine { owner = this, body = routine };
            if (Host.Advance(r))
            {
                Host.routines.Add(r);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var r in Host.routines.Where(r => r.owner == this))
            {
                r.stopped = true;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
