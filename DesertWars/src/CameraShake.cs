/*
 * Shakes the camera by moving its local position toward random nearby points, each weaker than the
 * last, then eases it back to the origin. Shake starts a run and Update plays it; instance points
 * at the last component to wake.
 */
using UnityEngine;
using System;

public class CameraShake : MonoBehaviour {

    public static CameraShake instance;

    private int shakeTimes = 0;
    public float returnSpeed = 1f;

    private float shakePower = 0.25f;
    private float shakeSpeed = 1f;

    private float currentShakeAmount;

    private Vector3 nextPos;

    private void Awake() {
        instance = this;
    }

    public void Shake(int times)
    {
        shakeTimes = times;

        // Example: Shake(3) gives power 0.2 and speed 16.4, so more hops start stronger but move
        // more slowly.
        shakePower = 0.05f * (1+times);
        shakeSpeed = 20 - (times * 1.2f);

        currentShakeAmount = shakePower;

        nextPos = transform.localPosition;
    } 

    

    private void Update()
    {
        if (shakeTimes > 0)
        {
            
            // A new target is picked, at 67% of the current strength, once the camera is within a
            // fifth of the target's distance from the origin.
            if ((transform.localPosition - nextPos).magnitude <= nextPos.magnitude*0.2)
            {
                nextPos = UnityEngine.Random.insideUnitSphere * currentShakeAmount;
                currentShakeAmount = Mathf.Lerp(currentShakeAmount, 0, 0.33f);
                shakeTimes--;
            }
            else
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, nextPos, Time.deltaTime * shakeSpeed);
            }
        }
        else
        {
            shakeTimes = 0;
            currentShakeAmount = shakePower;
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * returnSpeed);
        }
    }
}
