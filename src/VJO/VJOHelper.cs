#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Collections.Generic;
using UnityEngine.Video;
using UnityEngine;
namespace VJO
{
    public class VJOHelper
    {
        public static int RESX = 1280;
        public static int RESY = 720;
        public const int __RESX = 1280;
        public const int __RESY = 720;

        static Texture _transparentTexture;
        static Texture _melsatorLogoTexture;
        static Texture _randomRGBATexture;
        static Texture _maskTexture;
        static Camera _camera3D;
        static CustomRenderTexture _renderTexture3DCameraDownscaled;



        internal static Material CreateMaterialWithShader(string shaderName)
        {
            Shader s = Shader.Find(shaderName);
            if (s == null)
            {
                return null;
                // eg shader not ready yet...
            }
            return new Material(s);
        }
        public static RenderTexture CreateRenderTexture_SingleChannel_8Bit(int width, int height, bool enableRandomWrite)
        {
            RenderTexture rt = new RenderTexture(width, height, 0, RenderTextureFormat.R8)
            {
                enableRandomWrite = enableRandomWrite
            };
            rt.Create();
            return rt;
        }
        public static RenderTexture CreateRenderTexture_SingleChannel_16Bit(int width, int height, bool enableRandomWrite)
        {
            RenderTexture rt = new RenderTexture(width, height, 0, RenderTextureFormat.RHalf)
            {
                enableRandomWrite = enableRandomWrite
            };
            rt.Create();
            return rt;
        }
        internal static CustomRenderTexture CreateCustomRenderTexture(int resX = __RESX, int resY = __RESY, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            var crt = new CustomRenderTexture(resX, resY, format, RenderTextureReadWrite.Linear)
            {
                initializationMode = CustomRenderTextureUpdateMode.OnLoad,
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = new Material(Shader.Find("VJO/CRTInit")),

                updateMode = CustomRenderTextureUpdateMode.OnDemand,
                doubleBuffered = false,
                updatePeriod = 0f,
                depth = 0,
                useDynamicScale = false
            };

            crt.wrapMode = TextureWrapMode.Mirror;
            crt.Create();

            return crt;
        }
        #region  TOP-DOWN COMMON ACCESSORS FOR VJO System !
        internal static Texture TransparentTexture
        {
            get
            {
                if (_transparentTexture == null)
                {
                    _transparentTexture = new Texture2D(RESX, RESY, TextureFormat.RGBAFloat, 0, true);
                }
                return _transparentTexture;
            }
        }
        internal static Texture MelsatorLogoTexture
        {
            get
            {
                if (_melsatorLogoTexture == null)
                {
                    _melsatorLogoTexture = Resources.Load("melsator", typeof(Texture2D)) as Texture2D;
                }
                return _melsatorLogoTexture;
            }
        }
        internal static Texture RandomRGBATexture
        {
            get
            {
                if (_randomRGBATexture == null)
                {
                    _randomRGBATexture = Resources.Load("randomRGBA", typeof(Texture2D)) as Texture2D;
                }
                return _randomRGBATexture;
            }
        }
        internal static Texture MaskTexture
        {
            get
            {
                if (_maskTexture == null)
                {
                    _maskTexture = Resources.Load("mask", typeof(Texture2D)) as Texture2D;
                }
                return _maskTexture;
            }
        }
        static Camera Camera3D
        {
            get
            {
                if (_camera3D == null)
                {
                    GameObject cam = GameObject.Find("3D Camera");
                    if (cam != null)
                    {
                        _camera3D = cam.GetComponent<Camera>();
                    }
                }
                return _camera3D;
            }
        }
        internal static RenderTexture Camera3DTargetTexture
        {
            get
            {
                if (Camera3D == null)
                {
                    return null;
                }
                if (Camera3D.targetTexture != null)
                {
                    return Camera3D.targetTexture;
                }
                else
                {
                    var rt = new RenderTexture(RESX, RESY, 0, RenderTextureFormat.ARGBFloat, 0)
                    {
                        wrapMode = TextureWrapMode.Mirror
                    };
                    Camera3D.targetTexture = rt;
                    return rt;
                }
            }
        }
        internal static RenderTexture Camera3DTargetTextureDownscaled
        {
            get
            {
                if (_renderTexture3DCameraDownscaled == null)
                {
                    var rt = Camera3DTargetTexture;
                    if (rt == null)
                    {
                        return null;
                    }
                    _renderTexture3DCameraDownscaled = CreateCustomRenderTexture(RESX / 2, RESY / 2);
                    var m = CreateMaterialWithShader("VJO/CRTBlit");
                    m.SetTexture("_Tex0", rt);
                    _renderTexture3DCameraDownscaled.material = m;
                    _renderTexture3DCameraDownscaled.Update();
                    return _renderTexture3DCameraDownscaled;
                }
                _renderTexture3DCameraDownscaled.Update();
                return _renderTexture3DCameraDownscaled;
            }
        }
        #endregion TOP-DOWN COMMON ACCESSORS FOR VJO System !

    }
    public class VJOSources : List<string>
    {
        public VJOSources()
        {
            Add("colorfill");
            Add("webcam");
            Add("melsatorlogo");
            Add("bleepyblocks");
            Add("watercolors");
            Add("flagukraine");
            Add("3dscene");
            Add("video");
            Add("plasma");
        }
        public VJONode CreateNode(string preIdentifier, string nodeIdentifier)
        {
            switch (nodeIdentifier)
            {
                case "colorfill":
                    return new VJONodeGenColorFill(preIdentifier + "/colorfill");
                case "webcam":
                    return new VJONodeWebcam(preIdentifier + "/webcam");
                case "melsatorlogo":
                    return new VJONodeGenMelsatorLogo(preIdentifier + "/melsatorlogo");
                case "bleepyblocks":
                    return new VJONodeGenBleepyBlocks(preIdentifier + "/bleepyblocks");
                case "watercolors":
                    return new VJONodeGenWatercolors(preIdentifier + "/watercolors");
                case "video":
                    return new VJONodeVideo(preIdentifier + "/video");
                case "3dscene":
                    return new VJONodeGen3dScene(preIdentifier + "/3dscene");
                case "flagukraine":
                    return new VJONodeGenFlagUkraine(preIdentifier + "/flagukraine");
                case "plasma":
                    return new VJONodeGenPlasma(preIdentifier + "/plasma");
                default:
                    return null;
            }
        }
        public int GetIndexByIdentifier(string identifier)
        {
            int i = 0;
            foreach (var si in this)
            {
                if (si.EndsWith(identifier))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
    }
}
