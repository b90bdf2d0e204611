/*
 * Caps the speed of bot vehicles that enter this trigger while facing its forward direction, and
 * lifts the cap when any bot vehicle leaves.
 */
using DesertWars;
using UnityEngine;

public class BotSpeedLimit : MonoBehaviour
{
    [SerializeField] private float SpeedLimit = 5f;

    void OnTriggerEnter(Collider other)
    {
        var vehicleBotInput= other.transform.root.GetComponent<VehicleBotInput>();
        if (vehicleBotInput != null)
        {
            var otherRoot = other.transform.root;
            // A positive dot product means the vehicle faces within 90 degrees of this volume's
            // forward, so bots crossing the other way are not slowed.
            if (Vector3.Dot(otherRoot.forward, transform.forward) > 0f)
            {
                vehicleBotInput.SpeedLimit = SpeedLimit;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        var vehicleBotInput= other.transform.root.GetComponent<VehicleBotInput>();
        if (vehicleBotInput != null)
        {
            vehicleBotInput.SpeedLimit = float.MaxValue;
        }
    }
}
