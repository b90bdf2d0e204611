using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// Files its object under a name of its own (no project tag needed), so that code outside the
    /// object's prefab can find it, even while it is inactive.
    /// </summary>
    public class TagRegistry : MonoBehaviour
    {
        private static readonly Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

        public string registryTag;

        public static GameObject GetObjectByTag(string registryTag)
        {
            GameObject go;
            return _objects.TryGetValue(registryTag, out go) && go != null ? go : null;
        }

        void Awake()
        {
            _objects[registryTag] = gameObject;
        }

        void OnDestroy()
        {
            GameObject go;
            if (_objects.TryGetValue(registryTag, out go) && go == gameObject)
            {
                _objects.Remove(registryTag);
            }
        }
    }
}
