// Stand-in for Unity's engine (UnityEngine): scenes (built by the host's part), Resources, Debug and Application.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame; an unknown name logs an error.
        public static void LoadScene(string sceneName)
        {
            if (!Loop.scenes.ContainsKey(sceneName))
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else Loop.pendingScene = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Loop.sceneName };
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Loop.resources.TryGetValue(path, out var o) && o ? o : null;

        public static T Load<T>(string path) where T : Object
        {
            Object o = Load(path);
            if (o is T t) return t;
            return o is GameObject go ? go.GetComponent<T>() : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        // No renderer: draws nothing.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        /// <summary>
        /// Prints a line and keeps running, unlike Unity, where Quit closes the built player.
        /// </summary>
        public static void Quit() => Console.WriteLine("Application.Quit");
        /// <summary>
        /// Only prints the URL, unlike Unity, which opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
    }
}
