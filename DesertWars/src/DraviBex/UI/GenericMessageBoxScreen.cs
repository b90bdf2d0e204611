using System;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DraviBex.UI
{
	public class GenericMessageBoxDef
	{
		/// <summary>A sprite name from the SpritesDatabase.</summary>
		public string Icon;
		public string Caption;
		public string Description;
		public string ButtonALabel;
		public string ButtonBLabel;
		public Action ButtonAAction;
		public Action ButtonBAction;
	}

	/// <summary>A modal box with an icon and up to two buttons; a button runs its action and closes the box.</summary>
	public class GenericMessageBoxScreen : MessageBoxScreenBase
	{
		[SerializeField] private Image _icon;

		[Dependency] private SpritesDatabase _spritesDatabase;

		public static void Show(GenericMessageBoxDef def)
		{
			var gui = ContainerHolder.Container.Resolve<Gui>();
			if (gui == null)
			{
				Debug.LogError("GenericMessageBoxScreen: no Gui registered");
				return;
			}
			gui.Show<GenericMessageBoxScreen>(GuiScreenType.Dialog).Init(def);
		}

		private void Init(GenericMessageBoxDef def)
		{
			var icon = _spritesDatabase != null ? _spritesDatabase.GetSprite(def.Icon) : null;
			_icon.sprite = icon;
			_icon.gameObject.SetActive(icon != null);
			Fill(def.Caption, def.Description, def.ButtonALabel, def.ButtonAAction, def.ButtonBLabel, def.ButtonBAction);
		}
	}
}
