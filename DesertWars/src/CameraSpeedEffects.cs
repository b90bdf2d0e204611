using DesertWars;

using UnityEngine;

public class CameraSpeedEffects : MonoBehaviour
{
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

	    var pd = CarScript.Player.damageable;
		currentFactor = Mathf.Lerp(currentFactor, _factor, Time.deltaTime * 5);
		
	    if(pd.isAlive)
		    camera.fieldOfView = minFov + (maxFov - minFov) * currentFactor;
		
	    vignette.VignettePower = maxVignettePower * currentFactor;;

	    float healthWithRegen = pd.Health + pd.HealthRegenAmount;
	    vignette.DamagePower = Mathf.Clamp01((0.4f - healthWithRegen) / 0.25f) * maxVignettePower;

        var localPos = camera.transform.localPosition;
        localPos.y = 1.0f + 2.0f * currentFactor;
        camera.transform.localPosition = localPos;
	    
	    vignette.pows[0] = 0;
	    vignette.pows[1] = 0;
	    
	    for (var i = 0; i < Mathf.Min(pd.damagerInfos.Count, 2); i++)
	    {
	        var di = pd.damagerInfos[i];
	        vignette.pows[i] = di.recentDamage;
	        ref var d = ref vignette.dirs[i];
	        d = di.dir;
	    }
	}
}
