/*
 * Tests the Bluetooth pose link: a phone connects, streams position and rotation packets,
 * calibrates the camera from held poses and disconnects, while the title bar, the SLAM texts and
 * the hints follow each state. Pose builds the console lines that inject packets, StartConnected
 * starts a Bluetooth-enabled app and waits for the link, and FramesUntil advances 0.05 s frames
 * until a condition holds. Results are read back from GameManager's SlamValues and calibration
 * fields and from objects under Canvas.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using belnevia;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SlamTests : Scene
    {
        /// <summary>
        /// The packet is a type byte 0, then seven 4-byte floats (position x, y, z, rotation x, y,
        /// z, w), then an optional 8-byte time stamp: 29 or 37 bytes, so 58 or 74 hex digits after
        /// 'ble '. BitConverter writes in the machine's byte order.
        /// </summary>
        static string Pose(Vector3 p, Quaternion q, long? timestamp = null)
        {
            var bytes = new byte[] { 0 }.Concat(new[] { p.x, p.y, p.z, q.x, q.y, q.z, q.w }.SelectMany(BitConverter.GetBytes));
            if (timestamp != null) bytes = bytes.Concat(BitConverter.GetBytes(timestamp.Value));
            return "ble " + Convert.ToHexString(bytes.ToArray());
        }

        static GameManager G => GameManager.Instance;

        /// <summary>
        /// Transform.Find reaches inactive children, which GameObject.Find skips; the calibration
        /// panel is read here after it has been hidden.
        /// </summary>
        static string Text(string path) => GameObject.Find("Canvas").transform.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>Starts the app of a build with Bluetooth on and runs frames until the phone is connected.</summary>
        static void StartConnected()
        {
            // Bluetooth is switched on only around the start-up call and cleared in finally, so it
            // does not carry over to later tests even if start-up throws.
            Environment.SetEnvironmentVariable("STUDIO_BLUETOOTH", "1");
            try
            {
                Startup.CreateRootObjects();
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUDIO_BLUETOOTH", null);
            }
            // At most 100 frames of 0.05 s, five seconds of app time, for the link to come up.
            for (int i = 0; i < 100 && !G.BleConnected; i++) Host.Frame(0.05f);
            Assert.True(G.BleConnected);
        }

        static void FramesUntil(Func<bool> done)
        {
            // At most 400 frames of 0.05 s, twenty seconds of app time; the assert then reports a
            // condition that never became true.
            for (int i = 0; i < 400 && !done(); i++) Host.Frame(0.05f);
            Assert.True(done());
        }

        [Fact]
        public void PhoneConnectsStreamsPosesAndDrops()
        {
            StartConnected();
            // The last bytes the peripheral received must decode to the greeting phrase.
            Assert.Equal(BLEConsts.FIRST_PHRASE, Encoding.UTF8.GetString(BluetoothLEHardwareInterface.PeripheralReceived.Last()));
            Assert.True(File.Exists(Path.Combine(DataPath, "BLELog.log")));

            var rotation = Quaternion.Euler(10, 20, 30);
            // The time stamp 5_000_000_000 is beyond the int range, which is why Pose takes a
            // long.
            ConsoleInput.Handle(Pose(new Vector3(0.1f, 0.2f, 0.3f), rotation, 5_000_000_000));
            Frames(1);
            Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), G.SlamValues.WorldPosition);
            Assert.Equal(rotation, G.SlamValues.WorldRotation);
            Assert.Equal(5_000_000_000, G.SlamValues.TimeStamp);

            // A pose without time stamp keeps the last one; another package type changes nothing.
            ConsoleInput.Handle(Pose(Vector3.one, rotation));
            // Substring(6) drops 'ble ' and the type byte '00', so the same pose is sent again
            // with type 01.
            ConsoleInput.Handle("ble 01" + Pose(Vector3.zero, rotation).Substring(6));
            Frames(1);
            Assert.Equal(Vector3.one, G.SlamValues.WorldPosition);
            Assert.Equal(5_000_000_000, G.SlamValues.TimeStamp);

            ConsoleInput.Handle("ble off");
            Frames(1);
            Assert.False(G.BleConnected);
        }

        [Fact]
        public void ThreeHeldPosesCalibrateTheCamera()
        {
            StartConnected();
            var camera = GameObject.Find("3D Camera").GetComponent<Camera>();
            // The exact sprite object the corner image must show once step 1 is done; Assert.Same
            // checks identity, not equality.
            var green = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            GameObject.Find("Canvas/SlamCalibration").GetComponent<SlamOverBluetoothCalibration>().GreenRectangle = green;

            // The phone sits still at the top left corner (the origin) from the start.
            var corner = Quaternion.Euler(0, 40, 0);
            FramesUntil(() => Text("SlamCalibration/Instructions").StartsWith("Step 2"));
            Assert.Same(green, GameObject.Find("Canvas/SlamCalibration/TopLeftCorner").GetComponent<Image>().overrideSprite);
            ConsoleInput.Handle(Pose(new Vector3(0.8f, -0.6f, 0), corner));
            FramesUntil(() => Text("SlamCalibration/Instructions").StartsWith("Step 3"));
            // The third pose lies 1 unit further along z at the halfway point of the origin and
            // the corner; after it calibration ends and BluetoothCalibration turns false.
            ConsoleInput.Handle(Pose(new Vector3(0.4f, -0.3f, 1f), corner));
            FramesUntil(() => !G.BluetoothCalibration);

            Assert.False(GameObject.Find("Canvas").transform.Find("SlamCalibration").gameObject.activeSelf);
            Assert.Equal(-1f, camera.transform.localPosition.z, 0.02f);
            Assert.InRange(camera.fieldOfView, 1f, 179f);
            var m = G.SlamCalibrationPosition;
            // The midpoint of the origin and the corner at (0.8, -0.6, 0) is (0.4, -0.3, 0), which
            // the calibration matrix maps to the world origin; the pose 1 unit further along z
            // maps to (0, 0, -1).
            Assert.True((m.MultiplyPoint3x4(new Vector3(0.4f, -0.3f, 0)) - Vector3.zero).magnitude < 0.02f);
            Assert.True((m.MultiplyPoint3x4(new Vector3(0.4f, -0.3f, 1f)) - new Vector3(0, 0, -1f)).magnitude < 0.02f);
            // The calibration rotation is the inverse of halfway between identity and the corner
            // rotation, within half a degree.
            Assert.True(Quaternion.Angle(Quaternion.Inverse(Quaternion.Slerp(Quaternion.identity, corner, 0.5f)), G.SlamCalibrationRotation) < 0.5f);
        }

        [Theory]
        [InlineData(0.005f, "Step 2")]
        [InlineData(0.02f, "Step 1")]
        public void AMoveBeyondOneCentimetreRestartsTheStillSecond(float move, string stepAfterASecond)
        {
            StartConnected();
            // Measuring began with the connecting frame: 30 samples make the average, then the still second starts.
            Frames(34, 0.05f);
            // A 0.005 move stays within the one-centimetre tolerance and the row reaches Step 2;
            // 0.02 exceeds it, restarts the still second, and Step 1 remains.
            ConsoleInput.Handle(Pose(new Vector3(move, 0, 0), Quaternion.identity));
            // 22 frames of 0.05 s make 1.1 s, just over the second a still phone needs.
            Frames(22, 0.05f);
            Assert.StartsWith(stepAfterASecond, Text("SlamCalibration/Instructions"));
        }

        [Fact]
        public void StatusFollowsConnectedCalibratingOnAndOff()
        {
            StartConnected();
            WaitForCatalogue();
            var hints = new GameObject("Hints").AddComponent<ShowInstructions>();
            hints.LeftInstructions = new GameObject("Left");
            hints.RightInstructions = new GameObject("Right");
            hints.DefaultInstructions = new GameObject("Default");
            new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(hints.DefaultInstructions.transform);
            PresetManager.Instance.SelectedPreset.MeltazaId = "loaded";
            ConsoleInput.Handle(Pose(new Vector3(1, 2, 3), Quaternion.identity));
            Frames(2);

            // Joins the title-bar text and icon colour, the on/off and position texts, and the
            // first line of the default hint, so each step compares all of them at once.
            string Status()
            {
                var btn = GameObject.Find("TitleBar/slam/btn");
                return btn.transform.Find("txt").GetComponent<TMP_Text>().text + " " + btn.transform.Find("icon").GetComponent<Image>().color
                    + " | " + GameObject.Find("SlamValues/OnOff").GetComponent<Text>().text + " " + GameObject.Find("SlamValues/Position").GetComponent<Text>().text
                    + " | " + hints.DefaultInstructions.GetComponentInChildren<TMP_Text>().text.Split('\n')[0];
            }

            Assert.Equal("3D cal " + Color.green + " | On Position : (1.00, 2.00, 3.00) | Follow the instructions to calibrate your Smartphone.", Status());
            // Ending calibration directly switches the state to ON while the position stays.
            G.BluetoothCalibration = false;
            Frames(1);
            Assert.Equal("3D ON " + Color.white + " | On Position : (1.00, 2.00, 3.00) | - Move your Smartphone to remote-3D-control the object.", Status());
            // ToggleSlam turns the link's control off while the phone stays connected.
            ConsoleInput.Handle("ToggleSlam");
            Frames(1);
            Assert.Equal("3D OFF " + Color.gray + " | On Position : (1.00, 2.00, 3.00) | - Press the '3D Mouse' button to activate interactive remote-3D-control.", Status());
            // Disconnecting shows 'No 3D' in red, reports Off and resets the position to zero.
            ConsoleInput.Handle("ble off");
            Frames(1);
            Assert.Equal("No 3D " + Color.red + " | Off Position : (0.00, 0.00, 0.00) | - Press the '3D Mouse' button to activate interactive remote-3D-control.", Status());
        }
    }
}
