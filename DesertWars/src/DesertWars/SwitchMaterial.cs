/*
 * Shows an ally or enemy material depending on whether the local player's team matches this
 * object's team. It rechecks every second, using copies of both materials.
 */
namespace DesertWars
{
    using TestPlugins.DesertWars.Protobuff;
    using UnityEngine;
    using System.Collections;

    public class SwitchMaterial : MonoBehaviour
    {
        [SerializeField] private Team _team;
        [SerializeField] private Material _allyMaterial;
        [SerializeField] private Material _enemyMaterial;
        [SerializeField] private Renderer _renderer;


        IEnumerator Start()
        {
            this._allyMaterial = Instantiate(this._allyMaterial);
            this._enemyMaterial = Instantiate(this._enemyMaterial);
            while (true)
            {
                // The wait comes first, so the renderer keeps its scene material for about the
                // first second.
                yield return new WaitForSeconds(1f);
                var myTeam = PhotonNetwork.player.GetTeam();
                this._renderer.material = myTeam != this._team ? this._enemyMaterial : this._allyMaterial;
            }
        }
    }
}
