using UnityEngine;

namespace DesertWars
{
    /// <summary>Switches the car's gravity: a remote puppet is placed by the network, not pulled down.</summary>
    public class CarGravityController : MonoBehaviour
    {
        private Rigidbody _rigidbody;

        public bool useGravity
        {
            get { return Body.useGravity; }
            set { Body.useGravity = value; }
        }

        private Rigidbody Body
        {
            get
            {
                if (_rigidbody == null)
                {
                    _rigidbody = GetComponentInParent<Rigidbody>();
                }
                return _rigidbody;
            }
        }
    }
}
