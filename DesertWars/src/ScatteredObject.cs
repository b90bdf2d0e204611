using UnityEngine;

/// <summary>An object placed by scattering under a ScatterRoot, which lists it.</summary>
public class ScatteredObject : MonoBehaviour
{
}
