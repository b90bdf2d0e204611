using DraviBex.Localization;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    /// <summary>
    /// The tutorial battle's mission panel: one step's text at a time (localization key
    /// "tutorial_mission_step_" + index) and a pointer on the control that the step asks for.
    /// </summary>
    public class TutorialMissionHud : MonoBehaviour
    {
        [Dependency]
        private LocalizationData _localizationData;

        [SerializeField] private Text _stepText;
        [SerializeField] private GameObject _pointer;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            HideAll();
        }

        /// <summary>Shows step <paramref name="index"/>; the pointer stands on <paramref name="highlight"/>, or hides when it is null.</summary>
        public void ShowStep(int index, Transform highlight)
        {
            _stepText.text = _localizationData.Get("tutorial_mission_step_" + index);
            _stepText.gameObject.SetActive(true);
            _pointer.SetActive(highlight != null);
            if (highlight != null)
            {
                _pointer.transform.position = highlight.position;
            }
        }

        public void HideAll()
        {
            _stepText.gameObject.SetActive(false);
            _pointer.SetActive(false);
        }
    }
}
