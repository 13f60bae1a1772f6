using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mirrors this object horizontally by negating its local X scale while the 3D flip setting is on.
/// </summary>
public class FlipX3D : MonoBehaviour
{
    private RenderingOutParams _rOut = null;

    private void Start()
    {
        _rOut = norsavio.Singleton<RenderingOutParams>.Instance;
        _rOut.FlipX3DChanged += onFlipXChanged;
        onFlipXChanged(_rOut.FlipX3D);
    }

    private void OnDestroy()
    {
        _rOut.FlipX3DChanged -= onFlipXChanged;
        _rOut = null;
    }

    private void onFlipXChanged(bool flipX)
    {
        bool flip = _rOut.FlipX3D;
        Vector3 scale = transform.localScale;
        // Set from the flag rather than toggled, so the on-screen state always matches it.
        scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;

    }
}
