// Stand-in for Unity's device-side APIs (Input, Touch, SystemInfo, Caching, AndroidJavaClass, RuntimePlatform): no input device,
// no asset-bundle cache and no Java VM here; SystemInfo reports this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    // Numbered as in Unity.
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>No pointer or touch screen: the mouse rests at the origin and no finger is down.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool multiTouchEnabled { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    /// <summary>Unity's cache of downloaded asset bundles: nothing is downloaded into it here, so it is always empty.</summary>
    public static class Caching
    {
        public static long spaceOccupied { get { return 0L; } }

        public static bool CleanCache() { return true; }
    }

    /// <summary>A Java class of the Android player; there is no Java VM here, so static calls only log.</summary>
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass " + className + "." + methodName + ": no Java VM, call skipped");
        }
    }
}
