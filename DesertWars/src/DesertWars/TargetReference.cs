/*
 * Component that only stores a Transform for other code to read.
 */
using UnityEngine;

namespace DesertWars {
    public class TargetReference : MonoBehaviour {

        public Transform Target;
		
	}
    
}
