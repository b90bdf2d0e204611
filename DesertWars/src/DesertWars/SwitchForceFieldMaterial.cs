/*
 * Colours a team force field according to whether it belongs to the local player's team,
 * rechecking once a second, and fades it by camera distance. Both materials are copied at Start.
 * The chosen copy goes to the renderer and to the Forcefield_Mobile.
 */
namespace DesertWars
{
    using TestPlugins.DesertWars.Protobuff;
    using UnityEngine;
    using System.Collections;

    public class SwitchForceFieldMaterial : MonoBehaviour
    {
        [SerializeField] private Team _team;
        [SerializeField] private Material _allyMaterial;
        [SerializeField] private Material _enemyMaterial;
        [SerializeField] private Renderer _renderer;
        [SerializeField] private Forcefield_Mobile _forcefieldMobile;

        private int opacity;
        private int multiplier;

        private float bubbleRadius = 16.5f;

        IEnumerator Start()
        {
            opacity = Shader.PropertyToID("_Opacity");
            multiplier = Shader.PropertyToID("_VertexColorMultiplier");
            this._allyMaterial = Instantiate(this._allyMaterial);
            this._enemyMaterial = Instantiate(this._enemyMaterial);
            while (true)
            {
                var myTeam = PhotonNetwork.player.GetTeam();
                var currMat = myTeam != this._team ? this._enemyMaterial : this._allyMaterial;
                this._renderer.material = currMat;
                _forcefieldMobile.mat = currMat;
                yield return new WaitForSeconds(1f);
            }
        }

        private void Update()
        {
            // dist counts bubble radii beyond the edge. At 16.5 units it is 0, giving opacity
            // 0.125 and multiplier 4; at 33 units or more it gives 0.4 and 2.5, since Lerp clamps.
            // Inside the bubble it is treated as 0.
            float dist = (Camera.main.transform.position - transform.position).magnitude / bubbleRadius;
            dist -= 1f;
            this._renderer.sharedMaterial.SetFloat(opacity, Mathf.Lerp(0.125f, 0.4f, dist));
            this._renderer.sharedMaterial.SetFloat(multiplier, Mathf.Lerp(4f, 2.5f, dist));
        }
    }
}
