using norsavio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu button that shows the name of the current color theme and updates it when the skin changes.
/// </summary>
public class beldevikMenuButtonColorTheme : beldevikMenuButton
{
    private SkinButtonWithDecor _btn;
    protected GameManager _gameManager;
    
    protected override void setupButton()
    {
        base.setupButton();

        _gameManager = Singleton<GameManager>.Instance;

        _btn = GetComponentInChildren<SkinButtonWithDecor>();
        _btn.SetText(_gameManager.ColorSettings.SettingsName);

        // Subscribed once in Awake and removed on destroy, so the label follows the skin across
        // disables.
        _gameManager.SkinChanged += onSkinChanged;
    }

    private void OnDestroy()
    {
        _gameManager.SkinChanged -= onSkinChanged;
    }
    
    protected void onSkinChanged(AppColorsSettings value)
    {
        _btn.SetText(value.SettingsName);
    }
}
