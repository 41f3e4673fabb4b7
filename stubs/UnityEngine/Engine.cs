// Stand-in only, no Unity counterpart: Engine drives the engine stand-in as Unity's player loop and event system
// do (frames, lifecycle messages, coroutines, pointer events, destruction) and keeps every error logged.
// Also the stand-ins for Unity's Time, Screen, Input (state the host sets), Touch, Debug, Coroutine and
// WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Every Debug.LogError/LogException and every exception caught in a message, coroutine or handler.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int suspend; // > 0 while a tree is being built: no messages
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Steps frames: each runs pending Start, Update, coroutines, LateUpdate; time advances 1/30 s.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                while (pendingStart.Count > 0)
                {
                    MonoBehaviour[] starting = pendingStart.ToArray();
                    pendingStart.Clear();
                    foreach (MonoBehaviour behaviour in starting.Where(b => b.on && !b.started))
                    {
                        behaviour.started = true;
                        Send(behaviour, "Start");
                    }
                }
                Send("Update");
                foreach (Coroutine coroutine in coroutines.ToArray())
                {
                    if (!coroutine.done && Time.frameCount >= coroutine.waitFrame && Time.time + 1e-4f >= coroutine.waitTime)
                    {
                        Advance(coroutine);
                    }
                }
                Send("LateUpdate");
            }
        }

        /// <summary>Destroys every object; clears errors, time, input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent is null) Destroy(go);
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            Errors.Clear();
            Time.frameCount = 0;
            Input.Reset();
        }

        public static void Click(GameObject go) => Pointer<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e));
        public static void PointerDown(GameObject go) => Pointer<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e));
        public static void PointerUp(GameObject go) => Pointer<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e));
        public static void PointerEnter(GameObject go) => Pointer<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e));
        public static void PointerExit(GameObject go) => Pointer<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e));

        /// <summary>As the event system: to every enabled handler on the nearest object from go upward that has one.</summary>
        private static void Pointer<T>(GameObject go, Action<T, PointerEventData> send)
        {
            if (go == null || !go.activeInHierarchy) return;
            var data = new PointerEventData();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.components.Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToArray();
                foreach (T handler in handlers)
                {
                    try { send(handler, data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (handlers.Length > 0) return;
            }
        }

        /// <summary>Calls the message on the most derived type declaring it; an exception is logged.</summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = null;
            for (Type t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            try { method?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in objects.ToArray().SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>())
            {
                if (behaviour.on && behaviour.started) Send(behaviour, message);
            }
        }

        /// <summary>Awake when first active, OnEnable/OnDisable when active-and-enabled changes.</summary>
        internal static void UpdateBehaviour(MonoBehaviour behaviour)
        {
            GameObject go = behaviour.gameObject;
            if (suspend > 0 || behaviour.destroyed || behaviour.dying || go.dying) return;
            if (!behaviour.awoken && go.activeInHierarchy)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            bool on = behaviour.awoken && behaviour.enabled && go.activeInHierarchy && !behaviour.destroyed;
            if (on == behaviour.on) return;
            behaviour.on = on;
            if (on)
            {
                if (!behaviour.started) pendingStart.Add(behaviour);
                Send(behaviour, "OnEnable");
            }
            else
            {
                if (!go.activeInHierarchy) StopCoroutines(c => c.owner == behaviour);
                Send(behaviour, "OnDisable");
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (suspend > 0 || go.destroyed || go.dying) return;
            foreach (Component component in go.components.ToArray()) if (component is MonoBehaviour behaviour) UpdateBehaviour(behaviour);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary>Immediate: OnDisable, then OnDestroy (parents first); then the object equals null.</summary>
        internal static void Destroy(Object obj)
        {
            // Unity's Object.Destroy waits until after the current Update loop; here every step
            // below happens during the call itself.
            if (obj is null || obj.destroyed || obj.dying || obj is Transform) return;
            var tree = new List<GameObject>();
            if (obj is GameObject root) Collect(root, tree);
            List<Component> components = obj is Component single ? new List<Component> { single } : tree.SelectMany(go => go.components).ToList();
            tree.ForEach(go => go.dying = true);
            components.ForEach(c => c.dying = true);
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.on))
            {
                behaviour.on = false;
                Send(behaviour, "OnDisable");
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                Send(behaviour, "OnDestroy");
            }
            StopCoroutines(c => c.owner.dying);
            if (obj is GameObject)
            {
                ((GameObject)obj).transform.parentTransform?.children.Remove(((GameObject)obj).transform);
                tree.ForEach(go => go.destroyed = true);
                objects.RemoveAll(go => go.destroyed);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            components.ForEach(c => c.destroyed = true);
            obj.destroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, tree);
        }

        /// <summary>Runs the routine to its first yield now (Unity's rule); a started object only.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => which(c))) coroutine.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs to the next yield: WaitForSeconds waits game time, anything else one frame.</summary>
        private static void Advance(Coroutine coroutine)
        {
            try
            {
                if (coroutine.routine.MoveNext())
                {
                    coroutine.waitFrame = Time.frameCount + 1;
                    // Unity also waits on a yielded Coroutine, WaitForEndOfFrame or AsyncOperation
                    // until it finishes; here any yielded value other than WaitForSeconds, a
                    // nested coroutine included, resumes on the next frame.
                    coroutine.waitTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }
    }

    public static class Time
    {
        public static float time => frameCount / 30f;
        /// <summary>
        /// This is fixed at 1/30 s, unlike Unity's measured frame time, and time is frameCount /
        /// 30, so after three Steps it is 0.1 s.
        /// </summary>
        public static float deltaTime => 1f / 30;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, unlike Unity's Screen.width and height, which report the current window
        /// or display size.
        /// </summary>
        public const int width = 1920, height = 1080;
    }

    /// <summary>Began: a touch's default phase.</summary>
    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Device state the host sets (Set* and mousePosition); the project reads it.</summary>
    public static class Input
    {
        private static readonly bool[] buttons = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => buttons[button];
        public static void SetMouseButton(int button, bool down) => buttons[button] = down;
        /// <summary>
        /// A name never passed to SetAxis reads 0 here, whereas Unity throws an ArgumentException
        /// for an axis that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static void SetTouches(params Touch[] value) => touches = value;

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            Array.Clear(buttons, 0, buttons.Length);
            axes.Clear();
            touches = new Touch[0];
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception.ToString());
            Console.WriteLine("Exception: " + exception);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int waitFrame;
        internal float waitTime;
    }
}
