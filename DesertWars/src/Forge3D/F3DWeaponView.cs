/*
 * Swaps the visible weapon model by type. SetCurrentWeapon destroys the previous instance and
 * creates the first preset of the matching type under this transform. It then adds a mesh combiner
 * and rebinds hitChance, the yaw and pitch transforms and the shoot slots from the new model.
 * Finally it raises OnChangeModel with the new model's root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DesertWars;
using UnityEngine;

namespace Forge3D
{
    public class F3DWeaponView : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public Action<Transform> OnChangeModel = t => { };

        public GameObject currentWeaponInstance;

        public List<F3DWeaponPreset> Presets = new List<F3DWeaponPreset>();
        public HitChance hitChance;
        public Transform Yaw;
        public Transform Pitch;

        private DesertWars.ObjectAligner[] ShootSlots;
        public DesertWars.ObjectAligner[] TurretSocket
        {
            get { return ShootSlots; }
        }


        public void SetCurrentWeapon(DesertWars.F3DFXType type)
        {
            if (currentWeaponInstance != null)
            {
                // Despawn is broadcast before Destroy so the old model's objects receive it; no
                // receiver is required.
                currentWeaponInstance.BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
                Destroy(currentWeaponInstance);
            }

            for (int i = 0; i < Presets.Count; i++)
            {
                if (Presets[i].Type == type)
                {
                    currentWeaponInstance = GameObject.Instantiate(Presets[i].Prefab);
                    currentWeaponInstance.transform.SetParent(transform, false);
                    currentWeaponInstance.transform.localPosition = Vector3.zero;

                    var rootHasMeshRenderer = currentWeaponInstance.GetComponent<MeshRenderer>() != null;
                    LordaraMeshCombiner combiner = currentWeaponInstance.AddComponent<LordaraMeshCombiner>();
                    combiner.UseOnlyMeshesWithSameMaterial = true;
                    // The root is included in the combine only if it has its own MeshRenderer.
                    combiner.IncludeThisTransformToCombine = rootHasMeshRenderer;
                    hitChance = currentWeaponInstance.GetComponent<HitChance>();

                    var transforms = currentWeaponInstance.GetComponentsInChildren<Transform>();
                    // First throws if the model has no transform named exactly "yaw" or exactly
                    // "pitch".
                    Yaw = transforms.First(x => x.name == "yaw");
                    Pitch = transforms.First(x => x.name == "pitch");

                    // Every transform whose name contains "shootslot" gets a new ObjectAligner, in
                    // GetComponentsInChildren order.
                    ShootSlots = transforms.Where(x => x.name.Contains("shootslot")).Select(x => x.gameObject.AddComponent<ObjectAligner>()).ToArray();

                    OnChangeModel(currentWeaponInstance.transform);


                    return;
                }
            }

            // When no preset matches, the old instance has already been destroyed and nothing
            // replaces it.
            Debug.LogError("Weapon preset for " + type + " not found");
        }


    }
}
