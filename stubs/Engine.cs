// Stand-in for Unity's player loop: it keeps the live objects, sends the messages by reflection
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus), runs the
// coroutines and animators, destroys at the end of the frame and loads the scenes that the host
// registered. The host drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static class Engine
    {
        /// <summary>
        /// Time moves on by this fixed step in every frame, unlike Unity, where the step follows
        /// the real length of each frame.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int? pendingScene;

        /// <summary>Where the program's lines go: logs, scene loads, shown texts, sounds, quit and URLs.</summary>
        public static Action<string> Say = _ => { };

        public static int FrameCount { get; private set; }
        public static int ActiveScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static string LastUrl { get; internal set; }

        internal static IEnumerable<GameObject> Objects => objects.ToList();

        public static void RegisterScene(int buildIndex, Action build) => builders[buildIndex] = build;

        /// <summary>Clears every object and every record of the stand-in, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
                Kill(go);
            objects.Clear();
            behaviours.Clear();
            Cameras.Clear();
            Colliders.Clear();
            routines.Clear();
            toDestroy.Clear();
            builders.Clear();
            pendingScene = null;
            building = false;
            FrameCount = 0;
            ActiveScene = 0;
            QuitRequested = false;
            LastUrl = null;
            Time.Reset();
            Input.Reset();
            UnityEngine.InputSystem.Gamepad.current = null;
            Screen.Reset();
            QualitySettings.Reset();
            Steamworks.SteamUserStats.Reset();
        }

        /// <summary>Loads a scene at once, as the player does at start.</summary>
        public static void Load(int buildIndex)
        {
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.persistent).ToList())
                Kill(go);
            ActiveScene = buildIndex;
            Say($"[scene] {buildIndex}");
            building = true;
            var before = objects.Count;
            try
            {
                if (builders.TryGetValue(buildIndex, out var build))
                    build();
            }
            finally
            {
                building = false;
            }
            foreach (var go in objects.Skip(before).Where(o => o.transform.parent is null).ToList())
                if (go.activeSelf)
                    Activate(go);
        }

        internal static void RequestScene(int buildIndex) => pendingScene = buildIndex;

        /// <summary>One frame: Start, Update, coroutines, animators, LateUpdate, rendering callbacks,
        /// then the destroys and the scene load asked for during the frame.</summary>
        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            foreach (var b in behaviours.ToList())
            {
                if (b is MonoBehaviour && b.awoken && !b.started && b.enableCalled && !b.destroyed)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator e)
                        StartCoroutine((MonoBehaviour)b, e);
                }
            }
            Pass(false);
            foreach (var r in routines.ToList())
                r.Step();
            routines.RemoveAll(r => r.done);
            foreach (var a in behaviours.OfType<Animator>().ToList())
                if (a.enableCalled && !a.destroyed)
                    a.Update(Time.deltaTime);
            Pass(true);
            foreach (var cam in Camera.allCameras)
                UnityEngine.Rendering.RenderPipelineManager.endCameraRendering?.Invoke(default, cam);
            EndFrame();
        }

        public static void RunSeconds(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameStep)
                Frame();
        }

        static void EndFrame()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed)
                        continue;
                    if (o is GameObject go)
                        Kill(go);
                    else if (o is Component c)
                        KillComponent(c);
                }
            }
            Input.Clear();
            if (pendingScene is int scene)
            {
                pendingScene = null;
                Load(scene);
            }
        }

        /// <summary>Update or LateUpdate, through delegates made once per behaviour.</summary>
        static void Pass(bool late)
        {
            foreach (var b in behaviours.ToList())
            {
                if (!(b is MonoBehaviour && b.started && b.enableCalled && !b.destroyed))
                    continue;
                if (!b.callsResolved)
                {
                    b.callsResolved = true;
                    b.updateCall = Call(b, "Update");
                    b.lateUpdateCall = Call(b, "LateUpdate");
                }
                var call = late ? b.lateUpdateCall : b.updateCall;
                if (call == null)
                    continue;
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Error(e);
                }
            }
        }

        static Action Call(Behaviour b, string message)
        {
            var m = FindMethod(b.GetType(), message);
            return m == null || m.GetParameters().Length > 0 ? null : (Action)Delegate.CreateDelegate(typeof(Action), b, m);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m))
                return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name; an exception is logged, as Unity logs it, and the loop goes on.</summary>
        public static object Send(Component target, string message, params object[] args)
        {
            var m = FindMethod(target.GetType(), message);
            if (m == null)
                return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Error(Exception e)
        {
            // An exception is logged only as its type name and message, unlike Unity, whose log
            // also carries the stack trace.
            Say($"[exception] {e.GetType().Name}: {e.Message}");
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is Camera cam)
                Cameras.Add(cam);
            if (c is Collider col)
                Colliders.Add(col);
            if (c is not Behaviour b)
                return;
            behaviours.Add(b);
            if (!building && c.gameObject.activeInHierarchy)
                Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                if (go.activeInHierarchy && !go.destroyed)
                    Wake(b);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                Disable(b);
            foreach (var child in go.transform.children.ToList())
                Deactivate(child.gameObject);
        }

        static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb)
                foreach (var r in routines.Where(r => r.owner == mb))
                    r.done = true;
            if (!b.enableCalled)
                return;
            b.enableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building || wasActive == go.activeInHierarchy)
                return;
            if (wasActive)
                Deactivate(go);
            else
                Activate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void MarkDestroy(Object o) => toDestroy.Add(o);

        static void Kill(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (var child in go.transform.children.ToList())
                Kill(child.gameObject);
            foreach (var c in go.components.ToList())
                KillComponent(c);
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken)
                    Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            Cameras.Remove(c as Camera);
            Colliders.Remove(c as Collider);
            if (c is not Transform)
                c.gameObject.components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Say($"[error] Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            routines.Add(c);
            c.Advance();
            return c;
        }
    }
}
