// Stand-in for Edy's Vehicle Physics (EVP) VehicleController, with the members the game added (CarDef, UpgradeDef,
// ApplyCarState). No tyre or suspension physics: each fixed step the car is moved kinematically along its heading from
// its inputs, within its limits, on the transform, and its Rigidbody velocity is kept in step.
using System;
using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace EVP
{
	[Serializable]
	public class Wheel
	{
		public Transform wheelTransform;
		public WheelCollider wheelCollider;
		public bool drive;
	}

	public class WheelData
	{
		public Wheel wheel;
		// Radians per second.
		public float angularVelocity;
	}

	public class VehicleController : MonoBehaviour
	{
		private const float WheelBase = 2.5f;
		private const float DefaultWheelRadius = 0.4f;
		// A blank Rigidbody weighs 1 kg; a car of the game is about a tonne.
		private const float DefaultMass = 1000f;
		private const float RollingDeceleration = 1f;
		private const float Gravity = 9.81f;

		public Wheel[] wheels = new Wheel[0];

		public float maxSpeedForward = 27f;
		public float maxSpeedReverse = 12f;
		public float maxDriveForce = 2000f;
		public float maxSteerAngle = 35f;
		public float tireFriction = 1f;
		public float antiRoll = 0.5f;
		public float maxDriveSlip = 4f;
		public float driveForceToMaxSlip = 1000f;
		public float handlingBias = 0.5f;
		public bool steeringAssist = true;
		public float massCenterOffset;
		public float wheelRadiusOverride;
		public bool applyRotationToWheelVisuals = true;

		public float steerInput;
		public float throttleInput;
		public float brakeInput;
		public float handbrakeInput;

		private float _speed;
		private Rigidbody _rigidbody;
		private WheelData[] _wheelData = new WheelData[0];

		// Forward speed in m/s, negative when reversing.
		public float speed => _speed;

		public CarDef CarDef { get; private set; }

		public CarUpgradeDef UpgradeDef { get; private set; }

		public WheelData[] wheelData
		{
			get
			{
				if (_wheelData.Length != wheels.Length)
				{
					_wheelData = new WheelData[wheels.Length];
					for (int i = 0; i < wheels.Length; i++)
					{
						_wheelData[i] = new WheelData { wheel = wheels[i] };
					}
				}
				return _wheelData;
			}
		}

		public void ApplyCarState(CarDef carDef, CarUpgradeDef upgradeDef)
		{
			CarDef = carDef;
			UpgradeDef = upgradeDef;
			maxSpeedForward = upgradeDef.MaxSpeedForward;
			maxSpeedReverse = upgradeDef.MaxSpeedReverse;
			maxSteerAngle = upgradeDef.MaxSteerAngle;
			maxDriveForce = upgradeDef.MaxDriveForce;
			driveForceToMaxSlip = upgradeDef.DriveForceToMaxSlip;
			maxDriveSlip = upgradeDef.MaxDriveSlip;
			tireFriction = carDef.TireFriction;
			massCenterOffset = carDef.MassCenterOffset;
			wheelRadiusOverride = carDef.WheelRadiusOverride;
			applyRotationToWheelVisuals = carDef.ApplyRotationToWheelVisuals;
		}

		// Puts the car back on its wheels, heading kept, at rest.
		public void ResetVehicle()
		{
			transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
			_speed = 0f;
			if (_rigidbody != null)
			{
				_rigidbody.velocity = Vector3.zero;
				_rigidbody.angularVelocity = Vector3.zero;
			}
		}

		private void Awake()
		{
			_rigidbody = GetComponent<Rigidbody>();
		}

		private void FixedUpdate()
		{
			float dt = Time.fixedDeltaTime;
			Vector3 forward = transform.forward;
			if (_rigidbody != null)
			{
				// Whatever else changed the body's velocity (a stop, a nitro push) counts along the heading.
				_speed = Vector3.Dot(_rigidbody.velocity, forward);
				if (_rigidbody.isKinematic)
				{
					return;
				}
			}

			float mass = _rigidbody != null && _rigidbody.mass > 1f ? _rigidbody.mass : DefaultMass;
			float throttle = Mathf.Clamp(throttleInput, -1f, 1f);
			if (throttle != 0f)
			{
				// Drives toward the top speed of that direction; above it (after a push, or a lowered limit) it coasts down to it.
				float top = throttle > 0f ? maxSpeedForward : -maxSpeedReverse;
				bool beyond = throttle > 0f ? _speed > top : _speed < top;
				_speed = Mathf.MoveTowards(_speed, top, (beyond ? RollingDeceleration : Mathf.Abs(throttle) * maxDriveForce / mass) * dt);
			}
			else
			{
				_speed = Mathf.MoveTowards(_speed, 0f, RollingDeceleration * dt);
			}
			float brake = Mathf.Max(Mathf.Clamp01(brakeInput), Mathf.Clamp01(handbrakeInput));
			_speed = Mathf.MoveTowards(_speed, 0f, brake * tireFriction * Gravity * dt);

			float steerAngle = Mathf.Clamp(steerInput, -1f, 1f) * maxSteerAngle;
			float yawRate = _speed * Mathf.Tan(steerAngle * Mathf.Deg2Rad) / WheelBase;
			// The tyres hold the turn only up to their grip: sideways acceleration speed * yawRate at most tireFriction * g.
			float maxYawRate = tireFriction * Gravity / Mathf.Max(Mathf.Abs(_speed), 0.1f);
			yawRate = Mathf.Clamp(yawRate, -maxYawRate, maxYawRate);
			transform.rotation = Quaternion.AngleAxis(yawRate * Mathf.Rad2Deg * dt, Vector3.up) * transform.rotation;
			forward = transform.forward;
			transform.position += forward * (_speed * dt);
			if (_rigidbody != null)
			{
				_rigidbody.velocity = forward * _speed;
				_rigidbody.angularVelocity = new Vector3(0f, yawRate, 0f);
			}

			float radius = wheelRadiusOverride > 0f ? wheelRadiusOverride : DefaultWheelRadius;
			foreach (var data in wheelData)
			{
				data.angularVelocity = _speed / radius;
			}
		}
	}
}
