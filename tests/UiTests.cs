using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using norsavio;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class UiTests : Scene
    {
        // The app's start.
        static GameManager Start()
        {
            Startup.CreateRootObjects();
            WaitForCatalogue();
            return GameManager.Instance;
        }

        // A scene object, built inactive so that its scene values are in place before its Awake.
        static GameObject Obj(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(60, 40);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        static GameObject On(GameObject go)
        {
            go.SetActive(true);
            return go;
        }

        // Sets scene values (inspector fields) on a component.
        static T Wire<T>(T c, params (string field, object value)[] values)
        {
            foreach (var (field, value) in values)
                Set(c, field, value);
            return c;
        }

        [Fact]
        public void ChangeColorThemeRecoloursEverySkinnedElement()
        {
            var g = Start();
            var bar = GameObject.Find("TitleBar").transform;
            var text = On(Obj(bar, "label", typeof(TextMeshProUGUI), typeof(SkinText))).GetComponent<TMP_Text>();
            var theme = On(Obj(bar, "theme", typeof(beldevikMenuButtonColorTheme)));
            var button = Obj(bar, "ok", typeof(Button), typeof(SkinButton));
            On(Obj(button.transform, "label", typeof(TextMeshProUGUI)));
            var toggle = On(Obj(bar, "toggle", typeof(Toggle), typeof(SkinToggle))).GetComponent<Toggle>();
            var item = On(Obj(bar, "item", typeof(ContextMenuItem))).GetComponent<ContextMenuItem>();
            On(button);
            Frames(1);
            Assert.Equal(g.colorSettings[0].button.normalColor, button.GetComponent<Button>().colors.normalColor);

            ConsoleInput.Handle("ChangeColorTheme");
            Frames(1);
            var decor = theme.GetComponentInChildren<SkinButtonWithDecor>();
            var light = g.colorSettings[1];
            Assert.Equal(light.SettingsName, decor.transform.Find("txt").GetComponent<TMP_Text>().text);
            Assert.Equal(new[] { light.menubuttonBg.normalColor, light.menubuttonFg.normalColor, light.button.normalColor, light.TextNormal, light.TextNormal, light.toggle.normalColor, light.presetbutton.normalColor },
                new[] { decor.colors.normalColor, decor.transform.Find("icon").GetComponent<Image>().color, button.GetComponent<Button>().colors.normalColor,
                button.GetComponentInChildren<TMP_Text>().color, text.color, toggle.colors.normalColor, item.colors.normalColor });
        }

        [Fact]
        public void TitleBarButtonSendsItsCommandsAndFollowsTheStateItShows()
        {
            var g = Start();
            var bar = GameObject.Find("TitleBar").transform;
            var panels = Obj(GameObject.Find("PropertyPanels").transform, "panels", typeof(PropertyPanels));
            var p = Enumerable.Range(0, 5).Select(i => Obj(panels.transform, "p" + i)).ToArray();
            var pp = panels.GetComponent<PropertyPanels>();
            (pp.PropertyPanel3D, pp.PropertyPanelFX, pp.PropertyPanelBgSrc, pp.PropertyPanelBgFx1, pp.PropertyPanelBgFx2) = (p[0], p[1], p[2], p[3], p[4]);
            var mirror = Obj(bar, "mirror", typeof(SkinToggle), typeof(FlipXControl));
            On(Obj(mirror.transform, "toggle", typeof(Toggle)));
            On(Obj(mirror.transform, "label", typeof(TextMeshProUGUI)));
            mirror.GetComponent<FlipXControl>().TypeFlipX = FlipXControl.FlipXType.ui;
            var go = Obj(bar, "bgsrc", typeof(PropertyPanelButton));
            var b = go.GetComponent<PropertyPanelButton>();
            b._panelTypes = new[] { GameManager.PropertyPanels.PropertyPanelBgSrc };
            (b.LeftClickCommand, b.LeftClickCommandValue1) = (Commands.PropertyPanel, "2");
            (b.ShiftLeftClickCommand, b.ShiftLeftClickCommandValue1) = (Commands.FlipXUI, "-1");
            b.RightClickPanel = Obj(bar, "menu");
            On(panels);
            On(mirror);
            On(go);
            Frames(1);
            var icon = go.transform.Find("btn/icon").GetComponent<Image>();

            ConsoleInput.Handle("click TitleBar/bgsrc/btn");
            Frames(1);
            Assert.Equal(2, g.PropertyPanel);
            Assert.Equal(new[] { false, false, true, false, false }, p.Select(x => x.activeSelf));
            Assert.Equal(g.ColorSettings.menubuttonFg.highlightedColor, icon.color);

            ConsoleInput.Handle("click TitleBar/bgsrc/btn shift");
            Assert.True(RenderingOutParams.Instance.FlipXUI);
            Assert.True(mirror.GetComponentInChildren<Toggle>().isOn);
            ConsoleInput.Handle("click TitleBar/mirror/toggle");
            Assert.False(RenderingOutParams.Instance.FlipXUI);

            ConsoleInput.Handle("click TitleBar/bgsrc/btn right");
            Frames(1);
            Assert.NotNull(go.transform.Find("menu(Clone)"));
            Assert.True(go.GetComponentInChildren<SkinButtonWithDecor>().VisualFreeze);
            ConsoleInput.Handle("click TitleBar/bgsrc/btn right");
            Frames(1);
            Assert.Null(go.transform.Find("menu(Clone)"));
        }

        [Fact]
        public void JsonMenuOpensSubmenusBindsPanelsRunsFunctionsAndWritesASnapshot()
        {
            Start();
            var logs = new List<string>();
            Debug.Logged += (m, t) => logs.Add(m);
            // The scene's menu prefabs: a top button, a submenu and its buttons.
            var prefabs = Obj(null, "prefabs").transform;
            var item = On(Obj(prefabs, "item", typeof(SubmenuButton))).GetComponent<SubmenuButton>();
            var sub = On(Obj(prefabs, "submenu", typeof(Submenu))).GetComponent<Submenu>();
            var top = On(Obj(prefabs, "top", typeof(MainMenuButton))).GetComponent<MainMenuButton>();
            foreach (var b in new MenuButton[] { item, top })
                (b.label, b.submenuPrefab) = (Obj(b.transform, "label", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>(), sub);
            item.submenuAvailable = Obj(item.transform, "more", typeof(Image)).GetComponent<Image>();
            Wire(top, ("iconImage", Obj(top.transform, "icon", typeof(Image)).GetComponent<Image>()));
            sub.prefab = item;
            var canvas = GameObject.Find("Canvas"); // the app's canvas, which menus open on
            On(Obj(canvas.transform, "MainMenu", typeof(MainMenu))).GetComponent<MainMenu>().PrefabMainMenuButton = top;
            On(canvas);
            Frames(2);

            var main = canvas.GetComponentInChildren<MainMenuButton>();
            Assert.Equal("Menu", main.label.text);
            ConsoleInput.Handle("click Canvas/MainMenu/Menu");
            main.OnPointerEnter(null);
            Frames(1);
            canvas.transform.Find("Menu/Save").GetComponent<SubmenuButton>().OnPointerEnter(null);
            Frames(1);
            ConsoleInput.Handle("click Canvas/Menu/Reset");
            var panel = canvas.GetComponentInChildren<SaveMenuPanel>();
            Assert.Equal("menu", panel.GetComponentInChildren<TMP_InputField>().text);
            ConsoleInput.Handle("type Canvas/SaveMenu(Clone)/fileName studio");
            ConsoleInput.Handle("click Canvas/SaveMenu(Clone)/Save");
            Assert.Contains("\"fileName\": \"studio\"", File.ReadAllText(Path.Combine(DataPath, "Snapshot_studio.json")));
            Assert.Contains("Beldevik :)", logs);
            Assert.Contains("Do anything...", logs);
        }

        static ContextMenuButton ContextMenu(Transform parent, string name)
        {
            var menu = Obj(parent, name, typeof(Image), typeof(ContextMenuButton));
            var sample = Obj(menu.transform, "item", typeof(Image), typeof(ContextMenuItem)).GetComponent<ContextMenuItem>();
            Wire(sample, ("_text", On(Obj(sample.transform, "text", typeof(TextMeshProUGUI))).GetComponent<TextMeshProUGUI>()), ("_image", sample.GetComponent<Image>()));
            return Wire(On(menu).GetComponent<ContextMenuButton>(), ("ItemSample", sample));
        }

        [Fact]
        public void ContextMenuItemsRunTheirActionsAndAClickOutsideClosesIt()
        {
            Start();
            var go = Obj(null, "ContextMenu", typeof(CanvasGroup), typeof(AppContextMenu));
            var cm = go.GetComponent<AppContextMenu>();
            var cg = go.GetComponent<CanvasGroup>();
            var presetMenu = ContextMenu(go.transform, "preset");
            var galleryMenu = ContextMenu(go.transform, "gallery");
            Wire(cm, ("cg", cg), ("_presetContextMenu", presetMenu), ("_galleryContextMenu", galleryMenu));
            On(go);
            var customizer = Obj(null, "customizer");
            On(Obj(null, "listener", typeof(CustomizePresetListener))).GetComponent<CustomizePresetListener>().PresetCustomizerPanel = customizer;
            Frames(1);
            var left = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

            AppContextMenu.Instance.OpenPresetButtonContextMenu(PresetManager.Instance.PresetAt(0));
            Frames(2);
            Assert.Equal(1f, cg.alpha);
            var items = presetMenu.GetComponentsInChildren<ContextMenuItem>();
            Assert.Equal(new[] { "Customize Preset", "Duplicate Preset", "Remove Preset" }, items.Select(i => i.ItemName));
            items[0].OnPointerDown(left);
            Frames(1);
            Assert.Equal((true, 0f), (customizer.activeSelf, cg.alpha));
            Assert.Empty(presetMenu.GetComponentsInChildren<ContextMenuItem>());

            AppContextMenu.Instance.OpenGalleryButtonContextMenu("item-1");
            Frames(2);
            Assert.Equal(new[] { "Reload object", "Object info" }, galleryMenu.GetComponentsInChildren<ContextMenuItem>().Select(i => i.ItemName));
            cm.OnPointerDown(left);
            Frames(1);
            Assert.Equal(0f, cg.alpha);
            Assert.Empty(galleryMenu.GetComponentsInChildren<ContextMenuItem>());
        }

        [Fact]
        public void ToastsAndNotificationsShowAsBubblesAndAnUnreadBadge()
        {
            Start();
            var prefab = Obj(Obj(null, "prefabs").transform, "bubble", typeof(NotificationBubble));
            Wire(prefab.GetComponent<NotificationBubble>(), ("messageText", Obj(prefab.transform, "text", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>()));
            var panel = Obj(null, "Notifications", typeof(NotificationsPanel));
            var list = On(Obj(panel.transform, "list"));
            panel.GetComponent<NotificationsPanel>().bubblePrefab = On(prefab).GetComponent<NotificationBubble>();
            On(Wire(panel.GetComponent<NotificationsPanel>(), ("NotificationList", list)).gameObject);
            var bell = Obj(GameObject.Find("TitleBar").transform, "notifications", typeof(beldevikMenuButtonNotifications));
            var count = Obj(bell.transform, "count");
            var label = Obj(count.transform, "label", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            On(Wire(bell.GetComponent<beldevikMenuButtonNotifications>(), ("Notificationscount", count), ("countLabel", label)).gameObject);
            Frames(1);
            Assert.False(count.activeSelf);

            // The subscription allows three presets, the start-up list holds two: a fourth shows the toast for 8 seconds.
            ConsoleInput.Handle("InsertPreset 1");
            ConsoleInput.Handle("InsertPreset 2");
            NotificationCenter.Instance.AddNewNotification("Sample notification");
            Frames(1);
            Assert.Equal((true, "2"), (count.activeSelf, label.text));
            var bubbles = list.GetComponentsInChildren<NotificationBubble>();
            Assert.StartsWith("Number of preset limit exceeds", bubbles[0]._notification.Message);
            bubbles[1].RemoveNotification_UI();
            Frames(1);
            Assert.Equal("1", label.text);
            Frames(2, 8f);
            Assert.False(count.activeSelf);
            Assert.Empty(list.GetComponentsInChildren<NotificationBubble>());
        }

        [Fact]
        public void SmallWidgetsDoWhatTheirSummariesSay()
        {
            Start();
            var ui = Obj(null, "Settings").transform;
            var search = On(Obj(ui, "search", typeof(TMP_InputField), typeof(InputFieldTrigger))).GetComponent<TMP_InputField>();
            var logo = Obj(ui, "logo");
            Wire(On(Obj(ui, "logoButton", typeof(Image), typeof(ButtonTogglePressed))).GetComponent<ButtonTogglePressed>(), ("_toggleGameObject", logo));
            var resend = Obj(ui, "resend", typeof(Button), typeof(InactiveButtonTimer));
            var caption = On(Obj(resend.transform, "caption", typeof(TextMeshProUGUI))).GetComponent<TMP_Text>();
            caption.text = "Resend";
            On(resend);
            var slider = Obj(ui, "brightness", typeof(SliderWithInput));
            On(Obj(slider.transform, "slider", typeof(Slider)));
            On(Obj(slider.transform, "input", typeof(TMP_InputField)));
            On(slider);
            On(Obj(ui, "close", typeof(CloseAppButton)));
            On(ui.gameObject);
            Frames(1);

            ConsoleInput.Handle("click Settings/logoButton");
            Assert.True(logo.activeSelf);
            search.onSelect.Invoke("");
            Assert.True(KeyboardManager.Instance.IgnoreKeyboardInput);
            search.onDeselect.Invoke("");
            Assert.False(KeyboardManager.Instance.IgnoreKeyboardInput);

            var s = slider.GetComponent<SliderWithInput>();
            float seen = -1;
            s.OnValueChanged += v => seen = v;
            s.UpdateSliderValueOnInputChange_UI("0.25");
            s.UpdateSliderValueOnInputChange_UI("dim");
            Assert.Equal((0.25f, 0.25f), (s.GetValue(), seen));

            resend.GetComponent<InactiveButtonTimer>().StartTimeCounter();
            Frames(1, 5f);
            Assert.Equal(("15", false), (caption.text, resend.GetComponent<Button>().interactable));
            Frames(1, 15f);
            Assert.Equal(("Resend", true), (caption.text, resend.GetComponent<Button>().interactable));

            ConsoleInput.Handle("click Settings/close");
            Assert.True(Host.QuitRequested);
        }
    }
}
