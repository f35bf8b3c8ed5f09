// A plain stand-in of the Unity engine, not Unity: the frame loop that Example/ drives, time, a minimal
// physics step, and a top-down orthographic camera's view, with only the members that the game's scripts call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool loading;
        static float physicsTime;

        // The scripts on active objects, in DefaultExecutionOrder and then creation order.
        static List<MonoBehaviour> Live()
        {
            return Object.FindObjectsOfType<MonoBehaviour>()
                .OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToList();
        }

        // Awake once the scene's objects all exist, or when an object first becomes active.
        internal static void AwakeAll()
        {
            if (loading) return;
            foreach (MonoBehaviour b in Live().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
        }

        /// <summary>Runs one frame of the given length: physics, Start, Update, coroutines, the camera, a pending scene load.</summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            for (physicsTime += Time.deltaTime; physicsTime >= Physics.Step; physicsTime -= Physics.Step) Physics.Simulate();
            // Only Start and Update are called, after the physics steps; Unity also calls
            // FixedUpdate and LateUpdate and runs Start before a script's first physics step.
            foreach (MonoBehaviour b in Live().Where(b => !b.started && b.enabled))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Live().Where(b => b.started && b.enabled)) b.Call("Update");
            foreach (MonoBehaviour b in Live()) b.StepRoutines();
            Camera.Render();
            Input.keys.Clear();
            Input.touches.Clear();
            SceneManagement.SceneManager.LoadPending();
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag, active = original.active };
            Transform from = original.transform, to = copy.transform;
            to.SetParent(parent, false);
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            foreach (Component c in original.components.Skip(1)) copy.components.Add(c.CopyTo(copy));
            foreach (Transform child in from.children.ToArray()) Clone(child.gameObject, to);
            return copy;
        }

        internal static void Unload()
        {
            foreach (MonoBehaviour b in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.awoken).ToArray()) b.Call("OnDestroy");
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            Physics.touching.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Physics
    {
        internal const float Step = 0.02f;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Simulate()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                // The default force mode: the force acts over one step on a body of mass 1.
                body.velocity += (body.force + gravity) * Step;
                body.force = Vector3.zero;
                Collider own = body.GetComponent<Collider>();
                float bottom = own.bounds.min.y;
                body.transform.position += body.velocity * Step;
                if (!own.enabled || body.velocity.y > 0) continue;
                // Falling from above onto a solid collider comes to rest on its top.
                Collider ground = colliders.FirstOrDefault(c => !c.isTrigger && c.gameObject != body.gameObject
                    && c.bounds.Overlaps(own.bounds) && bottom >= c.bounds.max.y - 0.05f);
                if (ground == null) continue;
                body.transform.position += new Vector3(0, ground.bounds.max.y - own.bounds.min.y, 0);
                body.velocity = Vector3.zero;
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any overlapping pair with a trigger gets the messages here, while Unity also
                    // needs a Rigidbody on one of the two objects.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Overlaps(b.bounds)) now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now.Except(touching).ToArray()) Send("OnTriggerEnter", a, b);
            foreach ((Collider a, Collider b) in touching.Except(now).ToArray()) Send("OnTriggerExit", a, b);
            touching = now;
        }

        static void Send(string message, Collider a, Collider b)
        {
            a.gameObject.Send(message, b);
            b.gameObject.Send(message, a);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        internal Vector3 force;
        public void AddForce(Vector3 f) { force += f; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get { return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public class Material
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
        internal Material Copy() { Material m = new Material(); foreach (var c in colors) m.colors[c.Key] = c.Value; return m; }
    }

    public class Renderer : Component
    {
        Material m_Material = new Material();
        internal bool visible;
        public Material material { get { return m_Material; } }
        /// <summary>
        /// Here a box of the object's world scale at its position; Unity takes the bounds from the
        /// rendered mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        internal override Component CopyTo(GameObject owner)
        {
            Renderer r = (Renderer)base.CopyTo(owner);
            r.m_Material = m_Material.Copy();
            r.visible = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    // Looks straight down the y axis, orthographic: it sees orthographicSize along z either side of it,
    // that times aspect along x, and from nearClipPlane to farClipPlane below it.
    public class Camera : Behaviour
    {
        /// <summary>
        /// aspect stays 1 unless set, while Unity derives it from the screen or target size.
        /// </summary>
        public float orthographicSize = 5, aspect = 1, nearClipPlane = 0.3f, farClipPlane = 1000;

        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        bool Sees(Bounds b)
        {
            Vector3 p = transform.position;
            Vector3 center = new Vector3(p.x, p.y - (farClipPlane + nearClipPlane) / 2, p.z);
            return new Bounds(center, new Vector3(2 * orthographicSize * aspect, farClipPlane - nearClipPlane, 2 * orthographicSize)).Overlaps(b);
        }

        internal static void Render()
        {
            Camera[] cameras = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
            foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
            {
                bool seen = cameras.Any(c => c.Sees(r.bounds));
                // Only OnBecameInvisible is sent; Unity also sends OnBecameVisible when a renderer
                // comes into view.
                if (r.visible && !seen) r.gameObject.Send("OnBecameInvisible");
                r.visible = seen;
            }
        }
    }
}
