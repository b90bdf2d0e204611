/*
 * Synchronizes a Rigidbody over Photon. The owner sends position, velocity, rotation, angular
 * velocity, a network timestamp and a steering angle each time it serializes. Other clients keep
 * the last 20 received states, newest first. On those copies FixedUpdate shows the body
 * m_InterpolationBackTime seconds in the past. It blends between the two buffered states around
 * that time, or extrapolates from the newest state when that state is already older. Each
 * correction eases toward its target rather than snapping, and NetworkTimer supplies the shared
 * clock.
 */
using UnityEngine;

public class NetworkRigidbody : Photon.MonoBehaviour {

	internal struct State{
		internal double timestamp;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
		internal float steerAngle;
	}
	
	public PhotonView _photonView;
	public Rigidbody rigidbody;

	/// <summary>
	/// Remote copies are shown 0.22 s behind network time, so there is usually a newer state to
	/// blend toward.
	/// </summary>
	public double m_InterpolationBackTime = 0.22;
	public double m_ExtrapolationLimit = 0.5;

	private NetworkTimer _networkTime;

	/// <summary>
	/// Share of the gap to the target closed per fixed step for position, velocity and angular
	/// velocity.
	/// </summary>
	private float interpolationConstant = 0.1f;

	State[] m_BufferedState = new State[20];

	int m_TimestampCount;
	
	void Awake () {
		// Needs an object tagged "PhotonScripts" that has a NetworkTimer; NetworkTime reads
		// _networkTime without a check.
		GameObject networkScripts = GameObject.FindGameObjectWithTag("PhotonScripts");
		if(networkScripts != null){
			_networkTime = networkScripts.GetComponent<NetworkTimer>();
		}
	}
	
	double NetworkTime{
		get{
			return _networkTime.time;
		}
	}
	
	float CarSteeringAngle{
		get{
			return 0f;
		}
	}

	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if(stream.isWriting){
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			Vector3 velocity = rigidbody.velocity;
			Vector3 angular_velocity = rigidbody.angularVelocity;
			double time = NetworkTime;
			
			// The receiving branch reads the values in exactly this order, so the two sequences
			// must stay in step.
			stream.SendNext(pos);
			stream.SendNext(velocity);
			stream.SendNext(rot);
			stream.SendNext(angular_velocity);
			stream.SendNext(time);
			
			stream.SendNext(CarSteeringAngle);
		}else{
			Vector3 pos = (Vector3)stream.ReceiveNext();
			Vector3 velocity = (Vector3)stream.ReceiveNext();
			Quaternion rot = (Quaternion)stream.ReceiveNext();
			Vector3 angular_velocity = (Vector3)stream.ReceiveNext();
			
			double time = (double)stream.ReceiveNext();

			float carSteerAngle = (float)stream.ReceiveNext();
			
			// Shifts every state one slot toward the end and drops the oldest, so slot 0 can take
			// the newest.
			for(int i = m_BufferedState.Length - 1; i >= 1; i--){
				m_BufferedState[i] = m_BufferedState[i -1];
			}

			State state;
			state.timestamp = time;
			state.pos = pos;
			state.velocity = velocity;
			state.rot = rot;
			state.angularVelocity = angular_velocity;
			state.steerAngle = carSteerAngle;

			m_BufferedState[0] = state;

			// Number of filled slots, capped at the buffer length of 20.
			m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);

			// Timestamps should fall from slot 0 onward; an out-of-order pair is only logged.
			for(int i = 0; i < m_TimestampCount - 1; i++){
				if(m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp){
					Debug.Log("State inconsistent");
				}
			}
			
		}
	}

	void FixedUpdate () {
		if(_photonView.isMine){
			return;
		}

		// A zero timestamp in slot 0 means no state has been received yet.
		if(m_BufferedState[0].timestamp == 0)
			return;
	
		double interpolationTime = NetworkTime - m_InterpolationBackTime;
	
		// Searches for the first state at or before interpolationTime, or uses the oldest kept
		// one. For example, with lhs at 10.1, rhs at 10.0 and interpolationTime 10.05, t = 0.05 /
		// 0.1 = 0.5, halfway between them. Lerp and Slerp clamp t to [0, 1].
		if(m_BufferedState[0].timestamp > interpolationTime){
			for(int i = 1; i < m_TimestampCount; i++){
				if(m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1){
					State lhs = m_BufferedState[i - 1];
					State rhs = m_BufferedState[i];

					double length = lhs.timestamp - rhs.timestamp;
					float t = 0.0F;
					
					// With two nearly equal timestamps, t stays 0 and the older state rhs is used,
					// which avoids dividing by almost nothing.
					if(length > 0.0001){
						t = (float)((interpolationTime - rhs.timestamp) / length);
					}
					
					transform.position = Vector3.Lerp(transform.position, Vector3.Lerp(rhs.pos, lhs.pos, t), interpolationConstant);

					// Rotation uses a factor of 0.85, so it follows the target much more closely
					// than position does.
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Slerp(rhs.rot, lhs.rot, t), 0.85f);

					rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, Vector3.Lerp(rhs.velocity, lhs.velocity, t), interpolationConstant);
					rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity, Vector3.Lerp(rhs.angularVelocity, lhs.angularVelocity, t), interpolationConstant);
					
					return;
				}
			}
		}else{
			// Projects the newest state forward by the elapsed time: position plus velocity times
			// time, and rotation turned about the angular velocity axis.
			float extrapolationTime = (float)(NetworkTime - m_BufferedState[0].timestamp);
			Vector3 extrapolatedPos = m_BufferedState[0].pos + m_BufferedState[0].velocity * extrapolationTime;
			float angularSpeed = m_BufferedState[0].angularVelocity.magnitude;
			Vector3 angleAxis = m_BufferedState[0].angularVelocity.normalized;
			// Angular velocity is in radians per second; AngleAxis takes degrees.
			Quaternion extrapolatedRot = m_BufferedState[0].rot * Quaternion.AngleAxis(angularSpeed * Mathf.Rad2Deg * extrapolationTime, angleAxis);

			transform.position = Vector3.Lerp(transform.position, extrapolatedPos, interpolationConstant);
			transform.rotation = Quaternion.Slerp(transform.rotation, extrapolatedRot, interpolationConstant);

			rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, m_BufferedState[0].velocity, interpolationConstant);
			rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity, m_BufferedState[0].angularVelocity, interpolationConstant);
		}
	}
}
