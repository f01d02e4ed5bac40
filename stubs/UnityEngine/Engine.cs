// Stand-in for the Unity engine (UnityEngine): the entry a host and the tests drive (scenes, assets, input,
// frames in Unity's order), coroutines with their yield instructions, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameTime = 0.02f;
        public static Vector3 mousePosition;
        public static bool mouseButton;
        public static GameObject pointerUI;
        public static string prefsPath;
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, (string name, Action build)> scenes = new Dictionary<string, (string, Action)>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static int building, frame;
        internal static double now, fixedAccumulator;
        internal static string activeScene = "", pendingScene;
        static bool lastButton;
        static Vector3 lastMouse;
        static GameObject mouseDownObject, mouseOverObject;

        public static void RegisterScene(string name, Action build) => scenes[name] = (name, build);
        internal static string SceneName(string name) => name != null && scenes.TryGetValue(name, out var s) ? s.name : null;

        public static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go)
                foreach (var g in go.GetComponentsInChildren<Transform>(true)) { g.gameObject.isAsset = true; objects.Remove(g.gameObject); }
        }

        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            var list = pendingAwake;
            pendingAwake = new List<MonoBehaviour>();
            foreach (var mb in list) if (mb && !mb.awoken && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy) Awake(mb);
        }

        public static void LoadScene(string name)
        {
            var scene = SceneName(name);
            if (scene == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered."); return; }
            foreach (var go in objects.ToArray())
                if (go && go.transform.parent is null && !go.keep) Object.DestroyNow(go);
            objects.RemoveAll(g => !g);
            loads.Clear();
            pendingScene = null;
            activeScene = scene;
            Build(scenes[scene].build);
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void PressKey(KeyCode key) => keysNext.Add(key);
        internal static bool KeyDown(KeyCode key) => keys.Contains(key);

        public static void Step(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / frameTime - 1e-4); n > 0; n--) Step();
        }

        public static void Step()
        {
            // A key pressed with PressKey is down for the next Step only, because keys swaps in
            // here and is cleared at the end; unlike Unity, no key can be held over several
            // frames.
            frame++;
            (keys, keysNext) = (keysNext, keys);
            Time.frameCount = frame;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            now += Time.deltaTime;
            Time.time = (float)now;
            Time.unscaledTime += frameTime;

            fixedAccumulator += Time.deltaTime;
            int fixedSteps = (int)((fixedAccumulator + 1e-6) / Time.fixedDeltaTime);
            fixedAccumulator -= fixedSteps * Time.fixedDeltaTime;
            // No FixedUpdate message is sent to any behaviour, unlike Unity. The fixed steps only
            // wake WaitForFixedUpdate coroutines, and only once per frame even when fixedSteps is
            // 2 or more.
            if (fixedSteps > 0) Resume(c => c.wait is WaitForFixedUpdate);

            MouseMessages();
            PointerUI();
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Call(mb, "Update");
            // Any yield other than WaitForSeconds, WaitForFixedUpdate or WaitForEndOfFrame, a
            // nested Coroutine or an AsyncOperation included, resumes on the next frame; Unity
            // waits for a nested coroutine or a load to finish.
            Resume(c => c.wait is WaitForSeconds w ? c.until <= now + 1e-6 : !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame));
            foreach (var inv in invokes.ToArray())
            {
                if (inv.owner && inv.due > now + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.owner && inv.owner.gameObject.activeInHierarchy) Call(inv.owner, inv.method);
            }
            foreach (var mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
            Resume(c => c.wait is WaitForEndOfFrame);

            foreach (var d in destroys.ToArray())
                if (d.due <= now + 1e-6) { destroys.Remove(d); Object.DestroyNow(d.obj); }
            objects.RemoveAll(g => !g);
            behaviours.RemoveAll(b => !b);
            coroutines.RemoveAll(c => c.done);

            foreach (var op in loads.ToArray())
            {
                // Progress follows a fixed pace, not Unity's real loading. An operation starting
                // at 0 reaches 0.9 on its third Step, and if activation is allowed its scene loads
                // at the end of that same Step.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress == 0.9f && op.allowSceneActivation && pendingScene == null)
                {
                    pendingScene = op.scene;
                    op.progress = 1f;
                    op.isDone = true;
                    loads.Remove(op);
                }
            }
            keys.Clear();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static bool Runs(MonoBehaviour mb) => mb && mb.awoken && mb.m_Enabled && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy;

        static void MouseMessages()
        {
            GameObject hit = null;
            var cam = Camera.main;
            if (cam && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit h) && h.collider) hit = h.collider.gameObject;
            if (mouseButton && !lastButton) { if (hit) { mouseDownObject = hit; Send(hit, "OnMouseDown"); } }
            else if (!mouseButton)
            {
                if (mouseDownObject)
                {
                    if (hit == mouseDownObject) Send(mouseDownObject, "OnMouseUpAsButton");
                    Send(mouseDownObject, "OnMouseUp");
                }
                mouseDownObject = null;
            }
            else if (mouseDownObject) Send(mouseDownObject, "OnMouseDrag");
            if (hit == mouseOverObject) { if (hit) Send(hit, "OnMouseOver"); }
            else
            {
                if (mouseOverObject) Send(mouseOverObject, "OnMouseExit");
                if (hit) { Send(hit, "OnMouseEnter"); Send(hit, "OnMouseOver"); }
            }
            mouseOverObject = hit;
        }

        static void Send(GameObject go, string message)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && Runs(mb)) Call(mb, message);
        }

        // Unity's click and drag on the UI element the host says the pointer is on.
        static void PointerUI()
        {
            var ui = pointerUI && pointerUI.activeInHierarchy ? pointerUI : null;
            try
            {
                // A click fires on release over any interactable button, wherever the press began;
                // Unity's Button needs the press and the release on the same object.
                if (ui && lastButton && !mouseButton)
                {
                    var button = ui.GetComponentInParent<Button>();
                    if (button && button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
                }
                else if (ui && lastButton && mouseButton && mousePosition != lastMouse)
                {
                    // Drags reach only OnDrag of the nearest enabled handler, from the first frame
                    // the mouse moves. There is no drag threshold and no begin or end drag call,
                    // unlike Unity's event system.
                    for (var t = ui.transform; t; t = t.parent)
                    {
                        var handler = t.GetComponents<IDragHandler>().FirstOrDefault(d => !(d is Behaviour b) || b.isActiveAndEnabled);
                        if (handler == null) continue;
                        handler.OnDrag(new PointerEventData(EventSystem.current) { position = mousePosition, delta = mousePosition - lastMouse });
                        break;
                    }
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            lastButton = mouseButton;
            lastMouse = mousePosition;
        }

        // Messages are found by name on the class or its bases, private ones too.
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return;
            // A message whose method returns IEnumerator is run as a coroutine, whatever its name;
            // Unity does so for Start but reports an error for Update.
            try { if (m.Invoke(mb, null) is IEnumerator e) mb.StartCoroutine(e); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Awake(MonoBehaviour mb) { mb.awoken = true; Call(mb, "Awake"); }

        internal static void Created(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (building > 0) pendingAwake.Add(mb);
            else if (!mb.gameObject.isAsset && mb.gameObject.activeInHierarchy) Awake(mb);
        }

        // Called when an object may have changed activeInHierarchy (SetActive, SetParent).
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool active = go.activeInHierarchy;
            if (was == active || go.isAsset) return;
            if (!active)
            {
                foreach (var c in coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true;
                return;
            }
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>())
                if (!mb.awoken) { if (building > 0) pendingAwake.Add(mb); else Awake(mb); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (c.done || !c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            c.wait = c.routine.Current;
            c.frame = frame;
            if (c.wait is WaitForSeconds w) c.until = now + w.seconds;
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.frame < frame && ready(c)) Advance(c);
            }
        }

        public static void Reset()
        {
            foreach (var go in objects) Object.DestroyNow(go);
            foreach (var a in assets.Values) Object.DestroyNow(a);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear();
            assets.Clear(); scenes.Clear(); pendingAwake.Clear(); keys.Clear(); keysNext.Clear();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            building = frame = 0;
            now = fixedAccumulator = 0;
            activeScene = "";
            pendingScene = null;
            mousePosition = lastMouse = Vector3.zero;
            mouseButton = lastButton = quit = false;
            pointerUI = mouseDownObject = mouseOverObject = null;
            Time.timeScale = 1;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            SetScreen(1920, 1080);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }
}
