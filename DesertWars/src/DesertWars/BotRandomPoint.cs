/*
 * Keeps a static list of enabled patrol points that bots pick from at random. A point is removed
 * while disabled, and each point draws a small wire sphere in the editor.
 */
namespace DesertWars
{
    using System.Collections.Generic;
    using UnityEngine;
    public class BotRandomPoint : MonoBehaviour
    {
        public static List<BotRandomPoint> BotRandomPoints = new List<BotRandomPoint>();

        private void OnEnable()
        {
            BotRandomPoints.Add(this);
        }

        private void OnDisable()
        {
            BotRandomPoints.Remove(this);
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(transform.position, 0.6f);
        }
    }
}
