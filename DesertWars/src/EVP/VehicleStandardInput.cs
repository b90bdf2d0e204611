/*
 * Reads the steering, throttle, brake and handbrake axes on each physics step and turns them into
 * drive commands for the target VehicleController. Throttle and brake are snapped to 0 or 1. They
 * are then mapped to forward drive, reverse or braking, based on the current speed or on the Shift
 * key. Drive force, tire friction, anti-roll, steer angle, drive slip and handling bias are then
 * retuned from the car's UpgradeDef and CarDef. The final inputs are written to the controller
 * last. The owner CarScript and Rigidbody are looked up in Start, which Unity calls before the
 * first FixedUpdate.
 */
using DesertWars;
using EVP;
using UnityDI;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace EVP
{
    public class VehicleStandardInput : MonoBehaviour
    {
        public enum ThrottleAndBrakeInput
        {
            SingleAxis,
            SeparateAxes
        }

        // Lets you select whether the vehicle forcibly switches between acceleration and braking depending on velocity or if this
        // is determined by up/down input. Forcing acceleration or braking is more realistic, but some players may prefer to determine
        // acceleration and braking explicitly.
        public bool continuousForwardAndReverse = true;

        // Lets the user select whether acceleration and braking inputs are controlled separately or through one axis of input. If set to single axis,
        // down input signals brake and up input signals throttle with no input signalling reverse.
        public ThrottleAndBrakeInput throttleAndBrakeInput;

        public string steerAxis = "Horizontal";
        public string throttleAndBrakeAxis = "Vertical";
        public string throttleAxis = "Fire2";
        public string brakeAxis = "Fire3";
        public string handbrakeAxis = "Jump";

        [Dependency]
        private GrabPointsGameMode _grabPointsGameMode;

        public VehicleController target;
        private CarScript _owner;
        private bool m_doReset = false;
        private Rigidbody _rigidbody;

        void Start()
        {
            // BuildUp on the shared container fills the fields of this component marked with
            // [Dependency].
            ContainerHolder.Container.BuildUp(this);
            _rigidbody = GetComponent<Rigidbody>();
            _owner = GetComponent<CarScript>();
        }

        void OnEnable()
        {
            // The target may be set in the Inspector; it is looked up on this GameObject only when
            // left empty.
            if (target == null)
            {
                target = GetComponent<VehicleController>();
            }
        }

        void FixedUpdate()
        {
            if (target == null)
            {
                return;
            }

            float steerInput = Mathf.Clamp(CrossPlatformInputManager.GetAxis(steerAxis), -1, 1);
            float handbrakeInput = Mathf.Clamp01(CrossPlatformInputManager.GetAxis(handbrakeAxis));
            float throttleInput = 0;
            float brakeInput = 0;

            if (throttleAndBrakeInput == ThrottleAndBrakeInput.SeparateAxes)
            {
                throttleInput = Mathf.Clamp01(CrossPlatformInputManager.GetAxis(throttleAxis));
                brakeInput = Mathf.Clamp01(CrossPlatformInputManager.GetAxis(brakeAxis));
            }
            else
            {
                throttleInput = Mathf.Clamp01(CrossPlatformInputManager.GetAxis(throttleAndBrakeAxis));
                // In single-axis mode one axis is split in two: positive values feed throttle and
                // negative values feed brake. For example, -0.6 gives throttle 0 and brake 0.6.
                brakeInput = Mathf.Clamp01(-CrossPlatformInputManager.GetAxis(throttleAndBrakeAxis));
            }

            float throttle = 0;
            float brake = 0;

            // Any nonzero press counts as full input, so analog axes act like digital keys.
            if (throttleInput > 0)
                throttleInput = 1;
            if (brakeInput > 0)
                brakeInput = 1;

            if (continuousForwardAndReverse)
            {
                const float velocityNeededToForceBraking = 0.1f;
                const float brakeThreshold = 0.1f;
                // When moving forward faster than 0.1, the inputs pass through unchanged, so
                // pressing down brakes. At or below that speed, brake input becomes reverse
                // throttle of -1. Throttle while reversing faster than 0.1 brakes instead. With
                // neither input pressed, both stay 0.
                if (target.speed > velocityNeededToForceBraking)
                {
                    throttle = throttleInput;
                    brake = brakeInput;
                }
                else if (brakeInput > brakeThreshold)
                {
                    throttle = -brakeInput;
                    brake = 0;
                }
                else if (throttleInput > brakeThreshold)
                {
                    if (target.speed < -velocityNeededToForceBraking)
                    {
                        throttle = 0;
                        brake = throttleInput;
                    }
                    else
                    {
                        throttle = throttleInput;
                        brake = 0;
                    }
                }
            }
            else
            {
                // Without continuous mode, holding either Shift key turns brake input into reverse
                // throttle and ignores throttle input.
                bool shiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                if (!shiftPressed)
                {
                    throttle = throttleInput;
                    brake = brakeInput;
                }
                else
                {
                    throttle = -brakeInput;
                    brake = 0;
                }
            }

            // Steer angle and drive force are reset from UpgradeDef on each step, because the code
            // below divides them further.
            target.maxSteerAngle = target.UpgradeDef.MaxSteerAngle;

            // Below speed 10, slope is the negated sine of the pitch. When its sign matches the
            // throttle's, drive force is scaled by 1 + |slope|; a pitch of -30 degrees with
            // throttle 1 gives 0.5, so force is multiplied by 1.5.
            if (Mathf.Abs(target.speed) < 10)
            {
                Vector3 localAngles = transform.localEulerAngles;
                float slope = -Mathf.Sin(localAngles.x * Mathf.Deg2Rad);
                if (Mathf.Sign(slope) == Mathf.Sign(throttle))
                    target.maxDriveForce = target.UpgradeDef.MaxDriveForce * (1 + Mathf.Abs(slope));
                else
                    target.maxDriveForce = target.UpgradeDef.MaxDriveForce;
            }
            else
            {
                target.maxDriveForce = target.UpgradeDef.MaxDriveForce;
            }

            // This branch tunes the car when driving forward or nearly stopped, down to speed
            // -0.25.
            if (target.speed >= -0.25f)
            {
                target.tireFriction = target.CarDef.TireFriction;

                target.antiRoll = 0.6f;

                // Dividing by a lerp from 0.5 to 1 over speeds 0 to 10 raises friction when slow.
                // At speed 5 the divisor is 0.75; at standstill friction doubles.
                target.tireFriction /= Mathf.Lerp(0.5f, 1, Mathf.Clamp01(Mathf.Abs(target.speed / 10)));

                // The same scaling with a 0.25 floor gives up to four times the drive force at
                // standstill.
                target.maxDriveForce /= Mathf.Lerp(0.25f, 1, Mathf.Clamp01(Mathf.Abs(target.speed / 10)));


                if (_owner.CarType == CarType.Snowmobile)
                {


                    // Lerp clamps its factor, so the snowmobile's steer angle halves as speed
                    // reaches maxSpeedForward.
                    target.maxSteerAngle /= Mathf.Lerp(1f, 2f, target.speed / target.maxSpeedForward);

                    // Braking above 0.25 while steering straight adds up to 50% friction, at full
                    // brake.
                    if (Mathf.Abs(steerInput) < 0.1f && brake > 0.25f)
                    {
                        target.tireFriction *= Mathf.Lerp(1, 1.5f, brake);
                    }    
                }
                else if (target.speed > 10 && Mathf.Abs(steerInput) > 0.9f)
                {
                    // Above speed 10 at near full lock, the brake is moved to the handbrake so the
                    // car can slide. Handling bias then grows with steer input by 4 times
                    // CarDef.HandlingBiasOffset.
                    handbrakeInput = brake;
                    
                    brake = 0;

                    if (handbrakeInput > 0)
                    {
                        target.steeringAssist = false;
                        target.maxDriveSlip = target.UpgradeDef.MaxDriveSlip;
                        target.handlingBias = 0.53f + 4 * target.CarDef.HandlingBiasOffset * Mathf.Abs(steerInput);
                    }
                }
                else
                {
                    target.steeringAssist = false;
                    // Drive slip is allowed only at speeds of 5 or less.
                    target.maxDriveSlip = target.speed > 5 ? 0 : target.UpgradeDef.MaxDriveSlip;
                    target.handlingBias = 0.53f;

                    if(Mathf.Abs(steerInput) < 0.1f && brake > 0.25f){
                        target.tireFriction *= Mathf.Lerp(1, 1.5f, brake);
                    }
                }
            }
            else
            {
                // When reversing, the divisor runs from 0.4 to 2.5 over speeds 0 to 15. Force is
                // therefore 2.5 times at slow reverse and 0.4 times at 15.
                target.maxDriveForce /= Mathf.Lerp(0.4f, 2.5f, Mathf.Clamp01(Mathf.Abs(target.speed / 15)));

                target.maxSteerAngle /= 1.7f;

                if (_owner.CarType == CarType.Snowmobile)
                {
                    
                }
                else if (Mathf.Abs(steerInput) > 0.9f)
                {
                    // The same brake-to-handbrake swap at near full lock applies in reverse. Here
                    // handling bias falls from 0.5 toward 0 as steering grows.
                    handbrakeInput = brake;

                    brake = 0;

                    if (handbrakeInput > 0)
                    {
                        target.tireFriction = target.CarDef.TireFriction;

                        target.antiRoll = 0.5f;

                        target.steeringAssist = false;
                        target.maxDriveSlip = target.UpgradeDef.MaxDriveSlip;
                        target.handlingBias = 0.5f - 0.5f * Mathf.Abs(steerInput);
                    }
                }
                else
                {
                    if (Mathf.Abs(steerInput) > 0.1f)
                    {
                        // When target.speed exceeds 0.8 of the rigidbody's velocity magnitude
                        // while steering, friction and anti-roll are set to fixed values.
                        if (Mathf.Abs(target.speed / _rigidbody.velocity.magnitude) > 0.8f)
                        {
                            target.tireFriction = 2.3f;
                            target.antiRoll = 0.8f;
                        }
                    }

                    target.handlingBias = 1f;

                    // Beyond reverse speed 5, drive slip is zeroed and steering assist is switched
                    // on.
                    target.maxDriveSlip = target.speed < -5 ? 0 : target.UpgradeDef.MaxDriveSlip;
                    target.steeringAssist = target.speed < -5;
                }
            }

            // Inputs are sent only after the tuning above, so any brake moved to the handbrake is
            // included.
            target.steerInput = steerInput;
            target.throttleInput = throttle;
            target.brakeInput = brake;
            target.handbrakeInput = handbrakeInput;

            if (m_doReset)
            {
                target.ResetVehicle();
                m_doReset = false;
            }
        }
    }
}
