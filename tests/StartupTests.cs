/*
 * Covers start-up: the version taken from STUDIO_VERSION and the first-start flag, the window size
 * and frame rate set by ReleaseConfig, the startup dialog, and the preset list loaded once the
 * catalogue has arrived. Config creates the objects ReleaseConfig looks up by name, adds the
 * component while its object is inactive so wire can set fields before the component runs, then
 * activates it and runs one frame.
 */
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartupTests : Scene
    {
        /// <summary>The scene's ReleaseConfig with its inspector values, beside the objects it finds by name.</summary>
        static void Config(Action<ReleaseConfig> wire)
        {
            new GameObject("TitleBar");
            new GameObject("PropertyPanels");
            var app = new GameObject("Config");
            app.SetActive(false);
            wire(app.AddComponent<ReleaseConfig>());
            app.SetActive(true);
            Frames(1);
        }

        [Fact]
        public void StartTakesTheVersionAndRecognisesAFirstStartThroughVersionJson()
        {
            // The variable is cleared in finally so other tests do not start with this version.
            Environment.SetEnvironmentVariable("STUDIO_VERSION", "2.5.7");
            try
            {
                Startup.CreateRootObjects();
                Frames(1);
                Assert.Equal("2.5.7", GameManager.Version.ToString());
                Assert.Equal("2.5.7", PlayerPrefs.GetString("version_of_last_startup"));
                // IsFirstStart is true on its first read only; the next read returns false.
                Assert.True(GameManager.Instance.IsFirstStart);
                Assert.False(GameManager.Instance.IsFirstStart);
                // version.json holding the older 2.4.9 makes the flag true again, so the file's
                // version is compared with the running 2.5.7.
                File.WriteAllText(Path.Combine(DataPath, "version.json"), "{\"ver_major\":2,\"ver_minor\":4,\"ver_build\":9}");
                Assert.True(GameManager.Instance.IsFirstStart);
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUDIO_VERSION", null);
            }
        }

        /// <summary>
        /// Rows: 0x0 keeps the 1280x720 window, 800x600 is taken as given, and a height of 300
        /// below 360 gives 1680x945 instead of the configured size.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 1280, 720)]
        [InlineData(800, 600, 800, 600)]
        [InlineData(800, 300, 1680, 945)]
        public void TheWindowTakesTheConfiguredSizeOrFallsBackUnder640x360(int width, int height, int expectedWidth, int expectedHeight)
        {
            // Resets the window first so every row starts from the same 1280x720.
            Screen.SetResolution(1280, 720, false);
            Config(c => Set(c, "_windowResolution", new Vector2(width, height)));
            Assert.Equal((expectedWidth, expectedHeight), (Screen.width, Screen.height));
        }

        [Fact]
        public void TheConfiguredFpsSetsTheFrameRate()
        {
            Config(c => Set(c, "_fps", 30));
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Theory]
        [InlineData("1.0.0", 1, true, true)]
        [InlineData("1.0.0", 0, true, false)]
        [InlineData("0.9.0", 0, true, true)]
        [InlineData("1.0.0", 1, false, false)]
        public void TheStartupDialogShowsWhenWantedOrOnANewVersion(string lastVersion, int wanted, bool hasDialog, bool shown)
        {
            // Rows: wanted 1 shows the dialog; wanted 0 shows it only when the stored 0.9.0
            // differs from 1.0.0; without a prefab nothing shows. The stored version becomes 1.0.0
            // in every row.
            PlayerPrefs.SetString("version_of_last_startup", lastVersion);
            PlayerPrefs.SetInt("show_startup_dialog", wanted);
            var dialog = new GameObject("dialog");
            Config(c => Set(c, "_startupDialog", hasDialog ? dialog : null));
            Assert.Equal(shown, GameObject.Find("dialog(Clone)") != null);
            Assert.Equal("1.0.0", PlayerPrefs.GetString("version_of_last_startup"));
        }

        [Fact]
        public void ANamedPresetListLoadsFromResourcesOnceObjectsCanLoad()
        {
            // The Player's scene names "Default"; presets stay locked until the catalogue is collected.
            Startup.CreateRootObjects();
            // While presets are locked the insert is refused, so the count stays at the single
            // start-up preset.
            ConsoleInput.Handle("InsertPreset -1");
            Assert.Equal(1, PresetManager.Instance.NumPresets);
            WaitForCatalogue();
            Frames(1);
            Assert.False(PresetManager.LockPresets);
            // Once unlocked the named list from Resources brings the count to 2, and its second
            // preset carries Fx1Bg 3.
            Assert.Equal(2, PresetManager.Instance.NumPresets);
            Assert.Equal(3, PresetManager.Instance.PresetAt(1).Fx1Bg);
        }
    }
}
