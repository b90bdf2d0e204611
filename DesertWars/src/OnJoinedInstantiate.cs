/*
 * When the client joins a room, spawns each listed prefab over the network at a random horizontal
 * point around a spawn position.
 */
using UnityEngine;

public class OnJoinedInstantiate : MonoBehaviour {
    public Transform SpawnPosition;
    public GameObject[] PrefabsToInstantiate;
    public float PositionOffset = 2f;

    public void OnJoinedRoom() {
        if (PrefabsToInstantiate != null) {
            foreach (GameObject o in PrefabsToInstantiate) {
                Debug.Log("Instantiating: " + o.name);

                // Falls back to one unit above the world origin when no spawn transform is set.
                Vector3 spawnPos = Vector3.up;
                if (SpawnPosition != null) {
                    spawnPos = SpawnPosition.position;
                }

                // Flattening and normalising the random vector gives a horizontal direction, so
                // the spawn lands on a circle of radius PositionOffset, for example 2 units out
                // from the spawn point.
                Vector3 randomOffset = Random.insideUnitSphere;
                randomOffset.y = 0;
                randomOffset = randomOffset.normalized;
                Vector3 spawnLoc = spawnPos + (PositionOffset * randomOffset);
                PhotonNetwork.Instantiate(o.name, spawnLoc, Quaternion.identity, 0);
            }
        }
    }
}
