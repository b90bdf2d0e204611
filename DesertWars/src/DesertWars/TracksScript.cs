/*
 * Scrolls a track material's texture sideways in step with the average angular velocity of the
 * vehicle's driven wheels. The VehicleController is found among the parents at Start.
 */
using EVP;
using UnityEngine;

namespace DesertWars
{
    public class TracksScript : MonoBehaviour
    {
        private VehicleController m_vehicle;
        public Renderer Renderer;
        public int MaterialIndex;

        [SerializeField] 
        private float speedCoeff = 0.1f;
        private Vector2 _uvOffset;

        void Start()
        {
            m_vehicle = GetComponentInParent<VehicleController>();
        }

        void Update()
        {
            float wheelsRpm = 0;
            int activeWheelsCount = 0;
            foreach (WheelData wheelData in m_vehicle.wheelData)
            {
                if (wheelData.wheel.drive)
                {
                    activeWheelsCount++;
                    wheelsRpm += wheelData.angularVelocity;
                }
            }
            wheelsRpm /= activeWheelsCount;

            // The offset only advances while the renderer is enabled, so hidden tracks keep their
            // last position.
            if (Renderer.enabled){
                // Example: 20 rad/s × 0.1 moves the texture 2 UV units per second along U.
                _uvOffset += Vector2.right * speedCoeff * wheelsRpm * Time.deltaTime ;
                Renderer.materials[MaterialIndex].SetTextureOffset("_MainTex", _uvOffset);
            }
        }
    }
}
