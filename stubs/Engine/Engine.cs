// Stand-in for the Unity engine's scene and player loop (not a Unity API): prefabs, Instantiate's copy, the lifecycle
// messages, coroutines, Destroy at the end of the frame, the mouse, and the typed commands of the README through which
// the player (stubs/Player) and the tests drive the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Mirror;
using TMPro;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float step = 0.02f;
        internal static int frame;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static GameObject mouseDownOn;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        // Starts the game anew: runs every [RuntimeInitializeOnLoadMethod] of the game's assembly, then its first frames.
        public static void Load(Assembly game)
        {
            roots.Clear();
            resources.Clear();
            routines.Clear();
            doomed.Clear();
            frame = 0;
            mouseDownOn = null;
            Array.Clear(Input.held);
            Input.EndFrame();
            NetworkServer.Reset();
            foreach (MethodInfo start in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (start.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) start.Invoke(null, null);
            Frame();
            Frame();
        }

        // A prefab: an asset that the scene never sees until it is instantiated.
        public static GameObject Prefab(string name, string tag = "Untagged")
        {
            var prefab = new GameObject(name) { tag = tag };
            roots.Remove(prefab);
            return prefab;
        }

        public static void Resource(string path, Object asset) => resources[path] = asset;

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        // The active objects of the scene, parents before their children.
        internal static List<GameObject> Scene() => roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy && !g.destroyed).ToList();

        // The named active object; "Name#2" is the second of that name.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('#');
            int nth = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            return Scene().Where(g => g.name == parts[0]).Skip(nth - 1).FirstOrDefault() ?? throw new ArgumentException("not found: " + name);
        }

        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly) yield return f;
        }

        static bool IsList(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static IList NewList(Type t, int count) => t.IsArray ? Array.CreateInstance(t.GetElementType(), count) : (IList)Activator.CreateInstance(t);

        // Serialized lists and arrays are never null.
        internal static void Init(Component c)
        {
            foreach (FieldInfo f in Serialized(c.GetType()))
                if (IsList(f.FieldType) && f.GetValue(c) == null) f.SetValue(c, NewList(f.FieldType, 0));
        }

        // Instantiate: serialized fields copied, lists copied, references inside the hierarchy pointed at their copies.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            // Only the root goes to the given position and turn; its children keep the prefab's
            // world positions, whereas Unity moves them along with the root.
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            // Unity's Instantiate(original, parent) treats the prefab's position as local to the
            // parent; here the copy keeps the prefab's world position.
            if (parent != null) copy.transform.SetParent(parent);
            foreach (var (from, to) in map.Where(p => p.Key is Component and not Transform))
                foreach (FieldInfo f in Serialized(from.GetType())) f.SetValue(to, Map(f.GetValue(from), map));
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.position = g.transform.position;
            copy.transform.rotation = g.transform.rotation;
            copy.transform.localScale = g.transform.localScale;
            foreach (Component c in g.components.Where(c => c is not Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in g.transform.children) Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            // Any other value, including an object of a plain [Serializable] class, is passed on
            // as the same reference, so original and copy share it; Unity's Instantiate gives the
            // copy its own.
            if (value is not IList list || !IsList(value.GetType())) return value;
            IList result = NewList(value.GetType(), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                if (result.IsFixedSize) result[i] = Map(list[i], map);
                else result.Add(Map(list[i], map));
            }
            return result;
        }

        // Awake, once, for every component whose object is now active in the scene.
        internal static void Wake(GameObject g)
        {
            if (!g.inScene) return;
            foreach (MonoBehaviour b in Tree(g).Where(t => t.activeInHierarchy).SelectMany(t => t.components).OfType<MonoBehaviour>().ToList())
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
        }

        // As Unity does, an exception in a script is logged and the frame goes on.
        static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m)) messages[key] = m = c.GetType().GetMethod(message, Members, null, Type.EmptyTypes, null);
            try
            {
                if (m?.Invoke(c, null) is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        static void Advance(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame + 1;
            r.until = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds - step / 2 : 0;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) doomed.Add(obj);
        }

        static GameObject UnderMouse()
        {
            // The mouse position is taken directly as a world point, with no camera, whereas Unity
            // casts the ray through a camera.
            Vector2 point = Input.mousePosition;
            return Scene().SelectMany(g => g.components).OfType<BoxCollider2D>()
                .Where(c => c.enabled && c.Hit(point, Vector2.zero, 0) != null)
                .OrderBy(c => c.transform.position.z).FirstOrDefault()?.gameObject;
        }

        static void SendAll(GameObject g, string message)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) Send(b, message);
        }

        // One frame: bodies move, the mouse, Start, Update, coroutines, then what was destroyed goes.
        public static void Frame()
        {
            // Only Awake, Start, Update, OnMouseDown and OnMouseUp are ever sent; Unity also sends
            // messages such as OnEnable, OnDisable, OnDestroy, FixedUpdate, LateUpdate and
            // OnMouseDrag.
            frame++;
            List<GameObject> scene = Scene();
            // Bodies move only by velocity times the fixed step, before any Update, with no
            // gravity, drag or collisions, unlike Unity's 2D physics.
            foreach (Rigidbody2D body in scene.SelectMany(g => g.components).OfType<Rigidbody2D>())
                body.transform.position += (Vector3)(body.velocity * step);
            if (Input.down[0] && (mouseDownOn = UnderMouse()) != null) SendAll(mouseDownOn, "OnMouseDown");
            if (Input.up[0] && mouseDownOn != null)
            {
                SendAll(mouseDownOn, "OnMouseUp");
                mouseDownOn = null;
            }
            List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            bool Live(MonoBehaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours)
                if (Live(b)) Send(b, "Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (frame >= r.frame && Time.time >= r.until)
                {
                    try { Advance(r); }
                    catch (Exception e) { routines.Remove(r); Debug.LogError(e); }
                }
            }
            foreach (Object obj in doomed.ToList())
            {
                if (obj is GameObject g)
                {
                    foreach (GameObject t in Tree(g)) t.destroyed = true;
                    g.transform.SetParent(null);
                    roots.Remove(g);
                }
                else if (obj is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            doomed.Clear();
            Input.EndFrame();
        }

        // One typed command (see the README); what it prints is returned. Each command runs at least one frame.
        public static string Run(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            try
            {
                switch (w[0])
                {
                    case "join": NetworkServer.Connect(); break;
                    case "leave": NetworkServer.Disconnect(int.Parse(w[1])); break;
                    case "as": NetworkClient.connection = NetworkServer.connections[int.Parse(w[1])]; break;
                    case "key": Input.keys.Add(Enum.Parse<KeyCode>(w[1], true)); break;
                    case "click": Mouse(0, new Vector3(F(1), F(2)), new Vector3(F(1), F(2))); break;
                    case "drag": Mouse(0, new Vector3(F(1), F(2)), new Vector3(F(3), F(4))); break;
                    case "rdrag": Mouse(1, new Vector3(F(1), F(2)), new Vector3(F(3), F(4))); break;
                    case "scroll": Input.scroll = F(1); break;
                    case "press": Find(w[1]).GetComponent<Button>().onClick.Invoke(); break;
                    case "type":
                        string text = string.Join(' ', w.Skip(2));
                        GameObject field = Find(w[1]);
                        if (field.GetComponent<InputField>() is InputField input) input.text = text;
                        else field.GetComponent<TMP_InputField>().text = text;
                        break;
                    case "select": Find(w[1]).GetComponent<TMP_Dropdown>().value = int.Parse(w[2]); break;
                    case "wait": for (int i = 1; i < F(1) / step; i++) Frame(); break;
                    case "show": return Show(w.Length > 1 ? w[1] : "");
                    default: return "unknown command: " + w[0] + "\n";
                }
            }
            catch (Exception e)
            {
                return (e is TargetInvocationException ? e.InnerException : e).Message + "\n";
            }
            Frame();
            Frame();
            return "";
        }

        // The button goes down where the mouse starts, the mouse moves, and the button comes up on the next frame.
        static void Mouse(int button, Vector3 from, Vector3 to)
        {
            Input.mousePosition = from;
            Input.held[button] = Input.down[button] = true;
            Frame();
            Input.mousePosition = to;
            Frame();
            Input.held[button] = false;
            Input.up[button] = true;
        }

        // The screen as text: each active object with its place, turn, scale and what it shows; with a filter, the objects
        // whose line holds it, and their children.
        static string Show(string filter)
        {
            var screen = new StringBuilder();
            int shownFrom = -1;
            foreach (GameObject g in Scene())
            {
                Transform t = g.transform;
                var line = new StringBuilder();
                for (Transform p = t.parent; p != null; p = p.parent) line.Append("  ");
                int indent = line.Length;
                if (indent <= shownFrom) shownFrom = -1;
                line.Append($"{g.name} [{g.tag}] at {t.position} turn {t.rotation.eulerAngles.z.ToString("0.#", CultureInfo.InvariantCulture)} scale {t.localScale}");
                foreach (Component c in g.components)
                    line.Append(c switch
                    {
                        SpriteRenderer s => $" sprite {s.color} {(s.enabled ? "shown" : "hidden")}",
                        Light2D l => $" light {(l.enabled ? "on" : "off")}",
                        Camera cam => $" camera fov {cam.fieldOfView}",
                        Text x => $" text \"{x.text}\"",
                        TMP_Text x => x.enabled ? $" text \"{x.text}\"" : " text hidden",
                        InputField x => $" input \"{x.text}\"",
                        TMP_InputField x => $" input \"{x.text}\"",
                        TMP_Dropdown x => $" dropdown {x.value}",
                        RawImage x => $" image {x.texture?.name}",
                        Button => " button",
                        _ => ""
                    });
                string text = line.ToString();
                if (shownFrom < 0 && text.Contains(filter)) shownFrom = indent;
                if (shownFrom >= 0) screen.AppendLine(text);
            }
            return screen.ToString();
        }
    }
}
