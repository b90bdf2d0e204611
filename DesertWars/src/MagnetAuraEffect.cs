using UnityEngine;

/// <summary>The Police car's magnet aura: its pull object shows while a pickable is near.</summary>
public class MagnetAuraEffect : AuraEffect
{
    public GameObject pullEffect;

    public void SetPickableIsNear(bool isNear)
    {
        if (pullEffect != null)
        {
            pullEffect.SetActive(isNear);
        }
    }
}
