/*
 * Each frame, turns brake lights on while brake input is positive and reverse lights on while
 * throttle is negative; float.Epsilon makes exactly zero input count as off.
 */
using EVP;
using UnityEngine;

namespace DesertWars
{
  public class CarFlaresScript : MonoBehaviour
  {
    [SerializeField]
    private GameObject[] _rearDriveLights;

    [SerializeField]
    private GameObject[] _brakeLights;

    [SerializeField]
    private VehicleController _vehicleController;

    private void Update()
    {
      for (int i = 0; i < _brakeLights.Length; ++i)
      {
        _brakeLights[i].SetActive(_vehicleController.brakeInput > float.Epsilon);
      }
      for (int i = 0; i < _rearDriveLights.Length; ++i)
      {
        _rearDriveLights[i].SetActive(_vehicleController.throttleInput < -float.Epsilon);
      }
    }
  }
}
