/*
 * Moves wheel meshes to follow their physics wheel colliders, but only above the VeryLow quality
 * level. Awake injects the quality manager and disables the component, so Update does nothing
 * until Init runs. Init turns colliders and updates on or off together by quality.
 */
using UnityDI;
using UnityEngine;

public class PuppetWheelsController : MonoBehaviour
{
    [Dependency] private DraviBex.QualitySwitcher.QualitySettingsManager _qualitySettingsManager;
    
    [SerializeField] private EVP.VehicleController _vehicleController;

    private void Awake()
    {
        ContainerHolder.Container.BuildUp(this);
        enabled = false;
    }

    public void Init()
    {
        for (var i = 0; i < _vehicleController.wheels.Length; i++)
        {
            var wheel = _vehicleController.wheels[i];
            wheel.wheelCollider.enabled = _qualitySettingsManager.CurrentQuality > DraviBex.QualitySwitcher.QualityLevel.VeryLow;
        }

        enabled = _qualitySettingsManager.CurrentQuality > DraviBex.QualitySwitcher.QualityLevel.VeryLow;
    }

    private void Update()
    {
        for (var i = 0; i < _vehicleController.wheels.Length; i++)
        {
            var wheel = _vehicleController.wheels[i];
            // Copies the collider's simulated pose onto the visible wheel every frame.
            wheel.wheelCollider.GetWorldPose(out var pos, out var rot);
            wheel.wheelTransform.position = pos;
            wheel.wheelTransform.rotation = rot;
        }
    }
}
