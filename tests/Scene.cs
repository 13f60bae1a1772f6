using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts from an empty scene with its own data folder.</summary>
    public abstract class Scene : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "beldevik-tests", Guid.NewGuid().ToString("N"));

        protected Scene()
        {
            Environment.SetEnvironmentVariable("STUDIO_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("HOME", DataPath); // the user's PlayerPrefs
            Host.Reset();
            PresetManager.LockPresets = false; // a static of the app: unlocked at each start, as in a new process
        }

        protected static void Frames(int count, float advanceSeconds = 0f)
        {
            for (int i = 0; i < count; i++) Host.Frame(advanceSeconds);
        }

        /// <summary>Sets a field of target, public or not, as the scene's inspector would.</summary>
        protected internal static void Set(object target, string field, object value)
        {
            var t = target.GetType();
            while (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) t = t.BaseType;
            t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>A scene object under parent (a root when null) with a RectTransform and the components; built inactive when active is
        /// false, so that its scene values go in before its Awake.</summary>
        protected static GameObject Child(Transform parent, string name, bool active, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            go.SetActive(active);
            return go;
        }

        /// <summary>How many exceptions the scripts log while run runs (the frames go on after one, as in Unity).</summary>
        protected static int Thrown(Action run)
        {
            int thrown = 0;
            Action<string, LogType> log = (m, t) => thrown += t == LogType.Exception ? 1 : 0;
            Debug.Logged += log;
            try
            {
                run();
            }
            finally
            {
                Debug.Logged -= log;
            }
            return thrown;
        }

        /// <summary>Frames until done (what the server and the thread pool answer comes in between), for at most 20 s.</summary>
        protected static void Until(Func<bool> done, float advanceSeconds = 0f)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                Host.Frame(advanceSeconds);
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>Frames until the catalogue is collected (offline unless a test starts the server) and the start-up preset list is loaded, so that
        /// their late answers don't fall into what a test measures.</summary>
        protected static void WaitForCatalogue() => Until(() => ExternalResourceProvider.Instance.IsReadyToLoad3dObects && !PresetManager.LockPresets);

        public void Dispose() => Host.Reset();
    }
}
