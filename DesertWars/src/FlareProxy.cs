using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A light flare that FlaresRenderer draws while this object is active: it keeps itself in Instances, and each change of
/// the list moves InstanceListTimestamp on, so the renderer rebuilds its mesh.
/// </summary>
public class FlareProxy : MonoBehaviour
{
    public static readonly List<FlareProxy> Instances = new List<FlareProxy>();
    public static int InstanceListTimestamp;

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private float _intensity = 1f;

    public Color GetColor()
    {
        return _color * _intensity;
    }

    private void OnEnable()
    {
        Instances.Add(this);
        InstanceListTimestamp++;
    }

    private void OnDisable()
    {
        Instances.Remove(this);
        InstanceListTimestamp++;
    }
}
