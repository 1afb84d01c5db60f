/*
 * Stand-in for Unity's platform services: Time (a frame is 1/60 s), a seedable Random, Debug
 * (to standard error), Input's mouse button 0 (set by the host's tap), an Android player
 * (Application, Screen and Display of 1242 by 2208 with a full safe area, internet reachable
 * unless the host turns it off), Handheld's activity indicator, OpenURL and ScreenCapture, which
 * print what they would do or write a blank PNG under persistentDataPath.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => World.FrameTime;

        public static float realtimeSinceStartup => World.Now;
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble is always below 1, so maxInclusive itself is never returned, while
            // Unity's float Range can return either end.
            return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
            World.Errors.Add(message?.ToString());
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            World.Errors.Add(exception.ToString());
        }
    }

    public static class Input
    {
        internal static bool down, up;

        /// <summary>
        /// Buttons other than 0 always read false here, while Unity reports the right and middle
        /// buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isEditor => false;

        public static NetworkReachability internetReachability => reachability;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "persistent" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width => 1242;

        public static int height => 2208;

        public static Rect safeArea => new Rect(0f, 0f, width, height);

        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// The width and height are ignored, so Screen.width and Screen.height stay 1242 by 2208,
        /// while Unity changes the resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            fullScreen = fullscreen;
        }
    }

    public sealed class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public int systemWidth => Screen.width;

        public int systemHeight => Screen.height;
    }

    public enum AndroidActivityIndicatorStyle
    {
        Large = 0,
        Small = 2
    }

    public static class Handheld
    {
        internal static bool indicatorOn;
        private static AndroidActivityIndicatorStyle style;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
            Handheld.style = style;
        }

        public static void StartActivityIndicator()
        {
            if (indicatorOn) return;
            indicatorOn = true;
            Console.WriteLine("[Handheld] activity indicator on (" + style + ")");
        }

        public static void StopActivityIndicator()
        {
            if (!indicatorOn) return;
            indicatorOn = false;
            Console.WriteLine("[Handheld] activity indicator off");
        }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var screen = new Texture2D(Screen.width, Screen.height);
            screen.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, false);
            File.WriteAllBytes(path, screen.EncodeToPNG());
            Console.WriteLine("[ScreenCapture] " + path);
        }
    }

    public sealed class Camera : Behaviour
    {
        private static Camera mainCamera;

        public float orthographicSize { get; set; } = 5f;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                // Creates a camera on first use and keeps it, while Unity returns the first
                // enabled camera tagged MainCamera, or null when there is none.
                if (mainCamera == null) mainCamera = new GameObject("Main Camera", null).AddComponent<Camera>();
                return mainCamera;
            }
        }
    }
}
