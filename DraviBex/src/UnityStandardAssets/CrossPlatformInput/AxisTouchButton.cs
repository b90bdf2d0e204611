/*
 * Makes a UI element act as a button that drives a named virtual axis from touch raycasts or
 * keyboard keys. Awake injects the shared button manager, which OnEnable and OnDisable use to add
 * and remove this element's RectTransform and whose raycast hits decide touch presses. Each frame
 * Update reads touch, then keys, then moves the axis toward axisValue while pressed or back toward
 * zero when released. OnPress and OnRelease fire only on touch edges.
 */
using System;
using UnityDI;
using UnityEngine;
using UnityEngine.Events;
using DraviBex.CrossplatfomInput;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class AxisTouchButton : MonoBehaviour
    {
        /// <summary>
        /// Filled by BuildUp in Awake; Unity runs Awake before OnEnable, so it is set before first
        /// use.
        /// </summary>
        [Dependency]
        private CustomButtonManager _customButtonManager;

        [Header("Keyboard setup")]
        [SerializeField] private KeyCode[] _standaloneButtons;
        /// <summary>
        /// Created and registered when no axis of this name exists, otherwise shared with the one
        /// already registered; stays null when axisName is empty.
        /// </summary>
        private CrossPlatformInputManager.VirtualAxis m_Axis;
        private bool _pressedTouch;
        private bool _pressedKeyboard;
        private RectTransform _rectTransform;

        [Header("Custom Button")]
        [SerializeField] private CanvasGroup _parentCanvasGroup;
        [SerializeField] private UnityEngine.UI.Button _button;
        [SerializeField] private bool _inheritDisableFromParent = true;

        public UnityEvent OnPress;
        public UnityEvent OnRelease;

        [Header("Axis setup")]
        public string axisName = "Horizontal";
        public float axisValue = 1;
        public float responseSpeed = 3;
        public float gravity = 3;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
			_rectTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            _customButtonManager.Buttons.Add(_rectTransform);

            if (!String.IsNullOrEmpty(axisName))
            {
                if (!CrossPlatformInputManager.AxisExists(axisName))
                {
                    m_Axis = new CrossPlatformInputManager.VirtualAxis(axisName);
                    CrossPlatformInputManager.RegisterVirtualAxis(m_Axis); 
                }
                else
                {
                    m_Axis = CrossPlatformInputManager.VirtualAxisReference(axisName);
                }
            }
        }

        private void OnDisable()
        {
            _customButtonManager.Buttons.Remove(_rectTransform);

            Pressed = false;
            if (m_Axis != null)
            {
                m_Axis.Update(0);
                m_Axis.Remove();
            }
        }


        /// <summary>
        /// True if touch or keyboard holds the button; setting it overwrites both flags, which
        /// OnDisable uses to clear both at once.
        /// </summary>
        bool Pressed { 
            get
            {
                return _pressedTouch || _pressedKeyboard; 
            }
            set
            {
                _pressedTouch = _pressedKeyboard = value;
            }
        }

        /// <summary>
        /// Both input sources are read before UpdateAxis so the axis reacts in the same frame.
        /// </summary>
        void Update()
        {
            UpdateCustomButton();
            UpdateKeyboardInput();

            UpdateAxis();
        }

        private void UpdateAxis()
        {
			if (String.IsNullOrEmpty(axisName))
				return;
            
            if (Pressed)
            {
                // Mathf.Sign gives 1 for zero, so with axisValue -1 an axis at 0 or above is reset
                // to 0 first, making a reversed press start from zero.
                if (!Mathf.Approximately(Mathf.Sign(m_Axis.GetValue), Mathf.Sign(axisValue)))
                    m_Axis.Update(0);
            }

            // Gravity only pulls back a value on this button's side; a value of the other sign
            // comes from an opposite button on the same axis and is left alone.
            if (!Pressed && Mathf.Approximately(Mathf.Sign(m_Axis.GetValue), Mathf.Sign(axisValue)))          //Gravity
            {
                m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, 0f, gravity * Time.deltaTime));
            }
            else if (Pressed)
            {
                // Example: axisValue 1, responseSpeed 3 and a 0.02 s frame add 0.06 per frame,
                // reaching 1 after about 17 frames.
                m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, axisValue, responseSpeed * Time.deltaTime));
            }
        }

        private void UpdateKeyboardInput()
        {
            for (var i = 0; i < _standaloneButtons.Length; i++)
            {
                if (Input.GetKeyDown(_standaloneButtons[i]))
                    _pressedKeyboard = true;
                if (Input.GetKeyUp(_standaloneButtons[i]))
                    _pressedKeyboard = false;
            }
        }

        private void UpdateCustomButton()
        {
            // A missing Button counts as interactable; the parent CanvasGroup blocks only when
            // _inheritDisableFromParent is set.
            bool buttonIsInteractable = _button == null || _button.interactable;
            bool blockedByParent = _parentCanvasGroup != null && !_parentCanvasGroup.interactable && _inheritDisableFromParent;
            if (!buttonIsInteractable || blockedByParent)
            {
                if (_pressedTouch)
                    OnRelease.Invoke();
                
                _pressedTouch = false;
                return;
            }

            // Pressed while the manager's raycast hits include this GameObject; OnPress fires once
            // on the transition.
            if (_customButtonManager.AllRaycasts.Contains(gameObject))
            {
                if (!_pressedTouch)
                {
                    _pressedTouch = true;
                    OnPress.Invoke();

                    if (!String.IsNullOrEmpty(axisName))
                    {
                        m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, axisValue, responseSpeed * Time.deltaTime));
                    }
                }
            }
            else
            {
                if (_pressedTouch)
                {
                    _pressedTouch = false;

                    if (!String.IsNullOrEmpty(axisName))
                    {
                        m_Axis.Update(Mathf.MoveTowards(m_Axis.GetValue, 0f, gravity * Time.deltaTime));
                    }

                    OnRelease.Invoke();
                }
            }
        }
    }
}
