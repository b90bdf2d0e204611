/*
 * Drops the items this unit carries when it dies or is destroyed, if the game mode allows drops;
 * only the master client performs each drop.
 */
using DesertWars;
using UnityDI;
using UnityEngine;

public class PickupDropOnDestroy : Photon.PunBehaviour {
    [SerializeField] private Damageable _damageable;
    [Dependency] private GrabPointsGameMode _gameMode;
    [SerializeField] private PhotonView _photonView;

    public float DropOffset = 0.5f;

    /// <summary>
    /// Dependency injection has to run before anything reads _gameMode.
    /// </summary>
    private void Start() {
        ContainerHolder.Container.BuildUp(this);
        _damageable.OnDeath += DropPickups;
    }

    public void OnDestroy() {
        // Destruction also drops carried items, with -1 as the killer id because there is no
        // killer.
        DropPickups(-1);
        _damageable.OnDeath -= DropPickups;
    }

    private void DropPickups(int killerId) {
        if (_gameMode == null) {
            return;
        }

        if (!_gameMode.IsDropItemsAllowed) {
            return;
        }

        // Picked-up items end up in the disabled set, so this loop walks the items that are
        // currently carried.
        foreach (PickupItem pickedItem in PickupItem.DisabledPickupItems) {
            if (pickedItem == null) {
                continue;
            }

            int? viewId = pickedItem.OwnerId;
            // An item with no recorded owner, or one owned by this unit, is dropped.
            if (!viewId.HasValue || _photonView.viewID.GetUnitId() == viewId.Value) {
                if (PhotonNetwork.isMasterClient) {
                    Vector3 offset = Random.insideUnitSphere;

                    offset.y = 0;
                    offset = offset.normalized;
                    // The item is placed DropOffset away in a random horizontal direction and one
                    // unit up.
                    Vector3 newItemPosition = transform.position + (DropOffset * offset) + Vector3.up;

                    pickedItem.Drop(newItemPosition, true);
                }
            }
        }
    }
}
