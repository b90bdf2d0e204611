/*
 * Hides its renderer when it is farther than 3000 units from the main camera.
 */
using System.Collections;
using UnityEngine;

public class DistanceCull : MonoBehaviour
{
    [SerializeField]
    private Renderer _renderer;

    private float _distToCull = 3000.0f;

	void Start ()
	{
	    if (_renderer == null)
	    {
	        _renderer = GetComponent<Renderer>();
	    }
	    StartCoroutine(UpdateVisibility());
	}
	
    IEnumerator UpdateVisibility()
    {
        while (true)
        {
            // Checks at a random interval of 0.1 to 0.2 seconds and compares squared distances, so
            // no square root is needed.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            _renderer.enabled = Vector3.SqrMagnitude(Camera.main.transform.position - this.transform.position) < _distToCull * _distToCull;
        }   
    }
}
