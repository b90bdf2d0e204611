/*
 * Marks a team spawn location and draws it in the editor as a sphere with a facing line.
 */
using TestPlugins.DesertWars.Protobuff;
using UnityEngine;

public class SpawnPoint : MonoBehaviour 
{
	public Team Team;

	private void OnDrawGizmos()
	{
		// Alpha points draw yellow; any other team draws blue.
		Gizmos.color = Team != Team.Alpha ? Color.blue : Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.50f);
		Gizmos.DrawLine(transform.position, transform.position + transform.forward * 2f);
	}
}
