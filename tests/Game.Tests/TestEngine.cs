using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Points the engine stand-in at fresh temporary folders for PlayerPrefs and Resources.</summary>
    public static class TestEngine
    {
        public static string Fresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Resources"));
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.Combine(dir, "data");
            EngineHost.ResourcesPath = Path.Combine(dir, "Resources");
            return dir;
        }

        /// <summary>Writes a table into Resources in the game's data-file form.</summary>
        public static void WriteTable(string inName, string inJson)
        {
            File.WriteAllText(Path.Combine(EngineHost.ResourcesPath, inName + ".txt"), buhoCryptography.ObjectToBinary(inJson));
        }
    }
}
