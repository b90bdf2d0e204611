/*
 * Spins a propeller at a speed derived from the vehicle's driven wheels and cross-fades between a
 * sharp mesh and a blurred mesh as the speed rises. Start caches the materials and original tint
 * colours of the "propeller_normal" and "propeller_blur" children. If the root has no
 * VehicleController, Start shows only the sharp mesh and disables the component. Update averages
 * the driven wheels' angular velocity, smooths and clamps it into a rotation speed, rotates, and
 * sets both alphas.
 */
using System;
using EVP;
using UnityEngine;

namespace DesertWars
{
    public class PropellerScript : MonoBehaviour
    {
        [NonSerialized]
        public float wheelsRpmChangeRateLimit = 400f;
        private VehicleController m_vehicle;
        private float m_wheelsRpm;

        [Header("alpha animation")]
        [SerializeField]
        float transition;
   
        private Material _normal;
        private Color _normalColor;
        private Material _blur;
        private Color _blurColor;

        [SerializeField] private float minSpeed = 300;
        [SerializeField] private float maxSpeed = 1500;
        [SerializeField] private float speedCoeff = 4;
        private float _minAlpha = 0.0f;
        private float _maxAlpha = 0.5f;

        void Start()
        {
            m_vehicle = transform.root.GetComponent<VehicleController>();
            var normalTransform = transform.Find("propeller_normal");
            _normal = normalTransform.GetComponent<Renderer>().material;
            _normalColor = _normal.GetColor("_TintColor");
            var blurTransform = transform.Find("propeller_blur");
            _blur = blurTransform.GetComponent<Renderer>().material;
            _blurColor = _blur.GetColor("_TintColor");
            if (m_vehicle == null)
            {
                blurTransform.gameObject.SetActive(false);
                normalTransform.gameObject.SetActive(true);
                enabled = false;
            }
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
            // Multiplying rad/s by Rad2Deg gives deg/s, and dividing by 6 gives revolutions per
            // minute. MoveTowards then limits the change to 400 per second.
            m_wheelsRpm = Mathf.MoveTowards(m_wheelsRpm, (wheelsRpm * Mathf.Rad2Deg) / 6f, wheelsRpmChangeRateLimit * Time.deltaTime);
            // Example: an rpm of 100 times 4 gives 400 deg/s, which lies inside 300..1500.
            // Negative or small values clamp up to minSpeed, so the propeller never stops or
            // reverses.
            var currentSpeed = Mathf.Clamp(speedCoeff * m_wheelsRpm, minSpeed, maxSpeed);
            transform.Rotate(currentSpeed * Time.deltaTime, 0f, 0f);
            // transition runs from 0 at minSpeed to 1 at maxSpeed. At 400 it is (400-300)/1200 ≈
            // 0.083, which gives the sharp mesh alpha ≈ 0.458 and the blurred mesh alpha ≈ 0.042.
            transition = Mathf.InverseLerp(minSpeed, maxSpeed, currentSpeed);
            _normal.SetColor("_TintColor",new Color(_normalColor.r,_normalColor.g,_normalColor.b,Mathf.Lerp(_minAlpha,_maxAlpha,1-transition)));
            _blur.SetColor("_TintColor",new Color(_blurColor.r,_blurColor.g,_blurColor.b,Mathf.Lerp(_minAlpha,_maxAlpha,transition)));

        }
    }
}
