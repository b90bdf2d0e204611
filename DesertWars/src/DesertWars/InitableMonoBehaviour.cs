using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// A scene behaviour whose dependencies are filled on Start, before its SafeStart runs.
    /// </summary>
    public class InitableMonoBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
            ContainerHolder.Container.BuildUp(this);
            SafeStart();
        }

        protected virtual void SafeStart()
        {
        }
    }
}
