/*
 * While a collider stays in this trigger and its layer is in the mask, pushes the nearest
 * Rigidbody at or above it away from this object, horizontally only.
 */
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

      Rigidbody otherRigidbody = other.GetComponentInParent<Rigidbody>();
      if (otherRigidbody != null)
      {
        Vector3 direction = (otherRigidbody.position - transform.position).normalized;
        // Dropping y after normalizing keeps the push flat, but the push weakens the more the
        // offset is vertical.
        direction = new Vector3(direction.x, 0, direction.z);
        otherRigidbody.AddForce(_force * direction * Time.deltaTime, ForceMode.Force);
      }
    }
  }
}
