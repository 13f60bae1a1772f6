/*
 * Exercises UI components by building small object trees under the started app's Canvas and
 * TitleBar or under new roots, writing their inspector fields with Wire, then driving them through
 * console commands, direct pointer calls and frames. The tests cover the colour theme, the
 * title-bar panel button and mirror toggle, the main menu with its save snapshot, context menus,
 * notification bubbles with the unread badge, and several small widgets. Objects created inactive
 * are activated with On only after their fields are set, because a component on an inactive object
 * does not start until then.
 */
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
            // Tests build their UI only after the catalogue wait, so the app's managers already
            // exist when the new components start.
            WaitForCatalogue();
            return GameManager.Instance;
        }

        /// <summary>
        /// Returns the same object so activation can wrap a creation or a Wire call inline.
        /// </summary>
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
            var text = Child(bar, "label", true, typeof(TextMeshProUGUI), typeof(SkinText)).GetComponent<TMP_Text>();
            var theme = Child(bar, "theme", true, typeof(beldevikMenuButtonColorTheme));
            // The button stays inactive until its label child exists, so it has its label when it
            // starts.
            var button = Child(bar, "ok", false, typeof(Button), typeof(SkinButton));
            Child(button.transform, "label", true, typeof(TextMeshProUGUI));
            var toggle = Child(bar, "toggle", true, typeof(Toggle), typeof(SkinToggle)).GetComponent<Toggle>();
            var item = Child(bar, "item", true, typeof(ContextMenuItem)).GetComponent<ContextMenuItem>();
            On(button);
            Frames(1);
            // After one frame the button carries theme 0's normal colour.
            Assert.Equal(g.colorSettings[0].button.normalColor, button.GetComponent<Button>().colors.normalColor);

            // ChangeColorTheme moves to colorSettings[1]; the seven colours are compared as one
            // array so a mismatch shows which element missed.
            ConsoleInput.Handle("ChangeColorTheme");
            Frames(1);
            var decor = theme.GetComponentInChildren<SkinButtonWithDecor>();
            var light = g.colorSettings[1];
            // The theme button's decor shows the new theme's name in its txt child.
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
            var panels = Child(GameObject.Find("PropertyPanels").transform, "panels", false, typeof(PropertyPanels));
            // Five inactive panels p0 to p4 are assigned as 3D, FX, background source, background
            // FX1 and FX2, so index 2 is the background source panel.
            var p = Enumerable.Range(0, 5).Select(i => Child(panels.transform, "p" + i, false)).ToArray();
            var pp = panels.GetComponent<PropertyPanels>();
            (pp.PropertyPanel3D, pp.PropertyPanelFX, pp.PropertyPanelBgSrc, pp.PropertyPanelBgFx1, pp.PropertyPanelBgFx2) = (p[0], p[1], p[2], p[3], p[4]);
            var mirror = Child(bar, "mirror", false, typeof(SkinToggle), typeof(FlipXControl));
            Child(mirror.transform, "toggle", true, typeof(Toggle));
            Child(mirror.transform, "label", true, typeof(TextMeshProUGUI));
            mirror.GetComponent<FlipXControl>().TypeFlipX = FlipXControl.FlipXType.ui;
            var go = Child(bar, "bgsrc", false, typeof(PropertyPanelButton));
            var b = go.GetComponent<PropertyPanelButton>();
            // The button is tied to the background source panel; left click sends PropertyPanel
            // with 2, shift-click sends FlipXUI, right click opens the menu object.
            b._panelTypes = new[] { GameManager.PropertyPanels.PropertyPanelBgSrc };
            (b.LeftClickCommand, b.LeftClickCommandValue1) = (Commands.PropertyPanel, "2");
            (b.ShiftLeftClickCommand, b.ShiftLeftClickCommandValue1) = (Commands.FlipXUI, "-1");
            b.RightClickPanel = Child(bar, "menu", false);
            On(panels);
            On(mirror);
            On(go);
            Frames(1);
            var icon = go.transform.Find("btn/icon").GetComponent<Image>();

            ConsoleInput.Handle("click TitleBar/bgsrc/btn");
            Frames(1);
            Assert.Equal(2, g.PropertyPanel);
            // Only the panel at index 2 is active afterwards, and the icon takes the highlighted
            // foreground colour.
            Assert.Equal(new[] { false, false, true, false, false }, p.Select(x => x.activeSelf));
            Assert.Equal(g.ColorSettings.menubuttonFg.highlightedColor, icon.color);

            // The shift-click's FlipXUI command turns flipping on and the mirror toggle follows;
            // clicking the toggle turns it off again.
            ConsoleInput.Handle("click TitleBar/bgsrc/btn shift");
            Assert.True(RenderingOutParams.Instance.FlipXUI);
            Assert.True(mirror.GetComponentInChildren<Toggle>().isOn);
            ConsoleInput.Handle("click TitleBar/mirror/toggle");
            Assert.False(RenderingOutParams.Instance.FlipXUI);
            // A change while the toggle is hidden shows when it comes back.
            mirror.SetActive(false);
            ConsoleInput.Handle("FlipXUI 1");
            mirror.SetActive(true);
            Assert.True(mirror.GetComponentInChildren<Toggle>().isOn);

            // A right click instantiates the menu under the button and freezes the button's
            // visuals; a second right click removes the menu.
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
            // Collects every logged message so the menu functions' output can be checked at the
            // end.
            Debug.Logged += (m, t) => logs.Add(m);
            // The scene's menu prefabs: a top button, a submenu and its buttons.
            var prefabs = Child(null, "prefabs", false).transform;
            var item = Child(prefabs, "item", true, typeof(SubmenuButton)).GetComponent<SubmenuButton>();
            var sub = Child(prefabs, "submenu", true, typeof(Submenu)).GetComponent<Submenu>();
            var top = Child(prefabs, "top", true, typeof(MainMenuButton)).GetComponent<MainMenuButton>();
            foreach (var b in new MenuButton[] { item, top })
                (b.label, b.submenuPrefab) = (Child(b.transform, "label", false, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>(), sub);
            item.submenuAvailable = Child(item.transform, "more", false, typeof(Image)).GetComponent<Image>();
            Wire(top, ("iconImage", Child(top.transform, "icon", false, typeof(Image)).GetComponent<Image>()));
            // The submenu builds its entries from the same item prefab, so every nested entry is a
            // SubmenuButton.
            sub.prefab = item;
            var canvas = GameObject.Find("Canvas"); // the app's canvas, which menus open on
            // MainMenu builds its buttons from the top prefab once the canvas is active; the two
            // frames let it do so before the label is read.
            Child(canvas.transform, "MainMenu", true, typeof(MainMenu)).GetComponent<MainMenu>().PrefabMainMenuButton = top;
            On(canvas);
            Frames(2);

            var main = canvas.GetComponentInChildren<MainMenuButton>();
            Assert.Equal("Menu", main.label.text);
            // The click opens the menu; hovering the main button and then Save opens one submenu
            // level per frame, after which Reset can be clicked.
            ConsoleInput.Handle("click Canvas/MainMenu/Menu");
            main.OnPointerEnter(null);
            Frames(1);
            canvas.transform.Find("Menu/Save").GetComponent<SubmenuButton>().OnPointerEnter(null);
            Frames(1);
            // Clicking Reset opens the save panel, whose file-name field starts as 'menu'.
            ConsoleInput.Handle("click Canvas/Menu/Reset");
            var panel = canvas.GetComponentInChildren<SaveMenuPanel>();
            Assert.Equal("menu", panel.GetComponentInChildren<TMP_InputField>().text);
            // Typing 'studio' and saving writes Snapshot_studio.json under DataPath with the file
            // name stored inside.
            ConsoleInput.Handle("type Canvas/SaveMenu(Clone)/fileName studio");
            ConsoleInput.Handle("click Canvas/SaveMenu(Clone)/Save");
            Assert.Contains("\"fileName\": \"studio\"", File.ReadAllText(Path.Combine(DataPath, "Snapshot_studio.json")));
            // Both lines are logged by menu functions that ran during the clicks above.
            Assert.Contains("Beldevik :)", logs);
            Assert.Contains("Do anything...", logs);
        }

        static ContextMenuButton ContextMenu(Transform parent, string name)
        {
            // An inactive menu with one inactive item sample whose text and image are wired in;
            // the menu is activated only after ItemSample is set.
            var menu = Child(parent, name, false, typeof(Image), typeof(ContextMenuButton));
            var sample = Child(menu.transform, "item", false, typeof(Image), typeof(ContextMenuItem)).GetComponent<ContextMenuItem>();
            Wire(sample, ("_text", Child(sample.transform, "text", true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()), ("_image", sample.GetComponent<Image>()));
            return Wire(On(menu).GetComponent<ContextMenuButton>(), ("ItemSample", sample));
        }

        [Fact]
        public void ContextMenuItemsRunTheirActionsAndAClickOutsideClosesIt()
        {
            Start();
            var go = Child(null, "ContextMenu", false, typeof(CanvasGroup), typeof(AppContextMenu));
            var cm = go.GetComponent<AppContextMenu>();
            var cg = go.GetComponent<CanvasGroup>();
            var presetMenu = ContextMenu(go.transform, "preset");
            var galleryMenu = ContextMenu(go.transform, "gallery");
            // The app-wide menu gets its canvas group and both submenus; the group's alpha is what
            // shows or hides it.
            Wire(cm, ("cg", cg), ("_presetContextMenu", presetMenu), ("_galleryContextMenu", galleryMenu));
            On(go);
            var customizer = Child(null, "customizer", false);
            // The listener holds the customizer panel that 'Customize Preset' activates.
            Child(null, "listener", true, typeof(CustomizePresetListener)).GetComponent<CustomizePresetListener>().PresetCustomizerPanel = customizer;
            Frames(1);
            var left = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

            AppContextMenu.Instance.OpenPresetButtonContextMenu(PresetManager.Instance.PresetAt(0));
            Frames(2);
            // Two frames after opening, the group is fully visible and the preset menu lists its
            // three entries in a fixed order.
            Assert.Equal(1f, cg.alpha);
            var items = presetMenu.GetComponentsInChildren<ContextMenuItem>();
            Assert.Equal(new[] { "Customize Preset", "Duplicate Preset", "Remove Preset" }, items.Select(i => i.ItemName));
            // Pressing the first entry activates the customizer, hides the menu and removes its
            // items.
            items[0].OnPointerDown(left);
            Frames(1);
            Assert.Equal((true, 0f), (customizer.activeSelf, cg.alpha));
            Assert.Empty(presetMenu.GetComponentsInChildren<ContextMenuItem>());

            AppContextMenu.Instance.OpenGalleryButtonContextMenu("item-1");
            Frames(2);
            Assert.Equal(new[] { "Reload object", "Object info" }, galleryMenu.GetComponentsInChildren<ContextMenuItem>().Select(i => i.ItemName));
            // A press on the menu itself rather than on an item closes it the same way.
            cm.OnPointerDown(left);
            Frames(1);
            Assert.Equal(0f, cg.alpha);
            Assert.Empty(galleryMenu.GetComponentsInChildren<ContextMenuItem>());
        }

        [Fact]
        public void ToastsAndNotificationsShowAsBubblesAndAnUnreadBadge()
        {
            Start();
            var prefab = Child(Child(null, "prefabs", false).transform, "bubble", false, typeof(NotificationBubble));
            Wire(prefab.GetComponent<NotificationBubble>(), ("messageText", Child(prefab.transform, "text", false, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>()));
            var panel = Child(null, "Notifications", false, typeof(NotificationsPanel));
            var list = Child(panel.transform, "list", true);
            panel.GetComponent<NotificationsPanel>().bubblePrefab = On(prefab).GetComponent<NotificationBubble>();
            On(Wire(panel.GetComponent<NotificationsPanel>(), ("NotificationList", list)).gameObject);
            var bell = Child(GameObject.Find("TitleBar").transform, "notifications", false, typeof(beldevikMenuButtonNotifications));
            var count = Child(bell.transform, "count", false);
            var label = Child(count.transform, "label", false, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            On(Wire(bell.GetComponent<beldevikMenuButtonNotifications>(), ("Notificationscount", count), ("countLabel", label)).gameObject);
            Frames(1);
            // No badge shows before any notification exists.
            Assert.False(count.activeSelf);

            // The subscription allows three presets, the start-up list holds two: a fourth shows the toast for 8 seconds.
            ConsoleInput.Handle("InsertPreset 1");
            ConsoleInput.Handle("InsertPreset 2");
            // The toast from the fourth preset and this notification make two unread, which the
            // badge shows.
            NotificationCenter.Instance.AddNewNotification("Sample notification");
            Frames(1);
            Assert.Equal((true, "2"), (count.activeSelf, label.text));
            var bubbles = list.GetComponentsInChildren<NotificationBubble>();
            Assert.StartsWith("Number of preset limit exceeds", bubbles[0]._notification.Message);
            // Removing one bubble from the UI lowers the badge to 1.
            bubbles[1].RemoveNotification_UI();
            Frames(1);
            Assert.Equal("1", label.text);
            // Two 8-second frames outlast the toast's 8 seconds; afterwards no bubble remains and
            // the badge hides.
            Frames(2, 8f);
            Assert.False(count.activeSelf);
            Assert.Empty(list.GetComponentsInChildren<NotificationBubble>());
            // A destroyed bell no longer follows the notifications.
            UnityEngine.Object.Destroy(bell);
            Frames(1);
            NotificationCenter.Instance.AddNewNotification("After the bell went");
            // The new notification leaves the destroyed bell's badge hidden.
            Assert.False(count.activeSelf);
        }

        [Fact]
        public void SmallWidgetsDoWhatTheirSummariesSay()
        {
            Start();
            var ui = Child(null, "Settings", false).transform;
            var search = Child(ui, "search", true, typeof(TMP_InputField), typeof(InputFieldTrigger)).GetComponent<TMP_InputField>();
            var logo = Child(ui, "logo", false);
            Wire(Child(ui, "logoButton", true, typeof(Image), typeof(ButtonTogglePressed)).GetComponent<ButtonTogglePressed>(), ("_toggleGameObject", logo));
            var resend = Child(ui, "resend", false, typeof(Button), typeof(InactiveButtonTimer));
            var caption = Child(resend.transform, "caption", true, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            caption.text = "Resend";
            On(resend);
            var slider = Child(ui, "brightness", false, typeof(SliderWithInput));
            var bar = Child(slider.transform, "slider", true, typeof(Slider)).GetComponent<Slider>();
            Child(slider.transform, "input", true, typeof(TMP_InputField));
            On(slider);
            Child(ui, "close", true, typeof(CloseAppButton));
            On(ui.gameObject);
            Frames(1);

            ConsoleInput.Handle("click Settings/logoButton");
            // Clicking the logo button activates the logo it toggles.
            Assert.True(logo.activeSelf);
            // While the search field is selected the keyboard manager ignores keyboard input;
            // deselecting ends that.
            search.onSelect.Invoke("");
            Assert.True(KeyboardManager.Instance.IgnoreKeyboardInput);
            search.onDeselect.Invoke("");
            Assert.False(KeyboardManager.Instance.IgnoreKeyboardInput);

            var s = slider.GetComponent<SliderWithInput>();
            float seen = -1;
            s.OnValueChanged += v => seen = v;
            // A parseable text sets the value and raises OnValueChanged; 'dim' does not parse and
            // changes nothing, so both stay 0.25.
            s.UpdateSliderValueOnInputChange_UI("0.25");
            s.UpdateSliderValueOnInputChange_UI("dim");
            Assert.Equal((0.25f, 0.25f), (s.GetValue(), seen));
            // Set from code, as the scene wires the slider: no OnValueChanged.
            bar.onValueChanged.AddListener(s.UpdateInputOnSliderValueChange_UI);
            s.UpdateValue(0.5f);
            // UpdateValue moves the slider to 0.5 without raising OnValueChanged, so seen still
            // holds 0.25.
            Assert.Equal((0.5f, 0.25f), (s.GetValue(), seen));
            // A panel's slider takes its range before its value.
            var data = new PanelData("levels");
            data.SliderParams["slider"] = new SliderData { MinValue = 10, MaxValue = 20, CurrentValue = 15 };
            slider.AddComponent<MenuPanel>().BindData(data);
            // 15 lies inside 10 to 20; under a Slider's default 0 to 1 range it would have been
            // clamped to 1, so reading 15 shows the range came first.
            Assert.Equal(15f, bar.value);

            // Starting the counter disables the button and shows the seconds left: 5 s in the
            // caption reads 15, so the wait lasts 20 s, and 15 s more restore 'Resend' and
            // interactability.
            resend.GetComponent<InactiveButtonTimer>().StartTimeCounter();
            Frames(1, 5f);
            Assert.Equal(("15", false), (caption.text, resend.GetComponent<Button>().interactable));
            Frames(1, 15f);
            Assert.Equal(("Resend", true), (caption.text, resend.GetComponent<Button>().interactable));

            // The close button requests the app's quit.
            ConsoleInput.Handle("click Settings/close");
            Assert.True(Host.QuitRequested);
        }
    }
}
