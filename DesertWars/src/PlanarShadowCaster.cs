/*
 * While enabled, in edit mode too, registers this object's renderer with the current
 * PlanarShadowRenderer, and removes it when disabled. If none is assigned, it falls back to the
 * Renderer on this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlanarShadowCaster : MonoBehaviour
{
  public Renderer _renderer;

  private void OnEnable()
  {
    if (_renderer == null)
    {
      Reset();
    }

    if (PlanarShadowRenderer.Instance != null)
    {
      PlanarShadowRenderer.Instance.AddRenderer(_renderer);
    }
  }

  private void OnDisable()
  {
    if (PlanarShadowRenderer.Instance != null)
    {
      PlanarShadowRenderer.Instance.RemoveRenderer(_renderer);
    }
  }

  private void Reset()
  {
    _renderer = GetComponent<Renderer>();
  }
}
