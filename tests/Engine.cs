// Test helpers: each test runs the engine stand-in on fresh folders and resets it afterwards.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class EngineScope : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "apptests", Guid.NewGuid().ToString("N"));

        public EngineScope()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.Combine(Dir, "persistent");
            EngineHost.TemporaryCachePath = Path.Combine(Dir, "temp");
        }

        /// <summary>Runs frames until the condition holds; false after the given game seconds.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10, int realMsPerFrame = 1)
        {
            for (float t = 0; t < seconds; t += EngineHost.FrameTime)
            {
                if (condition()) return true;
                EngineHost.Step();
                if (realMsPerFrame > 0) System.Threading.Thread.Sleep(realMsPerFrame);
            }
            return condition();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
