// Stand-in for Unity's UnityEngine.SystemInfo and SystemLanguage: a plain description of this machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Apart from operatingSystem, each value here is fixed rather than read from the machine
        /// as in Unity. For example, systemMemorySize is 4096 whatever memory is installed.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string processorType { get { return "CPU"; } }
        public static int processorFrequency { get { return 2000; } }
        public static int maxTextureSize { get { return 8192; } }
        public static bool supportsImageEffects { get { return true; } }
    }

    public enum DeviceType
    {
        Unknown = 0,
        Console = 2,
        Desktop = 3
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Korean = 23,
        Portuguese = 28,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
