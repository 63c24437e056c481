/*
 * Checks the Russian plural form picked by DeclensionGenerator and the registry values written by
 * LaunchAndLoad.SaveConfig.
 */
using Microsoft.Win32;
using Xunit;

namespace GarviNor.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void PlayersGetTheRussianPluralForm()
        {
            var generator = new DeclensionGenerator();
            // Numbers ending in 1 (but not 11) take the first form, 2 to 4 (but not 12 to 14) the
            // second, and all others, including 0 and 111, the third.
            var expected = new[]
            {
                (0, " ИГРОКОВ"), (1, " ИГРОК"), (2, " ИГРОКА"), (4, " ИГРОКА"), (5, " ИГРОКОВ"), (11, " ИГРОКОВ"),
                (12, " ИГРОКОВ"), (14, " ИГРОКОВ"), (21, " ИГРОК"), (22, " ИГРОКА"), (25, " ИГРОКОВ"), (111, " ИГРОКОВ")
            };
            // Pairing each number with its form makes a failing assertion show which number went
            // wrong.
            foreach (var (number, form) in expected)
                Assert.Equal((number, form), (number, generator.Generate(number, " ИГРОК", " ИГРОКА", " ИГРОКОВ")));
        }

        [Fact]
        public void SaveConfigStoresWhatLoadConfigReads()
        {
            var config = new LaunchAndLoad { nickname = "Tester_Nick", gamepath = "/games/gta sa" };
            config.SaveConfig();
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\RDSGTA"))
                {
                    Assert.Equal("Tester_Nick", key.GetValue("nname"));
                    Assert.Equal("/games/gta sa", key.GetValue("gtasa"));
                }
            }
            finally
            {
                // Runs even when an assertion fails, and false keeps it from throwing if the key
                // is absent.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\RDSGTA", false);
            }
        }
    }
}
