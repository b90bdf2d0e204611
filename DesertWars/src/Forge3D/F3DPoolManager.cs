/*
 * Each manager registers its object's pool, adding the component when it is missing, under its
 * name in the static Pools table. It removes that entry on destroy only while the entry still
 * points at its own pool. Spawn hands out an instance of a prefab: the newest free one, or a new
 * one parented under the pool. A coroutine then returns the instance to the free list after
 * LifeTime seconds. Callers look pools up by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Forge3D
{
    /// <summary>Named pools of effect objects: a spawned effect is reused once it has been despawned.</summary>
    public class F3DPoolManager : MonoBehaviour
    {
        public static Dictionary<string, F3DPool> Pools = new Dictionary<string, F3DPool>();

        [SerializeField] private string _poolName = "GeneratedPool";

        private void Awake()
        {
            var pool = gameObject.GetComponent<F3DPool>();
            if (pool == null)
            {
                pool = gameObject.AddComponent<F3DPool>();
            }
            // A later manager with the same name replaces this entry.
            Pools[_poolName] = pool;
        }

        private void OnDestroy()
        {
            F3DPool pool;
            // The check stops a destroyed manager from removing a pool that another manager
            // registered under the same name.
            if (Pools.TryGetValue(_poolName, out pool) && pool != null && pool.gameObject == gameObject)
            {
                Pools.Remove(_poolName);
            }
        }
    }

    public class F3DPool : MonoBehaviour
    {
        private const float LifeTime = 2f;

        /// <summary>
        /// Inactive instances ready for reuse, keyed by the prefab they were made from.
        /// </summary>
        private readonly Dictionary<Transform, List<Transform>> _free = new Dictionary<Transform, List<Transform>>();

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            List<Transform> free;
            if (!_free.TryGetValue(prefab, out free))
            {
                free = new List<Transform>();
                _free[prefab] = free;
            }
            // Instances destroyed elsewhere are dropped, so a destroyed object is never handed
            // out.
            free.RemoveAll(t => t == null);
            Transform instance;
            if (free.Count > 0)
            {
                instance = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                instance = Instantiate(prefab, transform);
            }
            instance.position = position;
            instance.rotation = rotation;
            instance.gameObject.SetActive(true);
            // Every spawn is taken back after LifeTime, whatever the caller does. A caller that
            // holds an instance longer finds it deactivated and reused.
            StartCoroutine(DespawnLater(prefab, instance));
            return instance;
        }

        private System.Collections.IEnumerator DespawnLater(Transform prefab, Transform instance)
        {
            yield return new WaitForSeconds(LifeTime);
            // An instance destroyed before its time is not returned to the free list.
            if (instance != null)
            {
                instance.gameObject.SetActive(false);
                _free[prefab].Add(instance);
            }
        }
    }
}
