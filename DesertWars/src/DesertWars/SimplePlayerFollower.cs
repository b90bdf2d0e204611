/*
 * Each frame copies the local player car's position onto this object, leaving it still while there
 * is no player.
 */
namespace DesertWars
{
    using UnityEngine;

    public class SimplePlayerFollower : MonoBehaviour
    {
        void Update()
        {
            if (CarScript.Player != null)
            {
                transform.position = CarScript.Player.transform.position;
            }

        }
    }
}
