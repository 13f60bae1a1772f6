using UnityEngine;
using VJO;

public class BackgroundCanvasManager : MonoBehaviour
{
    GameManager _g;

    CustomRenderTexture _renderTexture;
    private VJONode _vjoNode;

    // Start is called before the first frame update
    void Start()
    {
        _g = norsavio.Singleton<GameManager>.Instance;
        // Sizes to the parent camera once now; later changes come through the event.
        onCamera3DPropertiesChanged(GetComponentInParent<Camera>());
        _g.Camera3DPropertiesChanged += onCamera3DPropertiesChanged;

        _renderTexture = VJOHelper.CreateCustomRenderTexture(VJOHelper.RESX, VJOHelper.RESY, RenderTextureFormat.ARGB32);
        _vjoNode = norsavio.Singleton<VJOEngine>.Instance.GetRootNode(VJOEngineHelper.RootNodeNameBg);
        // Without a background root node the texture is still bound but nothing renders into it.
        if (_vjoNode != null)
        {
            _vjoNode.targetTexture = _renderTexture;
        }
        GetComponent<Renderer>().material.SetTexture("_Input", _renderTexture);
    }

    private void OnDestroy()
    {
        _g.Camera3DPropertiesChanged -= onCamera3DPropertiesChanged;
        _g = null;
        Destroy(_renderTexture);

    }

    private void onCamera3DPropertiesChanged(Camera cam)
    {
        // FOV = 2 arctan ( Y size /(2* distance)). However the scale is not 1 so 
        //based of the funstion tan through the screen and if the fov stays the same from what is see on the screen you make correction acording to the offset from the tand
        float distFromCam = Vector3.Distance(cam.transform.position, gameObject.transform.position);
        // Visible height at this distance, e.g. fieldOfView 60 at 10 units: 2 * tan(30°) * 10 ≈
        // 11.55.
        float vertOfScreen = 2.0f * Mathf.Tan(0.5f * cam.fieldOfView * Mathf.Deg2Rad) * distFromCam;
        // the _Input texture has a 1280 x 720 size
        float horiOfScreen = vertOfScreen * 1280.0f / 720.0f;
        // Height goes on local Z and both sizes are scaled by 0.1, which fills the view for a mesh
        // ten units across in its XZ plane.
        gameObject.transform.localScale = new Vector3(horiOfScreen * 0.1f, 1f, vertOfScreen * 0.1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (norsavio.Singleton<PresetManager>.Instance.SelectedPreset != null)
        {
            _vjoNode?.Update();
        }
    }
}
