/*
 * Shows an aura's range as a projector circle tinted with a set color, which can be resized and
 * switched on or off together with an optional aura object.
 */
using UnityEngine;

public class AuraEffect : MonoBehaviour {
    public Projector auraRangeProjector;
    public Color auraRangeProjectorColor;
    public GameObject auraObject;

    public virtual void Awake() {
        // Copies the shared material first so the tint changes only this projector.
        auraRangeProjector.material = new Material(auraRangeProjector.material);
        auraRangeProjector.material.color = auraRangeProjectorColor;
    }

    public void SetAuraRadius(float radius) {
        auraRangeProjector.orthographicSize = radius;
    }

    public void SetAuraEnabled(bool enabled) {
        auraRangeProjector.enabled = enabled;
        if(auraObject != null)
            auraObject.SetActive(enabled);
    }
}
