/*
 * Pushes the rigidbody forward along its local axis while its speed is under maxVelocity. Impulse
 * mode adds one velocity change of value per key press in Update. Acceleration mode applies
 * continuous acceleration while the key is held, in FixedUpdate, so the push is applied on each
 * physics step.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour
{
	public enum Mode
	{
		Acceleration,
		Impulse
	}
	public Mode mode;
	private Rigidbody m_rigidbody;


	public float value = 10.0f;
	public float maxVelocity = 50.0f;
	public KeyCode key = KeyCode.N;


	private void OnEnable()
	{
		m_rigidbody = GetComponent<Rigidbody>();
	}


	private void Update()
	{
		if (mode == Mode.Impulse)
		{
			if (Input.GetKeyDown(key))
			{
				// The speed cap is checked before the push, so a single impulse can pass
				// maxVelocity: at a speed of 45 with a value of 10, the result is about 55.
				if (m_rigidbody.velocity.magnitude < maxVelocity)
				{
					m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.VelocityChange);
				}
			}
		}
	}


	private void FixedUpdate()
	{
		if (mode == Mode.Acceleration)
		{
			if (Input.GetKey(key))
			{
				if (m_rigidbody.velocity.magnitude < maxVelocity)
				{
					m_rigidbody.AddRelativeForce(Vector3.forward * value, ForceMode.Acceleration);
				}
			}
		}
	}
}
