using DraviBex.SharedLogic.Modules;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
    /// <summary>
    /// The tutorial pointer on a UI element: shown while this component is enabled. CurrentStep is
    /// the profile's tutorial step.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        [SerializeField] private GameObject _pointer;

        public static TutorialStep CurrentStep
        {
            get
            {
                var tutorialModule = ContainerHolder.Container.Resolve<TutorialModule>();
                return tutorialModule != null ? tutorialModule.CurrentStep : TutorialStep.Finished;
            }
        }

        private void OnEnable()
        {
            _pointer.SetActive(true);
        }

        private void OnDisable()
        {
            _pointer.SetActive(false);
        }
    }
}
