// Stand-in for UnityEngine's Application, Screen, Debug and Resources, UnityEngine.SceneManagement's
// SceneManager and the UnityEngine.Assertions namespace (Unity engine): paths of the running program, a
// 1920x1080 screen, the log on standard output, and scenes that are registered builders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The StreamingAssets folder copied beside the program.
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static bool isPlaying => true;
    }

    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class Resources
    {
        // This build has no Resources folders, so nothing is found under any path.
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }

    // Each message is one line on standard output (a message's own line breaks become " | ").
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string text = (message?.ToString() ?? "Null").Replace("\r\n", "\n").Replace("\n", " | ");
            Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("", message);

        public static void Log(object message, Object context) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarning(object message, Object context) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogError(object message, Object context) => Write("Error: ", message);

        public static void LogException(Exception exception) => LogException(exception, null);

        // The exception and where it was thrown.
        public static void LogException(Exception exception, Object context)
        {
            string where = exception.StackTrace?.Split('\n')[0].Trim() ?? "";
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (where.Length > 0 ? " " + where : ""));
        }

        // Draws in the editor's scene view only; a player draws nothing.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

        // The start registers what each scene holds: build creates its objects.
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        // Destroys the scene's objects (not DontDestroyOnLoad ones) and builds the named scene; asked during a
        // frame, it happens at the end of that frame.
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !s_Scenes.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.LoadScene(build);
        }
    }
}

namespace UnityEngine.Assertions
{
    // The game imports this namespace but calls nothing in it.
    public static class Assert
    {
    }
}
