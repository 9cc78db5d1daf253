using System;
using System.IO;
using System.Reflection;
using Coffee.Common;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards the cache's files: what one run saves, the next run reads back, from the ".b" copy
    /// when the main file is damaged. Uses Cache&lt;int, string&gt;, which the shop never uses, and
    /// the data directory as it is.
    /// </summary>
    public class CacheTests
    {
        // The loaded dictionary is a static of the closed type; dropping it stands in for a restart.
        static void Restart()
        {
            typeof(Cache<int, string>).GetField("Data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void SavedEntriesAreLoadedAfterARestartFromTheBackupWhenTheMainFileIsDamaged()
        {
            string file = Path.Combine(Shark.Common.GlobalSettings.DataDirectory, "cache", "System.String.System.Int32");
            Cache<int, string>.Clear();
            try
            {
                Cache<int, string>.Set(1, "espresso");
                Cache<int, string>.Set(2, "latte");
                Assert.True(Cache<int, string>.Save());
                Assert.True(File.Exists(file) && File.Exists(file + ".b"));

                Restart();
                Assert.Equal("latte", Cache<int, string>.Get(2));
                Assert.Equal(new[] { 1, 2 }, Cache<int, string>.Keys);

                File.WriteAllText(file, "not a cache");
                Restart();
                Assert.Equal("espresso", Cache<int, string>.Get(1));
            }
            finally
            {
                Cache<int, string>.Clear();
            }
        }
    }
}
