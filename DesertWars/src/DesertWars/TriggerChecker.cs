/*
 * Reports whether any non-trigger collider overlaps this trigger and how long the overlap has
 * lasted.
 */
using UnityEngine;

namespace DesertWars
{
    public class TriggerChecker : MonoBehaviour
    {
        public bool IsTriggered;
        public float TrigerrTime;

        void OnTriggerStay(Collider other)
        {
            if (other.isTrigger)
                return;
            IsTriggered = true;
        }

        /// <summary>
        /// Cleared before each physics step. OnTriggerStay sets it again while contact continues.
        /// </summary>
        void FixedUpdate()
        {
            IsTriggered = false;
        }

        void Update()
        {
            if (IsTriggered)
                TrigerrTime += Time.deltaTime;
            else
                TrigerrTime = 0;
        }
    }
}
