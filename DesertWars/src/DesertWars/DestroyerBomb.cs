using System.Collections;
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// The bomb a Destroyer leaves where it dies: after its countdown it deals Damage, with a push,
    /// to every enemy car within its radius. Only the owner's copy deals the damage.
    /// </summary>
    public class DestroyerBomb : MonoBehaviour
    {
        [SerializeField] private float _countDown = 2f;
        [SerializeField] private float _radius = 10f;
        [SerializeField] private float _force = 10f;

        public float Damage { get; set; }

        public void StartCountDown(CarScript owner)
        {
            StartCoroutine(Explode(owner));
        }

        private IEnumerator Explode(CarScript owner)
        {
            yield return new WaitForSeconds(_countDown);
            if (owner != null && (owner.PhotonView.isMine || CarScript.DebugMode))
            {
                foreach (var car in CarScript.PlayersList)
                {
                    if (car == null || car.Team == owner.Team || !car.damageable.isAlive)
                    {
                        continue;
                    }
                    if (Vector3.Distance(car.transform.position, transform.position) <= _radius)
                    {
                        car.damageable.ApplyDamage(owner.ViewId, Damage);
                        car.damageable.AddExplosionForce(_force, transform.position, _radius);
                    }
                }
            }
            Destroy(gameObject);
        }
    }
}
