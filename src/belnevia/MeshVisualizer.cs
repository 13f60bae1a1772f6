using System.Collections;
using UnityEngine;

namespace belnevia
{
    /// <summary>
    /// The shown form of one catalogue scene: a child object per mesh, under the PivotCorrector's
    /// object when there is one. Appear grows it from zero scale; Disappear shrinks it back and
    /// then deactivates it.
    /// </summary>
    public class MeshVisualizer : MonoBehaviour
    {
        private const float TRANSITION_SECONDS = 0.5f;

        public string MeltazaId { get; set; }

        /// <summary>
        /// Bounds of all parts, in the space of the object that holds them.
        /// </summary>
        public Bounds MeshBounds { get; private set; }

        private bool _hasParts;

        internal void AddPart(string partName, Mesh mesh, Material material, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            var pivot = GetComponentInChildren<PivotCorrector>(true);
            var part = new GameObject(string.IsNullOrEmpty(partName) ? mesh.name : partName);
            part.transform.SetParent(pivot != null ? pivot.transform : transform, false);
            part.transform.localPosition = position;
            part.transform.localRotation = rotation;
            part.transform.localScale = scale;
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            part.AddComponent<MeshRenderer>().sharedMaterial = material;

            // The eight corners of the mesh's own bounds, as placed.
            var placement = Matrix4x4.TRS(position, rotation, scale);
            Vector3 min = mesh.bounds.min, max = mesh.bounds.max;
            Bounds bounds = MeshBounds;
            for (int i = 0; i < 8; i++)
            {
                var corner = placement.MultiplyPoint3x4(new Vector3(
                    (i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                if (_hasParts)
                {
                    bounds.Encapsulate(corner);
                }
                else
                {
                    bounds = new Bounds(corner, Vector3.zero);
                    _hasParts = true;
                }
            }
            MeshBounds = bounds;
        }

        public void Appear()
        {
            // A visualizer freed while shown may still be asked; it is gone, so nothing is done.
            if (this == null)
            {
                return;
            }
            gameObject.SetActive(true);
            // The holder's shader-graph fx now reach the shown parts.
            GetComponentInParent<ApplyShaderGraphParams>()?.UpdateRenderers();
            StopAllCoroutines();
            if (isActiveAndEnabled)
            {
                StartCoroutine(scaleTo(Vector3.one, false));
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }

        public void Disappear()
        {
            if (this == null)
            {
                return;
            }
            StopAllCoroutines();
            if (isActiveAndEnabled)
            {
                StartCoroutine(scaleTo(Vector3.zero, true));
            }
            else
            {
                transform.localScale = Vector3.zero;
                gameObject.SetActive(false);
            }
        }

        private IEnumerator scaleTo(Vector3 target, bool deactivate)
        {
            Vector3 start = transform.localScale;
            for (float time = 0f; time < TRANSITION_SECONDS; time += Time.deltaTime)
            {
                transform.localScale = Vector3.Lerp(start, target, time / TRANSITION_SECONDS);
                yield return null;
            }
            transform.localScale = target;
            if (deactivate)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
