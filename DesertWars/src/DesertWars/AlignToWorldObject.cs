using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Keeps a screen widget over a world object, at the object's point on the screen.</summary>
    public class AlignToWorldObject : MonoBehaviour
    {
        public Transform Target;

        [Dependency] private CameraStack _cameraStack;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        private void LateUpdate()
        {
            var camera = _cameraStack != null ? _cameraStack.TopCamera : null;
            if (Target == null || camera == null)
            {
                return;
            }
            transform.position = camera.WorldToScreenPoint(Target.position);
        }
    }
}
