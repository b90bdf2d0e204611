// Stand-in for the Unity engine (UnityEngine.UI, .Events, .EventSystems): plain data holders, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> _calls = new List<Delegate>();

		public void RemoveAllListeners() => _calls.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => _calls.Add(call);
		public void RemoveListener(UnityAction call) => _calls.Remove(call);

		/// <summary>
		/// Calls only the listeners added through AddListener; Unity's UnityEvent also calls the
		/// persistent listeners set up in the Inspector.
		/// </summary>
		public void Invoke()
		{
			foreach (UnityAction call in _calls.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => _calls.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public GameObject pointerPress { get; set; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
	}
}

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		private float _alpha = 1f;

		public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material _defaultMaterial;
		private Color _color = Color.white;
		private Material _material;

		public RectTransform rectTransform => transform as RectTransform;
		public virtual Color color { get => _color; set => _color = value; }
		public virtual Material defaultMaterial => _defaultMaterial ?? (_defaultMaterial = new Material((Shader)null) { name = "Default UI Material" });
		public virtual Material material { get => _material ?? defaultMaterial; set => _material = value; }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		private Sprite _sprite;
		private float _fillAmount = 1f;

		public Sprite sprite { get => _sprite; set => _sprite = value; }
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		private string _text = "";

		public virtual string text { get => _text; set => _text = value ?? ""; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		private bool _interactable = true;

		public Graphic targetGraphic { get; set; }
		public bool interactable { get => _interactable; set => _interactable = value; }

		public virtual bool IsInteractable()
		{
			// Walks every ancestor's CanvasGroup on each call; Unity's Selectable caches this when
			// groups change and stops at a group with ignoreParentGroups set, which this
			// CanvasGroup does not have.
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
				{
					return false;
				}
			}
			return _interactable;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }

		// A click as the event system would send it: only on an active, interactable button.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				_onClick.Invoke();
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool _isOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn != value)
				{
					_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}
	}

	public class Slider : Selectable
	{
		private float _minValue;
		private float _maxValue = 1f;
		private float _value;

		public bool wholeNumbers { get; set; }
		public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
		public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }
		public float value { get => _value; set => Set(value); }

		public float normalizedValue
		{
			get => Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, _value);
			set => this.value = Mathf.Lerp(_minValue, _maxValue, value);
		}

		private void Set(float input)
		{
			float v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
			_value = wholeNumbers ? Mathf.Round(v) : v;
		}
	}

	public class Scrollbar : Selectable
	{
		private float _value;

		public float value { get => _value; set => _value = Mathf.Clamp01(value); }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public Scrollbar horizontalScrollbar { get; set; }
		/// <summary>
		/// Stored numbers only: setting a position here moves no content, unlike Unity, where the
		/// ScrollRect moves its content to match and reads the position back from the content's
		/// bounds.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }

		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set
			{
				horizontalNormalizedPosition = value.x;
				verticalNormalizedPosition = value.y;
			}
		}
	}

	public class Mask : UIBehaviour
	{
	}

	public class GraphicRaycaster : BaseRaycaster
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		/// <summary>
		/// Empty here, so nothing is measured, unlike Unity, where the group computes its
		/// children's preferred sizes.
		/// </summary>
		public virtual void CalculateLayoutInputVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData()
			{
			}

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private List<OptionData> _options = new List<OptionData>();
		private int _value;

		public List<OptionData> options { get => _options; set => _options = value ?? new List<OptionData>(); }
		[SerializeField] private Text m_CaptionText;
		public Text captionText { get => m_CaptionText; set => m_CaptionText = value; }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public int value
		{
			get => _value;
			set
			{
				int v = Mathf.Clamp(value, 0, Math.Max(0, _options.Count - 1));
				if (v != _value)
				{
					_value = v;
					RefreshShownValue();
					onValueChanged.Invoke(v);
				}
			}
		}

		public void RefreshShownValue()
		{
			if (captionText != null)
			{
				captionText.text = _value < _options.Count ? _options[_value].text : "";
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string _text = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public int characterLimit { get; set; }

		public string text
		{
			get => _text;
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit)
				{
					v = v.Substring(0, characterLimit);
				}
				if (v != _text)
				{
					_text = v;
					onValueChanged.Invoke(v);
				}
			}
		}
	}
}
