/*
 * Declares a MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class VictoryScreen : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
