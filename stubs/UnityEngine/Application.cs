// Stand-in for Unity's Application: data folder from the host; reachable, since the services it guards are stand-ins; no browser.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        public static string dataPath => Engine.ResourcesPath ?? AppContext.BaseDirectory;
        public static string version => "1.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        // Not Unity API: the last URL the game asked to open (nothing is opened).
        public static string OpenedURL { get; internal set; }

        public static void OpenURL(string url)
        {
            OpenedURL = url;
        }

        public static void Quit() => Engine.Quit();
    }
}
