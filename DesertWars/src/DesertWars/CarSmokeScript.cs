/*
 * Drives exhaust smoke from vehicle state. FixedUpdate measures the change in speed per physics
 * step. Update maps throttle to particle speed and size, and maps the clamped speed change to
 * colour and emission rate. Braking forces the colour and emission back to idle. Copies owned by
 * other clients remove themselves.
 */
using EVP;
using UnityEngine;

namespace DesertWars
{
  public class CarSmokeScript : MonoBehaviour
  {
    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private Rigidbody _rigidbody;

    [SerializeField]
    private VehicleController _vehicleController;

    [SerializeField]
    private ParticleSystem _particleSystem;

    [Range(0f, 1f)]
    public float Gas;

    [Range(0f, 1f)]
    public float Acc;

    public float SpeedMin = 2f;
    public float SpeedMax = 5f;
    public float SizeMin = 0.3f;
    public float SizeMax = 0.5f;
    public float EmitMin = 10;
    public float EmitMax = 20;
    private float _currentSpeed = 0.0f;

    private float _acceleration = 0;

    [SerializeField]
    private Color _idleColor = Color.grey;

    [SerializeField]
    private Color _loadedColor = Color.black;

    public float _accelerationCoeff = 0.5f;

    private void Start()
    {
      // Remote copies destroy this whole GameObject, so smoke runs only on the owning client.
      if (!_photonView.isMine)
      {
        Destroy(gameObject);
      }
    }

    private void FixedUpdate()
    {
      // Change in speed per physics step, e.g. 10 to 10.4 m/s over 0.02 s gives 20, which times
      // 0.5 clamps to Acc 1.
      _acceleration = Mathf.Abs(_currentSpeed - _rigidbody.velocity.magnitude) / Time.deltaTime;
      _currentSpeed = _rigidbody.velocity.magnitude;
    }

    private void Update()
    {
      // Range limits only the inspector, so reverse throttle makes Gas negative; Mathf.Lerp clamps
      // that to the Min end.
      Gas = _vehicleController.throttleInput;
      Acc = Mathf.Clamp01(_acceleration * _accelerationCoeff);
      if (_vehicleController.brakeInput > float.Epsilon)
      {
        Acc = 0;
      }

      var main = _particleSystem.main;
      main.startColor = Color.Lerp(_idleColor, _loadedColor, Acc);

      main.startSpeed = Mathf.Lerp(SpeedMin, SpeedMax, Gas);
      main.startSize = Mathf.Lerp(SizeMin, SizeMax, Gas);

      var emission = _particleSystem.emission;
      emission.rateOverTime = Mathf.Lerp(EmitMin, EmitMax, Acc);
    }
  }
}
