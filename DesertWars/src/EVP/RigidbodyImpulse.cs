/*
 * Each press of the configured key gives the attached rigidbody an instant velocity change of
 * velocity units along the normalized direction.
 */
using UnityEngine;

namespace EVP
{
	[RequireComponent(typeof(Rigidbody))]
	public class RigidbodyImpulse : MonoBehaviour
	{
		private Rigidbody m_rigidbody;


		public float velocity = 6.0f;
		public Vector3 direction = Vector3.up;
		public KeyCode key = KeyCode.E;


		private void OnEnable()
		{
			// The rigidbody is fetched on enable; RequireComponent makes sure one exists.
			m_rigidbody = GetComponent<Rigidbody>();
		}


		private void Update()
		{
			if (Input.GetKeyDown(key))
			{
				m_rigidbody.AddForce(direction.normalized * velocity, ForceMode.VelocityChange);
			}
		}
	}
}
