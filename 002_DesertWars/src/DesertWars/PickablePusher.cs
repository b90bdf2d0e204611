using DraviBex.Utils;
using UnityEngine;

namespace DesertWars
{
  public class PickablePusher : MonoBehaviour
  {
    [SerializeField]
    private LayerMask _affectLayers;

    [SerializeField]
    private int _force;

    private void OnTriggerStay(Collider other)
    {
      if (!LayerUtils.IsIntersect(_affectLayers, other.gameObject.layer))
      {
        return;
      }

      // Each collider of the same body inside the trigger adds its own push.
      Rigidbody otherRigidbody = other.GetComponentInParent<Rigidbody>();
      if (otherRigidbody != null)
      {
        // Normalized before y is dropped, so a body well above or below is pushed less, e.g. at
        // 45° about 0.71 of the force.
        Vector3 v3 = (otherRigidbody.position - transform.position).normalized;
        v3 = new Vector3(v3.x, 0, v3.z);
        otherRigidbody.AddForce((float)_force * v3 * Time.deltaTime, ForceMode.Force);
      }
    }
  }
}
