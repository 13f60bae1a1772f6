using TMPro;
using UnityEngine;

public class TestFont : MonoBehaviour
{
    TMP_Text Text;

    // Start is called before the first frame update
    void Start()
    {
        Text = GetComponent<TMP_Text>();

        createFont();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Builds a font asset at runtime from the first OS font path; an empty path list throws here.
    /// </summary>
    private void createFont()
    {
        string[] paths = Font.GetPathsToOSFonts();
        int fontIdx = 0;
        TMP_FontAsset fontAsset = TMP_FontAsset.CreateFontAsset(new Font(paths[fontIdx]));

        Text.font = fontAsset;

    }
}
