/*
 * Flies a homing rocket that, once fired, moves itself every frame inside a coroutine. The
 * coroutine holds a fixed launch speed, then ramps the speed up, turns toward the target after a
 * straight stretch, and raycasts along the next step. It destroys itself on a hit or when its
 * lifetime runs out. Fire must be called first: it stores the owner and target that the hit
 * handling reads. Damage is applied only when the owner's PhotonView is local or debug mode is on,
 * and only to cars on another team.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace DesertWars
{
    [ExecuteInEditMode]
    class F3DHummerRocket : MonoBehaviour
    {
        public Transform Target;

        /// <summary>
        /// Distance, in world units, that the rocket flies straight before it starts steering
        /// toward the target.
        /// </summary>
        public float LinearStep = 5;
        public float SpeedToTarget = 1;
        public float AngleSpeed = 1;
        public float AccelerationToMaxTime = 1.5f;

        public float StartSpeed = 2;
        public float StartSpeedTime = 1.5f;

        public float AngleToAcceleration = 10; //угл будет ускорять быстрее
        public float MaxIncreaseKoeffFromAngle = 5;

        public ParticleSystem _fireParticles;
        public ParticleSystem _smokeParticles;

        public float LifeTime = 10;
        public float Damage = 150;

        CarScript _owner;
        Coroutine _runToTarget;
        public float LifeetimeCurrent;

        float lastSpeed;


        [ContextMenu("Fire")]
        void Fire()
        {
            Fire(Target, null);
        }

        public void Fire(Transform target, CarScript owner)
        {
            _owner = owner;
            Target = target;

            _smokeParticles.Play();
            _runToTarget = StartCoroutine(RunToTarget());
        }

        [ContextMenu("Stop")]
        void Stop()
        {
            transform.position = new Vector3(1.12f, 1.44f, -1.98f);
            transform.rotation = Quaternion.Euler(-90, 0, 0);
            StopCoroutine(_runToTarget);
        }

        IEnumerator RunToTarget()
        {
            float stepMove = 0;
            float time = 0;
            Quaternion lookRotation = Quaternion.identity;
            float angleIncreasekoeff = 1;
            while (true)
            {
                if (Target != null)
                {
                    lookRotation = Quaternion.LookRotation(Target.transform.position - transform.position);
                    float angle = Quaternion.Angle(lookRotation, transform.rotation);

                    // Gives a bigger boost when the rocket already points near the target. With
                    // AngleToAcceleration 10 and MaxIncreaseKoeffFromAngle 5, an angle of 3° gives
                    // 7, which is clamped to 5. An angle of 30° gives -20, which is clamped to 1.
                    angleIncreasekoeff = Mathf.Clamp(AngleToAcceleration - Mathf.Abs(angle), 1, MaxIncreaseKoeffFromAngle);
                }

                // During launch the rocket keeps StartSpeed and stays parented. Fire particles
                // start within the first half of this phase.
                if (time < StartSpeedTime)
                {
                    lastSpeed = StartSpeed;
                    if (time < StartSpeedTime / 2 && !_fireParticles.isPlaying)   //сначала лечу дым
                        _fireParticles.Play();
                }
                else
                {
                    if (transform.parent !=null)
                        transform.parent = null;
                    // Speed never drops, because lastSpeed is the lower clamp. The ramp runs from 0
                    // at StartSpeedTime to 1 after AccelerationToMaxTime more seconds.
                    lastSpeed = Mathf.Clamp(StartSpeed + Mathf.Clamp((time - StartSpeedTime) / AccelerationToMaxTime, 0, 1) * SpeedToTarget * angleIncreasekoeff, lastSpeed, float.MaxValue);
                }
                time += Time.deltaTime;

                if (stepMove > LinearStep && Target != null)
                {

                    var dist = Vector3.Distance(transform.position, Target.position);

                    // Within 10 units the lerp factor is 1, so the rocket snaps to face the target
                    // directly instead of turning gradually.
                    transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, dist > 10 ? Time.deltaTime * AngleSpeed * angleIncreasekoeff : 1);
                }

                var step = transform.forward * Time.deltaTime * (lastSpeed);


                // The ray starts half a unit ahead and is as long as this frame's move, so it
                // tests the segment about to be crossed. The mask -1 covers all layers, and
                // triggers are skipped.
                if (Physics.Raycast(new Ray(transform.position + transform.forward / 2f, transform.forward), out RaycastHit hit, step.magnitude, -1, QueryTriggerInteraction.Ignore))
                {
                    var car = hit.transform.root.GetComponent<CarScript>();
                    if (_owner)
                        _owner.weaponController.SeekerImpact(hit.point);

                    if (_owner)
                        if (_owner.PhotonView.isMine || CarScript.DebugMode)
                        {
                            if (car != null && car.Team != _owner.Team)
                                car.damageable.ApplyDamage(_owner.ViewId, Damage);
                        }
                    // Unity defers Destroy to the end of the frame, so the rest of this iteration
                    // still runs.
                    DestroyThis();
                }

                if (time > LifeTime)
                    DestroyThis();

                // Exposes the elapsed flight time in seconds, summed from Time.deltaTime.
                LifeetimeCurrent = time;
                transform.position += step;
                stepMove += step.magnitude;
                yield return null;
            }
        }

        void DestroyThis()
        {
            Destroy(gameObject);
        }
    }
}
