/*
 * Drives the started app through service paths served by the catalogue server fixture: the update
 * offer and download, a download that is aborted or fails its hash check, the daily time limit,
 * and the network ping with the catalogue falling back to its cache. The constructor routes
 * outgoing hosts to the fixture through STUDIO_HOST_MAP, and xUnit builds the class anew for each
 * test, so every test starts with that mapping. The tests advance frames with Until and
 * Host.Frame, then read results from named scene objects, PlayerPrefs and event handlers they
 * attach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using belnevia;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Updates, the daily time limit and the network status, against the server stand-in.</summary>
    public class ServicesTests : Scene, IClassFixture<CatalogueServer>
    {
        /// <summary>
        /// The address handed to DownloadUpdate in the abort and hash theory; its file name is the
        /// one the first test checks is absent from /tmp.
        /// </summary>
        const string Package = "https://dl.updates.example/beldevik-ar/beldevik-ar-1.1.0.pkg";
        /// <summary>
        /// IClassFixture gives every test in the class the same server instance, so its Url is the
        /// same value in every test here.
        /// </summary>
        readonly CatalogueServer _server;

        public ServicesTests(CatalogueServer server)
        {
            _server = server;
            // The '*=' entry pairs any host with the fixture's URL; the ping test later puts a
            // host-specific entry in front of it.
            Environment.SetEnvironmentVariable("STUDIO_HOST_MAP", "*=" + _server.Url);
        }

        /// <summary>
        /// The null-conditional call returns null instead of throwing when nothing sits at the
        /// path, so polling lambdas can ask for a dialog that has not appeared yet.
        /// </summary>
        static T Find<T>(string path) where T : Component => GameObject.Find(path)?.GetComponent<T>();

        [Fact]
        public void NewerVersionIsOfferedDownloadedWithProgressAndRefusedWithoutTheMacSignatureCheck()
        {
            Startup.CreateRootObjects();
            // The update dialog only exists once the start-up check against the fixture has
            // answered, hence the wait before clicking Yes.
            Until(() => GameObject.Find("Canvas/UpdateDialog(Clone)") != null);
            Host.Frame();
            ConsoleInput.Handle("click Canvas/UpdateDialog(Clone)/Yes");
            var progress = new List<float>();
            Until(() =>
            {
                // Samples the progress slider on every polling step while the download dialog
                // exists, until the inform dialog replaces it.
                if (Find<Slider>("Canvas/DownloadingDialog(Clone)/Progress") is Slider bar) progress.Add(bar.value);
                return GameObject.Find("Canvas/InformDialog(Clone)") != null;
            });
            // A value strictly between 0 and 1 proves progress was reported partway through, not
            // only at the start and the end.
            Assert.Contains(progress, v => v > 0 && v < 1);
            // pkgutil is a macOS program: here the signature check cannot run and the package is refused.
            Assert.Equal("Error", Find<TMP_Text>("Canvas/InformDialog(Clone)/Header").text);
            // The message is compared character for character, including the space before the line
            // break and the ' : ' spacing, so any change to that text breaks this test.
            Assert.Equal("Could not update beldevik. \nReason : Could not save file", Find<TMP_Text>("Canvas/InformDialog(Clone)/Message").text);
            Assert.False(File.Exists("/tmp/beldevik-ar-1.1.0.pkg"));
        }

        [Theory]
        [InlineData(true, "Aborted by user.")]
        [InlineData(false, "Downloaded file has wrong hash")]
        public void DownloadAbortedOrWithAnotherHashLeavesNoPackage(bool abort, string message)
        {
            // Instantiated straight from Resources with no Canvas parent, which is why the paths
            // below begin with 'DownloadingDialog(Clone)'.
            var dialog = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/DownloadingDialog"));
            var results = new List<(bool, string)>();
            var download = dialog.GetComponent<DownloadUpdate>();
            // Every report is collected, so a second callback would make the one-element
            // comparison below fail.
            download.HasDownloaded += (ok, why) => results.Add((ok, why));
            // The target file lies under DataPath; the last assertion checks that nothing is left
            // there in either row.
            string path = Path.Combine(DataPath, "update.pkg");
            download.StartDownload(new BeldevikVersion(1, 1, 0) { url = Package, hash = new string('0', 64) }, path);
            if (abort)
            {
                // Waiting for a nonzero progress value makes the abort land while data is
                // arriving, not before the request has started.
                Until(() => Find<Slider>("DownloadingDialog(Clone)/Progress").value > 0);
                ConsoleInput.Handle("click DownloadingDialog(Clone)/Abort");
            }
            // Unity objects compare equal to null once destroyed, so the wait ends only when the
            // callback has fired and the dialog has removed itself.
            Until(() => results.Count > 0 && dialog == null);
            // Exactly one failure report carrying the row's message: 'Aborted by user.' with its
            // full stop, or the hash message without one.
            Assert.Equal(new[] { (false, message) }, results);
            Assert.False(File.Exists(path));
        }

        /// <summary>The app (a build with SubscriptionsConfig's limits on), after minutes already used today.</summary>
        static void StartLimited(int usedMinutes, DateTime day)
        {
            // Both keys are written before CreateRootObjects, so the values are in PlayerPrefs
            // before the app starts; the date uses the yyyy-MM-dd form.
            PlayerPrefs.SetInt("Today_elapsed_time", usedMinutes);
            PlayerPrefs.SetString("Today_timecontrol_date", day.ToString("yyyy-MM-dd"));
            Startup.CreateRootObjects();
            Host.Frame();
        }

        [Fact]
        public void DailyLimitWarnsThenOpensTheDialogAndQuits()
        {
            // 23 of the 30 allowed minutes are already used, leaving 7.
            StartLimited(23, DateTime.Now.Date);
            // The limited build's values: a 30-minute daily limit and at most 3 presets.
            Assert.Equal((30f, 3), (TimeLimitControl.Instance.TimeLimit, PresetManager.Instance.MaximumPresetLimit));
            var warnings = new List<int>();
            TimeLimitControl.Instance.CloseToLimitWarn.AddListener(warnings.Add);
            // Each pass runs one 60-second frame, so from 23 minutes about seven passes reach the
            // limit; the stored count must stay below 30 until the dialog opens.
            while (GameObject.Find("App/TimeoverDialog(Clone)") == null)
            {
                Assert.True(PlayerPrefs.GetInt("Today_elapsed_time") < 30);
                Host.Frame(60);
            }
            Assert.Equal(30, PlayerPrefs.GetInt("Today_elapsed_time"));
            // Exactly one close-to-limit warning fires on the way from 23 to 30 minutes, and it
            // carries 5.
            Assert.Equal(new[] { 5 }, warnings);
            Host.Frame(0.5f);
            // Half a second into the dialog the countdown still shows the full 60 seconds.
            Assert.Equal("60 s.", Find<TMP_Text>("App/TimeoverDialog(Clone)/Counter").text);
            // 59 more one-second frames bring the counter down to '01', written with two digits,
            // and the quit is still not requested.
            Frames(59, 1);
            Assert.Equal("01 s.", Find<TMP_Text>("App/TimeoverDialog(Clone)/Counter").text);
            Assert.False(Host.QuitRequested);
            Host.Frame(1);
            Assert.True(Host.QuitRequested);
            TimeLimitControl.Instance.SetToday(DateTime.Now.Date.AddDays(1)); // the next day's count starts at 0, stored with its date
            Assert.Equal(0, PlayerPrefs.GetInt("Today_elapsed_time"));
        }

        [Theory]
        [InlineData(-1, false)] // an earlier day's minutes are not today's
        [InlineData(1, true)]   // a clock set back keeps them too
        public void MinutesUsedCountForTheirDayOnly(int storedDay, bool over)
        {
            // storedDay moves the stored date away from today: -1 gives yesterday, 1 gives
            // tomorrow; 30 stored minutes equal the limit, so only the date decides the result.
            StartLimited(30, DateTime.Now.Date.AddDays(storedDay));
            Assert.Equal(over, TimeLimitControl.Instance.IsTimeOver());
        }

        [Fact]
        public void PingSetsTheNetworkFlagAndOfflineTheCatalogueKeepsToItsCache()
        {
            Startup.CreateRootObjects();
            var erp = ExternalResourceProvider.Instance;
            // Waits until the provider reports it can load objects before the host map is changed.
            Until(() => erp.IsReadyToLoad3dObects);
            // Joins the title bar's network text and icon colour so one string checks both.
            string status() => Find<TMP_Text>("TitleBar/network/btn/txt").text + " " + Find<Image>("TitleBar/network/btn/icon").color;
            var loaded = new List<(string, bool)>();
            erp.OnGetMeshAndMaterialDone += (id, ok) => loaded.Add((id, ok));

            // The ping host is sent to loopback port 1 while every other host still reaches the
            // fixture, and the test then expects the network flag to turn false.
            Environment.SetEnvironmentVariable("STUDIO_HOST_MAP", "api.ping-service.example=http://127.0.0.1:1;*=" + _server.Url);
            Until(() => !GameManager.Instance.NetworkConnectionIsAvailable, 1);
            Assert.Equal("No Network " + Color.red, status());
            // The server still answers, but an object not in the cache is not fetched.
            PresetManager.Instance.SelectedMeltazaId = "scene-cube";
            // Selecting an id starts a load; the handler records the id and whether the load
            // succeeded.
            Until(() => loaded.Count > 0);
            Assert.Equal(("scene-cube", false), loaded[0]);

            // Restoring the plain mapping lets the ping succeed again, and the status turns back
            // to white 'Network'.
            Environment.SetEnvironmentVariable("STUDIO_HOST_MAP", "*=" + _server.Url);
            Until(() => GameManager.Instance.NetworkConnectionIsAvailable, 1);
            Assert.Equal("Network " + Color.white, status());
        }
    }
}
