/*
 * Drives the running program inside a test scene and checks what the engine, presets, UI and
 * output files end up showing. Most tests call start(), steer the program with ConsoleInput
 * commands or by setting root-node params directly, and advance with Frames before reading node
 * params, preset fields or components. The helpers find engine nodes by slash-separated path
 * identifiers. State is shared through singletons such as VJOEngine.Instance,
 * PresetManager.Instance and GameManager.Instance, through static VirtualCamera counters and
 * through PlayerPrefs. The UI tests build their object trees while inactive and wire private
 * fields with Set, so the components only run once everything is in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using VJO;
using VJO.UI;
using Xunit;

namespace Tests
{
    public class VjoTests : Scene
    {
        static VJONode node(string id) => VJOEngineHelper.GetNodeByIdentifier(id);
        /// <summary>
        /// Reads the switcher's index-identifier param as text: a node path whose tail names the
        /// live choice (for example ".../fire"), or "" when nothing is chosen.
        /// </summary>
        static string indexId(string id) => node(id).GetParam(VJONodeSwitcher.ParamNameIndexIdentifier).GetValueAsString();
        /// <summary>
        /// Casts the "_Level" param to VJONodeParamFloat, so it only works on nodes whose level is
        /// a float param.
        /// </summary>
        static float level(string id) => ((VJONodeParamFloat)node(id).GetParam("_Level")).Value;

        /// <summary>Starts the program and lets the start-up list load and the start fades end.</summary>
        static void start()
        {
            Startup.CreateRootObjects();
            // The catalogue has to be loaded before frames run, or the switchers would have no
            // nodes to pick from.
            WaitForCatalogue();
            Frames(3, 1f);
        }

        /// <summary>
        /// The key chord is space-separated, and the preset string lists SourceBg, Fx1Bg, Fx2Bg,
        /// Source3d, Fx13d and Fx23d in that order. For example, "LeftShift F8" sets Source3d to 7
        /// while SourceBg keeps its default of 1.
        /// </summary>
        [Theory]
        [InlineData("F3", "bg/source-switcher", "/melsatorlogo", "2 0 0 0 0 0")]
        [InlineData("LeftShift F8", "3d/source-switcher", "/video", "1 0 0 7 0 0")]
        [InlineData("Alpha0", "bg/fx-switcher-1", "/fire", "1 9 0 0 0 0")]
        [InlineData("RightShift RightAlt Alpha2", "3d/fx-switcher-2", "/edges", "1 0 0 0 0 1")]
        public void KeysSwitchTheChosenLayerAndSlotAndTheSelectedPresetFollows(string keys, string switcher, string chosen, string preset)
        {
            start();
            ConsoleInput.Handle(keys);
            Frames(2, 1f);
            Assert.EndsWith(chosen, indexId(switcher));
            // p is read once, so the check after Escape only passes if Escape resets the fields of
            // this same preset object back to "1 0 0 0 0 0".
            var p = PresetManager.Instance.SelectedPreset;
            Assert.Equal(preset, $"{p.SourceBg} {p.Fx1Bg} {p.Fx2Bg} {p.Source3d} {p.Fx13d} {p.Fx23d}");

            ConsoleInput.Handle("Escape");
            Frames(2, 1f);
            Assert.Equal("1 0 0 0 0 0", $"{p.SourceBg} {p.Fx1Bg} {p.Fx2Bg} {p.Source3d} {p.Fx13d} {p.Fx23d}");
        }

        [Fact]
        public void SwitchersCrossfadeOverTheTransitionTimeAndEndOnTheChosenNode()
        {
            start();
            // Root-node params take the element index as a string, and the switchers below pick
            // them up on the next frame.
            var bg = VJOEngine.Instance.GetRootNode("bg");
            bg.SetParam("source", "3");
            bg.SetParam("fx1", "4");
            Frames(1);
            // A 0.25 step leaves both fades partway, which is why the levels are only checked to
            // lie between 0.1 and 0.9.
            Frames(1, 0.25f);
            // Start faded to side b; the new source fades in on side a, the new effect in fx2 over fx1.
            Assert.InRange(level("bg/source-switcher/mixer"), 0.1f, 0.9f);
            Assert.InRange(level("bg/fx-switcher-1/fx2"), 0.1f, 0.9f);
            // The two effect slots crossfade together, so their levels add up to 1, checked to
            // three decimal places.
            Assert.Equal(1f, level("bg/fx-switcher-1/fx1") + level("bg/fx-switcher-1/fx2"), 3);

            // Another 0.5 finishes the fade: the mixer rests at 0 on side a, side b's live source
            // is released, and fx2 drops to 0 with the effect settled in fx1.
            Frames(1, 0.5f);
            Assert.Equal(0f, level("bg/source-switcher/mixer"));
            Assert.Equal("bleepyblocks", ((VJONodeMultiSource)node("bg/source-switcher/a")).LiveSource.Name);
            Assert.Null(((VJONodeMultiSource)node("bg/source-switcher/b")).LiveSource);
            Assert.Equal(4, ((VJONodeMultiFx)node("bg/fx-switcher-1/fx1")).SelectedEffect);
            Assert.Equal(0f, level("bg/fx-switcher-1/fx2"));

            // Chosen back during the next fade: applied once it ends.
            bg.SetParam("source", "2");
            bg.SetParam("fx1", "5");
            Frames(1);
            // These re-choose the values that are already live while the fade towards source 2 and
            // effect 5 is still running.
            bg.SetParam("source", "3");
            bg.SetParam("fx1", "4");
            Frames(3, 1f);
            Assert.EndsWith("/bleepyblocks", indexId("bg/source-switcher"));
            Assert.Equal(4, ((VJONodeMultiFx)node("bg/fx-switcher-1/fx1")).SelectedEffect);

            // An effect chosen again after an instant switch away fades in.
            bg.SetParam("fx1", "-5");
            Frames(1);
            bg.SetParam("fx1", "4");
            Frames(3, 1f);
            Assert.Equal(4, ((VJONodeMultiFx)node("bg/fx-switcher-1/fx1")).SelectedEffect);
            // A source past the last one shows none.
            bg.SetParam("source", "99");
            // Thrown must report 0 while the frames run with a source index past the end.
            Assert.Equal(0, Thrown(() => Frames(3, 1f)));
            Assert.Equal("", indexId("bg/source-switcher"));
        }

        [Fact]
        public void WithoutVideosTheVideoSourceShowsNothingAndTheEngineReleasesItsTexturesWhenDestroyed()
        {
            var videos = Path.Combine(Application.streamingAssetsPath, "Videos");
            // The folder is moved aside and not deleted, so the finally block can always put the
            // videos back for later tests, even if an assertion fails.
            Directory.Move(videos, videos + ".off");
            try
            {
                start();
                ConsoleInput.Handle("F8");
                Assert.Equal(0, Thrown(() => Frames(3, 1f)));
            }
            finally
            {
                Directory.Move(videos + ".off", videos);
            }
            // The texture is captured before the engine is destroyed so its release can be
            // observed afterwards.
            var mixed = node("bg/source-switcher/a").targetTexture;
            UnityEngine.Object.Destroy(VJOEngine.Instance.gameObject);
            Frames(2);
            // Unity's overloaded == reports destroyed objects as null, whereas Assert.Null would
            // still see the live C# reference.
            Assert.True(mixed == null);
        }

        [Fact]
        public void NodeListsShowEachSwitchersElementsAndHighlightTheSelectedOne()
        {
            start();
            var prefabs = new GameObject("prefabs");
            // An inactive parent keeps the element template from running as a live object.
            prefabs.SetActive(false);
            var element = Child(prefabs.transform, "NodeElement", true, typeof(NodeElementUi));
            var panel = new GameObject("VJO", typeof(RectTransform));
            panel.SetActive(false);
            new GameObject("VJOUI").AddComponent<VJOEngineUI>().VJO = panel;
            var ids = (VJOEngineHelper.VJONodeIdentifiers[])Enum.GetValues(typeof(VJOEngineHelper.VJONodeIdentifiers));
            // Builds one list per enum value, in declaration order, and each list is given its
            // identifier and element template before the UI is enabled.
            var lists = ids.Select(id => Child(panel.transform, id.ToString(), true, typeof(VjoNodeListUi)).GetComponent<VjoNodeListUi>()).ToArray();
            for (int i = 0; i < ids.Length; i++)
            {
                lists[i].NodeIdentifier = ids[i];
                lists[i].NodeElement = element;
            }
            Frames(1);
            ConsoleInput.Handle("EnableVJOUI 1");
            Frames(2);

            // Shows "*" for the highlighted element and the first letter of the name for every
            // other element.
            string shown(VjoNodeListUi list) => string.Join(",", list.GetComponentsInChildren<NodeElementUi>().Select(e => e.IsHilighted ? "*" : e.NodeElement.Name[0].ToString()));
            // A highlight's position equals the preset value. The bg source list starts on index
            // 1, matching the default SourceBg of 1, and each of the other lists starts on index
            // 0.
            Assert.Equal(new[] { "c,*,m,b,w,f,3,v,p", "*,e,g,r,f,s,c,m,w,f,c,a,d,w", "*,e,g,r,f,s,c,m,w,f,c,a,d,w",
                "*,w,m,b,w,f,3,v,p", "*,e,g,r,f,s,c,m,w,f,c,a,d,w", "*,e,g,r,f,s,c,m,w,f,c,a,d,w" }, lists.Select(shown));

            // A click selects the element on its layer; the highlight follows the switcher.
            lists[3].GetComponentsInChildren<SkinButtonWithDecor>()[6].onClick.Invoke();
            Frames(2, 1f);
            Assert.Equal("c,w,m,b,w,f,*,v,p", shown(lists[3]));
            Assert.Equal(6, PresetManager.Instance.SelectedPreset.Source3d);
        }

        [Fact]
        public void CameraDialogListsTheInputCamerasStoresTheChoiceAndSendsTheColourValues()
        {
            start();
            var go = new GameObject("CameraDialog", typeof(RectTransform));
            go.SetActive(false);
            var dialog = go.AddComponent<CameraDialog>();
            var cameras = Child(go.transform, "cameras", true, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            // Changing the dropdown value invokes this listener, so each value assignment below
            // goes through SelectCamera_UI.
            cameras.onValueChanged.AddListener(_ => dialog.SelectCamera_UI());
            Set(dialog, "_cameraDropdown", cameras);
            foreach (var name in new[] { "Brightness", "Contrast", "Saturation", "Hue" })
            {
                var s = Child(go.transform, name, true, typeof(SliderWithInput)).GetComponent<SliderWithInput>();
                // The slider listener is what passes a slider change on through SliderWithInput,
                // as the later brightness check relies on.
                Child(s.transform, "slider", true, typeof(Slider)).GetComponent<Slider>().onValueChanged.AddListener(s.UpdateInputOnSliderValueChange_UI);
                Child(s.transform, "input", true, typeof(TMP_InputField));
                Set(s, "_topLabel", Child(s.transform, "label", true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Set(dialog, "_camera" + name + "Slider", s);
            }
            Set(dialog, "_webCamImage", Child(go.transform, "webcam", true, typeof(RawImage)).GetComponent<RawImage>());
            Set(dialog, "_outImage", Child(go.transform, "out", true, typeof(RawImage)).GetComponent<RawImage>());
            // The dialog is activated only after all fields are set, so its start-up code finds
            // them wired.
            go.SetActive(true);
            Frames(1);

            var webcam = VJOEngine.Instance.WebcamControl;
            // Option 0 is the "EMPTY" entry, and the cameras follow it.
            Assert.Equal(new[] { "EMPTY", "Stand-in camera" }, cameras.options.Select(o => o.text));
            Assert.Equal(1920, webcam.GetWebcamTexture().width);
            cameras.value = 1;
            // The stored choice is the option index minus one: option 1 stores 0 and option 0
            // stores -1. The store happens at once, with no frame in between.
            Assert.Equal(0, PlayerPrefs.GetInt("selected_camera"));
            cameras.value = 0;
            Frames(2);
            // Choosing "EMPTY" leaves the webcam control with no texture.
            Assert.Null(webcam.GetWebcamTexture());
            Assert.Equal(-1, PlayerPrefs.GetInt("selected_camera"));
            cameras.value = 1;
            Frames(3);
            Assert.True(((WebCamTexture)webcam.GetWebcamTexture()).isPlaying);

            go.transform.Find("Brightness/slider").GetComponent<Slider>().value = 0.25f;
            // The slider value reaches the webcam node's "_Brightness" param, which is read back
            // as the string "0.25".
            Assert.Equal("0.25", VJOEngine.Instance.WebcamNode.GetParam("_Brightness").GetValueAsString());
            var preview = go.transform.Find("webcam").GetComponent<RawImage>().texture;
            // Apply clears the preview texture and carries the colour value over to the webcam
            // node under the 3d source switcher.
            dialog.Apply();
            Frames(2);
            Assert.True(preview == null);
            Assert.Equal("0.25", node("3d/source-switcher/b/webcam").GetParam("_Brightness").GetValueAsString());
        }

        [Fact]
        public void VideoSourcePlaysTheFirstVideoInALoopWhileSelected()
        {
            start();
            ConsoleInput.Handle("F8");
            Frames(2, 1f);
            // The components are captured once, so the check after F1 inspects these same players.
            var players = VJOEngine.Instance.GetComponents<VideoPlayer>();
            // Exactly one player may be playing after F8 selects the video source.
            var playing = Assert.Single(players, p => p.isPlaying);
            Assert.Equal(Application.streamingAssetsPath + "/Videos/loop.mp4", playing.url);
            Assert.True(playing.isLooping);
            Assert.NotNull(playing.targetTexture);

            ConsoleInput.Handle("F1");
            Frames(3, 1f);
            // Switching away must both stop playback and detach the target texture.
            Assert.DoesNotContain(players, p => p.isPlaying || p.targetTexture != null);
        }

        [Fact]
        public void ScreenshotAndRecordingWriteJpgsOfThe3DCamera()
        {
            start();
            ConsoleInput.Handle("S");
            Frames(1);
            var shot = Assert.Single(Directory.GetFiles(Path.Combine(DataPath, "beldevik-screenshots"), "screenshot_*.jpg"));
            // The 2x2 size is only a starting size: LoadImage resizes the texture to the decoded
            // JPG.
            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(shot)));
            Assert.Equal(1280, image.width);

            ConsoleInput.Handle("R");
            Frames(4);
            // Expects exactly one recording directory. Sorting by name length before name keeps
            // "frame_10.jpg" after "frame_9.jpg".
            var frames = Directory.GetFiles(Directory.GetDirectories(Path.Combine(DataPath, "beldevik-videos")).Single())
                .Select(Path.GetFileName).OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            Assert.Equal(4, frames.Length);
            // Four frames give four files, named frame_0 to frame_3 with no gaps.
            Assert.Equal(Enumerable.Range(0, frames.Length).Select(i => $"frame_{i}.jpg"), frames);
            ConsoleInput.Handle("R");
            Frames(1);
            Assert.False(VJOEngine.Instance.RecordingVideo);
        }

        [Fact]
        public void StreamOutToggleShowsAndSwitchesTheVirtualCamera()
        {
            start();
            var camera = GameObject.Find("3D Camera").GetComponent<Camera>();
            // FrameCount is static, so the test compares differences from a baseline instead of
            // absolute values.
            int sent = VirtualCamera.FrameCount;
            Frames(2);
            Assert.Equal(sent + 2, VirtualCamera.FrameCount);
            Assert.Same(camera.targetTexture, VirtualCamera.LastFrame);

            // The toggle object is built only after streaming is switched off, so its starting
            // state has to read off.
            ConsoleInput.Handle("EnableStreamingToVirtualCamera 0");
            var go = new GameObject("StreamOut", typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<SkinToggle>();
            var toggle = Child(go.transform, "toggle", true, typeof(Toggle)).GetComponent<Toggle>();
            Child(go.transform, "label", true, typeof(TextMeshProUGUI));
            go.AddComponent<StreamToBeldevikControl>();
            go.SetActive(true);
            sent = VirtualCamera.FrameCount;
            Frames(2);
            Assert.Equal(sent, VirtualCamera.FrameCount);
            Assert.False(toggle.isOn);

            ConsoleInput.Handle("click StreamOut/toggle");
            Frames(2);
            Assert.True(GameManager.Instance.IsVirtualCameraEnabled);
            // Once the toggle is clicked, each of the two frames sends one frame again.
            Assert.Equal(sent + 2, VirtualCamera.FrameCount);
        }

        [Fact]
        public void ABuildWithoutVirtualCameraSendsNoFrames()
        {
            Startup.CreateRootObjects();
            // The release config is changed before any frame runs, and start() is skipped, so no
            // catalogue wait happens.
            Set(GameObject.Find("App").GetComponent<ReleaseConfig>(), "_enableVirtualCamera", false);
            int sent = VirtualCamera.FrameCount;
            Frames(2);
            // The game manager still reports the virtual camera as enabled, yet no frames are
            // sent, so the release config gates sending separately from this flag.
            Assert.True(GameManager.Instance.IsVirtualCameraEnabled);
            Assert.Equal(sent, VirtualCamera.FrameCount);
        }

        [Fact]
        public void ForegroundEffectMasksTheWebcamThroughTheSegmentationModel()
        {
            start();
            ConsoleInput.Handle("Alpha9");
            Frames(3, 1f);
            // Alpha9 selects the foreground effect in bg fx slot 1, and its output is a
            // CustomRenderTexture whose material holds the inputs.
            var mat = ((CustomRenderTexture)node("bg/fx-switcher-1/fx1/webcamfg").targetTexture).material;
            var mask = (RenderTexture)mat.GetTexture(Shader.PropertyToID("_TexMask"));
            // The mask is the segmentation output at 256 by 144, a smaller size than the 1920-wide
            // webcam texture.
            Assert.Equal((256, 144), (mask.width, mask.height));
            Assert.Same(VJOEngine.Instance.WebcamControl.GetWebcamTexture(), mat.GetTexture(Shader.PropertyToID("_Tex1")));
        }
    }
}
