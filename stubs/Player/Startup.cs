// Stand-in for the Unity player: the scene's root objects, as the app's scene would hold them.
using belnevia;
using belnevia.SlamClient;
using Meltaza;
using norsavio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VJO;

namespace Player
{
    public static class Startup
    {
        /// <summary>
        /// Creates the root objects the scripts expect at start (singletons and objects found by name),
        /// all in place before the first Awake runs, as when a scene loads.
        /// </summary>
        public static void CreateRootObjects()
        {
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            foreach (var name in new[] { "3D", "Cube", "BELDEVIK(Clone)", "TitleBar", "PropertyPanels" })
            {
                add(scene, name, typeof(RectTransform));
            }
            var camera = add(scene, "3D Camera", typeof(Camera), typeof(BeldevikCamera));
            camera.transform.localPosition = new Vector3(0, 0, -0.5f); // the project's default distance (RenderingOutParams)
            // The VJO layers are drawn by the background canvas (under the 3D camera) and the 3D object's holder.
            add(scene, "BackgroundCanvas", typeof(MeshRenderer), typeof(BackgroundCanvasManager)).transform.SetParent(camera.transform);
            add(scene, "ObjectReflectionProbe", typeof(ReflectionProbe));
            add(scene, "3D View", typeof(CaptureMouseMovements));
            // The engine comes first (the project's script order), with the network assets the scene assigns: blank stand-ins.
            var app = add(scene, "App", typeof(VJOEngine), typeof(KeyboardManager), typeof(GameManager), typeof(PresetManager),
                typeof(RenderingOutParams), typeof(NotificationCenter), typeof(ShaderGraphFx),
                typeof(ExternalResourceProvider), typeof(RedownloadTrigger), typeof(BLELog),
                typeof(TimeLimitControl), typeof(SubscriptionsConfig), typeof(ReleaseConfig), typeof(VJOInitialiser),
                typeof(VJO.ScreenCapture), typeof(ThreeDObjectController), typeof(ApplyShaderGraphParams), typeof(PingNetwork),
                typeof(MeshvalleySubscript), typeof(SlamOverBluetooth));
            var barracuda = ScriptableObject.CreateInstance<BarracudaResourceSet>();
            barracuda.model = ScriptableObject.CreateInstance<Unity.Barracuda.NNModel>();
            barracuda.preprocess = new ComputeShader();
            barracuda.postprocess = new ComputeShader();
            app.GetComponent<VJOEngine>().BarracudaResourceSet = barracuda;
            // ReleaseConfig's Bluetooth switch is a scene value: STUDIO_BLUETOOTH=1 runs a build that has it on.
            if (System.Environment.GetEnvironmentVariable("STUDIO_BLUETOOTH") == "1")
                JsonUtility.FromJsonOverwrite("{\"_enableBluetooth\":true}", app.GetComponent<ReleaseConfig>());
            // SubscriptionsConfig's limits are scene values too: the Player runs the limited build (daily minutes, presets).
            JsonUtility.FromJsonOverwrite("{\"_activeTimeLimit\":true,\"_activePresetLimit\":true}", app.GetComponent<SubscriptionsConfig>());
            // ReleaseConfig's start-up preset list, read from Resources/Presets.
            JsonUtility.FromJsonOverwrite("{\"_loadPresetList\":\"Default\"}", app.GetComponent<ReleaseConfig>());
            // The phone's calibration panel (shown while calibrating) with its corner marks, the title bar's 3D status and the pose text.
            // The canvas holds the update check, whose dialogs open on it.
            var calibration = add(add(scene, "Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(UpdateManager)), "SlamCalibration",
                typeof(RectTransform), typeof(SlamOverBluetoothCalibration), typeof(PanelEnabler));
            add(calibration, "Instructions", typeof(RectTransform), typeof(TextMeshProUGUI));
            add(calibration, "TopLeftCorner", typeof(RectTransform), typeof(Image));
            add(calibration, "BottomRightCorner", typeof(RectTransform), typeof(Image));
            var slamButton = add(add(scene.transform.Find("TitleBar").gameObject, "slam", typeof(RectTransform), typeof(UISlamStatus)), "btn", typeof(RectTransform));
            add(slamButton, "icon", typeof(RectTransform), typeof(Image));
            add(slamButton, "txt", typeof(RectTransform), typeof(TextMeshProUGUI));
            var networkButton = add(add(scene.transform.Find("TitleBar").gameObject, "network", typeof(RectTransform), typeof(UINetworkStatus)), "btn", typeof(RectTransform));
            add(networkButton, "icon", typeof(RectTransform), typeof(Image));
            add(networkButton, "txt", typeof(RectTransform), typeof(TextMeshProUGUI));
            var slamValues = add(scene, "SlamValues", typeof(RectTransform), typeof(ShowSlamValuesAsText)).GetComponent<ShowSlamValuesAsText>();
            slamValues.OnOffInfo = add(slamValues.gameObject, "OnOff", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            slamValues.PositionText = add(slamValues.gameObject, "Position", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            slamValues.RotationText = add(slamValues.gameObject, "Rotation", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            slamValues.TimestampText = add(slamValues.gameObject, "Timestamp", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            // The account test panel (AuthPurchaseTest) as the scene wires it: its log, the signed-in account's purchasable options,
            // the payment button and details, and the checkout button. Dialogs colour their texts from the theme the scene assigns
            // (a blank stand-in).
            var account = add(scene, "AuthPurchaseTest", typeof(RectTransform));
            var log = add(account, "Log", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LogWindow)).GetComponent<LogWindow>();
            wire(log, "_logText", log.GetComponent<TextMeshProUGUI>());
            wire(log, "_verticalScrollbar", add(log.gameObject, "Scrollbar", typeof(RectTransform), typeof(Scrollbar)).GetComponent<Scrollbar>());
            var purchases = account.AddComponent<AuthPurchaseTest>();
            wire(purchases, "_logWindow", log);
            wire(purchases, "_purchasablesDropdown", add(account, "Purchasables", typeof(RectTransform), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>());
            wire(purchases, "_makePayment", add(account, "MakePayment", typeof(RectTransform), typeof(Button)).GetComponent<Button>());
            wire(purchases, "_paymentDetails", add(account, "PaymentDetails", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            add(account, "Checkout", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(purchases.UI_UserCheckoutClicked);
            // GameManager's colour themes (ChangeColorTheme cycles through them): the default, also the current one, and a light one.
            var light = ScriptableObject.CreateInstance<AppColorsSettings>();
            light.SettingsName = "Light";
            light.TextNormal = light.TextHeader = new Color(0.1f, 0.1f, 0.1f, 1f);
            var block = ColorBlock.defaultColorBlock;
            block.normalColor = new Color(0.85f, 0.85f, 0.85f, 1f);
            light.button = light.toggle = light.presetbutton = light.menubuttonBg = block;
            block.normalColor = new Color(0.2f, 0.2f, 0.2f, 1f);
            light.menubuttonFg = block;
            var g = app.GetComponent<GameManager>();
            g.colorSettings = new[] { ScriptableObject.CreateInstance<AppColorsSettings>(), light };
            g.ColorSettings = g.colorSettings[0];
            scene.SetActive(true);
            foreach (Transform root in scene.transform)
            {
                root.SetParent(null);
            }
            Object.DestroyImmediate(scene);
            // The scene's lighting (LightController) reads the 3D camera at start, before a calibration hands in its FOV and distance.
            _ = RenderingOutParams.Instance.Camera3D;
        }

        private static void wire(Component component, string field, Object value)
        {
            component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);
        }

        private static GameObject add(GameObject scene, string name, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(scene.transform);
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }
    }
}
