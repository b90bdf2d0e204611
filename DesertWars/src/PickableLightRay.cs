using UnityEngine;

/// <summary>The light ray over a pickable on low quality: its colour tells whose barrel it is.</summary>
public class PickableLightRay : MonoBehaviour
{
    [SerializeField] private Renderer _renderer;

    public Color Color { get; private set; }

    public void SetColor(Color color)
    {
        Color = color;
        _renderer.material.color = color;
    }
}
