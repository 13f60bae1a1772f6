using UnityEngine;
using VJO;
using norsavio;

/// <summary>
/// Apply value of special-fx shader graph to a leaf model
/// </summary>
public class ApplyShaderGraphParams : MonoBehaviour
{
	Renderer[] _renderers;
    GameManager _g;
    ShaderGraphFx _s;
    float _lastDissolveLevel;
    float _lastMorphMaterial;
    /// <summary>
    /// Static, so every instance shares the last texture created; each Start replaces it and destroys the one before.
    /// </summary>
    static CustomRenderTexture _renderTexture;
    VJONode _vjoNode; 

    // Start is called before the first frame update
    void Start()
    {
        _g = GameManager.Instance;
        _s = ShaderGraphFx.Instance;
        Destroy(_renderTexture);
        _renderTexture = VJOHelper.CreateCustomRenderTexture(VJOHelper.RESX, VJOHelper.RESY, RenderTextureFormat.ARGB32);
        _vjoNode = VJOEngine.Instance.GetRootNode(VJOEngineHelper.RootNodeName3d);
        if (_vjoNode != null)
        {
            _vjoNode.targetTexture = _renderTexture;
        }
        UpdateRenderers();
    }

	void OnDestroy()
	{
		_g = null;
		_s = null;
		Destroy(_renderTexture);
	}

	// Update is called once per frame
	void Update()
	{
		if (PresetManager.Instance.SelectedPreset != null)
		{
			_vjoNode?.Update();
			updateLiveTexture();
			updateSpecialFx(false);
		}
    }

    public void UpdateRenderers()
    {
        _renderers = GetComponentsInChildren<Renderer>();
        updateLiveTexture();
        updateSpecialFx(true);
    }

    public void ClearRenderers()
    {
        _renderers = null;
    }

    private void updateLiveTexture()
    {
        if (transform.childCount == 0) return;
        if (_renderers != null && _renderers.Length > 0)
        {
            // Only the first renderer receives the live texture.
            _renderers[0].material.SetTexture("_LiveMap", _renderTexture);
        }
    }

    private void updateSpecialFx(bool forceUpdate)
	{
		if (transform.childCount == 0) return;
		// Material floats are pushed only when the fx levels change or on a forced refresh after
		// the renderers are re-collected.
		if (forceUpdate || _lastDissolveLevel != _s.DissolveLevel || _lastMorphMaterial != _s.MorphMaterialLevel)
		{
			if (_renderers != null)
			{
				foreach (var renderer in _renderers)
				{
					if (renderer != null)
					{
						// Renderer.material creates a per-renderer material instance, so other
						// users of the shared material are unaffected.
						var material = renderer.material;
						material.SetFloat("_Dissolve", _s.DissolveLevel);
						material.SetFloat("_MaterialMorph", _s.MorphMaterialLevel);
					}
				}
				_lastDissolveLevel = _s.DissolveLevel;
				_lastMorphMaterial = _s.MorphMaterialLevel;
			}
		}
	}
}
