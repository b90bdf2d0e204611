/*
 * Syncs a rigidbody over the network. The owner streams position, rotation, velocity and angular
 * velocity. Other clients store a target pose, extrapolate it by the message's lag, and snap when
 * far off. FixedUpdate then moves the body toward that target.
 */
using UnityEngine;

[RequireComponent (typeof(PhotonView))]
[RequireComponent(typeof(Rigidbody))]
public class RigidbodyView : Photon.MonoBehaviour
{
    private Rigidbody _rigidbody;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }
    
    private Vector3 networkPosition;
    private Quaternion networkRotation;

    private float lag;
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.SendNext(_rigidbody.position);
            // The read side casts values in this same order; changing one side requires changing
            // the other.
            stream.SendNext(_rigidbody.rotation);
            stream.SendNext(_rigidbody.velocity);
            stream.SendNext(_rigidbody.angularVelocity);
        }
        else
        {
            // Network player, receive data
            networkPosition = (Vector3)stream.ReceiveNext();
            networkRotation = (Quaternion)stream.ReceiveNext();
            _rigidbody.velocity = (Vector3)stream.ReceiveNext();
            _rigidbody.angularVelocity = (Vector3)stream.ReceiveNext();

            // Lag is the age of the update in seconds, for example 0.1 when it was stamped 100 ms
            // ago.
            lag = Mathf.Abs((float)(PhotonNetwork.time - info.timestamp));

            var velocity = _rigidbody.velocity;
            Vector3 lagDisplacement = velocity * lag;

            var distance = (_rigidbody.position - networkPosition).magnitude;
            // The distance check uses the received position before lag is added; a gap above 6
            // units snaps the body there at once.
            if (distance > 6)
            {
                _rigidbody.position = networkPosition;
                _rigidbody.rotation = networkRotation;
            }

            // Shifts the target by velocity times lag: moving at 20 units per second with 0.1 s
            // lag adds 2 units.
            networkPosition += lagDisplacement;

            var rotationDifference = Quaternion.Angle(_rigidbody.rotation, networkRotation);
            // A rotation error above 15 degrees snaps the body to the already extrapolated
            // position and the received rotation.
            if (rotationDifference > 15)
            {
                _rigidbody.position = networkPosition;
                _rigidbody.rotation = networkRotation;
            }

            // Rotation is extrapolated by angular velocity (radians per second) times lag, applied
            // to the Euler angles in degrees.
            networkRotation.eulerAngles += _rigidbody.angularVelocity * Mathf.Rad2Deg * lag;
        }
    }
    
    public void FixedUpdate ()
    {
        // Runs only on copies this client does not own, and not in the main menu.
        if (!DesertWars.SceneManagerExtensions.IsInMainMenu && !photonView.isMine)
        {
            // Moves at most one unit per second toward the target: 0.02 units per step at a 0.02 s
            // fixed step.
            _rigidbody.position = Vector3.MoveTowards(_rigidbody.position, networkPosition,
                Time.fixedDeltaTime);
            // Rotates at most 10 degrees per second toward the target rotation.
            _rigidbody.rotation = Quaternion.RotateTowards(_rigidbody.rotation, networkRotation, Time.fixedDeltaTime * 10);
        }
    }

}
