using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace IxveTor.Tests
{
    /// <summary>
    /// Points the user's AppData (XDG_CONFIG_HOME on Linux) at a new temporary folder before any
    /// test runs, so StorageManager never touches the real one.
    /// </summary>
    internal static class TempAppData
    {
        public static string Folder { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "IxveTor.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }
    }
}
