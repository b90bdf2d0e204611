/*
 * Holds a curve, set in the editor, that maps distance to hit chance.
 */
using UnityEngine;

public class HitChance : MonoBehaviour {
	public AnimationCurve distanceToChance;
}
