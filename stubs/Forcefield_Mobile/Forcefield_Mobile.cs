// Stand-in for the Forcefield_Mobile asset's shield effect component: it holds the material the shield is drawn with
// (nothing is drawn).
using UnityEngine;

public class Forcefield_Mobile : MonoBehaviour
{
	public Material mat;
}
