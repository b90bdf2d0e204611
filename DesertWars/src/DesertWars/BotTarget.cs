/*
 * Marks a bot's path target in the editor with a blue sphere.
 */
namespace DesertWars
{
    using UnityEngine;
    public class BotTarget : MonoBehaviour
    {
        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(transform.position, 1f);
        }
    }
}
