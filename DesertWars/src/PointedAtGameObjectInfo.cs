/*
 * Draws a label at the mouse pointer with the view ID and the ownership of the networked object
 * under the cursor.
 */
using UnityEngine;

[RequireComponent(typeof (InputToEvent))]
public class PointedAtGameObjectInfo : MonoBehaviour {
    private void OnGUI() {
        if (InputToEvent.goPointedAt != null) {
            var view = InputToEvent.goPointedAt.GetPhotonView();
            if (view != null) {
                Vector3 mPos = Input.mousePosition;
                // GUI coordinates have y pointing down, so the mouse y is flipped and the label
                // sits 5 pixels right of the cursor and 15 pixels above it.
                GUI.Label(new Rect(mPos.x+5, Screen.height - Input.mousePosition.y-15, 300, 30),
                    string.Format("ViewID {0} {1}{2}", view.viewID,
                        view.isSceneView ? "scene " : string.Empty,
                        view.isMine ? "mine" : "owner: " + view.ownerId));
            }
        }
    }
}
