/*
 * Sets a button's image colour according to its type, once in Awake and again whenever OnSkinUI is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DraviBex.UI
{
	public enum FlexibleButtonType
	{
		Equip,
		Locked,
		InUse
	}

	/// <summary>A button whose skin (its image colour) follows its type.</summary>
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Image))]
	public class FlexibleUIButton : MonoBehaviour
	{
		public FlexibleButtonType buttonType;

		/// <summary>
		/// These defaults apply only until the inspector overrides them.
		/// </summary>
		[SerializeField] private Color _equipColor = new Color(0.3f, 0.75f, 0.3f);
		[SerializeField] private Color _lockedColor = new Color(0.5f, 0.5f, 0.5f);
		[SerializeField] private Color _inUseColor = new Color(0.2f, 0.55f, 0.9f);

		private void Awake()
		{
			// Changing buttonType later has no visible effect until OnSkinUI is called again.
			OnSkinUI();
		}

		public void OnSkinUI()
		{
			var image = GetComponent<Image>();
			switch (buttonType)
			{
				case FlexibleButtonType.Locked:
					image.color = _lockedColor;
					break;
				case FlexibleButtonType.InUse:
					image.color = _inUseColor;
					break;
				// Equip, along with any value not listed, gets the equip colour.
				default:
					image.color = _equipColor;
					break;
			}
		}
	}
}
