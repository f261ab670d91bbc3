using System;
using System.IO;
using ValneTix.Common;
using Xunit;

// The program's singletons (AppState, the Cyrano port, the preferences) are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaRen.Tests
{
    /// <summary>
    /// Points the program's data folder at a folder of the test run's own
    /// </summary>
    internal static class TestEnv
    {
        static TestEnv()
        {
            PathManager.AppDataPath = Path.Combine(Path.GetTempPath(), "DorsaRenTests-" + Guid.NewGuid().ToString("N"));
        }

        public static AppState NewAppState()
        {
            File.Delete(Path.Combine(PathManager.AppDataPath, "DorsaRen.xml"));
            return AppState.Load();
        }
    }
}
