using System;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DraviBex.UI
{
	public class MessageBoxDef
	{
		public string Caption;
		public string Description;
		public string ButtonALabel;
		public Action ButtonAAction;
	}

	/// <summary>A modal box with one button, which runs its action and closes the box.</summary>
	public class MessageBoxScreen : MessageBoxScreenBase
	{
		public static void Show(MessageBoxDef def)
		{
			var gui = ContainerHolder.Container.Resolve<Gui>();
			if (gui == null)
			{
				Debug.LogError("MessageBoxScreen: no Gui registered");
				return;
			}
			gui.Show<MessageBoxScreen>(GuiScreenType.Dialog).Fill(def.Caption, def.Description, def.ButtonALabel, def.ButtonAAction, null, null);
		}
	}

	/// <summary>
	/// What the message boxes share: caption, description and up to two buttons. A button shows
	/// when it has a label or an action; a click closes the box, then runs the action.
	/// </summary>
	public abstract class MessageBoxScreenBase : MonoBehaviour
	{
		[SerializeField] protected TextMeshProUGUI _caption;
		[SerializeField] protected TextMeshProUGUI _description;
		[SerializeField] protected Button _buttonA;
		[SerializeField] protected TextMeshProUGUI _buttonALabel;
		[SerializeField] protected Button _buttonB;
		[SerializeField] protected TextMeshProUGUI _buttonBLabel;

		[Dependency] protected Gui _gui;

		private Action _actionA;
		private Action _actionB;

		protected virtual void Awake()
		{
			ContainerHolder.Container.BuildUp(this);
			_buttonA.onClick.AddListener(OnButtonA);
			_buttonB.onClick.AddListener(OnButtonB);
		}

		public void OnButtonA()
		{
			Press(_actionA);
		}

		public void OnButtonB()
		{
			Press(_actionB);
		}

		protected void Fill(string caption, string description, string labelA, Action actionA, string labelB, Action actionB)
		{
			_caption.text = caption ?? string.Empty;
			_description.text = description ?? string.Empty;
			_actionA = actionA;
			_actionB = actionB;
			_buttonALabel.text = labelA ?? string.Empty;
			_buttonBLabel.text = labelB ?? string.Empty;
			_buttonA.gameObject.SetActive(labelA != null || actionA != null);
			_buttonB.gameObject.SetActive(labelB != null || actionB != null);
		}

		private void Press(Action action)
		{
			_actionA = null;
			_actionB = null;
			_gui.Close(gameObject);
			if (action != null)
			{
				action();
			}
		}
	}
}
