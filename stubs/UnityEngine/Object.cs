// A plain stand-in of the Unity engine, not Unity: objects, components and the transform hierarchy,
// with only the members that the game's scripts and Example/ call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied here, as other objects fail the cast; Unity's
            // Instantiate also takes a component, copying its object and returning the copied
            // component.
            GameObject copy = Engine.Clone((GameObject)original, null);
            Engine.AwakeAll();
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Only Awake follows here; Unity also sends OnEnable and OnDisable when activation
            // changes.
            active = value;
            Engine.AwakeAll();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.AwakeAll();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        // Sends a message to every script on this object that has a method of that name.
        internal void Send(string method, params object[] args)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Call(method, args);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        internal virtual Component CopyTo(GameObject owner) { Component c = (Component)MemberwiseClone(); c.gameObject = owner; return c; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine { public string name; public IEnumerator body; public int frame; public float wake; }

        internal bool awoken, started;
        List<Routine> routines = new List<Routine>();

        public void StartCoroutine(IEnumerator routine) { Run(null, routine); }
        public void StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = GetType().GetMethod(methodName, Engine.Flags);
            Run(methodName, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        public void StopCoroutine(string methodName) { routines.RemoveAll(r => r.name == methodName); }

        // A coroutine runs at once to its first yield, then from the next frame on after Update.
        void Run(string name, IEnumerator body)
        {
            Routine r = new Routine { name = name, body = body, frame = Time.frameCount };
            routines.Add(r);
            if (!Step(r)) routines.Remove(r);
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            r.wake = wait == null ? 0 : Time.time + wait.seconds;
            return true;
        }

        /// <summary>
        /// Called only for scripts on active objects, so a deactivated object's coroutines wait and
        /// resume once it is active again; Unity stops them on deactivation.
        /// </summary>
        internal void StepRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (routines.Contains(r) && r.frame < Time.frameCount && Time.time >= r.wake && !Step(r)) routines.Remove(r);
            }
        }

        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, Engine.Flags);
            if (m != null && m.GetParameters().Length == args.Length) m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal override Component CopyTo(GameObject owner)
        {
            MonoBehaviour b = (MonoBehaviour)base.CopyTo(owner);
            b.awoken = b.started = false;
            b.routines = new List<Routine>();
            return b;
        }
    }

    // Rotation is stored, not applied: world position and scale follow the parents' position and scale only.
    public class Transform : Component
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 localEulerAngles { get { return localRotation.euler; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
            set { localPosition = m_Parent == null ? value : Vector3.Divide(value - m_Parent.position, m_Parent.lossyScale); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            localScale = p == null ? worldScale : Vector3.Divide(worldScale, p.lossyScale);
        }

        internal IEnumerable<Transform> Tree()
        {
            return new[] { this }.Concat(children.ToArray().SelectMany(c => c.Tree()));
        }
    }
}
