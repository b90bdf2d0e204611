/*
 * On start, network-instantiates the "Car" prefab at the origin for this client.
 */
using UnityEngine;

public class Player : Photon.PunBehaviour {
	
	
	void Start () {
		
		
		PhotonNetwork.Instantiate("Car", Vector3.zero, Quaternion.identity, 0);
	}
	
}
