using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FakturaMVVM.Tests
{
    /// <summary>
    /// Points the program's data folder (ApplicationData, which Mono takes from XDG_CONFIG_HOME)
    /// at a new folder of this test run before any store is touched.
    /// </summary>
    public static class TestData
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "FakturaMVVM.Tests", Guid.NewGuid().ToString("N"));

        static TestData()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        /// <summary>
        /// Call first in every test class's constructor.
        /// </summary>
        public static void Use()
        {
            if (!FakturaSettings.AppPath.StartsWith(Folder))
            {
                throw new InvalidOperationException("The data folder is not the test run's own: " + FakturaSettings.AppPath);
            }
        }
    }
}
