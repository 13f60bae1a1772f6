using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace VJO {
  /// <summary>
  /// An intermediate 1280x720 ARGB32 pass owned by an effect; its inputs are re-rendered before it
  /// each frame.
  /// </summary>
  public class VJONodeFxBuffer : IDisposable {
    public string BufferName;
    public CustomRenderTexture OutputTexture;
    private readonly Material _mat;
    private List<CustomRenderTexture> _inputTextures = new();

    public VJONodeFxBuffer(string shaderName, string bufferName) {
      BufferName = bufferName;
      _mat = VJOHelper.CreateMaterialWithShader(shaderName);
      OutputTexture = VJOHelper.CreateCustomRenderTexture(VJOHelper.RESX, VJOHelper.RESY,
                                                          RenderTextureFormat
                                                            .ARGB32);
      OutputTexture.material = _mat;
    }

    public void SetInputTexture(
      string name,
      CustomRenderTexture texture
    ) {
      // A buffer that reads its own output needs double buffering so it reads last frame's result
      // while writing this one.
      // Its own output is not an input to update first: it renders once, in Update.
      if (texture == OutputTexture) {
        OutputTexture.doubleBuffered = true;
      } else {
        // Inputs are updated in the order added; an input shared by several buffers is updated
        // once per buffer per frame.
        _inputTextures.Add(texture);
      }
      _mat.SetTexture(name, texture);
    }

    private void applyParams(List<VJONodeParam> fxParams) {
      foreach (var componentFxParam in fxParams) {
        componentFxParam.Apply(_mat);
      }
    }

    /// <summary>
    /// Inputs are rendered first so this pass sees this frame's results.
    /// </summary>
    public void Update(List<VJONodeParam> fxParams) {
      foreach (var inputTexture in _inputTextures) {
        inputTexture.Update();
      }

      applyParams(fxParams);
      OutputTexture.Update();
    }

    public void Dispose() {
      UnityEngine.Object.Destroy(OutputTexture);
      UnityEngine.Object.Destroy(_mat);
      OutputTexture = null;
      GC.SuppressFinalize(this);
    }
  }
}
