/*
 * Each frame maps the screen aspect ratio onto the field of view: 4:3 or narrower gives NarrowFov
 * (22), 16:9 or wider gives WideFov (16), and ratios in between are linear.
 */
using UnityEngine;

public class CameraFovTweaker : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;

    public float WideFov = 16f;
    public float MinRatio = 4f/3f;

    public float NarrowFov = 22f;
    public float MaxRatio = 16f/9f;

    void Update ()
    {
        var ourRatio = (float)Screen.width / Screen.height;
        var ratioInbounds = (Mathf.Clamp(ourRatio, MinRatio, MaxRatio) - MinRatio) / (MaxRatio - MinRatio);
        _camera.fieldOfView = Mathf.Lerp(NarrowFov, WideFov, ratioInbounds);
    }
}
