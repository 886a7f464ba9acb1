// Stand-in for the Unity engine (not Unity itself): logging, application paths, resources, coroutines and scenes.
// EngineLoop is the host's part, not Unity API: it advances the running coroutines one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            Console.Error.WriteLine(type + ": " + message);
            Application.OnLog(message?.ToString(), type);
        }
    }

    public static class Application
    {
        private static string s_TemporaryCachePath;

        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The program's base directory, not Unity's Assets folder or player data folder.
        /// </summary>
        public static string dataPath => Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
        public static string temporaryCachePath => s_TemporaryCachePath ??= Directory.CreateTempSubdirectory("unity-cache-").FullName;
        /// <summary>
        /// Always passes an empty stack trace, where Unity passes the real one.
        /// </summary>
        internal static void OnLog(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    // Reads <output>/Resources/<path>.* as a TextAsset; engine assets such as prefabs are not there.
    public static class Resources
    {
        /// <summary>
        /// Gives null for any T other than TextAsset or Object, where Unity loads assets of any
        /// type.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            var directory = Path.GetDirectoryName(Path.Combine(Application.dataPath, "Resources", path));
            var file = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }

    public class YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done at once, and allowSceneActivation is ignored; in Unity a scene load finishes
        /// over later frames.
        /// </summary>
        public bool isDone => true;
        public float progress => 1;
        public bool allowSceneActivation { get; set; } = true;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly Stopwatch m_Stopwatch = Stopwatch.StartNew();
        private readonly float m_Seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }

        public override bool keepWaiting => m_Stopwatch.Elapsed.TotalSeconds < m_Seconds;
    }

    // A yielded IEnumerator runs nested; anything else waits one frame. An exception is logged and stops the coroutine.
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> m_Routines = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            m_Routines.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        /// <summary>
        /// Yielding a Coroutine waits only one frame here, not until that coroutine ends as it does
        /// in Unity.
        /// </summary>
        internal bool MoveNext()
        {
            try
            {
                while (m_Routines.Count > 0)
                {
                    var routine = m_Routines.Peek();
                    if (!routine.MoveNext())
                        m_Routines.Pop();
                    else if (routine.Current is IEnumerator nested)
                        m_Routines.Push(nested);
                    else
                        return true;
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            return false;
        }
    }

    public static class EngineLoop
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        public static void Step()
        {
            foreach (var coroutine in s_Running.ToList())
            {
                if (coroutine.Owner == null || !coroutine.MoveNext())
                    s_Running.Remove(coroutine);
            }
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 60)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!done() && stopwatch.Elapsed.TotalSeconds < timeoutSeconds)
            {
                Step();
                Thread.Sleep(1);
            }
            return done();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && SceneManager.s_Loaded.Contains(name);
        public bool IsValid() => isLoaded;
    }

    // Named scenes; engine scenes are not here, so a loaded scene starts empty.
    public static class SceneManager
    {
        internal static readonly HashSet<string> s_Loaded = new HashSet<string>();

        public static Scene GetSceneByName(string name) => new Scene { name = s_Loaded.Contains(name) ? name : null };

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                s_Loaded.Clear();
            s_Loaded.Add(sceneName);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            s_Loaded.Remove(scene.name);
            return new AsyncOperation();
        }

        /// <summary>
        /// Changes nothing beyond the check; Unity makes the scene the active one.
        /// </summary>
        public static bool SetActiveScene(Scene scene) => scene.isLoaded;
    }
}
