using System;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Raises OnEnter with the collider that enters this object's trigger collider.</summary>
    public class Trigger : MonoBehaviour
    {
        public event Action<Collider> OnEnter;

        void OnTriggerEnter(Collider other)
        {
            if (OnEnter != null)
            {
                OnEnter(other);
            }
        }
    }
}
