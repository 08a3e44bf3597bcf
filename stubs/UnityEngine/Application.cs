// Stand-in for UnityEngine's Application, Time, Input, coroutines and the player loop. The host (example/, tests/) drives it
// with the host-side calls marked below: frames are run on demand and input is fed in, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeTime;
        internal int steppedFrame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly string m_sceneName;
        internal readonly LoadSceneMode m_mode;

        internal AsyncOperation(string sceneName, LoadSceneMode mode)
        {
            m_sceneName = sceneName;
            m_mode = mode;
        }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        internal static float s_deltaTime;
        internal static bool s_inFixedStep;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
    }

    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>();
        static HashSet<string> s_now = new HashSet<string>();
        static HashSet<string> s_previous = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static string[] s_joystickNames = new string[0];

        /// <summary>
        /// Settable here, whereas in Unity it is read-only and follows the real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool anyKeyDown => s_now.Any(b => !s_previous.Contains(b));

        /// <summary>
        /// A button that was never set gives false here, and an unknown axis gives 0, instead of
        /// the exception Unity throws for names missing from the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => s_now.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => s_now.Contains(buttonName) && !s_previous.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !s_now.Contains(buttonName) && s_previous.Contains(buttonName);
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float value) ? value : 0f;
        /// <summary>
        /// Returns the same value as GetAxis, unlike Unity, where GetAxis is smoothed and
        /// GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static string[] GetJoystickNames() => (string[])s_joystickNames.Clone();

        /// <summary>Host-side: holds or releases a button from the next frame on.</summary>
        public static void SetButton(string buttonName, bool held)
        {
            if (held)
            {
                s_held.Add(buttonName);
            }
            else
            {
                s_held.Remove(buttonName);
            }
        }

        /// <summary>Host-side: sets an axis value (-1..1).</summary>
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;

        /// <summary>Host-side: the joysticks plugged in; an empty name is an unplugged slot.</summary>
        public static void SetJoystickNames(params string[] names) => s_joystickNames = names;

        /// <summary>Host-side: releases every button and axis.</summary>
        public static void ResetInput()
        {
            s_held.Clear();
            s_axes.Clear();
            s_now.Clear();
            s_previous.Clear();
            s_joystickNames = new string[0];
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_previous = s_now;
            s_now = new HashSet<string>(s_held);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float time)> s_destroys = new List<(Object, float)>();
        static float s_fixedAccumulator;
        internal static bool s_inFrame;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Always true here, whereas in Unity it is false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Defaults to 60 here, whereas Unity's default is -1, meaning the platform rate. RunFrame
        /// also advances time by one over this value each frame instead of measuring real time.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;

        /// <summary>Settable by the host (read-only in the engine): where PlayerPrefs keeps its file.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Assembly-CSharp");

        /// <summary>
        /// Only logs and raises quitting, whereas Unity also shuts the player down and ignores the
        /// call in the editor.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }

        /// <summary>
        /// Only logs the address, whereas Unity opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : "[" + type + "] " + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        #region Host-side player loop

        /// <summary>Host-side: runs one frame (Start, fixed steps with physics, Update, coroutines, LateUpdate, Destroy).</summary>
        public static void RunFrame()
        {
            s_inFrame = true;
            Time.unscaledDeltaTime = 1f / (targetFrameRate > 0 ? targetFrameRate : 60);
            Time.s_deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.s_deltaTime;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.frameCount++;
            Input.BeginFrame();
            SceneManager.ProcessAsync();
            RunStarts();
            s_fixedAccumulator += Time.s_deltaTime;
            // Catch-up fixed steps have no cap here, unlike Unity, which limits one frame's time
            // by Time.maximumDeltaTime.
            while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeRoutines(c => c.wait is WaitForFixedUpdate);
                Time.s_inFixedStep = false;
                RunStarts();
            }
            Send("Update");
            RunInvokes();
            ResumeRoutines(IsReady);
            Send("LateUpdate");
            ResumeRoutines(c => c.wait is WaitForEndOfFrame);
            foreach (var destroy in s_destroys.Where(d => d.time <= Time.time).ToList())
            {
                s_destroys.Remove(destroy);
                Object.DestroyImmediate(destroy.target);
            }
            s_inFrame = false;
            SceneManager.LoadPending();
        }

        /// <summary>Host-side: runs a number of frames.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Host-side: runs frames for a span of unscaled seconds.</summary>
        public static void RunFor(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds * (targetFrameRate > 0 ? targetFrameRate : 60) - 0.001f);
            RunFrames(Mathf.Max(1, frames));
        }

        /// <summary>Host-side: destroys every object and scene and clears time, input, timers and the event bus.</summary>
        public static void Reset()
        {
            SceneManager.Reset();
            foreach (GameObject gameObject in GameObject.s_all.ToList())
            {
                Object.DestroyImmediate(gameObject);
            }
            s_routines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            MonoBehaviour.s_toStart.Clear();
            MonoBehaviour.s_awake.Clear();
            s_fixedAccumulator = 0f;
            Time.time = Time.unscaledTime = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input.ResetInput();
            UnibusEvent.Unibus.Clear();
        }

        #endregion

        static void RunStarts()
        {
            while (MonoBehaviour.s_toStart.Count > 0)
            {
                MonoBehaviour[] behaviours = MonoBehaviour.s_toStart.ToArray();
                MonoBehaviour.s_toStart.Clear();
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (!behaviour.m_started && behaviour.m_enableCalled && !behaviour.m_destroyed && behaviour.gameObject.IsLive)
                    {
                        behaviour.m_started = true;
                        behaviour.Call("Start");
                    }
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in MonoBehaviour.s_awake.ToArray())
            {
                if (behaviour.Runs && MonoBehaviour.FindMethod(behaviour.GetType(), message) != null)
                {
                    behaviour.Call(message);
                }
            }
        }

        #region Coroutines, Invoke and Destroy

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, root = routine, methodName = methodName };
            coroutine.stack.Push(routine);
            s_routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopRoutines(Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in s_routines.Where(match).ToList())
            {
                coroutine.done = true;
                s_routines.Remove(coroutine);
            }
        }

        static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.wait)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= coroutine.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return !(coroutine.wait is YieldInstruction);
            }
        }

        static void ResumeRoutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine coroutine in s_routines.ToList())
            {
                if (!coroutine.done && coroutine.steppedFrame < Time.frameCount && ready(coroutine))
                {
                    Step(coroutine);
                }
            }
        }

        static void Step(Coroutine coroutine)
        {
            coroutine.steppedFrame = Time.frameCount;
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    moved = false;
                    coroutine.stack.Clear();
                    coroutine.stack.Push(top);
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.done = true;
                        s_routines.Remove(coroutine);
                        return;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.wait = top.Current;
                if (top.Current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.time + wait.m_seconds;
                }
                return;
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string methodName, float delay)
        {
            s_invokes.Add((owner, methodName, Time.time + delay));
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            s_invokes.RemoveAll(i => i.owner == (object)owner && (methodName == null || i.method == methodName));
        }

        static void RunInvokes()
        {
            foreach (var invoke in s_invokes.Where(i => i.time <= Time.time).ToList())
            {
                s_invokes.Remove(invoke);
                if (!invoke.owner.m_destroyed)
                {
                    invoke.owner.Call(invoke.method);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_destroys.Add((target, Time.time + delay));
        }

        #endregion
    }
}
