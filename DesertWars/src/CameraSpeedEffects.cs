/*
 * Drives the camera from the player's car. Speed sets field of view, height and vignette strength,
 * low health sets a damage vignette, and the two strongest recent attackers set directional hit
 * marks. FixedUpdate measures speed; Update smooths and applies it.
 */
using DesertWars;

using UnityEngine;

public class CameraSpeedEffects : MonoBehaviour
{
    /// <summary>
    /// Left at -1, the vehicle controller's own top speed is used as the divisor.
    /// </summary>
    [System.NonSerialized]
    public static float maxSpeedForward = -1;

    public float maxVignettePower;

    public float minFov;
    public float maxFov;

    private Vignette vignette;
    private Camera camera;

    private float currentFactor;

	void Start ()
	{
	    vignette = GetComponent<Vignette>();
	    camera = GetComponent<Camera>();
    }

    private EVP.VehicleController vehicleController;
    private float _factor;
	void FixedUpdate ()
	{
        if (CarScript.Player == null) {
            return;
        }
	    if (vehicleController == null)
	    {
	        vehicleController = CarScript.Player.GetComponent<EVP.VehicleController>();
	    }
		
	    _factor = vehicleController.speed/ (maxSpeedForward != -1 ? maxSpeedForward : vehicleController.maxSpeedForward );
	    _factor = Mathf.Clamp01(_factor);
    }
	private void Update () {
	    if (CarScript.Player == null) {
	        return;
	    }

	    var playerDamageable = CarScript.Player.damageable;
		currentFactor = Mathf.Lerp(currentFactor, _factor, Time.deltaTime * 5);
		
	    if(playerDamageable.isAlive)
		    camera.fieldOfView = minFov + (maxFov - minFov) * currentFactor;
		
	    vignette.VignettePower = maxVignettePower * currentFactor;

	    float healthWithRegen = playerDamageable.Health + playerDamageable.HealthRegenAmount;
	    // Health plus pending regen of 0.4 or more gives no damage vignette, and 0.15 or less
	    // gives the full one; for example, 0.275 gives half.
	    vignette.DamagePower = Mathf.Clamp01((0.4f - healthWithRegen) / 0.25f) * maxVignettePower;

        var localPos = camera.transform.localPosition;
        // The camera rises from height 1 at rest to 3 at full speed factor.
        localPos.y = 1.0f + 2.0f * currentFactor;
        camera.transform.localPosition = localPos;
	    
	    vignette.pows[0] = 0;
	    vignette.pows[1] = 0;
	    
	    // Damager entries are kept sorted by recent damage, so these are the strongest two.
	    for (var i = 0; i < Mathf.Min(playerDamageable.damagerInfos.Count, 2); i++)
	    {
	        var damagerInfo = playerDamageable.damagerInfos[i];
	        vignette.pows[i] = damagerInfo.recentDamage;
	        ref var dir = ref vignette.dirs[i];
	        dir = damagerInfo.dir;
	    }
	}
}
