using System;
using System.IO;
using System.Threading.Tasks;
using AsyncTextureImport;
using Meltaza.API;
using UnityEngine;

namespace melsator
{
    /// <summary>
    /// Loads the texture maps linked to a catalogue material. The usage of each of the material's
    /// links names the map it fills (albedo, normal, metal, rough, ambient occlusion or alpha); the
    /// linked item's file is downloaded through the provider (hash-checked and cached there) and
    /// decoded.
    /// </summary>
    public class MeltazaTextureManager
    {
        public class TexSet
        {
            public Texture2D AlbedoTex;
            public Texture2D NormalTex;
            public Texture2D MetallnessTex;
            public Texture2D RoughnessTex;
            public Texture2D AmbientOcclusionTex;
            public Texture2D AlphaTex;

            internal bool HasFailedTexture;

            /// <summary>
            /// False when a linked map could not be downloaded or decoded.
            /// </summary>
            public bool IsAllTexturesCorrect()
            {
                return !HasFailedTexture;
            }

            public bool HasAnyTexture()
            {
                return AlbedoTex != null || NormalTex != null || MetallnessTex != null || RoughnessTex != null
                    || AmbientOcclusionTex != null || AlphaTex != null;
            }
        }

        private enum Map
        {
            None,
            Albedo,
            Normal,
            Metalness,
            Roughness,
            AmbientOcclusion,
            Alpha
        }

        private readonly HighLevelPublicAPIProvider _requestProvider;

        public MeltazaTextureManager(HighLevelPublicAPIProvider requestProvider, bool cacheRaw)
        {
            _requestProvider = requestProvider;
        }

        /// <summary>
        /// Links with a usage naming no map are skipped. When some maps came but no albedo, the
        /// albedo is plain white, since baking needs one.
        /// </summary>
        public async Task<TexSet> LoadMaterialTextures(MaterialItem materialItem)
        {
            var texSet = new TexSet();
            if (materialItem == null || materialItem.links == null)
            {
                return texSet;
            }

            foreach (var link in materialItem.links)
            {
                Map map = mapOf(link.usage);
                if (map == Map.None)
                {
                    continue;
                }

                Texture2D texture = link.item != null ? await loadTexture(link.item) : null;
                if (texture == null)
                {
                    Debug.LogWarning($"Texture {link.usage} ({link.to}) of material {materialItem.name} failed to load");
                    texSet.HasFailedTexture = true;
                    continue;
                }

                switch (map)
                {
                    case Map.Albedo: texSet.AlbedoTex = texture; break;
                    case Map.Normal: texSet.NormalTex = texture; break;
                    case Map.Metalness: texSet.MetallnessTex = texture; break;
                    case Map.Roughness: texSet.RoughnessTex = texture; break;
                    case Map.AmbientOcclusion: texSet.AmbientOcclusionTex = texture; break;
                    case Map.Alpha: texSet.AlphaTex = texture; break;
                }
            }

            if (texSet.HasAnyTexture() && texSet.AlbedoTex == null)
            {
                texSet.AlbedoTex = Texture2D.whiteTexture;
            }
            return texSet;
        }

        /// <summary>
        /// Removes the kept texture files of the material's maps; a null material does nothing.
        /// </summary>
        public void ClearMaterialTextures(MaterialItem materialItem)
        {
            if (materialItem == null || materialItem.links == null)
            {
                return;
            }

            foreach (var link in materialItem.links)
            {
                if (link.item == null)
                {
                    continue;
                }
                string path = rawFilePath(link.item);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private async Task<Texture2D> loadTexture(Item item)
        {
            if (_requestProvider == null)
            {
                return null;
            }

            var response = await _requestProvider.DownloadItemData(item);
            if (response.IsError)
            {
                Debug.LogWarning("Texture download failed: " + response.Message);
                return null;
            }

            var texture = await TextureImporter.ImportTexture(response.Data, TextureImporter.GetImageFormatFromExtention(extensionOf(item)));
            if (texture != null)
            {
                texture.name = item.name;
            }
            return texture;
        }

        private static Map mapOf(string usage)
        {
            if (string.IsNullOrEmpty(usage)) return Map.None;
            if (has(usage, "albedo")) return Map.Albedo;
            if (has(usage, "normal")) return Map.Normal;
            if (has(usage, "metal")) return Map.Metalness;
            if (has(usage, "rough")) return Map.Roughness;
            if (has(usage, "occlusion")) return Map.AmbientOcclusion;
            if (has(usage, "alpha")) return Map.Alpha;
            return Map.None;
        }

        private static bool has(string text, string part)
        {
            return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// From the file name, else from the mime type: "wood.jpg" or "image/jpeg" give "jpg" or
        /// "jpeg".
        /// </summary>
        private static string extensionOf(Item item)
        {
            string extension = Path.GetExtension(item.filename ?? string.Empty).TrimStart('.');
            if (extension.Length == 0 && !string.IsNullOrEmpty(item.mimeType))
            {
                extension = item.mimeType.Substring(item.mimeType.IndexOf('/') + 1);
            }
            return extension.Length > 0 ? extension.ToLowerInvariant() : "bin";
        }

        private static string rawFilePath(Item item)
        {
            return CacheRequestProvider.GetItemBasedFilePath(item._id) + "_tex." + extensionOf(item);
        }
    }
}
