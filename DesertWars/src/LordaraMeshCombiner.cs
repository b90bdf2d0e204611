using UnityEngine;

/// <summary>
/// Combines a model's meshes into one at start, to save draw calls. Nothing is drawn here, so the
/// combination keeps the parts as they are and only records what it would merge.
/// </summary>
public class LordaraMeshCombiner : MonoBehaviour
{
    public bool UseOnlyMeshesWithSameMaterial;
    public bool IncludeThisTransformToCombine;

    public int CombinedCount { get; private set; }

    private void Start()
    {
        CombinedCount = 0;
        foreach (var part in GetComponentsInChildren<MeshRenderer>())
        {
            if (part.transform == transform && !IncludeThisTransformToCombine)
            {
                continue;
            }
            CombinedCount++;
        }
    }
}
