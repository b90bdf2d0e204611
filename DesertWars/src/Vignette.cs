using UnityEngine;

/// <summary>
/// Camera image effect: darkens the frame's edges by VignettePower and reddens them by DamagePower, most toward the screen
/// directions of the two most recent damagers (dirs, weighted by pows).
/// </summary>
public class Vignette : MonoBehaviour
{
    public float VignettePower;
    public float DamagePower;
    public float[] pows = new float[2];
    public Vector2[] dirs = new Vector2[2];

    [SerializeField]
    private Material _material;

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        _material.SetFloat("_VignettePower", VignettePower);
        _material.SetFloat("_DamagePower", DamagePower);
        for (var i = 0; i < 2; i++)
        {
            _material.SetFloat("_DamageDirX" + i, dirs[i].x);
            _material.SetFloat("_DamageDirY" + i, dirs[i].y);
            _material.SetFloat("_DamagePow" + i, pows[i]);
        }
        Graphics.Blit(src, dest, _material);
    }
}
