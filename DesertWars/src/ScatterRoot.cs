/*
 * Clears its serialized list of scattered objects on Awake, so the list starts empty at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScatterRoot : MonoBehaviour
{
    [HideInInspector]
    public List<ScatteredObject> scatteredObjects;

    void Awake()
    {
        scatteredObjects.Clear();
    }
}
