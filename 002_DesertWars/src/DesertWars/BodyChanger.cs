using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace DesertWars
{
    /// <summary>Shows a car's body model, loaded by the CarDef's ModelName, under this object.</summary>
    public class BodyChanger : MonoBehaviour
    {
        public Transform _weaponRight;

        private GameObject _model;

        public void LoadCarModel(CarDef carDef)
        {
            if (_model != null)
            {
                Destroy(_model);
            }
            var prefab = Resources.Load<GameObject>(carDef.ModelName);
            _model = prefab != null ? Instantiate(prefab, transform, false) : null;
        }
    }
}
