/*
 * When a non-trigger collider belonging to a car enters this trigger, it flags the car as having
 * left the force field. It then makes every collider on the car ignore the force-field collider.
 */
using UnityEngine;
using UnityEngine.UI;
using DraviBex.UI;
using DraviBex.Utils;
using DraviBex;

namespace DesertWars
{
	public class UnblockForcefieldOnEnter : MonoBehaviour
	{
		[SerializeField]
		Collider forceFieldCollider;

		public void OnTriggerEnter (Collider collider)
		{
			if (collider.isTrigger)
			{
				return;
			}

			var root = collider.transform.root;
			var car = root.GetComponent<CarScript> ();
			if (car != null)
			{
				car.LeavedFromForceField = true;
				var colliders = car.GetComponentsInChildren<Collider> ();
				foreach (var carCollider in colliders)
				{
					Physics.IgnoreCollision (carCollider, forceFieldCollider, true);
				}
			}
		}
	}
}
