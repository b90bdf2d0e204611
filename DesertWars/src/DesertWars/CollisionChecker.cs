/*
 * Places six thin box triggers on the faces of this object's BoxCollider so that each
 * TriggerChecker reports contact on one side. RecalculateTriggerSizes is run from the component's
 * context menu, and ExecuteInEditMode keeps the component active outside Play mode. This object
 * and every trigger's object must each carry a BoxCollider.
 */
namespace DesertWars
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class CollisionChecker : MonoBehaviour
    {
        [Header("Triggers")]
        public TriggerChecker Front;
        public TriggerChecker Back;
        public TriggerChecker Left;
        public TriggerChecker Right;
        public TriggerChecker Bottom;
        public TriggerChecker Top;

        /// <summary>
        /// Thickness, in local units, of each face trigger along the axis normal to its face.
        /// </summary>
        private const float TriggerCollSize = 0.1f;
        /// <summary>
        /// Scales the two in-face dimensions of every trigger to 95% of the base box.
        /// </summary>
        private const float TriggerCollSizeKoeff = 0.95f;

        [ContextMenu("RecaclulateTriggerSizes")]
        public void RecalculateTriggerSizes()
        {
            var baseBoxCollider = this.GetComponent<BoxCollider>();

            // Each trigger's offset is written into its collider center, which is relative to the
            // trigger's own transform. Zeroing localPosition first keeps those offsets measured
            // from this object's origin. Example: with a base size of (2,1,4), the front trigger
            // gets center (0,0,2) and size (1.9,0.95,0.1).
            Front.gameObject.transform.localPosition = Vector3.zero;
            var frontCollider = Front.gameObject.GetComponent<BoxCollider>();
            frontCollider.center = new Vector3(0, 0, baseBoxCollider.size.z / 2);
            frontCollider.size = new Vector3(baseBoxCollider.size.x * TriggerCollSizeKoeff, baseBoxCollider.size.y * TriggerCollSizeKoeff, TriggerCollSize);

            Back.gameObject.transform.localPosition = Vector3.zero;
            var backCollider = Back.gameObject.GetComponent<BoxCollider>();
            // Offsets use half the base size along one axis, so the back trigger sits at
            // -size.z/2.
            backCollider.center = new Vector3(0, 0, -baseBoxCollider.size.z / 2);
            backCollider.size = new Vector3(baseBoxCollider.size.x * TriggerCollSizeKoeff, baseBoxCollider.size.y * TriggerCollSizeKoeff, TriggerCollSize);

			Left.gameObject.transform.localPosition = Vector3.zero;
			var leftCollider = Left.gameObject.GetComponent<BoxCollider>();
			// The side triggers are thin along x and span y and z.
			leftCollider.center = new Vector3(-baseBoxCollider.size.x / 2, 0, 0);
			leftCollider.size = new Vector3(TriggerCollSize, baseBoxCollider.size.y * TriggerCollSizeKoeff, baseBoxCollider.size.z * TriggerCollSizeKoeff);

			Right.gameObject.transform.localPosition = Vector3.zero;
			var rightCollider = Right.gameObject.GetComponent<BoxCollider>();
			rightCollider.center = new Vector3(baseBoxCollider.size.x / 2, 0, 0);
			rightCollider.size = new Vector3(TriggerCollSize, baseBoxCollider.size.y * TriggerCollSizeKoeff, baseBoxCollider.size.z * TriggerCollSizeKoeff);

			Top.gameObject.transform.localPosition = Vector3.zero;
			var topCollider = Top.gameObject.GetComponent<BoxCollider>();
			// The top and bottom triggers are thin along y and span x and z.
			topCollider.center = new Vector3(0, baseBoxCollider.size.y / 2, 0);
			topCollider.size = new Vector3(baseBoxCollider.size.x * TriggerCollSizeKoeff, TriggerCollSize, baseBoxCollider.size.z * TriggerCollSizeKoeff);

			Bottom.gameObject.transform.localPosition = Vector3.zero;
			var bottomCollider = Bottom.gameObject.GetComponent<BoxCollider>();
			bottomCollider.center = new Vector3(0, -baseBoxCollider.size.y / 2, 0);
			bottomCollider.size = new Vector3(baseBoxCollider.size.x * TriggerCollSizeKoeff, TriggerCollSize, baseBoxCollider.size.z * TriggerCollSizeKoeff);
		}
    }
}
