/*
 * Destroys its own GameObject as soon as it starts.
 */
using UnityEngine;

public class OnStartDelete : MonoBehaviour {
    void Start() {
        Destroy(gameObject);
    }
}
